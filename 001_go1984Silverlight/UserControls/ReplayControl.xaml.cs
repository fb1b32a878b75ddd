/*
 * Implements a timeline scrubber that maps pointer positions over a track to times between
 * StartTime and EndTime and moves marker transforms to match. Changes to StartTime or EndTime
 * reformat their text and recompute the hovered time, and changes to CurrentTime reposition the
 * current-time markers. Moving the pointer stores a ratio of the track width, clamps it to a time
 * and moves the hover markers. A left press captures the mouse and commits the hovered time at
 * once. While the button stays down, a 100 ms one-shot timer commits the hovered time into
 * CurrentTime at most once per interval.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.NodeBase;
using weldavia.Core;

namespace go1984Silverlight.UserControls
{
    public sealed partial class ReplayControl : UserControl, INotifiable, INotifyPropertyChanged
    {
        /// <summary>
        /// Each DateTime property routes its change callback to an instance update method, so
        /// setting it from code or a binding refreshes the derived text and marker positions.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(DateTime), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnStartTimeProperty)));

        public static readonly DependencyProperty StartTimeTextProperty = DependencyProperty.Register("StartTimeText", typeof(string), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnStartTimeTextProperty)));

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register("EndTime", typeof(DateTime), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnEndTimeProperty)));

        public static readonly DependencyProperty EndTimeTextProperty = DependencyProperty.Register("EndTimeText", typeof(string), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnEndTimeTextProperty)));

        public static readonly DependencyProperty CurrentTimeProperty = DependencyProperty.Register("CurrentTime", typeof(DateTime), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnCurrentTimeProperty)));

        public static readonly DependencyProperty CurrentTimeTextProperty = DependencyProperty.Register("CurrentTimeText", typeof(string), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnCurrentTimeTextProperty)));

        public static readonly DependencyProperty MouseTimeTextProperty = DependencyProperty.Register("MouseTimeText", typeof(string), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnMouseTimeTextProperty)));

        DateTime mouseTime;
        double mouseRatio;
        public static readonly DependencyProperty IsMouseDownProperty = DependencyProperty.Register("IsMouseDown", typeof(bool), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnIsMouseDownProperty)));

        bool isMouseEntered;
        public static readonly DependencyProperty PathDataProperty = DependencyProperty.Register(nameof(PathData), typeof(Geometry), typeof(ReplayControl), new PropertyMetadata(new PropertyChangedCallback(OnPathDataProperty)));

        bool isMouseCaptured;

        public ReplayControl()
        {
            InitializeComponent();
            // Setting StartTime runs UpdateStartTime while EndTime still holds its default, so
            // StringFormat sees different dates at that point. The text assignments below reformat
            // all three once the range is complete.
            StartTime = DateTime.Now;
            EndTime = StartTime.AddMinutes(30d);
            CurrentTime = StartTime.AddMinutes(15d);
            StartTimeText = StartTime.ToString(StringFormat);
            EndTimeText = EndTime.ToString(StringFormat);
            CurrentTimeText = CurrentTime.ToString(StringFormat);
            // In a design tool the control stops here, so no DataContext, capture, timer or
            // capture handler is set up.
            if (DesignerProperties.IsInDesignTool == true) return;
            // Makes this control the binding source for the layout, so XAML can bind to its own
            // properties such as IsMouseEntered and the time texts.
            rootDock.DataContext = this;
            IsMouseCaptured = CaptureMouse();
            Timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100d) };
            // The timer is started only by MouseMove while the button is down, and OnTimerTick
            // stops it again.
            Timer.Tick += OnTimerTick;
            // If timelineGrid loses capture by any route, the pressed and captured flags are
            // cleared so a drag cannot stay active.
            timelineGrid.LostMouseCapture += OnGridForEventsLostMouseCapture;
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var pch = PropertyChanged;
            if (pch != null)
            {
                pch(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnTimerTick(object sender, EventArgs e)
        {
            // Commits the last hovered time as the current time. Stopping makes the timer
            // one-shot, so a continuous drag updates CurrentTime at most once every 100 ms instead
            // of on every move.
            CurrentTime = MouseTime;
            Timer.Stop();
        }

        DispatcherTimer Timer { get; set; }

        public DateTime StartTime
        {
            get
            {
                return (DateTime)GetValue(StartTimeProperty);
            }
            set { SetValue(StartTimeProperty, value); }
        }

        static void OnStartTimeProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var replayControl = d as ReplayControl;
            if (replayControl != null)
            {
                replayControl.UpdateStartTime();
            }
        }

        void UpdateStartTime()
        {
            // StringFormat depends on both ends of the range. Only this text and the mouse text
            // are reformatted here, and EndTimeText and CurrentTimeText keep their format until
            // their own values change.
            StartTimeText = StartTime.ToString(StringFormat);
            UpdateMouseTimeText();
        }

        public string StartTimeText
        {
            get
            {
                return (string)GetValue(StartTimeTextProperty);
            }
            set { SetValue(StartTimeTextProperty, value); }
        }

        static void OnStartTimeTextProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public DateTime EndTime
        {
            get
            {
                return (DateTime)GetValue(EndTimeProperty);
            }
            set { SetValue(EndTimeProperty, value); }
        }

        static void OnEndTimeProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var replayControl = d as ReplayControl;
            if (replayControl != null)
            {
                replayControl.UpdateEndTime();
            }
        }

        void UpdateEndTime()
        {
            EndTimeText = EndTime.ToString(StringFormat);
            UpdateMouseTimeText();
        }

        public string EndTimeText
        {
            get
            {
                return (string)GetValue(EndTimeTextProperty);
            }
            set { SetValue(EndTimeTextProperty, value); }
        }

        static void OnEndTimeTextProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public DateTime CurrentTime
        {
            get
            {
                return (DateTime)GetValue(CurrentTimeProperty);
            }
            set { SetValue(CurrentTimeProperty, value); }
        }

        static void OnCurrentTimeProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var replayControl = d as ReplayControl;
            if (replayControl != null)
            {
                replayControl.UpdateCurrentTime();
            }
        }

        void UpdateCurrentTime()
        {
            CurrentTimeText = CurrentTime.ToString(StringFormat);
            // Converts CurrentTime to a fraction of the range. For example, 10:00 to 10:30 with
            // current 10:15 gives 0.5. A 200-wide markerGrid then puts the start marker at 100,
            // and a 60-wide label shifts left by 30 so it stays within the right edge. A zero or
            // negative range skips the division and leaves the markers where they were.
            TimeSpan fullTimeSpan = EndTime - StartTime;
            if (fullTimeSpan.TotalMilliseconds > 0d)
            {
                TimeSpan currentTimeSpan = CurrentTime - StartTime;
                double value = currentTimeSpan.TotalMilliseconds / fullTimeSpan.TotalMilliseconds;
                startMarkerTransform.X = markerGrid.ActualWidth * value;
                endMarkerTransform.X = -endMarkerLabel.ActualWidth * value;
            }
        }

        public string CurrentTimeText
        {
            get
            {
                return (string)GetValue(CurrentTimeTextProperty);
            }
            set { SetValue(CurrentTimeTextProperty, value); }
        }

        static void OnCurrentTimeTextProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public string MouseTimeText
        {
            get
            {
                return (string)GetValue(MouseTimeTextProperty);
            }
            set { SetValue(MouseTimeTextProperty, value); }
        }

        static void OnMouseTimeTextProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        DateTime MouseTime
        {
            get { return mouseTime; }
            set { mouseTime = value; }
        }

        void UpdateMouseTimeText()
        {
            // MouseRatio can fall outside 0..1 when the captured pointer leaves the track. For
            // example, a ratio of 1.2 over 30 minutes gives 36 minutes, which is clamped to
            // EndTime.
            TimeSpan calcTimeSpan = EndTime - StartTime;
            DateTime timeAtMouse = StartTime.AddMilliseconds(calcTimeSpan.TotalMilliseconds * MouseRatio);
            if (timeAtMouse < StartTime)
            {
                timeAtMouse = StartTime;
            }
            if (timeAtMouse > EndTime)
            {
                timeAtMouse = EndTime;
            }
            MouseTime = timeAtMouse;
            MouseTimeText = MouseTime.ToString(StringFormat);
            // The hover markers use the clamped time, so the fraction here stays within 0..1 even
            // when the raw ratio did not. The label moves left in proportion, like the
            // current-time markers.
            TimeSpan fullTimeSpan = EndTime - StartTime;
            if (fullTimeSpan.TotalMilliseconds > 0d)
            {
                TimeSpan slidingTimeSpan = MouseTime - StartTime;
                double next = slidingTimeSpan.TotalMilliseconds / fullTimeSpan.TotalMilliseconds;
                leftTransform.X = trackGrid.ActualWidth * next;
                rightTransform.X = -trackLabel.ActualWidth * next;
            }
        }

        string StringFormat
        {
            get
            {
                // Picks one format when start and end fall on the same calendar date and another
                // when they span dates. Every time text in the control uses it.
                if (StartTime.Date == EndTime.Date)
                {
                    return NodeDelegateCommand.DecodeString(6, null, null, 1542340051);
                }
                return NotOOBPage.DecodeString(1578374971, 3L, 3);
            }
        }

        public TimeSpan TimeSpan
        {
            get
            {
                // Negative when EndTime precedes StartTime.
                return EndTime - StartTime;
            }
        }

        void _GridForEvents_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is taken relative to trackGrid, so the ratio is 0 at its left edge and
            // 1 at its right edge. Captured moves can produce values outside that range.
            Point point = e.GetPosition(trackGrid);
            MouseRatio = point.X / trackGrid.ActualWidth;
            if (IsMouseDown)
            {
                // The timer is not restarted while already running, so moves within the 100 ms
                // window do not push back the pending commit.
                if (!Timer.IsEnabled)
                {
                    Timer.Start();
                }
            }
            // Hover markers and text follow the pointer on every move, whether or not the button
            // is pressed.
            UpdateMouseTimeText();
        }

        double MouseRatio
        {
            get { return mouseRatio; }
            set
            {
                if (mouseRatio != value)
                {
                    mouseRatio = value;
                }
            }
        }

        public bool IsMouseCaptured
        {
            get
            {
                return isMouseCaptured;
            }
            set
            {
                // Holds the result of the last CaptureMouse call, not a live query of the capture
                // state.
                isMouseCaptured = value;
            }
        }

        public bool IsMouseDown
        {
            get
            {
                return (bool)GetValue(IsMouseDownProperty);
            }
            set { SetValue(IsMouseDownProperty, value); }
        }

        static void OnIsMouseDownProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        void _GridForEvents_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing timelineGrid keeps move and button-up events arriving after the pointer
            // leaves the grid.
            IsMouseCaptured = timelineGrid.CaptureMouse();
            IsMouseDown = true;
            // A click commits the hovered time immediately, without waiting for the timer. Marking
            // the event handled stops it from bubbling to parent elements.
            CurrentTime = MouseTime;
            e.Handled = true;
        }

        void _GridForEvents_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsMouseDown = false;
            // State is reset only when a capture was recorded. IsMouseDown has already been
            // cleared in either case.
            if (IsMouseCaptured)
            {
                ResetMouseState();
            }
            e.Handled = true;
        }

        void OnGridForEventsLostMouseCapture(object sender, MouseEventArgs e)
        {
            ResetMouseState();
        }

        void ResetMouseState()
        {
            IsMouseDown = false;
            IsMouseCaptured = false;
        }

        public bool IsMouseEntered
        {
            get
            {
                return isMouseEntered;
            }
            set
            {
                // PropertyChanged is raised only on an actual change. This is a plain property
                // rather than a dependency property, so bindings see it only through
                // INotifyPropertyChanged with the DataContext set in the constructor.
                if (value != IsMouseEntered)
                {
                    isMouseEntered = value;
                    NotifyPropertyChanged(nameof(IsMouseEntered));
                }
            }
        }

        void OnGridForEventsMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseEntered = true;
        }

        void OnGridForEventsMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseEntered = false;
        }

        public Geometry PathData
        {
            get
            {
                return (Geometry)GetValue(PathDataProperty);
            }
            set { SetValue(PathDataProperty, value); }
        }

        /// <summary>
        /// PathData only stores the geometry for bindings, and its callback does nothing.
        /// </summary>
        static void OnPathDataProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
