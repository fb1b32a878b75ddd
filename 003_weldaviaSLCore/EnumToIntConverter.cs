/*
 * Binds an enum as its underlying integer and parses the bound value back into the target enum
 * type. Static helpers get the application's isolated store and create a directory in it, but only
 * when their keys match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;

namespace weldavia.SL.Core
{
	public sealed class EnumToIntConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Unboxing to int succeeds only for enums whose underlying type is int.
			return (int)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// ToString lets either a number such as "2" or a member name be parsed, and case is
			// ignored.
			return Enum.Parse(targetType, value.ToString(), true);
		}

		[System.Security.SecuritySafeCritical]
		internal static object GetUserStoreForApplication(int key1, int key2)
		{
			return (key1 ^ key2) == 107 ? System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication() : null;
		}

		[System.Security.SecuritySafeCritical]
		internal static void CreateDirectory<T0, T1>(T1 store, T0 dir, int key1, int key2)
		{
			// The directory is created only when key1 XOR key2 equals 123; otherwise nothing
			// happens.
			if ((key1 ^ key2) == 123)
			{
				(store as System.IO.IsolatedStorage.IsolatedStorageFile).CreateDirectory(dir as string);
			}
		}
	}
}
