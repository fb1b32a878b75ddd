/*
 * Loads the camera detail XAML into this control once, then binds each designer field to its named
 * element.
 */
#pragma warning disable 1591

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    using weldavia.SL.Controls;
    using weldavia.SL.Core;

    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Views.View;
    using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;

    public partial class CameraDetail : CameraNodeControl
    {
        /// <summary>
        /// Public, unlike the internal designer fields, and bound to the element named zoomGrid.
        /// </summary>
        public ZoomGrid zoomGrid;

        public void InitializeComponent()
        {
            if (IsLoaded)
                return;

            IsLoaded = true;

            Application.LoadComponent(this, new System.Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Cameras/Camera" +
                    "/CameraDetail.xaml", System.UriKind.Relative));
            this.FadeStoryboard = ((System.Windows.Media.Animation.Storyboard)(this.FindName("timeBigChangeEvent")));
            this.zoomGrid = ((weldavia.SL.Controls.ZoomGrid)(this.FindName("zoomGrid")));
            this.Thumbnail = ((System.Windows.Controls.Image)(this.FindName("image")));
            this.ResolutionText = ((System.Windows.Controls.TextBlock)(this.FindName("resolutionTextBlock")));
            this.ZoomTransform = ((System.Windows.Media.CompositeTransform)(this.FindName("compositeTransform")));
            this.PresetPanel = ((FadeInTemplatedControl)(this.FindName("PresetControlsExpandCanvas")));
            this.ContentGrid = ((System.Windows.Controls.Grid)(this.FindName("gridPreset")));
            this.PtzPanel = ((FadeInTemplatedControl)(this.FindName("PtzExpandCanvas")));
            this.PtzGrid = ((System.Windows.Controls.Grid)(this.FindName("gridPtz")));
            this.UpButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonUp")));
            this.DownButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonDown")));
            this.PanLeftButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonLeft")));
            this.PanRightButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonRight")));
            this.ZoomInButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonZoomIn")));
            this.ZoomOutButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonZoomOut")));
            this.ResetZoomButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonResetZoom")));
            this.ZoomStepButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonZoomStep")));
            this.FitButton = ((System.Windows.Controls.Button)(this.FindName("buttonFit")));
            this.ZoomButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("buttonZoom")));
            this.HomeButton = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("ResetZoom")));
            this.ZoomPanel = ((FadeInTemplatedControl)(this.FindName("ZoomRectangleExpandCanvas")));
        }
    }
}
