/*
 * Draws a miniature of a zoomable element with a rectangle that marks the visible viewport. A 50
 * ms timer reads the animator's animated render transform, inverts it and applies the inverse to
 * the viewport rectangle, restarting the zoom storyboard whenever the matrix changes. The animator
 * comes from the ZoomAnimator property or, when that is null, from ZoomElement if it is a
 * ZoomGrid. The rectangles and zoom grid follow the element's actual size on every tick and on
 * each SizeChanged. Template parts are looked up in OnApplyTemplate, and updates are skipped until
 * the rectangles exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace weldavia.SL.Controls
{
    public sealed class ZoomVisualizerControl : Control
    {
        /// <summary>
        /// The change callback moves the SizeChanged handler from the old element to the new one.
        /// </summary>
        public static readonly DependencyProperty ZoomElementProperty = DependencyProperty.Register("ZoomElement", typeof(FrameworkElement), typeof(ZoomVisualizerControl), new PropertyMetadata(new PropertyChangedCallback(OnZoomElementChanged)));
        public static readonly DependencyProperty ZoomAnimatorProperty = DependencyProperty.Register("ZoomAnimator", typeof(ZoomAnimator), typeof(ZoomVisualizerControl), new PropertyMetadata(null));

        private Grid _gridZoom;
        private Rectangle _rectangleElement, _rectangleViewport;
        private DispatcherTimer _timerClock;
        private Storyboard _storyboardZoom;
        private Matrix _zoomMatrix;

        public ZoomVisualizerControl()
        {
            base.DefaultStyleKey = typeof(ZoomVisualizerControl);

            base.HorizontalAlignment = HorizontalAlignment.Stretch;
            base.VerticalAlignment = VerticalAlignment.Stretch;

            // The timer runs from construction, stops on Unloaded and starts again on Loaded.
            _timerClock = new DispatcherTimer();
            _timerClock.Interval = TimeSpan.FromMilliseconds(50);
            _timerClock.Tick += OnTimerClockTick;
            _timerClock.Start();
            Loaded += (s, e) => _timerClock.Start();
            Unloaded += (s, e) => _timerClock.Stop();
        }

        public FrameworkElement ZoomElement
        {
            get { return (FrameworkElement)GetValue(ZoomElementProperty); }
            set { SetValue(ZoomElementProperty, value); }
        }
        public ZoomAnimator ZoomAnimator
        {
            get { return (ZoomAnimator)GetValue(ZoomAnimatorProperty); }
            set { SetValue(ZoomAnimatorProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _rectangleViewport = GetTemplateChild("PART_RectangleViewport") as Rectangle;
            _rectangleElement = GetTemplateChild("PART_RectangleElement") as Rectangle;
            _gridZoom = GetTemplateChild("PART_GridZoom") as Grid;
            _storyboardZoom = GetTemplateChild("PART_StoryboardZoom") as Storyboard;
        }

        private void UpdateZoomMatrix(Matrix matrix)
        {
            // Unchanged matrices return early, so the storyboard is not restarted on every tick.
            if (_zoomMatrix == matrix || _rectangleViewport == null)
                return;

            _zoomMatrix = matrix;
            MatrixTransform transform = new MatrixTransform();
            transform.Matrix = matrix;

            _rectangleViewport.RenderTransform = transform;
            _storyboardZoom.Begin();
            // Dividing by the inverse's horizontal scale keeps the stroke near 5 on screen: with
            // the element zoomed 2x, M11 is 0.5, the thickness becomes 10, and the transform
            // scales it back to 5.
            _rectangleViewport.StrokeThickness = 5d / transform.Matrix.M11;
        }

        private void OnTimerClockTick(object sender, EventArgs e)
        {
            ZoomAnimator animator = ZoomAnimator;
            if (animator == null)
            {
                if (! (ZoomElement is ZoomGrid))
                    return;
                animator = ((ZoomGrid)ZoomElement).ZoomAnimator;
            }
            if (animator == null || animator.RenderTransformAnimated == null)
                return;

            // Inverting the animated transform moves the viewport opposite to the element's zoom;
            // when the inverse is not a MatrixTransform the matrix update is skipped, but sizes
            // are still updated.
            MatrixTransform transform = animator.RenderTransformAnimated.Inverse as MatrixTransform;
            if (transform != null)
                UpdateZoomMatrix(transform.Matrix);
            UpdateSize();
        }

        private static void OnZoomElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomVisualizerControl ctrl = d as ZoomVisualizerControl;
            if (ctrl == null)
                return;

            FrameworkElement oldElement = e.OldValue as FrameworkElement;
            if (oldElement != null)
                oldElement.SizeChanged -= ctrl.OnZoomElementSizeChanged;
            // Only the current element stays subscribed, so a replaced element no longer triggers
            // size updates.
            if (ctrl.ZoomElement != null)
                ctrl.ZoomElement.SizeChanged += ctrl.OnZoomElementSizeChanged;
        }
        private void OnZoomElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ZoomElement != null)
                UpdateSize();
        }

        private void UpdateSize()
        {
            if (_rectangleElement == null || ZoomElement == null)
                return;

            _rectangleElement.Width = ZoomElement.ActualWidth;
            _rectangleElement.Height = ZoomElement.ActualHeight;
            _rectangleViewport.Width = ZoomElement.ActualWidth;
            _rectangleViewport.Height = ZoomElement.ActualHeight;
            // The zoom grid is twice the element's size in each direction.
            _gridZoom.Width = ZoomElement.ActualWidth * 2d;
            _gridZoom.Height = ZoomElement.ActualHeight * 2d;
        }
    }
}
