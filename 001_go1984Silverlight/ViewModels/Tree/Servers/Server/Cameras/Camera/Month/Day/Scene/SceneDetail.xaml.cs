/*
 * A partial control for a scene detail view. Presses and drags on a progress bar jump to a frame
 * index of the current scene. Double-clicking a zoomed view at fit size goes back in node history.
 * Any mouse-over change restarts the collapse timers of four overlay elements. The Scene property
 * reads the scene through Node, which the progress handlers depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using go1984Silverlight.Dialogs;
using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    public sealed partial class SceneDetail : SceneNodeControl
    {
        public SceneDetail()
        {
            this.InitializeComponent();
        }

        private ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene.Scene Scene
        {
            get
            {
                // Yields null when no node is assigned, instead of reading through it.
                if (this.Node == null)
                    return null;
                return this.Node.Scene;
            }
        }

        private void ProgressControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move events coming to this bar while a drag leaves its
            // bounds.
            this.SceneProgress.CaptureMouse();
            this.ProgressPointChanged(e.GetPosition(this.SceneProgress));
        }

        private void ProgressControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CameraNode.FpsEventArgs.RefreshLayout<UIElement>(this.SceneProgress, 449, 'ǳ');
        }

        private void ProgressControl_CaptureMouseMove(object sender, MouseEventArgs e)
        {
            this.ProgressPointChanged(e.GetPosition(this.SceneProgress));
        }

        private void ProgressPointChanged(Point p)
        {
            // Maps the x position proportionally onto the frame count: with a 200-pixel bar and 50
            // frames, x = 130 gives 32.5, which truncates to index 32.
            double value = p.X / this.SceneProgress.ActualWidth * this.Scene.Count;
            int index = (int)value;

            // The cast truncates toward zero, so only points at least one frame-width left of the
            // bar turn negative; x at or past the width gives Count or more and is rejected below.
            if (index < 0)
                return;
            if (index >= this.Scene.Count)
                return;

            this.Scene.GotoPosition(index, true);
        }

        private void ZoomGrid_DoubleClick(object sender, ZoomGrid.DoubleClickEventArgs e)
        {
            // 원래 크기인 경우 클릭하면 이전 페이지로 돌아가도록 한다.
            if (e.IsFit)
                NodeHistory.Instance.GoBackward();
        }

        private void SceneDetail_IsMouseOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Entering and leaving both restart all four timers.
            this.StartFade.CollapsedTimer.Start();
            this.EndFade.CollapsedTimer.Start();
            this.Banner.CollapsedTimer.Start();
            this.Overlay.CollapsedTimer.Start();
        }

        private void PlayButton_Click(object sender, EventArgs e)
        {
            Dialogs.MessageDialog.SetSuppressCollapse<FadeInTemplatedControl>(this.Overlay, true, 471, 412);
        }

        private void DefaultButton_Click(object sender, EventArgs e)
        {
            Dialogs.MessageDialog.SetSuppressCollapse<FadeInTemplatedControl>(this.Overlay, false, 721, 666);
        }

        internal sealed class ReplayManagerState
        {
            /// <summary>
            /// The replay's start and end bounds, a flag plus timer for edits to them, and replay
            /// entries grouped by camera node.
            /// </summary>
            internal DateTime StartTime;
            internal DateTime EndTime;
            internal bool StartOrEndModified;
            internal DispatcherTimer StartOrEndModifiedTimer;
            internal Dictionary<CameraNode, List<ReplayEntry>> RTPs;

            internal ReplayManagerState()
            {
            }
        }
    }
}
