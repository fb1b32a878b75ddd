// Stand-in for Silverlight 5's System.Windows.Data: a binding reads its Path from its Source,
// the element named by ElementName or the inherited DataContext (the parent's, for a binding of
// DataContext itself), follows INotifyPropertyChanged
// (and dependency property changes) along the path, and a TwoWay one writes the target's changes
// back. A step may index a list ("Days[3]"). Errors leave the target (or, written back, the source)
// as it is, as Silverlight's silent binding errors do.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public abstract class BindingBase
    {
    }

    public static class BindingOperations
    {
        public static BindingExpressionBase SetBinding(DependencyObject target, DependencyProperty dp, BindingBase binding) => target.SetBinding(dp, binding);
    }

    public class Binding : BindingBase
    {
        public Binding() { }

        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
        public object Source { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string ElementName { get; set; }
    }

    public abstract class BindingExpressionBase
    {
    }

    public sealed class BindingExpression : BindingExpressionBase
    {
        private readonly DependencyObject target;
        private readonly DependencyProperty property;
        private readonly List<Action> unhooks = new List<Action>();
        private bool updating;

        internal BindingExpression(BindingBase binding, DependencyObject target, DependencyProperty property)
        {
            ParentBinding = binding as Binding;
            this.target = target;
            this.property = property;
            if (ParentBinding != null && ParentBinding.Mode == BindingMode.TwoWay)
                target.ValueChanged += dp => { if (dp == property && !updating) UpdateSource(); };
        }

        public Binding ParentBinding { get; private set; }

        /// <summary>True when the source is the inherited DataContext or a named element.</summary>
        internal bool UsesTree => ParentBinding != null && ParentBinding.Source == null;

        private string[] Segments
        {
            get
            {
                string path = ParentBinding.Path == null ? null : ParentBinding.Path.Path;
                return string.IsNullOrEmpty(path) || path == "." ? new string[0] : path.Split('.');
            }
        }

        private object Root
        {
            get
            {
                if (ParentBinding.Source != null)
                    return ParentBinding.Source;
                var element = target as FrameworkElement;
                if (element == null)
                    return null;
                if (ParentBinding.ElementName != null)
                    return element.FindName(ParentBinding.ElementName);
                // A binding of the DataContext itself reads the parent's, as in Silverlight.
                if (property == FrameworkElement.DataContextProperty)
                    element = element.Parent as FrameworkElement;
                return element == null ? null : element.DataContext;
            }
        }

        /// <summary>Source to target: reads the path again and watches each step of it.</summary>
        internal void Refresh()
        {
            if (ParentBinding == null)
                return;
            Unhook();
            object value = Root;
            if (value == null)
                return;
            foreach (var segment in Segments)
            {
                if (!TryStep(ref value, segment, true))
                    return;
                if (value == null)
                    break;
            }
            if (ParentBinding.Mode == BindingMode.OneTime)
                Unhook();
            if (ParentBinding.Converter != null)
                value = ParentBinding.Converter.Convert(value, property.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            object converted;
            if (!TryChangeType(value, property.PropertyType, out converted))
                return;
            updating = true;
            try
            {
                target.SetValue(property, converted);
            }
            finally
            {
                updating = false;
            }
        }

        private void Unhook()
        {
            foreach (var unhook in unhooks)
                unhook();
            unhooks.Clear();
        }

        /// <summary>One step of the path ("Name" or "Name[3]"); false when it does not resolve, a binding error.</summary>
        private bool TryStep(ref object value, string segment, bool watch)
        {
            int bracket = segment.IndexOf('[');
            string name = bracket < 0 ? segment : segment.Substring(0, bracket);
            if (watch)
                Watch(value, name);
            var info = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (info == null)
                return false;
            value = info.GetValue(value);
            if (bracket < 0 || value == null)
                return true;
            // An index into a list: out of its range is a binding error.
            var list = value as System.Collections.IList;
            int index;
            if (list == null || !int.TryParse(segment.Substring(bracket + 1).TrimEnd(']'), NumberStyles.Integer, CultureInfo.InvariantCulture, out index) || index < 0 || index >= list.Count)
                return false;
            value = list[index];
            return true;
        }

        private void Watch(object owner, string name)
        {
            var notifying = owner as INotifyPropertyChanged;
            if (notifying != null)
            {
                PropertyChangedEventHandler handler = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Refresh(); };
                notifying.PropertyChanged += handler;
                unhooks.Add(() => notifying.PropertyChanged -= handler);
            }
            var dependency = owner as DependencyObject;
            if (dependency != null)
            {
                Action<DependencyProperty> handler = dp => { if (dp.Name == name) Refresh(); };
                dependency.ValueChanged += handler;
                unhooks.Add(() => dependency.ValueChanged -= handler);
            }
        }

        /// <summary>Target to source: writes the target's value to the last step of the path.</summary>
        public void UpdateSource()
        {
            if (ParentBinding == null || ParentBinding.Mode != BindingMode.TwoWay)
                return;
            var segments = Segments;
            object owner = Root;
            for (int i = 0; owner != null && i < segments.Length - 1; i++)
                if (!TryStep(ref owner, segments[i], false))
                    return;
            var info = owner == null || segments.Length == 0 ? null : owner.GetType().GetProperty(segments[segments.Length - 1], BindingFlags.Public | BindingFlags.Instance);
            if (info == null || !info.CanWrite)
                return;
            object value = target.GetValue(property);
            try
            {
                if (ParentBinding.Converter != null)
                    value = ParentBinding.Converter.ConvertBack(value, info.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return; // a value the converter refuses leaves the source as it is
            }
            object converted;
            if (TryChangeType(value, info.PropertyType, out converted))
                info.SetValue(owner, converted);
        }

        private static bool TryChangeType(object value, Type type, out object result)
        {
            result = value;
            if (value == null || type.IsInstanceOfType(value))
                return value != null || !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (plain == typeof(string))
                    result = System.Convert.ToString(value, CultureInfo.CurrentCulture);
                else if (plain.IsEnum)
                    result = Enum.Parse(plain, value.ToString(), true);
                else
                    result = System.Convert.ChangeType(value, plain, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
