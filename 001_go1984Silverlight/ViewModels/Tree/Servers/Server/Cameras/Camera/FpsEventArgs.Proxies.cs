using System.Security;
using System.Windows;
using System.Windows.Data;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    partial class CameraNode
    {
        partial class FpsEventArgs
        {
            [SecuritySafeCritical]
            internal static void RefreshLayout<T>(T element, int key1, char key2) where T : UIElement
            {
                if ((key1 ^ key2) == 50)
                {
                    element.UpdateLayout();
                }
            }
            [SecuritySafeCritical]
            internal static void BindProperty<T0, T1, T2>(T0 element, T2 property, T1 binding, int key1, int key2) where T0 : FrameworkElement where T1 : Binding where T2 : DependencyProperty
            {
                if ((key1 ^ key2) == 25)
                {
                    element.SetBinding(property, binding);
                }
            }
        }
    }
}
