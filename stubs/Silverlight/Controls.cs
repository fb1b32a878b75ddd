// Stand-in for Silverlight 5's System.Windows.Controls and System.Windows.Data: the controls'
// values and children are kept; nothing is laid out or drawn.
using System.Collections.ObjectModel;
using System.Globalization;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class UIElementCollection : Collection<UIElement>
    {
    }

    public class Panel : FrameworkElement
    {
        private readonly UIElementCollection children = new UIElementCollection();

        public UIElementCollection Children => children;
    }

    public class Grid : Panel
    {
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
