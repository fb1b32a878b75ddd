using System.Security;
using System.Windows;

namespace go1984Silverlight.ViewModels.Tree
{
    partial class Go1984TreeDetail
    {
        [SecuritySafeCritical]
        internal static void SetWindowContent(Window window, FrameworkElement content)
        {
            window.Content = content;
        }
    }
}
