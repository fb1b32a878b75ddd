using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;

namespace weldavia.SL.Core
{
    internal static class BoolBrushConverter
    {
        internal sealed class LocalImagesState
        {
            internal ObservableCollection<string> imageNames;
        }

        internal static string DecodeString(object state, int id, int key, object tag)
        {
            return Internal.StringTable.Lookup("BoolBrushConverter.DecodeString", id ^ key);
        }

        [SecuritySafeCritical]
        internal static int Read<T0>(T0 stream, byte[] buffer, int offset, int count, char key1, int key2) where T0 : Stream
        {
            return (key1 ^ key2) == 110 ? stream.Read(buffer, offset, count) : 0;
        }
    }

    internal static class MonthConverter
    {
        [SecuritySafeCritical]
        internal static object Format<T0, T1, T2, T3>(T0 format, T1 arg0, T2 arg1, T3 arg2, int key1, int key2)
        {
            return (key1 ^ key2) == 88 ? string.Format(format as string, arg0, arg1, arg2) : null;
        }

        [SecuritySafeCritical]
        internal static MessageBoxResult ShowMessageBox<T0, T1>(T0 text, T1 caption, MessageBoxButton button, int key1, int key2)
        {
            return (key1 ^ key2) == 47 ? MessageBox.Show(text as string, caption as string, button) : MessageBoxResult.None;
        }

        [SecuritySafeCritical]
        internal static void Write<T0>(T0 writer, byte[] buffer, int key1, char key2) where T0 : BinaryWriter
        {
            if ((key1 ^ key2) == 75)
            {
                writer.Write(buffer);
            }
        }
    }

    internal static class TextMonthHasDayConverter
    {
        internal struct ShredderStatistics
        {
            internal long megabytes;
            internal int count;
            internal long shredCount;
            internal long collectCount;
        }

        [SecuritySafeCritical]
        internal static void SetInterval<T0>(T0 timer, TimeSpan interval, int key1, int key2) where T0 : DispatcherTimer
        {
            if ((key1 ^ key2) == 23)
            {
                timer.Interval = interval;
            }
        }

        [SecuritySafeCritical]
        internal static object GetResourceStream<T0>(T0 uri, int key1, int key2) where T0 : Uri
        {
            return (key1 ^ key2) == 17 ? Application.GetResourceStream(uri) : null;
        }
    }

    internal static class TimeSpanProxy
    {
        [SecuritySafeCritical]
        internal static TimeSpan FromMilliseconds(double milliseconds, char key1, char key2)
        {
            return (key1 ^ key2) == 8 ? TimeSpan.FromMilliseconds(milliseconds) : TimeSpan.Zero;
        }
    }

    /// <summary>
    /// A colour of the WpfColorsEnum to its brush.
    /// </summary>
    public sealed class WpfColorBurshConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((WpfColorsEnum)value).ToSolidColorBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        [SecuritySafeCritical]
        internal static long GetTotalMemory(bool forceFullCollection, int key1, char key2)
        {
            return (key1 ^ key2) == 65 ? GC.GetTotalMemory(forceFullCollection) : 0L;
        }
    }

    internal static class StreamResourceInfoProxy
    {
        [SecuritySafeCritical]
        internal static Stream GetStream<T0>(T0 resource, int key1, int key2) where T0 : StreamResourceInfo
        {
            return (key1 ^ key2) == 81 ? resource.Stream : null;
        }
    }

    internal static class StorageEnabledProxy
    {
        [SecuritySafeCritical]
        internal static bool IsEnabled(char key1, int key2)
        {
            return (key1 ^ key2) == 81 && IsolatedStorageFile.IsEnabled;
        }
    }

    internal static class StorageExistsProxy
    {
        [SecuritySafeCritical]
        internal static bool DirectoryOrFileExists<T0, T1>(T1 store, T0 path, char key1, int key2)
        {
            switch ((key1 ^ key2) - 39)
            {
                case 0:
                    return (store as IsolatedStorageFile).DirectoryExists(path as string);
                case 1:
                    return (store as IsolatedStorageFile).FileExists(path as string);
                default:
                    return false;
            }
        }
    }

    internal static class StorageFileNamesProxy
    {
        [SecuritySafeCritical]
        internal static object GetFileNames<T0, T1>(T1 store, T0 searchPattern, char key1, char key2)
        {
            return (key1 ^ key2) == 114 ? (store as IsolatedStorageFile).GetFileNames(searchPattern as string) : null;
        }
    }

    internal static class PathProxy
    {
        [SecuritySafeCritical]
        internal static string Combine<T0, T1>(T0 path1, T1 path2, int key1, int key2)
        {
            return (key1 ^ key2) == 81 ? Path.Combine(path1 as string, path2 as string) : null;
        }
    }

    internal static class StorageCreateFileProxy
    {
        [SecuritySafeCritical]
        internal static object CreateFile<T0, T1>(T1 store, T0 path, int key1, int key2)
        {
            return (key1 ^ key2) == 3 ? (store as IsolatedStorageFile).CreateFile(path as string) : null;
        }
    }
}
