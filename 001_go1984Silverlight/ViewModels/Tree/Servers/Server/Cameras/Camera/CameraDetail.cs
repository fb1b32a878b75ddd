/*
 * Hosts a camera's detail view and turns mouse gestures on its zoom grid (click, double-click,
 * area selection and wheel) into PTZ commands on the bound CameraNode. Each gesture command
 * requires the node to be PTZ-capable and the DayDetail.IsCtrlOrAltPressed check to pass, and it
 * starts FadeStoryboard when a command is sent. OnNodeChanged moves the PtzCommandSent
 * subscription from the old node to the new one, so commands sent through the node from elsewhere
 * also start the fade. CurrentDateTime, backed by LastUpdated, throttles wheel zooms.
 */
#pragma warning disable 1591

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Resources;

    using weldavia.SL.Controls;

    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Views.View;
    using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;

    public partial class CameraDetail : CameraNodeControl
    {
        public CameraDetail()
        {
            InitializeComponent();
            // Seeding the timestamp with the current time means a wheel zoom right after
            // construction waits for the full throttle interval.
            this.CurrentDateTime = DateTime.Now;
        }

        private void zoomGrid_LeftClicked(object sender, ZoomGrid.ClickEventArgs e)
        {
            if (this.Node.IsPtz == false)  return;
            if (DayDetail.IsCtrlOrAltPressed(this, '\u01D8', '\u01B4') == false) return;

            Point p = e.Position;
            if (this.Node.CanClickPT)
            {
                this.FadeStoryboard.Begin();
                // The click point is sent with the thumbnail's rendered size so the node can
                // relate it to the image; a click at (160,120) on a 320x240 thumbnail sends 160,
                // 120, 320, 240.
                this.Node.ClickPtAsync(Convert.ToInt32(p.X), Convert.ToInt32(p.Y), Convert.ToInt32(this.Thumbnail.ActualWidth), Convert.ToInt32(this.Thumbnail.ActualHeight));
                e.Handled = true;
            }
        }

        private void zoomGrid_DoubleClicked(object sender, ZoomGrid.DoubleClickEventArgs e)
        {
            // With the modifier check passing, a double-click resets zoom; otherwise it may
            // navigate back.
            if (DayDetail.IsCtrlOrAltPressed(this, '\u0327', '\u034B'))
            {
                if (this.Node.IsPtz == false) return;

                // The local zoom animation is reset before the capability checks, so it resets
                // even when neither zoom command applies.
                this.zoomGrid.ZoomAnimator.Reset();
                if (this.Node.CanSliderZoom)
                {
                    this.Node.SetSliderZoomAsync(0);
                    this.FadeStoryboard.Begin();
                    e.Handled = true;
                }
                else if (this.Node.CanZoom)
                {
                    this.Node.SetFpsAsync(0.1);
                    this.FadeStoryboard.Begin();
                    e.Handled = true;
                }

                return;
            }

            // Only a double-click that leaves the grid in its fit state navigates, and only when
            // History accepts the type of the node's resolved folder as a backward target.
            if (e.IsFit)
            {
                if (this.Node.Model.Root.History.IsBackwardType(this.Node.ResolveFolderNode().GetType()))
                {
                    this.Node.Model.Root.History.GoBackward();
                }
            }
        }

        private void zoomGrid_AreaSelected(object sender, ZoomGrid.AreaSelectedEventArgs e)
        {
            if (this.Node.IsPtz == false) return;
            if (DayDetail.IsCtrlOrAltPressed(this, '\u02A6', '\u02CA') == false) return;

            FadeStoryboard.Begin();
            // Grid size and selected rectangle are passed together so the node can scale the
            // selection; unlike a click, no capability flag is checked here and the event is not
            // marked handled.
            this.Node.AreaZoomAsync(
                Convert.ToInt32(e.Width),
                Convert.ToInt32(e.Height),
                Convert.ToInt32(e.SelectedRectXPos),
                Convert.ToInt32(e.SelectedRectYPos),
                Convert.ToInt32(e.SelectedRectWidth),
                Convert.ToInt32(e.SelectedRectHeight));
        }

        private void OnNodeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CameraNode pastNode = e.OldValue as CameraNode;
            // Unsubscribing the old node stops its PTZ commands from fading this control and stops
            // that node holding a reference to it.
            if (pastNode != null)
            {
                pastNode.PtzCommandSent -= new CameraNode.PtzCommandSentHandler(CameraDetail_PtzCommandSent);
            }

            CameraNode newNode = e.NewValue as CameraNode;
            if (newNode is CameraNode)
            {
                newNode.PtzCommandSent += new CameraNode.PtzCommandSentHandler(CameraDetail_PtzCommandSent);
            }

            // The three panels' collapse timers restart on every node change, including a change
            // to null.
            this.PresetPanel.CollapsedTimer.Start();
            this.ZoomPanel.CollapsedTimer.Start();
            this.PtzPanel.CollapsedTimer.Start();
        }

        private void DelegateCommandSelectorControl_Click(object sender, RoutedEventArgs e)
        {
            // Throws InvalidCastException if the sender is not a Button; its Tag must hold the
            // string passed to ReplayFromAsync.
            ButtonBase b = (Button)sender;
            this.Node.ReplayFromAsync((string)b.Tag);
        }

        private void CameraDetail_PtzCommandSent(object sender, CameraNode.PtzCommandSentEventArgs e)
        {
            this.FadeStoryboard.Begin();
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.Node.IsPtz == false) return;

            if (this.Node.CanZoom == false) return;
            if (DayDetail.IsCtrlOrAltPressed(this, '\u01D3', '\u01BF') == false) return;

            // Commands are throttled by the interval from PlayManager.ToTimeSpan; the timestamp is
            // updated only when a command is issued, so continuous wheeling sends at most one zoom
            // per interval.
            if (DateTime.Now - this.CurrentDateTime > PlayManager.ToTimeSpan(1000d, '\u0271', '\u0255'))
            {
                int delta = e.Delta;
                // Positive delta (wheel away from the user) zooms in, anything else zooms out.
                if (delta > 0)
                {
                    this.Node.ZoomInCommand.Execute(null);
                }
                else
                {
                    this.Node.ZoomOutCommand.Execute(null);
                }

                this.FadeStoryboard.Begin();
                this.CurrentDateTime = DateTime.Now;
            }

            // Throttled wheel events are still marked handled so they do not bubble to parent
            // controls.
            e.Handled = true;
        }

        #region View Variable

        private DateTime CurrentDateTime
        {
            get { return this.LastUpdated; }
            set { this.LastUpdated = value; }
        }

        #endregion
    }
}
