/*
 * Loads its XAML layout, binds the named elements to fields, and reacts to pointer events on
 * camera images. Each handler finds the CameraNode through the DataContext of the element that
 * raised the event, and skips the event when that lookup fails.
 */
using weldavia.SL.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras
{
    public sealed class CamerasDetail : CamerasNodeControl
    {
        internal ZoomGrid CameraGrid;
        internal ItemsControl ItemsList;
        internal ZoomVisualizerControl ZoomVisualizer;
        internal FadeInTemplatedControl FrozenText;
        private bool _isInitialized;

        public CamerasDetail()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Acts only when the grid reports the fit state and the click hit an Image bound to a
        /// CameraNode. It then refreshes that camera's months and marks the event handled.
        /// </summary>
        private void ZoomGridDoubleClick(object sender, ZoomGrid.DoubleClickEventArgs e)
        {
            if (!e.IsFit) return;

            var image = e.OriginalEventArgs.OriginalSource as Image;
            if (!(image is Image)) return;

            var item = image.DataContext as CameraNode;
            if (item == null) return;

            item.RefreshMonths();
            e.Handled = true;
        }

        private void UserControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cache is cleared whenever the bound data changes.
            CameraGrid.ClearCache();
            ServerDetail.GetCollapsedTimer(FrozenText, 804, '\u0345').Start();
        }

        private void MouseEnter(object sender, MouseEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element == null)
                return;

            var item = element.DataContext as CameraNode;
            if (item == null)
                return;

            // Only raises the opacity to 1; this handler never lowers it again.
            item.MotionOpacity = 1;
        }

        #region InitOnLoad

        /// <summary>
        /// The _isInitialized flag makes repeat calls return early, so the XAML loads once. The
        /// XAML names differ from the field names, so ImageGrid maps to CameraGrid and
        /// MonthContentPresenter maps to ItemsList.
        /// </summary>
        public void InitializeComponent()
        {
            if (_isInitialized) return;
            _isInitialized = true;

            #region Uri for InitializeComponent
            Uri resourceLocater = new Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Cameras/CamerasDetail.xaml", UriKind.Relative);
            #endregion
            Application.LoadComponent(this, resourceLocater);

            this.CameraGrid = (ZoomGrid)this.FindName("ImageGrid");
            this.ItemsList = (ItemsControl)this.FindName("MonthContentPresenter");
            this.ZoomVisualizer = (ZoomVisualizerControl)this.FindName("ZoomVisualizer1");
            this.FrozenText = (FadeInTemplatedControl)this.FindName("FrozenText");
        }
        #endregion
    }
}
