using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    public sealed partial class ViewNode :
        NodeParentNodeChildBase<ViewsNode, ViewNode, NodeBase.NodeBase>
    {
        /// <summary>
        /// Last replay geometry assigned through ReplayGeometry, which raises a change notification
        /// only when a different value is set.
        /// </summary>
        private Geometry replayGeometry;
        private DateTime endTime;
        private string replayTimeText;
        private ObservableCollection<MenuItem> windowMenuItems;
        private ZoomAnimator zoomAnimator;
        private AdornableContainer windowAdornableContainer;
        private static Dictionary<string, Type> viewControlTypes;
        private RemanentProperty<double> heightProperty;
        private RemanentProperty<double> leftProperty;
        private RemanentProperty<double> topProperty;
        private RemanentProperty<bool> topMostProperty;
        private RemanentProperty<bool> hasBorderProperty;
        private RemanentProperty<string> backgroundImageNameProperty;
        private RemanentProperty<double> backgroundOpacityRemanent;
        private RemanentProperty<Stretch> backgroundStretchRemanent;
        private RemanentProperty<bool> allowZoomRemanent;
        private RemanentProperty<bool> clientPtzPinnedRemanent;
        private RemanentProperty<bool> zoomVisualizerVisibleRemanent;
        private RemanentProperty<bool> replayPinnedRemanent;
        private NodeDelegateCommand showWindowCommand;
        private NodeDelegateCommand closeWindowCommandField;
        private ReplayModeChangedHandler replayModeChangedHandlerField;
        private bool replayPaused;
        private RemanentProperty<double> replaySpeedRatioRemanent;
        private NodeDelegateCommand copyCommandField;
        private NodeDelegateCommand replayFasterCommandField;
        private ReplayTimeBigChangeHandler replayTimeBigChangeHandler;
        private DateTime lastReplayChange;
        private ViewWindow viewWindow;
        private Window window;

        /// <summary>
        /// Runs once, before the first use of ViewNode. It scans every type in the executing
        /// assembly, keeps those accepted by IsPropertyControlType, pairs each with its attributes,
        /// keeps the pairs matching a preset and registers the result in ViewControls. The entry's
        /// Value is used as the key and its Key as the value.
        /// </summary>
        static ViewNode()
        {
            var entries = Assembly.GetExecutingAssembly().GetTypes()
                .Where(IsPropertyControlType)
                .SelectMany(GetAttributes, CreateTypeObjectPair)
                .Where(IsPresetMatch)
                .Select(CreatePairWithPresetTag)
                .Select(ToTypeNameKeyValue);
            foreach (var entry in entries)
                ViewControls.Add(entry.Value, entry.Key);
        }

        /// <summary>
        /// Timers and the zoom animator are stored here rather than in fields of their own. The
        /// initializer runs before the constructor body, so the Get/Set timer accessors and
        /// ZoomAnimator can be used inside the constructor.
        /// </summary>
        private Tree.PlayManager.ViewState viewState = new Tree.PlayManager.ViewState();

        /// <summary>
        /// Builds the node's menus and container commands, then creates three DispatcherTimers: a
        /// 300 view-update timer started at once, a 50 playback timer and a 10-second replay timer.
        /// The last two only get Tick handlers here and are not started.
        /// </summary>
        public ViewNode() : base(false, false, true, false, false, true)
        {
            ImageSource = ImageResources.GetImage(CameraSelectorUserControl.DecodeString(4, 8L, 2147296922));
            // First() throws when ViewControls has no keys, so the static scan must register at
            // least one view control before any node is built.
            SelectedViewControl = ViewControls.Keys.First();
            AddToMenuItems(CopyCommand, null);
            // Show is inserted at position 0 and Close at position 1, so these two head the menu
            // ahead of the Copy command added just above.
            InsertToMenuItems(ShowWindowCommand, 0, null);
            InsertToMenuItems(CloseWindowCommand, 1, null);
            // Close is also placed in the window's own menu, so the same command is reachable from
            // the node and from the window.
            AddToMenuItems(CloseWindowCommand, WindowMenuItems);
            Go1984TreeItem.SetEditMode(AdornableContainer, true, 'ƪ', 509);
            EventNode.SetSnapToRaster(AdornableContainer, true, 'ė', 355);
            AdornableContainer.AddCommandToPopupMenu(AddControlCommand, AdornableContainer.ControlContextMenuItems);
            var viewUpdateTimer = new DispatcherTimer();
            viewUpdateTimer.Interval = Tree.PlayManager.ToTimeSpan(300d, 'ŷ', 'œ');
            SetViewUpdateTimer(viewUpdateTimer);
            GetViewUpdateTimer().Tick += UpdateReplayView;
            // Only this timer runs from construction; UpdateReplayView is called on every tick for
            // as long as the node exists.
            GetViewUpdateTimer().Start();
            var playbackTimer = new DispatcherTimer();
            playbackTimer.Interval = Tree.PlayManager.ToTimeSpan(50d, 'ɸ', 'ɜ');
            SetPlaybackTimer(playbackTimer);
            GetPlaybackTimer().Tick += OnTimerTickAsync;
            // The handler is attached before the first refresh of the start and end times.
            GetReplayManager().StartOrEndChanged += ReplayManagerStartOrEndChanged;
            RefreshStartTimeAndEndTimeAsync();
            var replayTimer = new DispatcherTimer();
            // Sets how long OnReplayTimerTick waits between checks for switching into replay
            // automatically.
            replayTimer.Interval = TimeSpan.FromSeconds(10);
            SetReplayTimer(replayTimer);
            GetReplayTimer().Tick += OnReplayTimerTick;
            ZoomAnimator = new ZoomAnimator();
            LiveReplayText = CameraSelectorUserControl.DecodeString(8, 11L, 2147295728);
        }

        public ZoomAnimator ZoomAnimator
        {
            get => viewState.ZoomAnimation;
            private set => viewState.ZoomAnimation = value;
        }

        /// <summary>
        /// The timer is stopped on entry, so it works one tick at a time. If replay is not allowed
        /// or auto mode is off, the method returns without restarting the timer, which ends the
        /// polling. If the node is not in replay mode and the replay manager has entries, it enters
        /// replay mode, marks the switch as automatic and stops polling. In every other case,
        /// including when replay mode is already on, it restarts the timer for another 10-second
        /// check.
        /// </summary>
        private void OnReplayTimerTick(object sender, EventArgs e)
        {
            GetReplayTimer().Stop();
            if (!AllowReplayMode) return;
            if (!AutoReplayMode) return;
            if (!ReplayMode)
            {
                if (!AllowReplayMode) return;
                if (GetReplayManager().HasReplayEntries())
                {
                    ReplayModeFromAutomatic = true;
                    ReplayMode = true;
                    return;
                }
            }
            GetReplayTimer().Start();
        }

        private DispatcherTimer GetReplayTimer() => viewState.ReplayTimer;

        private void SetReplayTimer(DispatcherTimer x) => viewState.ReplayTimer = x;

        /// <summary>
        /// Returns an empty sequence until a window container exists. Otherwise it keeps camera
        /// adorners, drops those with no camera and orders the rest by web index. The query is
        /// lazy, so each enumeration reflects the container's current controls.
        /// </summary>
        public IEnumerable<CameraViewControl> CamerasViewControls
        {
            get
            {
                if (WindowAdornableContainer == null) return Enumerable.Empty<CameraViewControl>();
                return WindowAdornableContainer.AdornableControls
                    .Where(IsCameraAdorner)
                    .Select(CreateAdornerCameraPair)
                    .Where(HasCamera)
                    .OrderBy(GetWebIndex)
                    .Select(GetCameraView);
            }
        }

        /// <summary>
        /// Built on CamerasViewControls, so it keeps the same web-index order and is empty when no
        /// window container exists.
        /// </summary>
        public IEnumerable<CameraNode> Cameras =>
            CamerasViewControls.Select(GetCamera);

        public Geometry ReplayGeometry
        {
            get => replayGeometry;
            set
            {
                // Assigning the current value again returns early, so bindings are not notified
                // when nothing changed.
                if (value == ReplayGeometry) return;
                replayGeometry = value;
                NotifyPropertyChanged(ServersNode.DecodeString(2002152491, typeof(ConnectedState), 7));
            }
        }
    }
}
