using System;
using System.Dynamic;

namespace weldavia.SL.Controls
{
    /// <summary>
    /// An object whose state depends on whether it runs or is edited.
    /// </summary>
    public interface ISimulationDependent
    {
        bool IsRuntime { get; }
    }

    /// <summary>
    /// Names of members read by a lambda on a dynamic argument.
    /// </summary>
    public static class Dynamic
    {
        public static string Property<T>(Func<dynamic, object> member)
        {
            return Property(default(T), member);
        }

        public static string Property<T>(T instance, Func<dynamic, object> member)
        {
            var recorder = new MemberRecorder();
            member(recorder);
            return recorder.Name;
        }

        private sealed class MemberRecorder : DynamicObject
        {
            internal string Name;

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                Name = binder.Name;
                result = this;
                return true;
            }

            public override bool TryConvert(ConvertBinder binder, out object result)
            {
                result = binder.Type.IsValueType ? Activator.CreateInstance(binder.Type) : null;
                return true;
            }
        }
    }
}
