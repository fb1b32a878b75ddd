/*
 * Declares a control for ViewNode items that adds no members of its own, so all its behavior comes
 * from the generic NodeControl base closed over ViewNode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    using weldavia.SL.Controls;
    using weldavia.SL.Core;
    using ViewControls;
    using go1984Silverlight.ViewModels.NodeBase;
    using System.IO.IsolatedStorage;
    using go1984Silverlight.ViewModels.Tree.Servers.Server;
    using go1984Silverlight.ViewModels.Tree.Servers;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;

    public class ViewNodeControl : NodeControl<ViewNode>
    {
        /// <summary>
        /// The empty parameterless constructor runs only the base constructor and lets the control
        /// be created without arguments.
        /// </summary>
        public ViewNodeControl()
        {
        }
    }
}
