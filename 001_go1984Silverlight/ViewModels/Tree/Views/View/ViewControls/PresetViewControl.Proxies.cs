using System;
using System.Security;
using System.Text;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    partial class PresetViewControl
    {
        [SecuritySafeCritical]
        internal static byte[] EncodeString(Encoding encoding, string value, int key1, int key2)
        {
            return (key1 ^ key2) == 38 ? encoding.GetBytes(value) : null;
        }
        [SecuritySafeCritical]
        internal static bool IsEarlier(DateTime first, DateTime second, char key1, int key2)
        {
            return (key1 ^ key2) == 34 ? first < second : false;
        }
        [SecuritySafeCritical]
        internal static void ShredItem<T0, T1>(Shredder shredder, T1 item, int key1, char key2) where T1 : IShredable
        {
            if ((key1 ^ key2) == 871)
            {
                shredder.AddToShredder(item);
            }
        }
    }
}
