/*
 * Replay and zoom state for a view node, kept mostly in the shared viewState object; most setters
 * return early on an equal value so they raise a change notification only on a real change.
 * UpdateReplayView decides between replay and live mode, takes the bounding box of the relevant
 * camera controls, and either zooms WindowZoomAnimator to it or resets the zoom. The last zoom
 * target is cached through GetZoomRect and SetZoomRect, so the animator is called only when the
 * target changes. The adornable container is created lazily and saved and loaded with the node's
 * XML properties.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{ 
    public sealed partial class ViewNode  : NodeParentNodeChildBase<ViewsNode, ViewNode, NodeBase.NodeBase>
    {
        /// <summary>
        /// Reads and writes viewState, while EndTime uses its own field.
        /// </summary>
        public DateTime StartTime
        {
            get { return viewState.startTime; }
            set
            {
                if (value == StartTime)
                    return;

                viewState.startTime = value;
                NotifyPropertyChanged(() => StartTime);
            }
        }
        public DateTime EndTime
        {
            get { return endTime; }
            set
            {
                if (value == EndTime)
                    return;

                endTime = value;
                NotifyPropertyChanged(() => EndTime);
            }
        }

        /// <summary>
        /// Opens the node's window through ShowWindowCommand with a null parameter and returns true
        /// in every case.
        /// </summary>
        protected internal override bool TreeItemDoubleClick()
        {
            ShowWindowCommand.Execute(null);

            return true;
        }

        private ReplayManager GetReplayManager()
        {
            return Model.Root.ReplayManager;
        }
    
        #region Timer

        /// <summary>
        /// The frame time lives in the lastReplayChange field, not in viewState as the timers do.
        /// </summary>
        private DateTime GetFrameTime()
        {
            return lastReplayChange;
        }

        private void SetFrameTime(DateTime frameTime)
        {
            lastReplayChange = frameTime;
        }

        private DispatcherTimer GetPlaybackTimer()
        {
            return viewState.playbackTimer;
        }

        private void SetPlaybackTimer(DispatcherTimer timer)
        {
            viewState.playbackTimer = timer;
        }

        #endregion

        #region Replay Mode
       
        public string LiveReplayText
        {
            get { return viewState.livereplaytxt; }
            set
            {
                if (value == LiveReplayText)
                    return;

                viewState.livereplaytxt = value;
                NotifyPropertyChanged(() => LiveReplayText);
            }
        }

        public DateTime ReplayTime
        {
            get { return viewState.LastReplayTime; }
            // Unlike the other setters, this one raises no change notification and has no equality
            // check.
            set { viewState.LastReplayTime = value; }
        }

        public string ReplayTimeText
        {
            get { return replayTimeText; }
            set
            {
                if (value == ReplayTimeText)
                    return;

                replayTimeText = value;
                NotifyPropertyChanged(() => ReplayTimeText);
            }
        }

        /// <summary>
        /// Does nothing until both the window container and the zoom animator have been assigned.
        /// </summary>
        private void UpdateReplayView(object sender, EventArgs e)
        {
            if (WindowAdornableContainer == null)
                return;

            if (WindowZoomAnimator == null)
                return;

            // Live mode starts the replay timer here. The check at the end stops it again unless
            // AutoReplayMode is on and no camera is active, so after a live-mode call it is left
            // running only in that case.
            if (ReplayMode == false && GetReplayTimer().IsEnabled == false)
                GetReplayTimer().Start();

            // This is a deferred query, so each Any, Min and Max below runs CameraIsActive again
            // over CameraViewControls.
            var activeControls = CameraViewControls.Where(c => CameraIsActive(c));

            // Replay that was entered automatically ends once any camera is active. Replay with
            // ReplayModeFromAutomatic false stays on here.
            if (ReplayModeFromAutomatic && activeControls.Any() && ReplayMode)
            {
                ReplayMode = false;
                ReplayModeFromAutomatic = false;
            }

            if (ReplayMode)
            {
                // With auto zoom off or playback paused, the view is unzoomed.
                if (ReplayAutoZoom == false || ReplayPaused)
                    ResetZoom();
                else
                {
                    var replayControls = CamerasViewControls.Where(c => IsReplayNearby(c));
                    if (replayControls.Any())
                    {
                        // The zoom target is the bounding box of all nearby controls. For example,
                        // spans 10 to 50 and 30 to 90 give left 10, right 90 and width 80.
                        var left = replayControls.Min(c => GetAdornableLeft(c));
                        var right = replayControls.Max(c => GetAdornableRight(c));
                        var top = replayControls.Min(c => GetAdornableTop(c));
                        var bottom = replayControls.Max(c => GetAdornableBottom(c));
                        var rect = new Rect(left, top, right - left, bottom - top);

                        // Rect equality compares all four values, so an unchanged target starts no
                        // new animation.
                        if (rect != GetZoomRect())
                        {
                            WindowZoomAnimator.ZoomTo(left, top, right - left, bottom - top);
                            SetZoomRect(rect);
                        }
                    }
                    else ResetZoom();
                }
            }
            else
            {
                if (AutoZoom == false)
                    ResetZoom();
                else if (activeControls.Any())
                {
                    // Live mode measures with the control bounds rather than the adornable bounds
                    // used in replay.
                    var left = activeControls.Min(c => GetControlLeft(c));
                    var right = activeControls.Max(c => GetControlRight(c));
                    var top = activeControls.Min(c => GetControlTop(c));
                    var bottom = activeControls.Max(c => GetControlBottom(c));
                    var rect = new Rect(left, top, right - left, bottom - top);

                    if (rect != GetZoomRect())
                    {
                        WindowZoomAnimator.ZoomTo(left, top, right - left, bottom - top);
                        SetZoomRect(rect);
                    }
                }
                else ResetZoom();
            }

            // Runs in both modes, so replay mode can stop the timer here too.
            if (AutoReplayMode == false || activeControls.Any())
                GetReplayTimer().Stop();
        }

        public bool ReplayModeFromAutomatic
        {
            get { return viewState.replayModeFromAutomatic; }
            private set { viewState.replayModeFromAutomatic = value; }
        }

        private DispatcherTimer GetViewUpdateTimer()
        {
            return viewState.viewUpdateTimer;
        }

        private void SetViewUpdateTimer(DispatcherTimer timer)
        {
            viewState.viewUpdateTimer = timer;
        }

        #endregion

        #region Zoom

        /// <summary>
        /// A zero rectangle marks the unzoomed state. Repeated calls return early, so Reset runs
        /// only once until a zoom is set again.
        /// </summary>
        private void ResetZoom()
        {
            var rect = new Rect(0, 0, 0, 0);
            if (rect == GetZoomRect())
                return;

            SetZoomRect(rect);
            WindowZoomAnimator.Reset();
        }

        private Rect GetZoomRect()
        {
            return viewState.zoomRect;
        }

        private void SetZoomRect(Rect rect)
        {
            viewState.zoomRect = rect;
        }

        public ObservableCollection<MenuItem> WindowMenuItems
        {
            // Created on first access, so the getter never returns null.
            get { return windowMenuItems ?? (windowMenuItems = new ObservableCollection<MenuItem>()); }
        }
        public ZoomAnimator WindowZoomAnimator 
        {
            get { return zoomAnimator; }
            set
            {
                if (value == WindowZoomAnimator)
                    return;

                zoomAnimator = value;
                NotifyPropertyChanged(() => WindowZoomAnimator);
            }
        }
        public AdornableContainer WindowAdornableContainer 
        {
            get { return windowAdornableContainer; }
            set
            {
                if (value == WindowAdornableContainer)
                    return;

                windowAdornableContainer = value;
                NotifyPropertyChanged(() => WindowAdornableContainer);
            }
        }

        public AdornableContainer AdornableContainer
        {
            // Created on first access with Modified and stored in viewState, so every later access
            // gets the same instance.
            get { return viewState.adornableContainer ?? (viewState.adornableContainer = new AdornableContainer(Modified)); }
        }

        protected override void SaveProperties(XElement propertiesElement)
        {
            // Base properties are written first, then the container writes into the same element.
            // LoadProperties reads them back in the same order.
            base.SaveProperties(propertiesElement);

            AdornableContainer.SaveTo(propertiesElement);
        }

        protected override void LoadProperties(XElement propertiesElement)
        {
            base.LoadProperties(propertiesElement);

            AdornableContainer.LoadFrom(propertiesElement);
        }

        #endregion
    }
}
