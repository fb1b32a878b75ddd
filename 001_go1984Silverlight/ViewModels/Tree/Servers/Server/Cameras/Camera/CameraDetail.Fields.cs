#pragma warning disable 1591

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
    using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
    using weldavia.SL.Controls;
    using weldavia.SL.Core;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public sealed partial class CameraDetail : CameraNodeControl
    {
        #region View Designer Variable

        internal System.Windows.Media.Animation.Storyboard FadeStoryboard;

        internal System.Windows.Controls.Image Thumbnail;

        internal System.Windows.Controls.TextBlock TitleText;

        internal System.Windows.Media.CompositeTransform ZoomTransform;

        internal weldavia.SL.Controls.FadeInTemplatedControl StatusPanel;

        internal System.Windows.Controls.Grid ContentGrid;

        internal weldavia.SL.Controls.FadeInTemplatedControl CollapsedPanel;

        internal System.Windows.Controls.Grid PtzGrid;

        internal System.Windows.Controls.Primitives.RepeatButton UpButton;

        internal System.Windows.Controls.Primitives.RepeatButton DownButton;

        internal System.Windows.Controls.Primitives.RepeatButton PanLeftButton;

        internal System.Windows.Controls.Primitives.RepeatButton PanRightButton;

        internal System.Windows.Controls.Primitives.RepeatButton TiltUpButton;

        internal System.Windows.Controls.Primitives.RepeatButton TiltDownButton;

        internal System.Windows.Controls.Primitives.RepeatButton ZoomInButton;

        internal System.Windows.Controls.Primitives.RepeatButton ZoomOutButton;

        internal System.Windows.Controls.Button BackButton;

        internal System.Windows.Controls.Primitives.RepeatButton PresetButton;

        internal System.Windows.Controls.Primitives.RepeatButton HomeButton;

        internal weldavia.SL.Controls.FadeInTemplatedControl ToolbarPanel;

        #endregion
    }
}
