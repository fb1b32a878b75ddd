using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Controls.Theming;
using weldavia.SL.Core;
using weldavia.SL.HPC71.Management.Servers;
using weldavia.SL.HPC71.Client;
using weldavia.SL.Controls;
using weldavia.SL.Controls.Layout;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Decorator;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;

namespace go1984Silverlight.UserControls
{
    public sealed class DelegateCommandSelectorTreeItemControl : Control
    {
        public DelegateCommandSelectorTreeItemControl()
        {
            DefaultStyleKey = typeof(DelegateCommandSelectorTreeItemControl);
        }

        internal sealed class ThemeSettings
        {
            internal bool IsEnabled;
            internal bool IsVisible;
            internal ThemeSystemColors SystemColors;
            internal Theme CurrentTheme;

            internal ThemeSettings()
            {
            }
        }
    }
}
