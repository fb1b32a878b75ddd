using System.Security;
using System.Text;
using System.Windows.Media;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    partial class PtzViewControl
    {
        [SecuritySafeCritical]
        internal static Encoding GetTextEncoding(int key1, int key2)
        {
            return (key1 ^ key2) == 62 ? Encoding.UTF8 : null;
        }
        [SecuritySafeCritical]
        internal static Color GetWpfColor(WpfColorsEnum color, int key1, char key2)
        {
            return (key1 ^ key2) == 105 ? color.GetColor() : default(Color);
        }
    }
}
