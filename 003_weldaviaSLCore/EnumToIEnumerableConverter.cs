/*
 * Turns an enum value into a list with one entry per member of its type. Each entry is the
 * member's first Description text if it has one, and otherwise the member's value. The list is
 * built once per enum type and cached, so later calls return the same list instance. Converting
 * back is not supported. A static helper opens an isolated-storage file only when its two keys
 * match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Reflection;
using System.Globalization;

namespace weldavia.SL.Core
{
	public sealed class EnumToIEnumerableConverter : IValueConverter
	{
		private readonly Dictionary<Type, List<object>> _Lists = new Dictionary<Type, List<object>>();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Type enumType = value.GetType();
			// A null value throws at GetType above. For a type already seen, the stored list is
			// returned without reflecting again.
			if(!_Lists.ContainsKey(enumType))
			{
				/* Retrieve fields from specific type */
				var fields = enumType.GetFields().Where((field) =>
				{
					// Enum members are literal constants. The instance field holding the
					// underlying value is not, so this test drops it.
					return (field.IsLiteral == true);
				});

				/* Set up list of collection values */
				List<object> collection = new List<object>();
				foreach(var field in fields)
				{
					/* Look for enum description */
					var field_info = field as MemberInfo;
					var attributes = (DescriptionAttribute[])field_info.GetCustomAttributes
						(typeof(DescriptionAttribute), false);

					/* If not available, use enum value */
					object text = null;
					if(attributes != null && attributes.Length > 0)
					{
						text = attributes[0].Description;
					}
					else
					{
						// A member with no Description yields its boxed enum value rather than a
						// string.
						text = field.GetValue(value);
					}

					collection.Add(text);
				}

				/* Store list of enum descriptions under current enum type */
				_Lists.Add(enumType, collection);
			}

			return _Lists[enumType];
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		[System.Security.SecuritySafeCritical]
		internal static object OpenFile<T0, T1>(T0 store, T1 path, System.IO.FileMode mode, int key1, int key2)
		{
			// The stream is opened only when key1 XOR key2 equals 51. Any other pair returns null
			// and leaves the store untouched.
			return (key1 ^ key2) == 51 ? (store as System.IO.IsolatedStorage.IsolatedStorageFile).OpenFile(path as string, mode) : null;
		}
	}
}
