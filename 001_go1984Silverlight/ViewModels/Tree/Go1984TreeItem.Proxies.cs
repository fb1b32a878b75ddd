using System.Security;
using weldavia.SL.Controls;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.Tree
{
    partial class Go1984TreeItem
    {
        [SecuritySafeCritical]
        internal static int ParseInt(string value, int key1, int key2)
        {
            return (key1 ^ key2) == 108 ? int.Parse(value) : 0;
        }
        [SecuritySafeCritical]
        internal static string ConcatenateValues<T0, T1, T2>(T0 first, T1 second, T2 third, char key1, int key2)
        {
            return (key1 ^ key2) == 7 ? string.Concat(first, second, third) : null;
        }
        [SecuritySafeCritical]
        internal static bool CheckGlobalPermissions(Global global, char key1, int key2)
        {
            switch ((key1 ^ key2) - 52)
            {
                case 0:
                    return global.IsOutOfBrowser;
                case 1:
                    return global.HasElevatedPermissions;
                default:
                    return false;
            }
        }
        [SecuritySafeCritical]
        internal static void SetEditMode(AdornableContainer container, bool value)
        {
            container.EditMode = value;
        }
        [SecuritySafeCritical]
        internal static void SetEditMode(AdornableContainer container, bool value, char key1, int key2)
        {
            if ((key1 ^ key2) == 87)
            {
                container.EditMode = value;
            }
        }
    }
}
