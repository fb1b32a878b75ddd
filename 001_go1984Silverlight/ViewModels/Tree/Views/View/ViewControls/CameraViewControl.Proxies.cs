using System.Net;
using System.Security;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    partial class CameraViewControl
    {
        [SecuritySafeCritical]
        internal static void SetHeaderValue(WebHeaderCollection headers, string name, string value, int key1, int key2)
        {
            if ((key1 ^ key2) == 101)
            {
                headers[name] = value;
            }
        }
    }
}
