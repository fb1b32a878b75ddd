using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace weldavia.Core
{
    /// <summary>
    /// Base of the objects that tell their bindings about changed properties.
    /// </summary>
    public abstract class NotifiableObject : INotifiable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void NotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            NotifyPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// The name of the calling property.
        /// </summary>
        public static string PropertyName([CallerMemberName] string propertyName = null)
        {
            return propertyName;
        }
    }
}
