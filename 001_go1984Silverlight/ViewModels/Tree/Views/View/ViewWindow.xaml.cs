/*
 * A Silverlight control that displays a view node, which it also uses as its data context, and
 * plays storyboards in response to the node's replay events. The constructor loads the XAML,
 * starts the fade-in and replay storyboards, and subscribes to the node and storyboard events. Two
 * flags decide whether the transition storyboard may start: one stays set while the replay
 * storyboard runs, the other while the transition runs. Mouse handlers switch the node's replay
 * mode on, off or to its opposite.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree.Views.View {
	public sealed class ViewWindow : UserControl {

		internal Storyboard TransitionStoryboard;
		internal Storyboard ReplayStoryboard;
		internal Grid RootGrid;
		internal Image PreviewImage;
		internal ZoomGrid ZoomContainer;
		internal FadeInTemplatedControl CameraSelector;
		internal Grid ControlsGrid;
		internal CompositeTransform ContentTransform;
		internal Storyboard FadeInStoryboard;
		internal TextBlock TitleText;
		internal TextBlock TimeText;
		internal TextBlock StatusText;
		internal Grid OverlayGrid;
		internal CompositeTransform FpsTransform;
		internal LogoControl Logo;
		internal TextBlock InfoText;
		internal CompositeTransform ZoomTransform;
		internal FadeInTemplatedControl FadeInControl;
		bool _contentLoaded;

		ViewNode _viewNode;
		public ViewNode ViewNode { get { return _viewNode; } private set {_viewNode = value;}}
		public ViewWindow(ViewNode viewNode) {
			ViewNode = viewNode;
			DataContext = ViewNode;
			// This must run before any storyboard is used, because it fills the storyboard fields
			// through FindName; until then they are null.
			InitializeComponent();
			if (CameraSelector != null && CameraSelector.CollapsedTimer != null)
				CameraSelector.CollapsedTimer.Start();
			FadeInStoryboard.Begin(); ReplayStoryboard.Begin();
			// ReplayStoryboard has just begun, so transitions stay blocked until its Completed
			// handler clears this flag.
			_zoomChanged = true;
			ReplayStoryboard.Completed += ScrubberStoryboardCompleted;
			ViewNode.ReplayModeChanged += ViewNodeReplayModeChanged;
			ViewNode.ReplayTimeBigChange += ViewNodeReplayTimeBigChange;
			TransitionStoryboard.Completed += EndpointChangedCompleted;
		}
		/// <summary>
		/// Set while ReplayStoryboard plays.
		/// </summary>
		bool _zoomChanged;
		private void ScrubberStoryboardCompleted(object sender, EventArgs e) {
			_zoomChanged = false;
		}
		/// <summary>
		/// Set while TransitionStoryboard plays, so that several big time changes in a row start
		/// only one transition.
		/// </summary>
		bool _replayTimeChanged;
		private void EndpointChangedCompleted(object sender, EventArgs e) {
			_replayTimeChanged = false;
		}
		private void ViewNodeReplayTimeBigChange(object sender, ViewNode.ReplayTimeBigChangeEventArgs e) {
			AdjustScrubberTimeline(e.NewReplayTime);
		}
		/// <summary>
		/// newReplayTime is not read here; the method only starts the transition when neither flag
		/// is set.
		/// </summary>
		private void AdjustScrubberTimeline(DateTime newReplayTime) {
			if (_replayTimeChanged || _zoomChanged) return;
			_replayTimeChanged = true;
			TransitionStoryboard.Begin();
		}
		private void ViewNodeReplayModeChanged(object sender, ViewNode.ReplayModeChangedEventArgs e) {
			// Restarting the replay storyboard sets the block first, so the AdjustScrubberTimeline
			// call below returns at once in this case.
			if (ViewNode.ReplayModeFromAutomatic) {
				_zoomChanged = true;
				ReplayStoryboard.Begin();
			}
			if (ViewNode.ReplayMode)
				AdjustScrubberTimeline(ViewNode.ReplayTime);
		}
		private void ChangeToReplayMode(object sender, MouseEventArgs e) {
			ViewNode.ReplayMode = true;
		}
		private void LeaveReplayMode(object sender, System.Windows.Input.MouseEventArgs e) {
			// While replay is paused, moving the mouse out keeps replay mode on.
			if (!ViewNode.ReplayPaused)
				ViewNode.ReplayMode = false;
		}
		private void ToggleReplayMode(object sender, MouseButtonEventArgs e) {
			ViewNode.ReplayMode = !ViewNode.ReplayMode;
		}
		public void InitializeComponent() {
			if (_contentLoaded) return;
			_contentLoaded = true;
			global::System.Windows.Application.LoadComponent(this, new global::System.Uri("/go1984Silverlight;component/ViewModels/Tree/Views/View/ViewWindow.xaml", global::System.UriKind.Relative));
			TransitionStoryboard = (Storyboard)FindName("TransitionStoryboard");
			ReplayStoryboard = (Storyboard)FindName("ReplayStoryboard");
			RootGrid = (Grid)FindName("RootGrid");
			PreviewImage = (Image)FindName("PreviewImage");
			ZoomContainer = (ZoomGrid)FindName("ZoomContainer");
			CameraSelector = (FadeInTemplatedControl)FindName("CameraSelector");
			ControlsGrid = (Grid)FindName("ControlsGrid");
			ContentTransform = (CompositeTransform)FindName("ContentTransform");
			FadeInStoryboard = (Storyboard)FindName("FadeInStoryboard");
			TitleText = (TextBlock)FindName("TitleText");
			TimeText = (TextBlock)FindName("TimeText");
			StatusText = (TextBlock)FindName("StatusText");
			OverlayGrid = (Grid)FindName("OverlayGrid");
			FpsTransform = (CompositeTransform)FindName("FpsTransform");
			Logo = (LogoControl)FindName("Logo");
			InfoText = (TextBlock)FindName("InfoText");
			ZoomTransform = (CompositeTransform)FindName("ZoomTransform");
			FadeInControl = (FadeInTemplatedControl)FindName("FadeInControl");
		}

		[System.Security.SecuritySafeCritical]
		internal static object FindNamedElement<T0, T1>(T0 element, T1 name, char key1, int key2) where T0 : FrameworkElement
		{
			return (key1 ^ key2) == 20 ? element.FindName(name as string) : null;
		}
	}
}
