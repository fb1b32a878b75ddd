/*
 * A Grid that pans and zooms itself through a ZoomAnimator, can draw a dot raster, hosts the
 * controls of an AdornableContainer, and raises Click, DoubleClick and AreaSelected. The mouse
 * handlers share their state in IsMouseDown, HasMoved, MousePosition, AreaSelectStartPosition and
 * IsAreaSelecting. A left press captures the mouse and records the start point. Moves then either
 * pan the transform or, if Ctrl on Windows or Alt on Mac was held at the press and CanAreaSelect
 * is set, stretch a gray rectangle that the release turns into AreaSelected. The wheel zooms
 * around the cursor between ZoomMin and ZoomMax, and a per-frame handler resizes the adorners and
 * raster dots against the current scale.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
	public sealed class ZoomGrid : Grid
	{
		/// <summary>
		/// Order matters here: ZoomAnimator is set before the limits so their change callbacks can
		/// pass them on, and ZoomMax goes before ZoomMin because each setter clamps against the
		/// other. ZoomMin starts at the double default 0, so ZoomMax = Max(0, 10) = 10 and then
		/// ZoomMin = Min(1, 10) = 1. Reversed, ZoomMin would become Min(1, 0) = 0.
		/// </summary>
		public ZoomGrid()
		{
			Background = new SolidColorBrush(Colors.White);

			// Assigning the animator runs its property callback, which copies the size (still 0
			// before layout) and the limits current at this point into it.
			ZoomAnimator = new ZoomAnimator();
			RenderTransform = ZoomAnimator.RenderTransformAnimated;
			ZoomMax = 10;
			ZoomMin = 1;

			SizeChanged += ZoomGrid_SizeChanged;

			// The selection rectangle is not added to Children here; IsAreaSelecting adds and
			// removes it.
			Rectangle = new Rectangle {Fill = new SolidColorBrush(Color.FromArgb(255, 200, 200, 200)), Stretch = Stretch.Fill};

			// Holds the raster path. It has hit testing turned off, so the dots never take mouse
			// input away from the grid or the adorned controls.
			Grid = new Grid { IsHitTestVisible = false, VerticalAlignment = VerticalAlignment.Top, 
				HorizontalAlignment = HorizontalAlignment.Left, Opacity = 0.7 };
			Children.Add(Grid);

			// The static Rendering event is subscribed only while the control is loaded, so it
			// does not keep hold of an unloaded grid.
			Loaded += (s, e) => CompositionTarget.Rendering += ZoomGrid_Rendering;
			Unloaded += (s, e) => CompositionTarget.Rendering -= ZoomGrid_Rendering;

			if (!DesignerProperties.IsInDesignTool)
			{
				MouseLeftButtonDown += MouseLeftButtonDownHandler;
				MouseRightButtonDown += MouseRightButtonDownHandler;
				MouseMove += OnMouseMove;
				MouseLeftButtonUp += OnMouseUp;
				// OnMouseUp was added first, so it runs before this handler, which only records
				// the event arguments.
				MouseLeftButtonUp += ZoomGrid_MouseLeftButtonUp;
				MouseWheel += OnMouseWheel;
				LostFocus += ZoomGrid_LostFocus;

				// The returned manager calls DoubleClickGlobal and ClickGlobal.
				DoubleClickManager = this.RegisterDoubleClick(DoubleClickGlobal, ClickGlobal);
			}
			AllowZoom = true;
		}

		/// <summary>
		/// Runs every frame and converts the animated scale into sizes that look the same on
		/// screen. At ScaleX 2, AdornerSize is 10 / 2 = 5, and the transform draws that as 10.
		/// </summary>
		void ZoomGrid_Rendering(object sender, EventArgs e)
		{
			if (ZoomAnimator == null)
				return;
			AdornerSize = 10/ZoomAnimator.RenderTransformAnimated.ScaleX;
			RasterScaled = 1/ZoomAnimator.RenderTransformAnimated.ScaleY;
		}

		private double _rasterScaled;
		/// <summary>
		/// The dot radius in unscaled units. Changes of 0.001 or less are ignored, which skips
		/// walking every dot on frames where the zoom has not changed. A real change resizes every
		/// EllipseGeometry in Raster.
		/// </summary>
		private double RasterScaled
		{
			get { return _rasterScaled; }
			set
			{
				if (Math.Abs(_rasterScaled - value) <= 0.001)
					return;
				_rasterScaled = value;
				if (Raster == null)
					return;
				var pathGeometries = from geometry in Raster where geometry is EllipseGeometry select geometry as EllipseGeometry;
				foreach (var geometry in pathGeometries)
					geometry.RadiusX = geometry.RadiusY = RasterScaled;
			}
		}

		#region Fields
		private DoubleClickManager _doubleClickManager;
		private bool _isAreaSelecting;
		private bool _isRightButtonCaptured;
		private MouseEventArgs _mouseMoveEventArgs;
		private Rectangle _rectangle;
		private Grid _grid;
		private GeometryCollection _raster;
		private bool _isMouseDown;
		/// <summary>
		/// Set once a press turns into a pan. ClickGlobal checks it so that a drag does not also
		/// raise Click.
		/// </summary>
		private bool _hasMoved;
		private Point _mousePosition;
		private Point _areaSelectStartPosition;

		public static readonly DependencyProperty CanAreaSelectProperty = DependencyProperty.Register("CanAreaSelect", typeof (bool), typeof (ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
			}));

		/// <summary>
		/// Switching zoom off also drops any current zoom and pan through RestoreMatrix.
		/// </summary>
		public static readonly DependencyProperty AllowZoomProperty = DependencyProperty.Register("AllowZoom", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null) return;
				if(!zoomGrid.AllowZoom) zoomGrid.RestoreMatrix();
			}));

		public static readonly DependencyProperty HasRasterProperty = DependencyProperty.Register("HasRaster", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null) return;
				zoomGrid.DrawPath();
			}));

		/// <summary>
		/// A newly assigned animator gets the grid's current size and zoom limits and becomes the
		/// RenderTransform. Setting it to null leaves the old transform in place.
		/// </summary>
		public static readonly DependencyProperty ZoomAnimatorProperty = DependencyProperty.Register("ZoomAnimator", typeof(ZoomAnimator), typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null) return;
				if (zoomGrid.ZoomAnimator == null) return;
				zoomGrid.RenderTransform = zoomGrid.ZoomAnimator.RenderTransformAnimated;
				zoomGrid.ZoomAnimator.Width = zoomGrid.ActualWidth;
				zoomGrid.ZoomAnimator.Height = zoomGrid.ActualHeight;
				zoomGrid.ZoomAnimator.ZoomMax = zoomGrid.ZoomMax;
				zoomGrid.ZoomAnimator.ZoomMin = zoomGrid.ZoomMin;
			}));

		/// <summary>
		/// Unhooks the old container and takes its controls out of Children. It then hooks the new
		/// one and inserts each control before the current last child, so that child stays on top.
		/// Finally it pushes RasterSize and SnapToRaster into the new container.
		/// </summary>
		public static readonly DependencyProperty AdornableContainerProperty = DependencyProperty.Register("AdornableContainer", typeof (AdornableContainer),
			typeof (ZoomGrid), new PropertyMetadata(delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null) return;
				if((AdornableContainer)b.OldValue != null)
				{
					((AdornableContainer) b.OldValue).Container.CollectionChanged -= zoomGrid.OnContainerCollectionChanged;
					foreach (var adornableControl in ((AdornableContainer) b.OldValue).Container)
						zoomGrid.Children.Remove(adornableControl);
				}
				if (zoomGrid.AdornableContainer == null) return;
				zoomGrid.AdornableContainer.Container.CollectionChanged += zoomGrid.OnContainerCollectionChanged;
				foreach (AdornableControl adornableControl in zoomGrid.AdornableContainer.Container)
				{
					zoomGrid.Children.Insert(zoomGrid.Children.Count - 1, adornableControl);
					adornableControl.BindToZoomGrid(zoomGrid);
				}

				zoomGrid.AdornableContainer.RasterSize = zoomGrid.RasterSize;
				zoomGrid.AdornableContainer.SnapToRaster = zoomGrid.SnapToRaster;
			}));

		/// <summary>
		/// Ignores the event details and syncs both ways instead. Container items missing from
		/// Children are inserted and bound, and AdornableControl children that the container no
		/// longer holds are removed.
		/// </summary>
		private void OnContainerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (var adornableControl in AdornableContainer.Container.Where(a => Children.IndexOf(a) == -1))
			{
				Children.Insert(Children.Count - 1, adornableControl);
				adornableControl.BindToZoomGrid(this);
			}
			// ToArray copies the matches first, because removing from Children while the query
			// still enumerates it would fail.
			var removedControls = Children.Where(a => a is AdornableControl && AdornableContainer.Container.IndexOf(a as AdornableControl) == -1)
				.Select(a => a as AdornableControl).ToArray();
			foreach (var adornableControl in removedControls)
				Children.Remove(adornableControl);
		}

		public static readonly DependencyProperty AdornerSizeProperty = DependencyProperty.Register("AdornerSize", typeof(double),
			typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
			}));

		public static readonly DependencyProperty ZoomMaxProperty = DependencyProperty.Register("ZoomMax", typeof(double), typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null) return;
				if (zoomGrid.ZoomAnimator == null) return;
				zoomGrid.ZoomAnimator.ZoomMax = zoomGrid.ZoomMax;
			}));

		/// <summary>
		/// The setter keeps ZoomMax at or above ZoomMin. A binding or a direct SetValue goes around
		/// this CLR wrapper and skips the clamp.
		/// </summary>
		public double ZoomMax
		{
			get { return (double)GetValue(ZoomMaxProperty); }
			set { SetValue(ZoomMaxProperty, Math.Max(ZoomMin, value)); }
		}

		public static readonly DependencyProperty ZoomMinProperty = DependencyProperty.Register("ZoomMin", typeof(double), typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null) return;
				if (zoomGrid.ZoomAnimator == null) return;
				zoomGrid.ZoomAnimator.ZoomMin = zoomGrid.ZoomMin;
			}));

		public double ZoomMin
		{
			get { return (double)GetValue(ZoomMinProperty); }
			// Keeps ZoomMin at or below ZoomMax: with ZoomMax 10, setting 15 stores 10.
			set { SetValue(ZoomMinProperty, Math.Min(value, ZoomMax)); }
		}

		/// <summary>
		/// A new spacing goes to the container and redraws the dots.
		/// </summary>
		public static readonly DependencyProperty RasterSizeProperty = DependencyProperty.Register("RasterSize", typeof(double),
			typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null)
				{ 
					return;
				}
				var container = zoomGrid.AdornableContainer;
				if (container != null)
					container.RasterSize = zoomGrid.RasterSize;
				zoomGrid.DrawPath();
			}));

		public double RasterSize
		{
			get { return (double)GetValue(RasterSizeProperty); }
			set { SetValue(RasterSizeProperty, value); }
		}

		/// <summary>
		/// The raster layer is only visible while snapping. HasRaster decides whether any dots are
		/// drawn at all.
		/// </summary>
		public static readonly DependencyProperty SnapToRasterProperty = DependencyProperty.Register("SnapToRaster", typeof(bool), typeof(ZoomGrid), new PropertyMetadata(
			delegate(DependencyObject a, DependencyPropertyChangedEventArgs b)
			{
				var zoomGrid = a as ZoomGrid;
				if (zoomGrid == null)
				{
					return;
				}
				if (zoomGrid.AdornableContainer != null)
					zoomGrid.AdornableContainer.SnapToRaster = zoomGrid.SnapToRaster;
				zoomGrid.Grid.Visibility = zoomGrid.SnapToRaster? Visibility.Visible:Visibility.Collapsed;
			}));

		#endregion

		public bool CanAreaSelect
		{
			get { return (bool)GetValue(CanAreaSelectProperty); }
			set { SetValue(CanAreaSelectProperty, value); }
		}

		public bool AllowZoom
		{
			get { return (bool)GetValue(AllowZoomProperty); }
			set { SetValue(AllowZoomProperty, value); }
		}

		public bool HasRaster
		{
			get { return (bool)GetValue(HasRasterProperty); }
			set { SetValue(HasRasterProperty, value); }
		}

		public ZoomAnimator ZoomAnimator
		{
			get { return (ZoomAnimator) GetValue(ZoomAnimatorProperty); }
			set { SetValue(ZoomAnimatorProperty, value); }
		}

		public AdornableContainer AdornableContainer
		{
			get { return (AdornableContainer) GetValue(AdornableContainerProperty); }
			set { SetValue(AdornableContainerProperty, value); }
		}

		private double AdornerSize
		{
			get { return (double)GetValue(AdornerSizeProperty); }
			set { SetValue(AdornerSizeProperty, value); }
		}

		public bool SnapToRaster
		{
			get { return (bool)GetValue(SnapToRasterProperty); }
			set { SetValue(SnapToRasterProperty, value); }
		}

		private DoubleClickManager DoubleClickManager
		{
			get { return _doubleClickManager; }
			set { _doubleClickManager = value; }
		}

		private MouseEventArgs LastMouseEventArgs
		{
			get { return _mouseMoveEventArgs; }
			set { _mouseMoveEventArgs = value; }
		}

		#region Grid
		private Grid Grid
		{
			get { return _grid; } 
			set { _grid = value; }
		}
		private Rectangle Rectangle 
		{
			get { return _rectangle; } 
			set { _rectangle = value; }
		}
		#endregion

		#region Raster
		internal GeometryCollection Raster
		{
			get { return _raster; }
			set { _raster = value; }
		}
		#endregion

		#region State
		/// <summary>
		/// The equality guard matters because adding the rectangle when it is already a child would
		/// throw, and removing it twice would be pointless.
		/// </summary>
		private bool IsAreaSelecting
		{
			get { return _isAreaSelecting; }
			set
			{
				if (_isAreaSelecting == value)
					return;
				_isAreaSelecting = value;
				if (value)
					Children.Add(Rectangle);
				else
					Children.Remove(Rectangle);
			}
		}

		private bool IsMouseDown
		{
			get { return _isMouseDown; }
			set { _isMouseDown = value; }
		}

		private bool IsRightButtonCaptured
		{
			get { return _isRightButtonCaptured; }
			set { _isRightButtonCaptured = value; }
		}

		private bool HasMoved
		{
			get { return _hasMoved; }
			set { _hasMoved = value; }
		}
		#endregion

		/// <summary>
		/// Clears the press flags so a lost focus does not leave a half-finished drag. Mouse
		/// capture is not released here.
		/// </summary>
		private void ZoomGrid_LostFocus(object sender, RoutedEventArgs e)
		{
			IsMouseDown = false;
			IsRightButtonCaptured = false;
		}

		/// <summary>
		/// The raster depends on the actual size, so it is rebuilt. The animator also gets the new
		/// size.
		/// </summary>
		private void ZoomGrid_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			DrawPath();
			if (ZoomAnimator == null) return;
			ZoomAnimator.Width = e.NewSize.Width;
			ZoomAnimator.Height = e.NewSize.Height;
		}

		private void MouseRightButtonDownHandler(object sender, MouseButtonEventArgs e)
		{
			LastMouseEventArgs = e;
			if (CaptureMouse())
				IsRightButtonCaptured = true;
		}

		/// <summary>
		/// A plain press clears the current selection, while a press with the modifier keeps it.
		/// Nothing more happens unless the capture succeeds. The start point has to be set before
		/// MousePosition, because the MousePosition setter computes the rectangle from it. Area
		/// selection starts only with the modifier held and CanAreaSelect set.
		/// </summary>
		private void MouseLeftButtonDownHandler(object sender, MouseButtonEventArgs e)
		{
			LastMouseEventArgs = e;
			if (AdornableContainer != null && !this.IsCtrlOnWinOrIsAltOnMac() && AdornableContainer.AdornedControls.Any())
				AdornableContainer.UnselectAllCommand.Execute(null);
			if (!CaptureMouse())
				return;
			AreaSelectStartPosition = e.GetPosition(this);
			MousePosition = AreaSelectStartPosition;
			IsMouseDown = true;
			HasMoved = false;
			if (!this.IsCtrlOnWinOrIsAltOnMac())
				return;
			if(!CanAreaSelect)
				return;
			IsAreaSelecting = true;
		}

		#region SelectedRect
		/// <summary>
		/// Collapses the rectangle to zero size at the point. Width 400 and X 100 give a left
		/// margin of 100 and a right margin of 300.
		/// </summary>
		private Point AreaSelectStartPosition
		{
			get { return _areaSelectStartPosition; }
			set
			{
				if(_areaSelectStartPosition == value) return;
				_areaSelectStartPosition = value;
				Rectangle.Margin = new Thickness(value.X, value.Y, ActualWidth-value.X, ActualHeight-value.Y);
			}
		}
		/// <summary>
		/// Stretches the rectangle from the start point to the cursor and swaps the edges when the
		/// drag goes left or up. With ActualWidth 400, start X 300 and cursor X 100, the margins
		/// are left 100 and right 100, which leaves a width of 200. It runs on every move, even
		/// when no rectangle is shown.
		/// </summary>
		internal Point MousePosition
		{
			get { return _mousePosition; }
			private set
			{
				if (_mousePosition == value) return;
				_mousePosition = value;
				var start = AreaSelectStartPosition;
				var left = start.X;
				var right = ActualWidth - value.X;
				if (start.X > value.X)
				{
					left = value.X;
					right = ActualWidth - start.X;
				}
				var top = start.Y;
				var bottom = ActualHeight - value.Y;
				if (start.Y > value.Y)
				{
					top = value.Y;
					bottom = ActualHeight - start.Y;
				}
				Rectangle.Margin = new Thickness(left, top, right, bottom);
			}
		}
		#endregion
	
		/// <summary>
		/// Clears the old dots first so that each early return leaves an empty layer. Dots are only
		/// drawn for a nonzero size, HasRaster and a positive RasterSize. They sit at multiples of
		/// RasterSize, including 0. Width 100 with spacing 30 gives columns at 0, 30, 60 and 90,
		/// because x runs while x &lt; 3.33.
		/// </summary>
		private void DrawPath()
		{
			Grid.Children.Clear();
			if (Math.Abs(ActualWidth - 0) < 0.00001)
				return;
			if (Math.Abs(ActualHeight - 0) < 0.00001)
				return;
			if (!HasRaster)
				return;
			if (RasterSize <= 0)
				return;
			var brush = new SolidColorBrush(Colors.Black);
			// The radius is set before Raster is replaced, so the setter resizes the old
			// collection and the new dots copy the value directly.
			RasterScaled = 1/ZoomAnimator.RenderTransformAnimated.ScaleX;
			var path = new Path {Fill = brush, StrokeThickness = 1, Stroke = brush, IsHitTestVisible = false};
			Raster = new GeometryCollection();
			for (var x = 0; x < ActualWidth / RasterSize; x++)
				for (var y = 0; y < ActualHeight / RasterSize; y++)
				{
					var geo = new EllipseGeometry();
					geo.RadiusX = geo.RadiusY = RasterScaled;
					geo.Center = new Point(x * RasterSize, y * RasterSize);
					Raster.Add(geo);
				}
			path.Data = new GeometryGroup {Children = Raster};
			Grid.Children.Add(path);
		}

		internal void RestoreMatrix()
		{
			if (ZoomAnimator == null)
				return;
			ZoomAnimator.Reset();
		}

		/// <summary>
		/// Forgets what belongs to the previous content: the mouse state, an area selection and the zoom.
		/// </summary>
		public void ClearCache()
		{
			LastMouseEventArgs = null;
			IsMouseDown = false;
			IsAreaSelecting = false;
			RestoreMatrix();
		}

		/// <summary>
		/// The finally block removes the rectangle and releases capture on every path, including
		/// the early returns.
		/// </summary>
		private void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			try
			{
				LastMouseEventArgs = e;
				if (!IsMouseDown)
					return;
				IsMouseDown = false;
				if (!IsAreaSelecting)
					return;
				// Min and Abs make the reported rectangle the same whichever way the drag went.
				var xPos = Math.Min(AreaSelectStartPosition.X, MousePosition.X);
				var yPos = Math.Min(AreaSelectStartPosition.Y, MousePosition.Y);
				var width = Math.Abs(AreaSelectStartPosition.X - MousePosition.X);
				var height = Math.Abs(AreaSelectStartPosition.Y - MousePosition.Y);
				var position = e.GetPosition(this);
				// Releases closer than ActualWidth / 200 to the start count as clicks, not
				// selections. For a width of 400, anything under 2 units is dropped. The distance
				// uses the release point, while the rectangle uses the last MousePosition.
				if (position.DistanceTo(AreaSelectStartPosition) < Math.Sqrt(ActualWidth * ActualWidth) / 200)
					return;
				OnAreaSelected(new AreaSelectedEventArgs(ActualWidth, ActualHeight, xPos, yPos, width, height));
			}
			finally
			{
				IsAreaSelecting = false;
				ReleaseMouseCapture();
			}
		}

		private void ZoomGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			LastMouseEventArgs = e;
		}

		#region DoubleClick
		/// <summary>
		/// IsFit reports whether the view was unzoomed and unpanned. Handled lets a subscriber stop
		/// the zoom reset that follows.
		/// </summary>
		public sealed class DoubleClickEventArgs : EventArgs
		{
			private Point _position;
			private MouseButtonEventArgs _originalEventArgs;
			private bool _isFit;
			private FrameworkElement _frameworkElement;
			private bool _handled;
			public DoubleClickEventArgs(FrameworkElement frameworkElement, Point position, MouseButtonEventArgs e, bool isFit)
			{
				FrameworkElement = frameworkElement;
				Position = position;
				OriginalEventArgs = e;
				IsFit = isFit;
				Handled = false;
			}
			public FrameworkElement FrameworkElement { get { return _frameworkElement; } set { _frameworkElement = value; } }
			public Point Position { get { return _position; } set { _position = value; } }
			public MouseButtonEventArgs OriginalEventArgs { get { return _originalEventArgs; } private set { _originalEventArgs = value; } }
			public bool IsFit { get { return _isFit; } private set { _isFit = value; } }
			public bool Handled { get { return _handled; } set { _handled = value; } }
		}

		public delegate void DoubleClickHandler(object sender, DoubleClickEventArgs e);
		public event DoubleClickHandler DoubleClick;
		private void OnDoubleClick(DoubleClickEventArgs e)
		{
			if (DoubleClick != null) DoubleClick(this, e);
		}

		/// <summary>
		/// Only in the fit state, it walks up the visual tree from the original source to the
		/// nearest AdornableControl. If that control's content is a PropertyControl whose
		/// DoubleClick returns true, nothing else happens. Otherwise it raises DoubleClick and,
		/// unless the event was handled or the modifier is held, resets the zoom.
		/// </summary>
		void DoubleClickGlobal(FrameworkElement uiElement, Point position, MouseButtonEventArgs e)
		{
			var isFit = false;
			var matrixTransform = ZoomAnimator.RenderTransform;
			// Fit means both translations are within 0.00001 of 0 and ScaleX is within 0.00001 of
			// 1. The check reads the target RenderTransform, not the animated one.
			if (Math.Abs(matrixTransform.TranslateX) < 0.00001 && Math.Abs(matrixTransform.TranslateY) < 0.00001
				&& Math.Abs(matrixTransform.ScaleX - 1) < 0.00001)
			{
				isFit = true;
				var dependencyObject = e.OriginalSource as DependencyObject;
				while (dependencyObject != null && !(dependencyObject is AdornableControl))
					dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
				var c = dependencyObject as AdornableControl;
				if (c != null && c.Content != null)
				{
					var pc = c.Content as PropertyControl;
					if (pc != null && pc.DoubleClick())
						return;
				}
			}

			var existingEventArgs = new DoubleClickEventArgs(uiElement, position, e, isFit);
			OnDoubleClick(existingEventArgs);
			if (existingEventArgs.Handled)
				return;

			if (!this.IsCtrlOnWinOrIsAltOnMac())
				RestoreMatrix();
		}

		#endregion				

		private void ClickGlobal(FrameworkElement uiElement, Point position, MouseButtonEventArgs e)
		{
			var isFit = false;
			var matrixTransform = ZoomAnimator.RenderTransform;
			if (Math.Abs(matrixTransform.TranslateX) < 0.00001 && Math.Abs(matrixTransform.TranslateY) < 0.00001
				&& Math.Abs(matrixTransform.ScaleX - 1) < 0.00001)
				isFit = true;
			// Clicks that end a pan are dropped, but IsFit is still computed before this check.
			if (HasMoved)
				return;
			OnClick(new ClickEventArgs(uiElement, position, e, isFit));
		}

		public event ClickHandler Click;
		private void OnClick(ClickEventArgs e)
		{
			if (Click != null) Click(this, e);
		}

		public event AreaSelectedHandler AreaSelected;
		private void OnAreaSelected(AreaSelectedEventArgs e)
		{
			if (AreaSelected != null) AreaSelected(this, e);
		}

		#region Clicks

		public sealed class ClickEventArgs : EventArgs
		{
			private MouseButtonEventArgs _originalEventArgs;
			private bool _handled;
			private FrameworkElement _frameworkElement;
			private Point _position;
			private bool _isFit;
			public ClickEventArgs(FrameworkElement frameworkElement, Point position, MouseButtonEventArgs e, bool isFit)
			{
				FrameworkElement = frameworkElement;
				Position = position;
				OriginalEventArgs = e;
				IsFit = isFit;
				Handled = false;
			}
			public FrameworkElement FrameworkElement { get { return _frameworkElement; } set { _frameworkElement = value; } }
			public Point Position { get { return _position; } private set { _position = value; } }
			public MouseButtonEventArgs OriginalEventArgs { get { return _originalEventArgs; } set { _originalEventArgs = value; } }
			public bool IsFit { get { return _isFit; } set { _isFit = value; } }
			public bool Handled { get { return _handled; } set { _handled = value; } }
		}

		public delegate void ClickHandler(object sender, ClickEventArgs e);
		#endregion

		#region AreaSelected

		public sealed class AreaSelectedEventArgs : EventArgs
		{
			private double _selectedRectXPos;
			private double _selectedRectYPos;
			private double _width;
			private double _height;
			private double _selectedRectWidth;
			private double _selectedRectHeight;
			public AreaSelectedEventArgs(double width, 
				double height, double selectedRectXPos, double selectedRectYPos, double selectedRectWidth, double selectedRectHeight)
			{
				Width = width;
				Height = height;
				SelectedRectXPos = selectedRectXPos;
				SelectedRectYPos = selectedRectYPos;
				SelectedRectWidth = selectedRectWidth;
				SelectedRectHeight = selectedRectHeight;
			}
			/// <summary>
			/// Получает значение ширины элемента.
			/// </summary>
			public double Width { get { return _width; } private set { _width = value; } }
			/// <summary>
			/// Получает значение высоты элемента.
			/// </summary>
			public double Height { get { return _height; } private set { _height = value; } }
			/// <summary>
			/// Получает значение смещения отдного левого угла выделенной области по горизонтале.
			/// </summary>
			public double SelectedRectXPos { get { return _selectedRectXPos; } private set { _selectedRectXPos = value; } }
			/// <summary>
			/// Получает значение смещения отдного левого угла выделенной области по вертикали.
			/// </summary>
			public double SelectedRectYPos { get { return _selectedRectYPos; } private set { _selectedRectYPos = value; } }
			/// <summary>
			/// Получает значение ширины выделенной области.
			/// </summary>
			public double SelectedRectWidth { get { return _selectedRectWidth; } private set { _selectedRectWidth = value; } }
			/// <summary>
			/// Получает значение высоты выделенной области.
			/// </summary>
			public double SelectedRectHeight { get { return _selectedRectHeight; } private set { _selectedRectHeight = value; } }
		}

		public delegate void AreaSelectedHandler(object sender, AreaSelectedEventArgs e);
		#endregion

		#region Move
		/// <summary>
		/// Scales in steps: from 2, zooming in gives 2.2 and zooming out gives 1.8. The result is
		/// clamped to the limits, so at 10 zooming in stays at 10, and 0.9 becomes 1. Both the
		/// target and the animated transform get the new values at once. The translation then moves
		/// by the change in the cursor's offset from the center, times the new scale.
		/// </summary>
		void Zoom(MouseEventArgs e, bool zoomIn, double step = 0.1)
		{
			if (!AllowZoom)
				return;

			var mousePosition = e.GetPosition(this);
			var translation = new Point(mousePosition.X - ActualWidth / 2, mousePosition.Y - ActualHeight / 2);
			var transform = ZoomAnimator.RenderTransform;
			if (zoomIn)
				transform.ScaleX = Math.Max(ZoomMin, Math.Min(ZoomMax, transform.ScaleX * (1 + step)));
			else
				transform.ScaleX = Math.Max(ZoomMin, Math.Min(ZoomMax, transform.ScaleX * (1 - step)));
			// Y copies X so that scaling stays uniform. OnMouseMove and the rendering handler
			// depend on the two being equal.
			transform.ScaleY = transform.ScaleX;
			ZoomAnimator.RenderTransformAnimated.ScaleX = transform.ScaleX;
			ZoomAnimator.RenderTransformAnimated.ScaleY = transform.ScaleY;

			var newMousePosition = e.GetPosition(this);
			var newTranslation = new Point(newMousePosition.X - ActualWidth / 2, newMousePosition.Y - ActualHeight / 2);
			var deltaX = (newTranslation.X - translation.X) * transform.ScaleX;
			var deltaY = (newTranslation.Y - translation.Y) * transform.ScaleY;
			transform.TranslateX += deltaX;
			transform.TranslateY += deltaY;
			ZoomAnimator.RenderTransformAnimated.TranslateX = transform.TranslateX;
			ZoomAnimator.RenderTransformAnimated.TranslateY = transform.TranslateY;
		}

		/// <summary>
		/// A positive delta zooms in. With the modifier held the wheel event is left unhandled, so
		/// other handlers can use it.
		/// </summary>
		void OnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (!AllowZoom)
				return;
			if (this.IsCtrlOnWinOrIsAltOnMac())
				return;
			Zoom(e, e.Delta > 0, 0.1);
		    e.Handled = true;
		}
		
		/// <summary>
		/// Runs when zoom is allowed or a selection is in progress. MousePosition is updated before
		/// the press check, so the selection rectangle follows the cursor.
		/// </summary>
		void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!AllowZoom && !IsAreaSelecting) 
				return;
			
			LastMouseEventArgs = e;
			// The previous position has to be saved before MousePosition is overwritten, because
			// the pan uses the difference.
			var prevMouseMoveStart = MousePosition;
			MousePosition = e.GetPosition(this);

			if (!IsMouseDown) 
				return;
			if (IsAreaSelecting)
				return;
			if (this.IsCtrlOnWinOrIsAltOnMac())
				return;

			HasMoved = true;
			// Pans by the move times the scale: at scale 2, moving 5 units right adds 10 to
			// TranslateX. Unlike Zoom, only RenderTransform is written. Y also uses ScaleX, which
			// Zoom keeps equal to ScaleY.
			var transform = ZoomAnimator.RenderTransform;
			transform.TranslateX = transform.TranslateX + (MousePosition.X - prevMouseMoveStart.X) * transform.ScaleX;
			transform.TranslateY = transform.TranslateY + (MousePosition.Y - prevMouseMoveStart.Y) * transform.ScaleX;
		}
		
		#endregion
	}
}
