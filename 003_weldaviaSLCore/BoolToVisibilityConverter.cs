using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace weldavia.SL.Core
{
	/// <summary>
	/// True to Visible, false to Collapsed.
	/// </summary>
	public sealed class BoolToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)value ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
