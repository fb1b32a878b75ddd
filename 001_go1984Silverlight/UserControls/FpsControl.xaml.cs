/*
 * Draws a scrolling strip of frame markers for the bound camera node. Each Fps event from the node
 * takes a rectangle from a fixed pool, colours it green when the event carries an image and yellow
 * otherwise, and starts it at the left edge. On every rendered frame, active rectangles slide
 * right in proportion to their age and go back to the pool after one second. Both paths do nothing
 * while the control is not visible, and the render hook is attached only between Loaded and
 * Unloaded.
 */
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace go1984Silverlight.UserControls
{
    public sealed partial class FpsControl : UserControl
    {
        public static readonly DependencyProperty CameraNodeProperty = DependencyProperty.Register("CameraNode", typeof(CameraNode), typeof(FpsControl), new PropertyMetadata(CameraNodePropertyCallBack));

        /// <summary>
        /// Holds the pool stack and the timestamps of active rectangles; every rectangle is in
        /// exactly one of the two at any time.
        /// </summary>
        private readonly TextBlockViewControl.RectangleState rectangleState = new TextBlockViewControl.RectangleState();

        private static void CameraNodePropertyCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var fpsControl = sender as FpsControl;
            if (fpsControl == null)
            {
                return;
            }
            // By the time this runs the property already holds the new value, so the old node is
            // unsubscribed first and the new one is subscribed next, keeping just one live
            // subscription.
            var oldCameraNode = e.OldValue as CameraNode;
            if (oldCameraNode != null)
            {
                oldCameraNode.Fps -= fpsControl.CameraNodeFps;
            }
            if (fpsControl.CameraNode != null)
            {
                fpsControl.CameraNode.Fps += fpsControl.CameraNodeFps;
            }
        }

        public FpsControl()
        {
            InitializeComponent();

            Loaded += (sender, e) => CompositionTarget.Rendering += new EventHandler(CompositionTarget_Rendering);
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method.
            Unloaded += (sender, e) => CompositionTarget.Rendering -= new EventHandler(CompositionTarget_Rendering);

            // The pool size caps the markers on screen: once all 30 are in flight, further events
            // within that second are dropped.
            for (var i = 0; i < 30; i++)
            {
                var rectangle = new Rectangle();
                rectangle.Fill = new SolidColorBrush(Colors.Black);
                rectangle.Width = 10D;
                rectangle.RenderTransform = new TranslateTransform();
                rectangle.Visibility = Visibility.Collapsed;
                InactiveRectangles.Push(rectangle);
                LayoutGrid.Children.Add(rectangle);
            }
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            // Expired rectangles are collected here and removed after the loop, because changing
            // the dictionary while enumerating it throws.
            var remove = new List<Rectangle>();
            foreach (var activeRectangle in ActiveRectangles)
            {
                var timeSpan = DateTime.Now - activeRectangle.Value;
                if (timeSpan.TotalSeconds >= 1)
                {
                    activeRectangle.Key.Visibility = Visibility.Collapsed;
                    remove.Add(activeRectangle.Key);
                }
                else
                {
                    var transform = activeRectangle.Key.RenderTransform as TranslateTransform;
                    if (transform != null)
                    {
                        // For example, at 0.5 s on a 200-pixel-wide grid X is 100, and the marker
                        // reaches the right edge at one second, just as it expires.
                        transform.X = timeSpan.TotalSeconds * LayoutGrid.ActualWidth;
                    }
                }
            }
            foreach (var rectangle in remove)
            {
                ActiveRectangles.Remove(rectangle);
                InactiveRectangles.Push(rectangle);
            }
        }

        public Stack<Rectangle> InactiveRectangles
        {
            // Both collections are created on first use and stored in the state object, so they
            // persist for the control's lifetime.
            get { return rectangleState.RectangleStack ?? (rectangleState.RectangleStack = new Stack<Rectangle>()); }
        }

        public Dictionary<Rectangle, DateTime> ActiveRectangles
        {
            get { return rectangleState.RectangleTimestamps ?? (rectangleState.RectangleTimestamps = new Dictionary<Rectangle, DateTime>()); }
        }

        public CameraNode CameraNode
        {
            get { return (CameraNode)GetValue(CameraNodeProperty); }
            set { this.SetValue(CameraNodeProperty, value); }
        }

        public void CameraNodeFps(object sender, CameraNode.FpsEventArgs e)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            Rectangle rectangle;
            // An empty pool means the event is dropped, not queued.
            if (InactiveRectangles.Count == 0)
            {
                return;
            }
            else
            {
                rectangle = InactiveRectangles.Pop();
            }
            if (e.ContainsImage)
            {
                rectangle.Fill = new SolidColorBrush(Colors.Green);
            }
            else
            {
                rectangle.Fill = new SolidColorBrush(Colors.Yellow);
            }
            var transform = rectangle.RenderTransform as TranslateTransform;
            if (transform != null)
            {
                // Reset, because a reused rectangle still carries the offset from its last trip
                // across the grid.
                transform.X = 0;
            }
            // This timestamp drives both the position and the one-second expiry in
            // CompositionTarget_Rendering.
            ActiveRectangles.Add(rectangle, DateTime.Now);
            rectangle.Visibility = Visibility.Visible;
        }
    }
}
