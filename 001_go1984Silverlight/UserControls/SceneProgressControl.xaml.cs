/*
 * Draws a scene's image-download progress as five overlaid shapes, one each for missing, queued,
 * downloading and received positions plus the selected range. The constructor loads the XAML and
 * looks up the named Path elements, then assigns default brushes whose change callbacks copy each
 * brush onto its matching Path's Fill. Setting Scene subscribes to the scene's image-info
 * notifications, and every notification, like the Scene change itself, rebuilds all five
 * geometries through UpdatePaths.
 */
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace go1984Silverlight.UserControls
{
    public sealed class SceneProgressControl : UserControl
    {
        public static readonly DependencyProperty SceneProperty = DependencyProperty.Register(nameof(Scene),
            typeof(Scene), typeof(SceneProgressControl), new PropertyMetadata(SceneChanged));

        public static readonly DependencyProperty ErrorBrushProperty = DependencyProperty.Register(
            nameof(ErrorBrush), typeof(Brush), typeof(SceneProgressControl), new PropertyMetadata(ErrorBrushChanged));

        public static readonly DependencyProperty DownloadingBrushProperty = DependencyProperty.Register(
            nameof(DownloadingBrush), typeof(Brush), typeof(SceneProgressControl),
            new PropertyMetadata(DownloadingBrushChanged));

        public static readonly DependencyProperty ReceivedBrushProperty = DependencyProperty.Register(
            nameof(ReceivedBrush), typeof(Brush), typeof(SceneProgressControl),
            new PropertyMetadata(ReceivedBrushChanged));

        public static readonly DependencyProperty PendingBrushProperty = DependencyProperty.Register(
            nameof(PendingBrush), typeof(Brush), typeof(SceneProgressControl),
            new PropertyMetadata(PendingBrushChanged));

        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(
            nameof(SelectedBrush), typeof(Brush), typeof(SceneProgressControl),
            new PropertyMetadata(SelectedBrushChanged));

        private Path _missing;

        private Path _queued;

        private Path _downloading;

        private bool _contentLoaded;

        /// <summary>
        /// Holds the received path (FirstPath) and the selected path (SecondPath); both are filled
        /// in by InitializeComponent.
        /// </summary>
        private ViewsDetail.PathPair _pathPair = new ViewsDetail.PathPair();

        public SceneProgressControl()
        {
            // This must run before the brush assignments below, because each brush callback writes
            // to a Path's Fill and the paths stay null until InitializeComponent has found them.
            InitializeComponent();

            // The registered metadata gives no default value, so each property starts out null and
            // assigning a brush here always counts as a change, which runs its callback. The
            // defaults are light gray for queued, a blue tint for downloading, a green tint for
            // received, a red tint for missing and white for selected.
            PendingBrush = new SolidColorBrush(Color.FromArgb(0xff, 0xc4, 0xc4, 0xc4));
            DownloadingBrush = new SolidColorBrush(Color.FromArgb(0xff, 0x80, 0x80, 0xa4));
            ReceivedBrush = new SolidColorBrush(Color.FromArgb(0xff, 0x80, 0xa4, 0x80));
            ErrorBrush = new SolidColorBrush(Color.FromArgb(0xff, 0xa4, 0x80, 0x80));
            SelectedBrush = new SolidColorBrush(Colors.White);
        }

        public Scene Scene
        {
            // The getter is private, so outside code can assign a scene but can never read it
            // back.
            private get => (Scene) GetValue(SceneProperty);
            set => SetValue(SceneProperty, value);
        }

        private static void SceneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as SceneProgressControl) is not SceneProgressControl sceneProgressControl)
            {
                return;
            }

            // Detaching from the previous scene stops it from calling UpdatePaths on this control
            // once another scene, or none, has been assigned.
            if (e.OldValue is Scene oldScene && oldScene.NotifyImageInfosModified is not null)
            {
                oldScene.NotifyImageInfosModified -= sceneProgressControl.UpdatePaths;
            }

            if (e.NewValue is Scene newScene)
            {
                newScene.NotifyImageInfosModified += sceneProgressControl.UpdatePaths;
            }

            // This redraws at once instead of waiting for the new scene's first notification; when
            // the new value is null, UpdatePaths returns early and the paths keep their last
            // geometry.
            sceneProgressControl.UpdatePaths();
        }

        /// <summary>
        /// Takes every geometry from the current scene, one call for each PositionState plus one
        /// for the selection, so the whole display is always rebuilt together.
        /// </summary>
        private void UpdatePaths()
        {
            if (Scene is null)
            {
                return;
            }

            _missing.Data = Scene.GetProgressGeometry(PositionState.Missing);
            _queued.Data = Scene.GetProgressGeometry(PositionState.Queued);
            _downloading.Data = Scene.GetProgressGeometry(PositionState.Downloading);
            _pathPair.FirstPath.Data = Scene.GetProgressGeometry(PositionState.Received);
            _pathPair.SecondPath.Data = Scene.GetSelectedGeometry();
        }

        private Brush ErrorBrush
        {
            get => (Brush) GetValue(ErrorBrushProperty);
            set => SetValue(ErrorBrushProperty, value);
        }

        private static void ErrorBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as SceneProgressControl is not { } sceneProgressControl)
            {
                return;
            }

            // Only the missing-state path uses ErrorBrush; the other brush callbacks each update
            // just their own single path in the same way.
            sceneProgressControl._missing.Fill = sceneProgressControl.ErrorBrush;
        }

        private Brush DownloadingBrush
        {
            get => (Brush) GetValue(DownloadingBrushProperty);
            set => SetValue(DownloadingBrushProperty, value);
        }

        private static void DownloadingBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as SceneProgressControl is not { } sceneProgressControl)
            {
                return;
            }

            sceneProgressControl._downloading.Fill = sceneProgressControl.DownloadingBrush;
        }

        private Brush ReceivedBrush
        {
            get => (Brush) GetValue(ReceivedBrushProperty);
            set => SetValue(ReceivedBrushProperty, value);
        }

        private static void ReceivedBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d as SceneProgressControl is not { } sceneProgressControl)
            {
                return;
            }

            // ReceivedBrush colors the first path of the pair, and SelectedBrush (below) colors
            // the second.
            sceneProgressControl._pathPair.FirstPath.Fill = sceneProgressControl.ReceivedBrush;
        }

        private Brush PendingBrush
        {
            get => (Brush) GetValue(PendingBrushProperty);
            set => SetValue(PendingBrushProperty, value);
        }

        private static void PendingBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as SceneProgressControl) is not SceneProgressControl sceneProgressControl)
            {
                return;
            }

            sceneProgressControl._queued.Fill = sceneProgressControl.PendingBrush;
        }

        private Brush SelectedBrush
        {
            get => (Brush) GetValue(SelectedBrushProperty);
            set => SetValue(SelectedBrushProperty, value);
        }

        private static void SelectedBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d as SceneProgressControl) is not SceneProgressControl sceneProgressControl)
            {
                return;
            }

            sceneProgressControl._pathPair.SecondPath.Fill = sceneProgressControl.SelectedBrush;
        }

        /// <summary>
        /// The _contentLoaded flag makes every call after the first return at once, so the XAML is
        /// loaded and the element fields are assigned only a single time. Each element name comes
        /// from a helper call, except TransformedPath, which is the selected path.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;

            Application.LoadComponent(this, new Uri(PlayManager.DecodeString(7, 464567587, 5L), UriKind.Relative));
            _missing = (Path) FindName(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u001A', 1385595011, 3));
            _queued = (Path) FindName(Pairs.LocalizedStrings.ResolveString(0, 1437369992, null));
            _downloading = (Path) FindName(ServerNodeControl.DecodeString(4, 5, 25, 1706828819));
            _pathPair.FirstPath = (Path) FindName(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '"', 1385595060, 0));
            _pathPair.SecondPath = (Path) base.FindName("TransformedPath");
        }
    }
}
