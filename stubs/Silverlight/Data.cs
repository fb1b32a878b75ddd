// Stand-in for Silverlight 5's System.Windows.Data: bindings are kept on their element, not
// evaluated.
using System.Globalization;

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
        internal BindingExpression(BindingBase binding)
        {
            ParentBinding = binding as Binding;
        }

        public Binding ParentBinding { get; private set; }

        /// <summary>Stand-in: bindings are not evaluated, so there is nothing to push.</summary>
        public void UpdateSource() { }
    }
}
