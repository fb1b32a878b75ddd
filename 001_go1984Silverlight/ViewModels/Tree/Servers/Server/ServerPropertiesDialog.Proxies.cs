using System.Security;
using System.Windows;
using System.Windows.Media;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    partial class ServerPropertiesDialog
    {
        [SecuritySafeCritical]
        internal static Color ResolveColor(int key1, char key2)
        {
            return (key1 ^ key2) == 84 ? SystemColors.ControlTextColor : default(Color);
        }
    }
}
