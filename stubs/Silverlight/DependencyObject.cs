// Stand-in for Silverlight 5's dependency property system (System.Windows): values are kept per
// object, PropertyChangedCallback is called on change; bindings are evaluated (System.Windows.Data).
// No inheritance or styles.
using System.Collections.Generic;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(null, propertyChangedCallback) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyProperty
    {
        public static readonly object UnsetValue = new object();

        private DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            Metadata = metadata;
            if (Metadata.DefaultValue == null && propertyType.IsValueType)
                Metadata.DefaultValue = Activator.CreateInstance(propertyType);
        }

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
            => new DependencyProperty(name, propertyType, ownerType, typeMetadata ?? new PropertyMetadata(null));

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
            => Register(name, propertyType, ownerType, defaultMetadata);

        public PropertyMetadata GetMetadata(Type forType) => Metadata;

        public override string ToString() => Name;
    }

    public abstract class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        private readonly Dictionary<DependencyProperty, System.Windows.Data.BindingExpression> bindings = new Dictionary<DependencyProperty, System.Windows.Data.BindingExpression>();

        public Dispatcher Dispatcher => Deployment.Current.Dispatcher;

        public bool CheckAccess() => Dispatcher.CheckAccess();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object oldValue = GetValue(dp);
            values[dp] = value;
            if (!Equals(oldValue, value))
                OnValueChanged(dp, oldValue, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            object oldValue = GetValue(dp);
            values.Remove(dp);
            if (!Equals(oldValue, dp.Metadata.DefaultValue))
                OnValueChanged(dp, oldValue, dp.Metadata.DefaultValue);
        }

        public System.Windows.Data.BindingExpression SetBinding(DependencyProperty dp, System.Windows.Data.BindingBase binding)
        {
            var expression = new System.Windows.Data.BindingExpression(binding, this, dp);
            bindings[dp] = expression;
            expression.Refresh();
            return expression;
        }

        /// <summary>Evaluates again the bindings whose source is the DataContext or a named element (it changed, or the element moved).</summary>
        internal void RefreshBindings()
        {
            foreach (var expression in new List<System.Windows.Data.BindingExpression>(bindings.Values))
                if (expression.UsesTree)
                    expression.Refresh();
        }

        internal System.Windows.Data.BindingExpression GetBinding(DependencyProperty dp)
        {
            System.Windows.Data.BindingExpression expression;
            return bindings.TryGetValue(dp, out expression) ? expression : null;
        }

        /// <summary>Any property's change, for template bindings.</summary>
        internal event Action<DependencyProperty> ValueChanged;

        private void OnValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            ValueChanged?.Invoke(dp);
            if (dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
        }
    }
}
