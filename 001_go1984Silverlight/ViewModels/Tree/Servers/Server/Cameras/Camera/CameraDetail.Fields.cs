/*
 * Holds references to the elements of the camera detail view that the rest of the class uses: a
 * storyboard, the thumbnail image, the resolution text, a zoom transform, three fade-in panels,
 * two grids and the pan, tilt and zoom buttons. Each field is null until InitializeComponent looks
 * it up by its XAML name, and most field names differ from those XAML names.
 */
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

        /// <summary>
        /// Bound to the storyboard named timeBigChangeEvent.
        /// </summary>
        internal System.Windows.Media.Animation.Storyboard FadeStoryboard;

        /// <summary>
        /// Bound to the element named image.
        /// </summary>
        internal System.Windows.Controls.Image Thumbnail;

        internal System.Windows.Controls.TextBlock ResolutionText;

        internal System.Windows.Media.CompositeTransform ZoomTransform;

        /// <summary>
        /// Bound to PresetControlsExpandCanvas; PtzPanel and ZoomPanel are the other two fade-in
        /// panels.
        /// </summary>
        internal weldavia.SL.Controls.FadeInTemplatedControl PresetPanel;

        /// <summary>
        /// Bound to the grid named gridPreset.
        /// </summary>
        internal System.Windows.Controls.Grid ContentGrid;

        internal weldavia.SL.Controls.FadeInTemplatedControl PtzPanel;

        internal System.Windows.Controls.Grid PtzGrid;

        internal System.Windows.Controls.Primitives.RepeatButton UpButton;

        internal System.Windows.Controls.Primitives.RepeatButton DownButton;

        internal System.Windows.Controls.Primitives.RepeatButton PanLeftButton;

        internal System.Windows.Controls.Primitives.RepeatButton PanRightButton;

        internal System.Windows.Controls.Primitives.RepeatButton ZoomInButton;

        internal System.Windows.Controls.Primitives.RepeatButton ZoomOutButton;

        /// <summary>
        /// Bound to buttonResetZoom, which is a different element from the one behind HomeButton.
        /// </summary>
        internal System.Windows.Controls.Primitives.RepeatButton ResetZoomButton;

        internal System.Windows.Controls.Primitives.RepeatButton ZoomStepButton;

        internal System.Windows.Controls.Button FitButton;

        internal System.Windows.Controls.Primitives.RepeatButton ZoomButton;

        /// <summary>
        /// Bound to the element named ResetZoom, not to buttonResetZoom.
        /// </summary>
        internal System.Windows.Controls.Primitives.RepeatButton HomeButton;

        internal weldavia.SL.Controls.FadeInTemplatedControl ZoomPanel;

        #endregion
    }
}
