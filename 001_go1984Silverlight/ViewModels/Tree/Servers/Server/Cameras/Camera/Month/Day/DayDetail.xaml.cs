/*
 * Sizes a grid of recording thumbnails for a day view and plays scenes on click. Container
 * resizes, tree selection and debounced slider or wheel changes all lead to one recompute of
 * column and row counts from the camera's thumbnail size. That recompute also sets the root
 * model's page size. A single click plays a scene in place, while a double click adds it to the
 * tree and starts global playback.
 */
#region Using Directives
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using weldavia.SL.Core;

#endregion


namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day
{
    public sealed partial class DayDetail : DayNodeControl
    {

        #region Constructors and Destructors
        public DayDetail()
        {
            InitializeComponent();
            // The timer acts as a debounce: each slider or wheel event restarts it, and the tick
            // recomputes the grid once.
            Timer = new DispatcherTimer();
            Timer.Interval = TimeSpan.FromMilliseconds(100.0);
            Timer.Tick += TimerOnTick;
        }
        #endregion


        #region Properties
        private DispatcherTimer Timer { get; set; }
        #endregion


        #region Private Methods
        private void ViewContainerSizeChanged()
        {
            if (Node == null)
                return;
            var width = ViewContainer.ActualWidth;
            var height = ViewContainer.ActualHeight;
            // The cast truncates, so a width of 1000 with 160-pixel thumbnails gives 6 columns;
            // Math.Max keeps at least one.
            Node.ColumnCount = Math.Max(1, (Int32)(width / Node.CameraNode.RecordingThumbWidth));
            // Each row takes 18 pixels beyond the thumbnail height and one row is subtracted, so a
            // height of 600 with 100-pixel thumbnails gives 5 - 1 = 4 rows, never fewer than one.
            Node.RowCount = Math.Max(1, (Int32)(height / (Node.CameraNode.RecordingThumbHeight + 18)) - 1);
            // The page size equals the visible cells, for example 6 × 4 = 24.
            App.Model.Root.PageSize = Node.ColumnCount * Node.RowCount;
        }

        private void TimerOnTick(Object sender, EventArgs e)
        {
            // Stopping first makes each burst of input produce a single recompute.
            Timer.Stop();
            if (ViewContainer != null)
            {
                ViewContainerSizeChanged();
            }
        }

        private void ViewContainerSizeChanged(Object sender, System.Windows.SizeChangedEventArgs e)
        {
            ViewContainerSizeChanged();
        }

        private void ViewSizeSliderValueChanged(Object sender, System.Windows.RoutedPropertyChangedEventArgs<Double> e)
        {
            if (ViewContainer == null)
                return;
            // Restarting pushes the tick 100 ms past the latest change.
            Timer.Stop();
            Timer.Start();
        }

        private void LeftMouseDown(Object sender, MouseButtonEventArgs e)
        {
            var senderAsUiElement = sender as UIElement;
            if (senderAsUiElement == null)
                return;
            var fe = senderAsUiElement as FrameworkElement;
            if (fe == null)
                return;
            MouseClick(fe);
        }

        private void MouseClick(FrameworkElement senderAsFrameworkElement)
        {

            // find the scene
            var scene = senderAsFrameworkElement.DataContext as Scene.Scene;
            if (scene == null)
                return;
            // Playback happens only when this control's DataContext is a DayNode.
            var dayNode = DataContext as DayNode;
            if (dayNode == null)
            {
                return;
            }
            scene.Play();

        }

        private void DoubleLeftMouseDown(Object sender, DoubleClickEventArgs e)
        {
            var parent = DataContext as DayNode;
            var scene = e.OriginalSource.As<FrameworkElement>().DataContext as Scene.Scene;
            if (parent == null || scene == null)
                return;
            // AddToTree returns the node that is then played.
            var sceneNode = parent.AddToTree(scene);
            sceneNode.Play();
            App.Model.Root.PlayManager.Playing = true;
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Selecting the node in the tree recomputes the grid for the current container size.
        /// </summary>
        public override void TreeSelected(go1984Silverlight.ViewModels.NodeBase.NodeBase node)
        {
            ViewContainerSizeChanged();
        }
        #endregion


        #region Private Methods
        private void TreeViewMouseWheel(Object sender, MouseWheelEventArgs e)
        {
            var ScrollFactor = 1;
            // A delta above 1 widens thumbnails by one pixel and a delta below 1 narrows them; a
            // delta of exactly 1 changes nothing.
            if (e.Delta > 1)
            {
                Node.CameraNode.RecordingThumbWidth += ScrollFactor;
            }
            if (e.Delta < 1)
            {
                Node.CameraNode.RecordingThumbWidth -= ScrollFactor;
            }
            Timer.Stop();
            Timer.Start();
        }
        #endregion

    }
}
