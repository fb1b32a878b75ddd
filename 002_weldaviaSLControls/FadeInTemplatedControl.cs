/*
 * A content control that sits against one edge and slides its content in and out. Hovering over
 * the edge strip (the Interface part) for Delay milliseconds moves it to "ExpandedState", and
 * leaving the content area starts a timer that returns it to "StartState" unless it is pinned,
 * being resized, or MenuIsOpen is set. OnApplyTemplate looks up the named template parts, finds
 * the storyboards for both states and then sets DispatcherTimerRendering, which the layout and
 * per-frame methods check before they touch any part. A per-frame rendering handler keeps
 * ExpandMargin and a small sine offset in step with Dock and the current size, and a grid splitter
 * drag resizes the parent ContentControl within its min and max bounds. Dock, Pull, HasSplitter,
 * Pinned and Delay are dependency properties whose change callbacks push their values into the
 * template parts or timers.
 */
using System;
using System.ComponentModel;
using weldavia.SL.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace weldavia.SL.Controls
{

	/// <summary>
	/// Represents a FadeInTemplatedControl
	/// </summary>
	public class FadeInTemplatedControl 
	    : ContentControl
	{
        #region constructors and destructors

        /// <summary>
        /// Represents the constructor of <see cref="FadeInTemplatedControl" />
        /// </summary>
        public FadeInTemplatedControl()
        {
            // Ties the control to its default style, whose template must supply the named parts
            // that OnApplyTemplate looks up.
            DefaultStyleKey = typeof(FadeInTemplatedControl);

            // The timers must exist before Delay is set below, because setting Delay runs
            // DelayPropertyChanged, which writes both timers' intervals.
            CollapsedTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            CollapsedTimer.Tick += CollapsedTimerTick;

            ExpandTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
            ExpandTimer.Tick += ExpandTimerTick;

            // Setting Pull here also runs its change callback, but ApplyPull returns at once
            // because DispatcherTimerRendering is still false until the template is applied.
            Delay = 200;
            Pull = 20;
            // OnApplyTemplate never calls GoToState itself, so after templating the first move to
            // StartState comes from the CollapsedTimer that it starts.
            VisualStateManager.GoToState(this,"StartState",true);

            SizeChanged += OnSizeChanged;

            // In a design tool the per-frame and data-context handlers are never attached, so the
            // designer shows a still control.
            if (DesignerProperties.IsInDesignTool) return;

            // The per-frame handler is attached on Loaded and removed on Unloaded, so the static
            // Rendering event stops calling it once the control leaves the tree.
            Loaded += (s, e) => CompositionTarget.Rendering += KnightRider;
            Unloaded += (s, e) => CompositionTarget.Rendering -= KnightRider;
            DataContextChanged += OnDataContextChanged;

        }

        /// <summary>
        /// Each property is registered with only a change callback, so its default is its type's
        /// default: 0 for Delay, 0.0 for Pull, false for the flags, a zero Thickness and the zero
        /// value of Dock.
        /// </summary>
        static FadeInTemplatedControl()
        {
            DelayProperty = DependencyProperty.Register("Delay", typeof(int), typeof(FadeInTemplatedControl), new PropertyMetadata(DelayPropertyChanged));
            DockProperty = DependencyProperty.Register("Dock", typeof(Dock), typeof(FadeInTemplatedControl), new PropertyMetadata(DockPropertyChanged));
            PullProperty = DependencyProperty.Register("Pull", typeof(double), typeof(FadeInTemplatedControl), new PropertyMetadata(PullPropertyChanged));
            PinnedProperty = DependencyProperty.Register("Pinned", typeof(bool), typeof(FadeInTemplatedControl), new PropertyMetadata(PinnedPropertyChanged));
            HasSplitterProperty = DependencyProperty.Register("HasSplitter", typeof(bool), typeof(FadeInTemplatedControl), new PropertyMetadata(HasSplitterPropertyChanged));
            ExpandMarginProperty = DependencyProperty.Register("ExpandMargin", typeof(Thickness), typeof(FadeInTemplatedControl), new PropertyMetadata(ExpandMarginPropertyChanged));
            OverlappedProperty = DependencyProperty.Register("Overlapped", typeof(bool), typeof(FadeInTemplatedControl), new PropertyMetadata(OverlappedPropertyChanged));
            MenuIsOpenProperty = DependencyProperty.Register("MenuIsOpen", typeof(bool), typeof(FadeInTemplatedControl), new PropertyMetadata(MenuIsOpenPropertyChanged));
		}

        #endregion

        #region properties

        /// <summary>
        /// A new data context makes the splitter rectangle fully opaque again and schedules a
        /// collapse after Delay. The guard skips this before the template is applied, while
        /// Splitter is still null.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!DispatcherTimerRendering)
            {
                return;
            }

            Splitter.Opacity = 1.0;
            CollapsedTimer.Start();
        }

        /// <summary>
        /// KnightRiderValue
        /// </summary>
        public double KnightRiderValue { get; set; }
		/// <summary>
		/// KnightRider
		/// </summary>
		private void KnightRider(object sender, EventArgs e)
        {
            // Runs once for every rendered frame. It does nothing until OnApplyTemplate has set
            // the flag, because it reads CompositeTransform, Overlap and Splitter.
            if (!DispatcherTimerRendering) return;
            // When Overlapped is true the margin is zeroed here and stays zero, because each dock
            // case below sets it only when Overlapped is false.
            if (Overlapped)
            {
                ExpandMargin = new Thickness(0, 0, 0, 0);
            }
            // A collapsed control clears its margin and skips the rest of the frame's work,
            // including the offset and the splitter fade.
            if (Visibility == Visibility.Collapsed)
            {
                ExpandMargin = new Thickness(0, 0, 0, 0);
                return;
            }
            // Steps by 0.5 each frame and wraps once past 2π: after 12 frames it is 6.0, and the
            // 13th frame gives 6.5, which resets it to 0.
            KnightRiderValue += 0.5;
            if (KnightRiderValue > 6.283185307179586)
            {
                KnightRiderValue = 0.0;
            }
            // Gives one full sine cycle every 3 seconds of wall-clock time. At 0.75 s past a
            // multiple of 3 s the phase is π/2 and the sine is 1, and at 1.5 s it is 0, so the
            // offset stays within ±1 unit.
            double phase = DateTime.Now.TimeOfDay.TotalSeconds / 3.0 * System.Math.PI * 2.0;
            // The margin follows Overlap's offset along the docked axis. For Left with ActualWidth
            // 200, Overlap.X = -200 (fully slid out) gives a margin of 0, -100 gives 100, and 0
            // gives 200. Right subtracts instead, because its collapse moves Overlap.X to
            // +ActualWidth. The sine offset moves the control along its edge, not across it.
            switch (Dock)
            {
                case Dock.Left:
                    if (!Overlapped)
                    {
                        ExpandMargin = new Thickness(ActualWidth + Overlap.X, 0, 0, 0);
                    }
                    CompositeTransform.TranslateX = 0.0;
                    CompositeTransform.TranslateY = System.Math.Sin(phase);
                    break;
                case Dock.Top:
                    if (!Overlapped)
                    {
                        ExpandMargin = new Thickness(0, ActualHeight + Overlap.Y, 0, 0);
                    }
                    CompositeTransform.TranslateY = 0.0;
                    CompositeTransform.TranslateX = System.Math.Sin(phase);
                    break;
                case Dock.Right:
                    if (!Overlapped)
                    {
                        ExpandMargin = new Thickness(0, 0, ActualWidth - Overlap.X, 0);
                    }
                    CompositeTransform.TranslateX = 0.0;
                    CompositeTransform.TranslateY = System.Math.Sin(phase);
                    break;
                case Dock.Bottom:
                    if (!Overlapped)
                    {
                        ExpandMargin = new Thickness(0, 0, 0, ActualHeight - Overlap.Y);
                    }
                    CompositeTransform.TranslateY = 0.0;
                    CompositeTransform.TranslateX = System.Math.Sin(phase);
                    break;
                // Any Dock value outside the four named cases throws here on every frame.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Fades the splitter by 0.001 per frame and clamps at 0, so from 1.0 it reaches 0
            // after 1000 frames. OnDataContextChanged restores it to 1.
            Splitter.Opacity = Math.Max(0, Splitter.Opacity - 0.001);
        }

        #endregion

        #region fields
        /// <summary>
        /// Delay
        /// </summary>
        public static readonly DependencyProperty DelayProperty;
        /// <summary>
        /// Dock
        /// </summary>
        public static readonly DependencyProperty DockProperty;
        /// <summary>
        /// Pull
        /// </summary>
        public static readonly DependencyProperty PullProperty;
        /// <summary>
        /// Pinned
        /// </summary>
        public static readonly DependencyProperty PinnedProperty;
        /// <summary>
        /// HasSplitter
        /// </summary>
        public static readonly DependencyProperty HasSplitterProperty;
        /// <summary>
        /// ExpandMargin
        /// </summary>
        public static readonly DependencyProperty ExpandMarginProperty;
        /// <summary>
        /// Overlapped
        /// </summary>
        public static readonly DependencyProperty OverlappedProperty;
        
        /// <summary>
        /// MenuIsOpen
        /// </summary>
        public static readonly DependencyProperty MenuIsOpenProperty;
		/// <summary>
        /// IsResizing
        /// </summary>
        private bool IsResizing { get; set; }
        /// <summary>
		/// StartWidth
		/// </summary>
		private double StartWidth { get; set; }
        /// <summary>
		/// StartHeight
		/// </summary>
		private double StartHeight { get; set; }
		/// <summary>
		/// StartPoint
		/// </summary>
		private System.Windows.Point StartPoint { get; set; }
		/// <summary>
		/// CurrentPoint
		/// </summary>
		private System.Windows.Point CurrentPoint { get; set; }
        /// <summary>
		/// GridSplitter
		/// </summary>
		private GridSplitter GridSplitter { get; set; }
        /// <summary>
		/// DoubleAnimationCollapsing
		/// </summary>
		private DoubleAnimation DoubleAnimationCollapsing { get; set; }
        /// <summary>
		/// DoubleAnimationCollapsed
		/// </summary>
		private DoubleAnimation DoubleAnimationCollapsed { get; set; }
		/// <summary>
        /// SplitterGrid
        /// </summary>
        private Grid SplitterGrid { get; set; }
		/// <summary>
		/// PinCheckBox
		/// </summary>
		private CheckBox PinCheckBox { get; set; }
		
        /// <summary>
        /// Animating
        /// </summary>
        private Grid Animating { get; set; }
        
        /// <summary>
        /// DispatcherTimerRendering
        /// </summary>
        private bool DispatcherTimerRendering { get; set; }
		
        /// <summary>
        /// Overlap
        /// </summary>
        private TranslateTransform Overlap { get; set; }
        /// <summary>
		/// MoveIn
		/// </summary>
		private Storyboard MoveIn { get; set; }
        /// <summary>
		/// Splitter
		/// </summary>
		private Rectangle Splitter { get; set; }
        /// <summary>
		/// MoveOut
		/// </summary>
		private Storyboard MoveOut { get; set; }
        /// <summary>
        /// Interface
        /// </summary>
        private Grid Interface { get; set; }
        /// <summary>
        /// ContentGrid
        /// </summary>
        private Grid ContentGrid { get; set; }
        /// <summary>
        /// CompositeTransform
        /// </summary>
        private CompositeTransform CompositeTransform { get; set; }
        /// <summary>
        /// ExpandTimer
        /// </summary>
        private DispatcherTimer ExpandTimer { get; set; }
        /// <summary>
        /// CollapsedTimer
        /// </summary>
        public DispatcherTimer CollapsedTimer { get; internal set; }
        /// <summary>
        /// Delay
        /// </summary>
        public int Delay
        {
            get { return (int) this.GetValue(DelayProperty); }
            set { this.SetValue(DelayProperty, value); }
        }
        
        /// <summary>
        /// Dock
        /// </summary>
        public Dock Dock
        {
            get { return (Dock) this.GetValue(DockProperty); }
            set { this.SetValue(DockProperty, value); }
        }
        
        /// <summary>
        /// Pull
        /// </summary>
        public double Pull
        {
            get { return (double) this.GetValue(PullProperty); }
            set { this.SetValue(PullProperty, value); }
        }
        /// <summary>
        /// Pinned
        /// </summary>
        public bool Pinned
        {
            get { return (bool) this.GetValue(PinnedProperty); }
            set { this.SetValue(PinnedProperty, value); }
        }

        /// <summary>
        /// HasSplitter
        /// </summary>
        public bool HasSplitter
        {
            get { return (bool) this.GetValue(HasSplitterProperty); }
            set { this.SetValue(HasSplitterProperty, value); }
        }

        /// <summary>
        /// ExpandMargin
        /// </summary>
        public Thickness ExpandMargin
        {
            get { return (Thickness) this.GetValue(ExpandMarginProperty); }
            set { this.SetValue(ExpandMarginProperty, value); }
        }
        
        /// <summary>
        /// Overlapped
        /// </summary>
        public bool Overlapped
        {
            get { return (bool) this.GetValue(OverlappedProperty); }
            set { this.SetValue(OverlappedProperty, value); }
        }

        /// <summary>
        /// MenuIsOpen
        /// </summary>
        public bool MenuIsOpen
        {
            get { return (bool) this.GetValue(MenuIsOpenProperty); }
            set { this.SetValue(MenuIsOpenProperty, value); }
        }
		/// <summary>
        /// SuppressCollapse
        /// </summary>
        public bool SuppressCollapse { get; set; }

		#endregion

        #region methods
		/// <summary>
		/// Both timers share one interval. With Delay = 500 the pointer must rest on the edge strip
		/// for half a second before the control expands, and collapse comes half a second after the
		/// pointer leaves the content. Senders of any other type are ignored.
		/// </summary>
		private static void DelayPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
            if(!(sender is FadeInTemplatedControl))
            {
                return;
            }
            (sender as FadeInTemplatedControl).CollapsedTimer.Interval = TimeSpan.FromMilliseconds((sender as FadeInTemplatedControl).Delay);
            (sender as FadeInTemplatedControl).ExpandTimer.Interval = TimeSpan.FromMilliseconds((sender as FadeInTemplatedControl).Delay);
        }
		
		/// <summary>
		/// Pull is reapplied after Dock because its value means Width for Left/Right and Height for
		/// Top/Bottom, so a dock change can move it to the other dimension.
		/// </summary>
		private static void DockPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
            if(!(sender is FadeInTemplatedControl ))
            {
                return;
            }
            (sender as FadeInTemplatedControl).ApplyDock((sender as FadeInTemplatedControl).Dock);
            (sender as FadeInTemplatedControl).ApplyPull((sender as FadeInTemplatedControl).Pull);
        }

        private static void PullPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
            if(!(sender is FadeInTemplatedControl ))
            {
                return;
            }
            (sender as FadeInTemplatedControl).ApplyPull((sender as FadeInTemplatedControl).Pull);
        }

        /// <summary>
        /// Only a change to true acts: it starts the expand timer, so pinning expands after Delay.
        /// Unpinning collapses nothing at once; the next CollapsedTimer tick will then be free to
        /// collapse.
        /// </summary>
        private static void PinnedPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
            if(!(sender is FadeInTemplatedControl ))
            {
                return;
            }
            if (!(sender as FadeInTemplatedControl).Pinned) return;
            (sender as FadeInTemplatedControl).ExpandTimer.Start();
        }
		
        /// <summary>
        /// Forwards the new value to ApplyHasSplitter, which does nothing until the template has
        /// been applied.
        /// </summary>
        private static void HasSplitterPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
            if(!(sender is FadeInTemplatedControl ))
            {
                return;
            }
            (sender as FadeInTemplatedControl).ApplyHasSplitter((sender as FadeInTemplatedControl).HasSplitter);
        }

        private static void ExpandMarginPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
        }
		
        private static void OverlappedPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
        }
		
        private static void MenuIsOpenPropertyChanged(DependencyObject sender,DependencyPropertyChangedEventArgs e)
        {
        }
        
  		/// <summary>
  		/// Aligns the control and the Interface part to the docked edge and stretches them along
  		/// it. The GridSplitter goes on the opposite side, so it lies on the inner edge. Before the
  		/// template is applied, Interface and GridSplitter are null, hence the guard.
  		/// </summary>
  		private void ApplyDock(Dock dock)
        {
            if (!DispatcherTimerRendering) return;
            switch (dock)
            {
                case Dock.Left:
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Stretch;
                    HorizontalContentAlignment = HorizontalAlignment.Center;
                    VerticalContentAlignment = VerticalAlignment.Stretch;
                    Interface.HorizontalAlignment = HorizontalAlignment.Left;
                    Interface.VerticalAlignment = VerticalAlignment.Stretch;
                    GridSplitter.HorizontalAlignment = HorizontalAlignment.Right;
                    GridSplitter.VerticalAlignment = VerticalAlignment.Stretch;
                    DockPanel.SetDock(GridSplitter, Dock.Right);
                    return;
                case Dock.Top:
                    HorizontalAlignment = HorizontalAlignment.Stretch;
                    VerticalAlignment = VerticalAlignment.Top;
                    HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    VerticalContentAlignment = VerticalAlignment.Center;
                    Interface.HorizontalAlignment = HorizontalAlignment.Stretch;
                    Interface.VerticalAlignment = VerticalAlignment.Top;
                    GridSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                    GridSplitter.VerticalAlignment = VerticalAlignment.Bottom;
                    DockPanel.SetDock(GridSplitter, Dock.Bottom);
                    return;
                case Dock.Right:
                    HorizontalAlignment = HorizontalAlignment.Right;
                    VerticalAlignment = VerticalAlignment.Stretch;
                    HorizontalContentAlignment = HorizontalAlignment.Center;
                    VerticalContentAlignment = VerticalAlignment.Stretch;
                    Interface.HorizontalAlignment = HorizontalAlignment.Right;
                    Interface.VerticalAlignment = VerticalAlignment.Stretch;
                    GridSplitter.HorizontalAlignment = HorizontalAlignment.Left;
                    GridSplitter.VerticalAlignment = VerticalAlignment.Stretch;
                    DockPanel.SetDock(GridSplitter, Dock.Left);
                    return;
                case Dock.Bottom:
                    HorizontalAlignment = HorizontalAlignment.Stretch;
                    VerticalAlignment = VerticalAlignment.Bottom;
                    HorizontalContentAlignment = HorizontalAlignment.Stretch;
                    VerticalContentAlignment = VerticalAlignment.Center;
                    Interface.HorizontalAlignment = HorizontalAlignment.Stretch;
                    Interface.VerticalAlignment = VerticalAlignment.Bottom;
                    GridSplitter.HorizontalAlignment = HorizontalAlignment.Stretch;
                    GridSplitter.VerticalAlignment = VerticalAlignment.Top;
                    DockPanel.SetDock(GridSplitter, Dock.Top);
                    return;
            }
            // Reached only for a Dock value that none of the four cases return on.
            throw new ArgumentOutOfRangeException();
        }
  		/// <summary>
  		/// Pull sets the thickness of the edge strip across the docked axis, and NaN leaves the
  		/// other dimension on auto. For example, Dock Left with Pull 20 gives an Interface 20 units
  		/// wide and sized by layout in height.
  		/// </summary>
  		private void ApplyPull(double pull)
        {
            if (!DispatcherTimerRendering) return;
            switch (Dock)
            {
                case Dock.Left:
                    Interface.Width = pull;
                    Interface.Height = double.NaN;
                    return;
                case Dock.Top:
                    Interface.Width = double.NaN;
                    Interface.Height = pull;
                    return;
                case Dock.Right:
                    Interface.Width = pull;
                    Interface.Height = double.NaN;
                    return;
                case Dock.Bottom:
                    Interface.Width = double.NaN;
                    Interface.Height = pull;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
        }

  		/// <summary>
  		/// Collapsed takes the splitter out of layout and hit testing, so no resize drag can begin.
  		/// </summary>
  		private void ApplyHasSplitter(bool hasSplitter)
        {
            if (!DispatcherTimerRendering) return;
            GridSplitter.Visibility = hasSplitter ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// GetStoryboard
        /// </summary>
        private static Storyboard GetStoryboard(FrameworkElement element, string groupName, string stateName)
        {
            // Returns the storyboard of the first state named stateName inside a group named
            // groupName. It returns null for a null element, when no group or state matches, or
            // when the matching state has no storyboard, so callers must check the result.
            if (element == null)
            {
                return null;
            }
            // The groups are read from the element passed in, so the caller must pass the template
            // element that declares them; OnApplyTemplate passes SplitterGrid.
            foreach (VisualStateGroup group in VisualStateManager.GetVisualStateGroups(element))
            {
                if (group.Name != groupName)
                {
                    continue;
                }
                foreach (VisualState state in group.States)
                {
                    if (state.Name == stateName)
                    {
                        return state.Storyboard;
                    }
                }
            }
            return null;
        }

		#endregion

        #region event handler
		/// <summary>
		/// OnApplyTemplate
		/// </summary>
		public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The lookups use 'as', so a missing or wrongly typed part gives null rather than an
            // exception.
            SplitterGrid = (this.GetTemplateChild("SplitterGrid") as Grid);
            PinCheckBox = (this.GetTemplateChild("PinCheckBox") as CheckBox);
            GridSplitter = (this.GetTemplateChild("GridSplitter") as GridSplitter);
            Animating = (this.GetTemplateChild("Animating") as Grid);
            if (Animating != null)
            {
                // KnightRider reads this transform's X and Y every frame to size ExpandMargin, so
                // Animating's RenderTransform must be a TranslateTransform for Overlap to be set.
                Overlap = Animating.RenderTransform as TranslateTransform;
            }
			if (GridSplitter != null)
			{
			    // Resizing is done by these handlers using mouse capture; GridSplitter's own drag
			    // behaviour is not relied on here.
			    GridSplitter.IsHitTestVisible = true;
				GridSplitter.MouseLeftButtonDown += GridSplitterOnMouseLeftButtonDown;
				GridSplitter.MouseLeftButtonUp += GridSplitterOnMouseLeftButtonUp;
				GridSplitter.MouseMove += GridSplitterOnMouseMove;
				GridSplitter.LostMouseCapture += GridSplitterOnLostMouseCapture;
			}
            Interface = (this.GetTemplateChild("Interface") as Grid);
            CompositeTransform = (this.GetTemplateChild("CompositeTransform") as CompositeTransform);
            Splitter = (this.GetTemplateChild("Splitter") as Rectangle);
            if (Interface != null)
            {
                Interface.MouseEnter += InterfaceOnMouseEnter;
                Interface.MouseLeave += InterfaceOnMouseLeave;
            }
            ContentGrid = (this.GetTemplateChild("ContentGrid") as Grid);
            if (ContentGrid != null)
            {
                ContentGrid.MouseEnter += ContentGridOnMouseEnter;
                ContentGrid.MouseLeave += ContentGridOnMouseLeave;
            }
            // ContentGrid takes hits only after the expand storyboard completes and stops taking
            // them after the collapse storyboard completes, so slid-out content does not catch
            // clicks.
            MoveIn = GetStoryboard(SplitterGrid, "DockStates", "ExpandedState");
            MoveOut = GetStoryboard(SplitterGrid, "DockStates", "StartState");
            if (MoveIn != null)
            {
                MoveIn.Completed += MoveInOnCompleted;
            }
            if (MoveOut != null)
            {
                MoveOut.Completed += MoveOutOnCompleted;
                // Scans the collapse storyboard for two double animations matched by target name
                // and property path. The one moving Animating along X becomes
                // DoubleAnimationCollapsing, and the one moving ContentGrid along Y becomes
                // DoubleAnimationCollapsed. If several match, the last one found wins.
                foreach (var timeline in MoveOut.Children)
                {
                    var animation = timeline as DoubleAnimation;
                    if (animation == null)
                    {
                        continue;
                    }
                    // The paths are compared as exact strings, so the template must write them
                    // with the same text as PropertyPathX and PropertyPathY.
                    if (Storyboard.GetTargetName(animation) == "Animating" && Storyboard.GetTargetProperty(animation).Path == PropertyPathX)
                    {
                        DoubleAnimationCollapsing = animation;
                    }
                    if (Storyboard.GetTargetName(animation) == "ContentGrid" && Storyboard.GetTargetProperty(animation).Path == PropertyPathY)
                    {
                        DoubleAnimationCollapsed = animation;
                    }
                }
            }
            // Set only after every part lookup, so the guarded methods that now start running
            // always find the parts already assigned.
            DispatcherTimerRendering = true;
            ApplyHasSplitter(HasSplitter);
            // The two-way binding keeps PinCheckBox.IsChecked and Pinned in step, so ticking the
            // box sets Pinned and runs PinnedPropertyChanged.
            var pinnedBinding = new Binding("Pinned") { Source = this, Mode = BindingMode.TwoWay};
            BindingOperations.SetBinding(PinCheckBox, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, pinnedBinding);
            // Any Dock or Pull change made before templating returned early, so the current values
            // are applied here, Dock first because ApplyPull reads Dock.
            ApplyDock(Dock);
            ApplyPull(Pull);
            // A freshly templated control slides to StartState after Delay unless it is pinned or
            // the pointer has entered the content by then.
            if (!DesignerProperties.IsInDesignTool)
                CollapsedTimer.Start();
        }

	    /// <summary>
	    /// A drag starts only if mouse capture succeeds. The press point is taken relative to the
	    /// application's root visual, so the measured delta is not thrown off as the resized parent
	    /// moves the splitter. The size recorded and later changed belongs to the ContentControl
	    /// returned by GetParent, not to this control, and marking the event handled stops the
	    /// press from bubbling further.
	    /// </summary>
	    private void GridSplitterOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
	    {
	        IsResizing = GridSplitter.CaptureMouse();
            if (!IsResizing) return;
	        StartPoint = mouseButtonEventArgs.GetPosition(Application.Current.RootVisual);
	        CurrentPoint = StartPoint;
	        var parent = this.GetParent<ContentControl>();
	        if (parent != null)
	        {
	            StartWidth = parent.ActualWidth;
	            StartHeight = parent.ActualHeight;
	        }
	        mouseButtonEventArgs.Handled = true;
	    }
		
        /// <summary>
        /// GridSplitterOnMouseLeftButtonUp
        /// </summary>
		private void GridSplitterOnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release ends only a drag this control started; otherwise the event is left
            // unhandled.
            if (!IsResizing) return;
            OnGridSplitterDragCompleted();
            e.Handled = true;
        }
        
		/// <summary>
		/// GridSplitterOnMouseMove
		/// </summary>
		private void GridSplitterOnMouseMove(object sender, MouseEventArgs e)
        {
            // The pointer position is updated even when no parent is found, but then no size
            // changes.
            if (!IsResizing)
            {
                return;
            }
            CurrentPoint = e.GetPosition(Application.Current.RootVisual);
            var parent = this.GetParent<ContentControl>();
            if (parent == null)
            {
                return;
            }
            switch (Dock)
            {
                case Dock.Left:
                    // Example for Left: StartWidth 300 and a drag from x = 100 to x = 160 gives
                    // 360, clamped to [MinWidth, MaxWidth]. Right subtracts the delta instead,
                    // because dragging its inner edge leftward widens it. If MinWidth exceeds
                    // MaxWidth, MaxWidth wins.
                    parent.Width = Math.Min(Math.Max(parent.MinWidth, this.StartWidth + this.CurrentPoint.X - this.StartPoint.X), parent.MaxWidth);
                    return;
                case Dock.Top:
                    parent.Height = Math.Min(Math.Max(parent.MinHeight, this.StartHeight + this.CurrentPoint.Y - this.StartPoint.Y), parent.MaxHeight);
                    return;
                case Dock.Right:
                    parent.Width = Math.Min(Math.Max(parent.MinWidth, this.StartWidth - this.CurrentPoint.X + this.StartPoint.X), parent.MaxWidth);
                    return;
                case Dock.Bottom:
                    parent.Height = Math.Min(Math.Max(parent.MinHeight, this.StartHeight - this.CurrentPoint.Y + this.StartPoint.Y), parent.MaxHeight);
                    return;
            }
            // Reached only for a Dock value outside the four handled cases.
            throw new ArgumentOutOfRangeException();
        }
        
		/// <summary>
		/// GridSplitterOnLostMouseCapture
		/// </summary>
		private void GridSplitterOnLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Losing capture ends the drag the same way a button release does, so IsResizing
            // cannot stay set.
            OnGridSplitterDragCompleted();
        }

	    /// <summary>
	    /// OnGridSplitterDragCompleted
	    /// </summary>
        private void OnGridSplitterDragCompleted()
	    {
            // Clearing IsResizing lets CollapsedTimerTick collapse the control again. Because of
            // the guard, the double call from button release followed by lost capture is harmless.
            if (!IsResizing)
            {
                return;
            }
            IsResizing = false;
        }

        /// <summary>
        /// OnSizeChanged
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the collapse distance equal to the current size. Left and Right slide
            // Animating by the full width (for Right with width 250, To = 250), and Top and Bottom
            // slide ContentGrid by the full height. Both animations are found only in
            // OnApplyTemplate, which is why this waits for the flag.
            if (!DispatcherTimerRendering) return;
            switch (Dock)
            {
                case Dock.Left:
                    DoubleAnimationCollapsing.To = -ActualWidth;
                    DoubleAnimationCollapsed.To = 0.0;
                    return;
                case Dock.Top:
                    DoubleAnimationCollapsing.To = 0.0;
                    DoubleAnimationCollapsed.To = -ActualHeight;
                    return;
                case Dock.Right:
                    DoubleAnimationCollapsing.To = ActualWidth;
                    DoubleAnimationCollapsed.To = 0.0;
                    return;
                case Dock.Bottom:
                    DoubleAnimationCollapsing.To = 0.0;
                    DoubleAnimationCollapsed.To = ActualHeight;
                    return;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// InterfaceOnMouseEnter
        /// </summary>
        private void InterfaceOnMouseEnter(object sender, MouseEventArgs e)
        {
            // Leaving the strip before the timer ticks stops it, so passing the pointer over the
            // strip briefly never expands the control.
            ExpandTimer.Start();
        }

        /// <summary>
        /// InterfaceOnMouseLeave
        /// </summary>
        private void InterfaceOnMouseLeave(object sender, MouseEventArgs e)
        {
            ExpandTimer.Stop();
        }

        /// <summary>
        /// ContentGridOnMouseEnter
        /// </summary>
        private void ContentGridOnMouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the content cancels any pending collapse, including the one OnApplyTemplate
            // or a data-context change started.
            CollapsedTimer.Stop();
        }

        /// <summary>
        /// ContentGridOnMouseLeave
        /// </summary>
        private void ContentGridOnMouseLeave(object sender, MouseEventArgs e)
        {
            // SuppressCollapse stops only this path; data-context changes and template application
            // still start the timer.
            if (SuppressCollapse) return;
            CollapsedTimer.Start();
        }

        /// <summary>
        /// MoveInOnCompleted
        /// </summary>
        private void MoveInOnCompleted(object sender, EventArgs e)
        {
            // Content accepts input only once it has fully slid in.
            ContentGrid.IsHitTestVisible = true;
        }

        /// <summary>
        /// MoveOutOnCompleted
        /// </summary>
        private void MoveOutOnCompleted(object sender, EventArgs e)
        {
            // Content stops accepting input once it has fully slid out.
            ContentGrid.IsHitTestVisible = false;
        }

        /// <summary>
        /// ExpandTimerTick
        /// </summary>
        private void ExpandTimerTick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per hover instead of repeating every Delay.
            ExpandTimer.Stop();
            VisualStateManager.GoToState(this,"ExpandedState",true);
        }

	    /// <summary>
		/// CollapsedTimerTick
		/// </summary>
		private void CollapsedTimerTick(object sender, EventArgs e)
        {
            // The timer fires once and then checks Pinned, IsResizing and MenuIsOpen. None of
            // those early returns restarts it, so a skipped collapse waits until something starts
            // CollapsedTimer again, such as the pointer leaving the content or a data-context
            // change.
            CollapsedTimer.Stop();
			if(Pinned) return;
            if (IsResizing)
            {
                return;
            }
            if (MenuIsOpen)
            {
                return;
            }
            VisualStateManager.GoToState(this,"StartState",true);
        }
		#endregion

        #region Constants
        /// <summary>
        /// Compared as exact strings against the storyboard animations' target paths in
        /// OnApplyTemplate.
        /// </summary>
        private const string PropertyPathY = "(UIElement.RenderTransform).(TranslateTransform.Y)";
        private const string PropertyPathX = "(UIElement.RenderTransform).(TranslateTransform.X)";
        #endregion
	}
}
