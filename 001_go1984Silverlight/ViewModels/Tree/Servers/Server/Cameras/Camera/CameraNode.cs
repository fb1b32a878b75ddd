/*
 * Keeps the view-model state for one camera in the server tree. Most values live in a shared
 * CameraNodeState object, and the public properties read and write it; the notifying setters raise
 * change events only when the new value differs. The constructor fills that state with defaults,
 * builds the context menu, loads the model's NoImageStream snapshot and starts two dispatcher
 * timers. One fades MotionOpacity every 20 ms and the other publishes the frame count as FPS text
 * every second. Recorded scenes go into both the flat Scenes list and the month and day child
 * nodes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using weldavia.SL.Controls;
using System;
using go1984Silverlight.ViewModels.Tree.Views;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode>
    {
        private double aspectRatio;
        private bool canManualIris;
        private bool canPan;
        private bool canTilt;
        private bool canSliderZoom;
        private bool canPreset;
        private bool diagonalMoveEnabled;
        private bool canStop;
        private bool focusValueDisplayed;
        private bool irisValueDisplayed;
        private bool clickPtEnabled;
        private string preset1Text;
        private string preset2Text;
        private string preset3Text;
        private string preset6Text;
        private string preset7Text;
        private string preset8Text;
        private string preset9Text;
        private string preset10Text;
        private string preset11Text;
        private string preset14Text;
        private string preset15Text;
        private string preset16Text;
        private bool activeFlag;
        private int webIndex;
        private bool isMotionMode;
        private string motionTimeText;
        private Stream imageStream;
        private string fpsText;
        private WriteableBitmap fullBitmapValue;
        private RemanentProperty<bool> clientPtzPinnedProperty;
        private RemanentProperty<bool> clientRecordingPtzPinnedProperty;
        private NodeDelegateCommand ptzLeftUpCommand;
        private NodeDelegateCommand ptzRightUpCommand;
        private NodeDelegateCommand ptzLeftCommand;
        private NodeDelegateCommand ptzRightCommand;
        private NodeDelegateCommand ptzRightDownCommand;
        private NodeDelegateCommand zoomOutCommand;
        private PtzCommandSentHandler ptzCommandSentHandler;
        private NodeDelegateCommand preset1Command;
        private DelegateCommand preset3Command;
        private NodeDelegateCommand preset4Command;
        private DelegateCommand preset5Command;
        private NodeDelegateCommand preset6Command;
        private NodeDelegateCommand preset8Command;
        private NodeDelegateCommand preset9Command;
        private NodeDelegateCommand preset12Command;
        private NodeDelegateCommand preset14Command;
        private NodeDelegateCommand preset16Command;
        private bool suppressDimm;
        private List<string> frameLog;
        private DispatcherTimer fpsTimer;
        private DispatcherTimer motionTimer;
        private bool showsRecordingThumbs;
        private bool isExiting;
        private ViewsNodeControl.CameraNodeState controlState;

        #region FPS
        /// <summary>
        /// Runs once a second. The count from GetFrameCount becomes the FPS text and is then reset,
        /// so the figure shows frames for the past second only; 12 frames counted shows "12".
        /// Without the reset the number would keep growing across ticks.
        /// </summary>
        void OnFpsTick(object sender, EventArgs e)
        {
            FPS = GetFrameCount().ToString();
            SetFrameCount(0);
        }

        protected DispatcherTimer FPSTimer
        {
            get { return fpsTimer; }
            set { fpsTimer = value; }
        }
        #endregion FPS

        #region Id

        /// <summary>
        /// Reading passes straight through to the base. The override only skips the base setter
        /// when the value is unchanged.
        /// </summary>
        public override string Id
        {
            get
            {
                return base.Id;
            }
            protected internal set
            {
                if (base.Id != value)
                {
                    base.Id = value;
                }
            }
        }

        #endregion Id

        #region CustomTreeItemControlType

        protected internal override Type CustomTreeItemControlType
        {
            get { return typeof(CameraTreeItem); }
        }

        #endregion CustomTreeItemControlType

        public CameraNode()
            : base(false, false, false, false, false, false)
        {
            // The state object must exist before any property below is touched, since they all
            // read and write it.
            controlState = new ViewsNodeControl.CameraNodeState();
            controlState.Scenes = new List<Scene>();
            controlState.MotionOpacity = 1;
            motionTimeText = string.Empty;
            controlState.MotionDateTime = DateTime.Now;
            controlState.LiveImageTimeString = string.Empty;
            controlState.LastUpdated = DateTime.Now;

            ImageSource = ImageResources.GetImage("CamIcon");
            // The aspectRatio field starts at 0, so this first call always stores 4/3 and
            // notifies.
            SetAspectRatio(100.0 / 75.0);

            ZoomAnimator = new ZoomAnimator();
            CanBeOverlapped = true;
            // The collection must be assigned before AddToMenuItems adds the two stretch commands
            // into it. SaveImageCommand is passed a null collection instead.
            StretchMenuItems = new ObservableCollection<MenuItem>();
            AddToMenuItems(StretchUniformCommand, StretchMenuItems);
            AddToMenuItems(StretchUniformToFillCommand, StretchMenuItems);
            AddToMenuItems(SaveImageCommand, null);

            isMotionMode = true;

            LoadSnapshotAsync(go1984Silverlight.ViewModels.Model.NoImageStream, false);

            // At 0.01 per 20 ms tick, opacity falls from 1 by about 0.5 per second until it
            // reaches the dimming floor, provided the timer fires on time.
            var t = new DispatcherTimer();
            t.Interval = TimeSpan.FromMilliseconds(20);
            SetMotionTimer(t);
            GetMotionTimer().Tick += new EventHandler(ApplyMotionDimming);
            GetMotionTimer().Start();

            // The one-second interval is what lets OnFpsTick read its count as frames per second.
            FPSTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            FPSTimer.Tick += OnFpsTick;
            FPSTimer.Start();
        }

        #region Fps

        public event FpsHandler Fps;

        /// <summary>
        /// Raises Fps only when a handler is attached, which avoids a null invocation.
        /// </summary>
        internal void OnFpsUpdate(FpsEventArgs e)
        {
            if (Fps != null)
                Fps.Invoke(this, e);
        }

        #endregion Fps

        #region Refresh

        /// <summary>
        /// The base refresh runs first, then the scene list is reloaded.
        /// </summary>
        internal override void Refresh()
        {
            base.Refresh();
            RefreshScenesAsync();
        }

        #endregion Refresh

        #region ReplayAvailable

        public bool ReplayAvailable
        {
            get
            {
                return controlState.ReplayAvailable;
            }
            set
            {
                if (value != ReplayAvailable)
                {
                    controlState.ReplayAvailable = value;
                    NotifyPropertyChanged("ReplayAvailable");
                }
            }
        }

        #endregion ReplayAvailable

        #region ReplayManager

        public ReplayManager ReplayManager
        {
            get
            {
                return Model.Root.ReplayManager;
            }
        }

        #endregion

        /// <summary>
        /// Math.Max keeps the opacity from dropping below the root's DimmValue. With DimmValue 0.3
        /// and opacity 0.305, the result is 0.3, not 0.295. While SuppressDimm is true the opacity
        /// holds still.
        /// </summary>
        void ApplyMotionDimming(object sender, EventArgs e)
        {
            if (SuppressDimm == false)
            {
                MotionOpacity = Math.Max(Model.Root.DimmValue, MotionOpacity - 0.01);
            }
        }

        private DispatcherTimer GetMotionTimer()
        {
            return motionTimer;
        }

        private void SetMotionTimer(DispatcherTimer value)
        {
            motionTimer = value;
        }

        /// <summary>
        /// Two MasterParent hops lead from this camera through its cameras node to the owning
        /// server.
        /// </summary>
        public ServerNode Server
        {
            get
            {
                return MasterParent.MasterParent;
            }
        }

        #region StretchMenuItems

        /// <summary>
        /// The setter raises no notification; it is assigned only in the constructor.
        /// </summary>
        public ObservableCollection<MenuItem> StretchMenuItems
        {
            get
            {
                return controlState.ContextMenuItems;
            }
            private set
            {
                controlState.ContextMenuItems = value;
            }
        }

        #endregion

        #region ZoomAnimator

        public ZoomAnimator ZoomAnimator
        {
            get
            {
                return controlState.Animator;
            }
            set
            {
                if (value != ZoomAnimator)
                {
                    controlState.Animator = value;
                    NotifyPropertyChanged("ZoomAnimator");
                }
            }
        }

        #endregion

        #region RecordingThumbWidthRemanentProperty

        /// <summary>
        /// Created lazily on first access with a default of 240. The lambda clamps every new value
        /// to 80..800, so 1000 becomes 800 and 50 becomes 80. The change callback fires both width
        /// and height notifications.
        /// </summary>
        public RemanentProperty<int> RecordingThumbWidthRemanentProperty
        {
            get
            {
                if (controlState.RecordingThumbWidth == null)
                {
                    controlState.RecordingThumbWidth = new RemanentProperty<int>(this, "RecordingThumbWidth", 240, true, 0, false, (int x, int y) => Math.Min(800, Math.Max(80, y)), OnRecordingThumbWidthChanged, true);
                }
                return controlState.RecordingThumbWidth;
            }
        }

        /// <summary>
        /// Height is derived from width, so bindings to both must be told when the width changes.
        /// </summary>
        private void OnRecordingThumbWidthChanged(int p, int value)
        {
            NotifyPropertyChanged("RecordingThumbWidth");
            NotifyPropertyChanged("RecordingThumbHeight");
        }

        #endregion

        #region RecordingThumbWidth
        /// <summary>
        /// Goes through the remanent property, so the clamp also applies to values written here.
        /// </summary>
        public int RecordingThumbWidth
        {
            get
            {
                return RecordingThumbWidthRemanentProperty.Value;
            }
            set
            {
                RecordingThumbWidthRemanentProperty.Value = value;
            }
        }

        #endregion

        #region AspectRatio

        private double GetAspectRatio()
        {
            return aspectRatio;
        }

        /// <summary>
        /// The Math.Abs(...) &gt; 0 check is an exact inequality test. RecordingThumbHeight is
        /// notified too because it divides by this ratio.
        /// </summary>
        private void SetAspectRatio(double value)
        {
            if (Math.Abs(value - GetAspectRatio()) > 0)
            {
                aspectRatio = value;
                NotifyPropertyChanged("AspectRatio");
                NotifyPropertyChanged("RecordingThumbHeight");
            }
        }

        #endregion

        #region RecordingThumbHeight
        /// <summary>
        /// Derived rather than stored: width divided by aspect ratio, converted to int. With the
        /// defaults, 240 / (4/3) gives 180.
        /// </summary>
        public int RecordingThumbHeight
        {
            get
            {
                return Convert.ToInt32(RecordingThumbWidth / GetAspectRatio());
            }
        }
        #endregion

        #region ScenesLoaded
        private bool GetScenesLoaded()
        {
            return controlState.ScenesLoaded;
        }

        /// <summary>
        /// Unlike the public properties, this setter raises no change notification.
        /// </summary>
        private void SetScenesLoaded(bool value)
        {
            controlState.ScenesLoaded = value;
        }

        #endregion

        #region ModelBitmap

        /// <summary>
        /// Compares by reference, so assigning the same bitmap object again raises no notification.
        /// </summary>
        public WriteableBitmap ModelBitmap
        {
            get
            {
                return controlState.Thumbnail;
            }
            set
            {
                if (value != ModelBitmap)
                {
                    controlState.Thumbnail = value;
                    NotifyPropertyChanged("ModelBitmap");
                }
            }
        }

        #endregion

        #region Scenes

        /// <summary>
        /// The list is created in the constructor and only exposed here. Callers add to it through
        /// AddScene and InsertScene, not a setter.
        /// </summary>
        public List<Scene> Scenes
        {
            get
            {
                return controlState.Scenes;
            }
        }

        #endregion

        #region AddScene

        /// <summary>
        /// Finds or creates the month and day for the scene's date, then appends the scene to the
        /// end of both the flat list and that day. Unlike InsertScene, it does not refresh the
        /// month. The Scene receives the negation of isArchive.
        /// </summary>
        void AddScene(DateTime weekItemDateTime, DateTime itemDate, int eventCount, bool isArchive)
        {
            MonthNode parentMonth;
            DayNode parentDay;
            Scene item;
            parentMonth = GetOrCreateMonth(weekItemDateTime);
            parentDay = parentMonth.FindOrAddDay(weekItemDateTime);
            item = new Scene(this, weekItemDateTime, itemDate, eventCount, !isArchive);

            Scenes.Add(item);
            parentDay.AddScene(item);
        }

        /// <summary>
        /// Inserts at index 0 in both the flat list and the day, so the new scene comes first. It
        /// then refreshes the month node and returns the created scene to the caller.
        /// </summary>
        Scene InsertScene(DateTime weekItemDateTime, DateTime itemDate, int eventCount, bool isArchive)
        {
            MonthNode parentMonth;
            DayNode parentDay;
            Scene item;
            parentMonth = GetOrCreateMonth(weekItemDateTime);
            parentDay = parentMonth.FindOrAddDay(weekItemDateTime);
            item = new Scene(this, weekItemDateTime, itemDate, eventCount, !isArchive);

            Scenes.Insert(0, item);
            parentDay.InsertScene(item);
            parentMonth.DoRefresh();

            return item;
        }

        #endregion

        #region FirstScene

        /// <summary>
        /// Returns null when no scenes have been added yet.
        /// </summary>
        private Scene GetFirstScene()
        {
            return System.Linq.Enumerable.FirstOrDefault(Scenes);
        }

        #endregion

        #region ImageUrl

        /// <summary>
        /// The server builds the request from a "camera=" query that uses this node's Text.
        /// </summary>
        private string GetImageUrl()
        {
            return Server.BuildRequestUrl("camera=" + Text);
        }

        #endregion

        #region CanManualFocus

        /// <summary>
        /// Stored in the shared state; it notifies only on an actual change.
        /// </summary>
        public bool CanManualFocus
        {
            get
            {
                return controlState.CanManualFocus;
            }
            set
            {
                if (value != CanManualFocus)
                {
                    controlState.CanManualFocus = value;
                    NotifyPropertyChanged("CanManualFocus");
                }
            }
        }

        #endregion

        #region IsPtz
        /// <summary>
        /// Same pattern as CanManualFocus: the value lives in the shared state and notification
        /// fires only when it differs.
        /// </summary>
        public bool IsPtz
        {
            get
            {
                return controlState.IsPtz;
            }
            set
            {
                if (value != IsPtz)
                {
                    controlState.IsPtz = value;
                    NotifyPropertyChanged("IsPtz");
                }
            }
        }

        #endregion

    }
}
