using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using go1984Silverlight.UserControls;
using System.Windows.Controls.Theming.Toolkit;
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
    }
}
