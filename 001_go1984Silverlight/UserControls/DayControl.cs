/*
 * Draws one day of a camera's scenes as two path shapes inside LayoutGrid and reports which scene
 * the mouse is over. Changing DayDate or CameraNode calls Refresh, which picks the camera's scenes
 * that start inside that day, rebuilds the bar and overlay paths from them, and tints weekends.
 * Refresh also subscribes to each listed scene's NotifyInfoReceived, so the drawing follows scene
 * updates. Mouse movement maps the horizontal position to a time and sets the highlighted scene,
 * which switches highlighting and raises SceneHovered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using weldavia.Core;
using weldavia.SL.Controls;

namespace go1984Silverlight.UserControls
{
	public sealed partial class DayControl : UserControl
	{
		/// <summary>
		/// Scenes currently drawn; Refresh replaces its contents and keeps the NotifyInfoReceived
		/// subscriptions in step with it.
		/// </summary>
		private readonly List<Scene> m_scenes = new List<Scene>();

		private MonthNode.RefreshEventArgs.SceneHolder m_heightlightedScene = new MonthNode.RefreshEventArgs.SceneHolder();

		public DayControl()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty DayDateProperty = DependencyProperty.Register
			( nameof( DayDate ), typeof( DateTime? ), typeof( DayControl )
			, new PropertyMetadata( null, OnDayDateChanged )
			);
		public DateTime? DayDate
		{
			private get => ( DateTime? ) GetValue( DayDateProperty );
			set => SetValue( DayDateProperty, value );
		}

		private static void OnDayDateChanged( DependencyObject e, DependencyPropertyChangedEventArgs args )
			=> ( e as DayControl )?.Refresh();

		public static readonly DependencyProperty CameraNodeProperty = DependencyProperty.Register
			( nameof( CameraNode ), typeof( CameraNode ), typeof( DayControl )
			, new PropertyMetadata( OnCameraNodeChanged )
			);
		public CameraNode CameraNode
		{
			private get => ( CameraNode ) GetValue( CameraNodeProperty );
			set => SetValue( CameraNodeProperty, value );
		}

		private static void OnCameraNodeChanged( DependencyObject e, DependencyPropertyChangedEventArgs args )
			=> ( e as DayControl )?.Refresh();

		public delegate void SceneHoveredHandler( object sender, SceneHoveredEventArgs e );
		public sealed class SceneHoveredEventArgs : EventArgs
		{
			public Scene Scene
			{
				get => m_scene.Scene;
				private set => m_scene.Scene = value;
			}
			private MonthNode.RefreshEventArgs.SceneHolder m_scene = new MonthNode.RefreshEventArgs.SceneHolder();

			public SceneHoveredEventArgs( Scene scene )
				=> Scene = scene;
		}

		public event SceneHoveredHandler SceneHovered;

		private void OnSceneHovered( SceneHoveredEventArgs e )
			=> SceneHovered?.Invoke( this, e );

		/// <summary>
		/// Setting the same scene does nothing; otherwise the old scene is unhighlighted, the new
		/// one highlighted, and SceneHovered is raised even when the new value is null, as on mouse
		/// leave.
		/// </summary>
		private Scene hightlightedScene
		{
			get => m_heightlightedScene.Scene;
			set
			{
				if ( m_heightlightedScene.Scene != value )
				{
					if ( m_heightlightedScene.Scene != null )
						m_heightlightedScene.Scene.Unhighlight();
					m_heightlightedScene.Scene = value;
					if ( m_heightlightedScene.Scene != null )
						m_heightlightedScene.Scene.Highlight();
					OnSceneHovered( new SceneHoveredEventArgs( hightlightedScene ) );
				}
			}
		}

		private void Control_MouseMove( object sender, MouseEventArgs e )
		{
			var position = e.GetPosition( LayoutGrid );
			if ( !( DayDate is DateTime dayDate ) )
				return;

			// The pointer's share of the grid width becomes a share of the day, e.g. X at half of
			// ActualWidth gives dayDate plus 12 hours.
			var date = dayDate.AddDays( position.X / LayoutGrid.ActualWidth );
			// Scenes with a duration count as covering at least 15 minutes so short ones can still
			// be hit; a 2-minute scene starting at 10:00 matches up to 10:15. The first match in
			// list order wins.
			var scene = m_scenes.Where( h => h.Duration.HasValue
				&& h.StartTime <= date
				&& h.StartTime.Add( TimeSpan.FromTicks( Math.Max( h.Duration.Value.Ticks, TimeSpan.FromMinutes( 15 ).Ticks ) ) ) >= date ).FirstOrDefault();

			if ( scene == null )
			{
				// Fallback that also covers scenes without a duration: any scene starting at most
				// 15 minutes before the pointer time.
				scene = m_scenes.Where( h => h.StartTime <= date && h.StartTime.Add( TimeSpan.FromMinutes( 15 ) ) >= date ).FirstOrDefault();
			}

			hightlightedScene = scene;
		}

		private void Control_MouseLeave( object sender, MouseEventArgs e )
		{
			hightlightedScene = null;
		}

		public void Refresh()
		{
			// Without a camera the display is left as it was; without a date the grid is hidden.
			if ( CameraNode == null )
				return;
			if ( DayDate == null )
			{
				LayoutGrid.Visibility = Visibility.Collapsed;
				return;
			}
			LayoutGrid.Visibility = Visibility.Visible;

			// Both bounds are strict, so a scene starting exactly at midnight of DayDate is left
			// out. The query is deferred and runs in AddRange, after the old list is cleared.
			var dayScenes = CameraNode.Scenes.Where( s => s.StartTime > DayDate && s.StartTime < DayDate.Value.AddDays( 1 ) );
			// Handlers are detached from the old list first so dropped scenes stop triggering
			// Refresh and repeated refreshes do not stack handlers.
			foreach ( var s in m_scenes )
				if ( s.NotifyInfoReceived != null )
					s.NotifyInfoReceived -= Refresh;
			m_scenes.Clear();
			m_scenes.AddRange( dayScenes );

			var withoutDurationFigures = new PathFigureCollection();
			var withDurationFigures = new PathFigureCollection();

			foreach ( var s in m_scenes )
			{
				s.NotifyInfoReceived += Refresh;

				// Each scene adds its figures to one of the two collections, scaled to the grid's
				// current size.
				s.AddDurationFigures( withDurationFigures, withoutDurationFigures, LayoutGrid.ActualWidth, LayoutGrid.ActualHeight );
			}

			// An empty collection clears the path so shapes from a previous day do not remain.
			if ( withDurationFigures.Count > 0 )
			{
				var barGeometry = new PathGeometry();
				barGeometry.Figures = withDurationFigures;
				BarPath.Data = barGeometry;
			}
			else
				BarPath.Data = null;

			if ( withoutDurationFigures.Count > 0 )
			{
				var overlayGeometry = new PathGeometry();
				overlayGeometry.Figures = withoutDurationFigures;
				OverlayPath.Data = overlayGeometry;
			}
			else
				OverlayPath.Data = null;

			// Saturdays and Sundays get the theme's light colour at alpha 50 of 255 as background.
			if ( DayDate.Value.DayOfWeek == DayOfWeek.Sunday || DayDate.Value.DayOfWeek == DayOfWeek.Saturday )
			{
				Color lightColor = ThemeSystemColors.ControlLightColor;
				LayoutGrid.Background = new SolidColorBrush( Color.FromArgb( 50, lightColor.R, lightColor.G, lightColor.B ) );
			}
			else
				LayoutGrid.Background = null;
		}
	}
}
