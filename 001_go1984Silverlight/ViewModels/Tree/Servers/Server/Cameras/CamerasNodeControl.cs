/*
 * Camera tree node control with no behaviour beyond its base, plus two static text helpers: a
 * string-table lookup and a guarded join.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using go1984Silverlight.UserControls;
using System.Windows.Browser;
using System.Security.Cryptography;
using System.Windows.Controls.Primitives;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras
{
    public class CamerasNodeControl : NodeControl<CamerasNode>
    {
        public CamerasNodeControl()
        {
        }

        /// <summary>
        /// Reads the entry in this class's table section at index id XOR key; for example id 5 and
        /// key 3 select entry 6.
        /// </summary>
        internal static string DecryptString(int id, object state, int key)
        {
            return weldavia.SL.Core.Internal.StringTable.Lookup("CamerasNodeControl.DecryptString", id ^ key);
        }

        /// <summary>
        /// Joins both values as strings only when key1 XOR key2 is 43; any other pair returns null.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static string ConcatText<T0, T1>(T0 first, T1 second, int key1, char key2)
        {
            return (key1 ^ key2) == 43 ? string.Concat(first, second) : null;
        }
    }
}
