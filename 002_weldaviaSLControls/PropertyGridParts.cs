using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
    /// <summary>
    /// The name cell of a property grid row.
    /// </summary>
    public sealed class PropertyLabel : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PropertyLabel), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    /// <summary>
    /// The editor cell of a property grid row.
    /// </summary>
    public sealed class PropertyValue : ContentControl
    {
    }

    internal static class ConstantHolder
    {
        internal const string PropertyLabelText = "Property";
        internal const string PropertyValueText = "Value";
    }

    internal static class EnumHelper
    {
        internal static IEnumerable<object> GetValuesWrapped(Type enumType)
        {
            return enumType.GetFields().Where(field => field.IsLiteral).Select(field => field.GetValue(null));
        }
    }

    /// <summary>
    /// An enum value to its name and back.
    /// </summary>
    public sealed class EnumStringConverter<T> : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToStringEx();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? default(T) : (T)Enum.Parse(typeof(T), value.ToString(), false);
        }
    }

    /// <summary>
    /// A value type to its text and back.
    /// </summary>
    public sealed class StructStringConverter<T> : IValueConverter where T : struct
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToString(value, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (T)System.Convert.ChangeType(value, typeof(T), culture);
        }
    }

    /// <summary>
    /// Brushes of the system colours.
    /// </summary>
    public sealed class ThemeSystemBrushes
    {
        public static Brush ControlLightBrush
        {
            get { return new SolidColorBrush(ThemeSystemColors.ControlLightColor); }
        }
    }

    /// <summary>
    /// Base of the dialogs.
    /// </summary>
    public abstract class DialogBase
    {
        public static Global GetApplicationRootGlobal()
        {
            return Global.Instance;
        }
    }

    internal static class Strings
    {
        internal static class Decoder
        {
            internal static string DecodeString(int id, int key, object state)
            {
                return weldavia.SL.Core.Internal.StringTable.Lookup("Strings.Decoder.DecodeString", id ^ key);
            }
        }
    }
}
