using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml.Linq;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using Xunit;

namespace go1984Silverlight.Tests
{
    public class ControlsTests
    {
        /// <summary>The smallest content a view's adornable control holds: one remanent text.</summary>
        [Description("Note")]
        public sealed class NoteControl : PropertyControl
        {
            private RemanentProperty<string> text;

            public RemanentProperty<string> TextRemanentProperty => text ?? (text = new RemanentProperty<string>(this, "Text", "note"));
        }

        /// <summary>A view model with two checks and a command it has not made yet.</summary>
        public sealed class CheckOwner : weldavia.Core.NotifiableObject
        {
            public CheckOwner()
            {
                First = new CheckProperty(this, "First", false, "First");
                Second = new CheckProperty(this, "Second", false, "Second");
            }

            public CheckProperty First { get; }

            public CheckProperty Second { get; }

            public DelegateCommand Later { get; set; }
        }

        private static AdornableContainer NewContainer(out AdornableControl[] controls, params double[] lefts)
        {
            Global.Instance.Version = "1.0";
            AdornableControl.KnownTypes["NoteControl"] = typeof(NoteControl);
            var container = new AdornableContainer { EditMode = true };
            controls = lefts.Select(left => new AdornableControl(left, left / 2) { Width = 20 + left, Height = 10 + left, Content = new NoteControl() }).ToArray();
            foreach (var control in controls)
                container.AddAdornerControl(control);
            return container;
        }

        [Fact]
        public void ZoomAnimatorZoomsWithinItsLimitsPansAndResets()
        {
            var zoom = new ZoomAnimator { Width = 200, Height = 100, ZoomMax = 1.1 };
            zoom.ZoomInCommand.Execute(null);
            zoom.ZoomInCommand.Execute(null);
            Assert.Equal(1.1, zoom.RenderTransform.ScaleX, 6);
            Point center = zoom.RenderTransform.Inverse.Transform(new Point(100, 50));
            Assert.Equal((100.0, 50.0), (Math.Round(center.X * 1.1 + zoom.RenderTransform.TranslateX, 6), Math.Round(center.Y * 1.1 + zoom.RenderTransform.TranslateY, 6)));
            zoom.ZoomMin = 1;
            for (int i = 0; i < 5; i++)
                zoom.ZoomOutCommand.Execute(null);
            Assert.Equal(1, zoom.RenderTransform.ScaleX, 6);

            zoom.PtzHomeCommand.Execute(null);
            zoom.PtzLeftCommand.Execute(null);
            zoom.PtzUpCommand.Execute(null);
            zoom.PtzRightDownCommand.Execute(null);
            zoom.PtzRightDownCommand.Execute(null);
            Assert.Equal((-10.0, -10.0), (zoom.RenderTransform.TranslateX, zoom.RenderTransform.TranslateY));
            Assert.True(Deployment.Current.Dispatcher.RunUntil(() => zoom.RenderTransformAnimated.TranslateX == -10, TimeSpan.FromSeconds(10)));

            zoom.ZoomTo(50, 25, 50, 50);
            Assert.Equal((2.0, -50.0, -50.0), (zoom.RenderTransform.ScaleX, zoom.RenderTransform.TranslateX, zoom.RenderTransform.TranslateY));
            zoom.PtzHomeCommand.Execute(null);
            Assert.Equal((1.0, 0.0, 0.0), (zoom.RenderTransform.ScaleX, zoom.RenderTransform.TranslateX, zoom.RenderTransform.TranslateY));
        }

        [Fact]
        public void AdornableContainerAlignsSizesAndDistributesTheSelection()
        {
            AdornableControl[] c;
            var container = NewContainer(out c, 10, 40, 100);
            Assert.False(container.ArrangeLeftCommand.CanExecute(null));
            c[1].IsAdorned = true;
            c[2].IsAdorned = true;
            Assert.Equal(new object[] { c[1].Content, c[2].Content }, container.SelectedObjects);
            Assert.True(container.ArrangeLeftCommand.CanExecute(null));
            Assert.False(container.ArrangeDistanceHorizontalCommand.CanExecute(null));

            container.ArrangeLeftCommand.Execute(null);
            Assert.Equal((40.0, 40.0, 10.0), (c[1].Left, c[2].Left, c[0].Left));
            container.ArrangeWidthMaxCommand.Execute(null);
            Assert.Equal((120.0, 120.0, 30.0), (c[1].Width, c[2].Width, c[0].Width));

            container = NewContainer(out c, 10, 40, 300);
            container.SelectAllCommand.Execute(null);
            Assert.True(container.ArrangeDistanceHorizontalCommand.CanExecute(null));
            container.ArrangeDistanceHorizontalCommand.Execute(null);
            Assert.Equal(new[] { 10.0, 140.0, 300.0 }, c.Select(x => x.Left));
        }

        [Fact]
        public void AdornableContainerBringsToFrontAndDeletes()
        {
            AdornableControl[] c;
            var container = NewContainer(out c, 10, 40, 100);
            c[0].IsAdorned = true;
            container.BringToFrontCommand.Execute(null);
            Assert.Equal(new[] { c[1], c[2], c[0] }, container.Container);
            container.SendToBackCommand.Execute(null);
            Assert.Equal(new[] { c[0], c[1], c[2] }, container.Container);
            container.DeleteCommand.Execute(null);
            Assert.Equal(new[] { c[1], c[2] }, container.Container);
            Assert.Empty(container.SelectedObjects);
            Assert.False(container.DeleteCommand.CanExecute(null));
        }

        [Fact]
        public void AdornableContainerCopiesAndPastesThroughItsXml()
        {
            AdornableControl[] c;
            var container = NewContainer(out c, 10, 40);
            ((NoteControl)c[1].Content).TextRemanentProperty.Value = "copied";
            c[1].IsAdorned = true;
            container.CopyCommand.Execute(null);
            Assert.Contains("copied", Clipboard.GetText());
            container.PasteCommand.Execute(null);
            Assert.Equal(3, container.Container.Count);
            var pasted = container.Container[2];
            Assert.Equal(new object[] { pasted.Content }, container.SelectedObjects);
            Assert.Equal(("copied", 40.0, 60.0), (((NoteControl)pasted.Content).TextRemanentProperty.Value, pasted.Left, pasted.Width));

            Global.Instance.Version = "2.0";
            MessageBox.Shown.Clear();
            container.PasteCommand.Execute(null);
            Assert.Equal(3, container.Container.Count);
            Assert.Contains("1.0", MessageBox.Shown.Single());
            Clipboard.SetText("not xml");
            container.PasteCommand.Execute(null);
            Assert.Equal(3, container.Container.Count);
        }

        [Fact]
        public void AdornableContainerUndoesAndSavesAndLoads()
        {
            AdornableControl[] c;
            int modified = 0;
            Global.Instance.Version = "1.0";
            AdornableControl.KnownTypes["NoteControl"] = typeof(NoteControl);
            var container = new AdornableContainer(() => modified++) { EditMode = true, RasterSize = 5 };
            container.AddAdornerControl(new AdornableControl(1, 2) { Width = 30, Height = 40, Content = new NoteControl() });
            Ui.Pump(300);
            container.AddAdornerControl(new AdornableControl(7, 8) { Width = 30, Height = 40, Content = new NoteControl() });
            Ui.Pump(300);
            Assert.Equal(2, modified);
            Assert.True(container.UndoCommand.CanExecute(null));
            container.UndoCommand.Execute(null);
            Assert.Equal(new[] { 1.0 }, container.Container.Select(x => x.Left));

            var saved = new XElement("View");
            container.SaveTo(saved);
            var loaded = new AdornableContainer();
            loaded.LoadFrom(saved);
            Assert.Equal((5.0, 1, 1.0, 2.0, 30.0, 40.0), (loaded.RasterSize, loaded.Container.Count, loaded.Container[0].Left, loaded.Container[0].Top, loaded.Container[0].Width, loaded.Container[0].Height));
            Assert.IsType<NoteControl>(loaded.Container[0].Content);
        }

        [Fact]
        public void AdornableControlIsResizedAndMovedByItsHandlesOnTheRaster()
        {
            AdornableControl[] c;
            var container = NewContainer(out c);
            container.SnapToRaster = true;
            container.RasterSize = 10;
            var control = new AdornableControl(12, 7) { Width = 50, Height = 20 };
            container.AddAdornerControl(control);
            control.IsAdorned = true;
            Assert.True(control.ApplyTemplate());

            ((Rectangle)control.FindName("AdornerSE")).RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(50, 20)));
            Assert.Equal((10.0, 10.0, 50.0, 20.0), (control.Left, control.Top, control.Width, control.Height));
            control.RaiseMouseMove(new MouseEventArgs(new Point(73, 38)));
            control.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(73, 38)));
            Assert.Equal((70.0, 40.0), (control.Width, control.Height));
            control.RaiseMouseMove(new MouseEventArgs(new Point(90, 90)));
            Assert.Equal((70.0, 40.0), (control.Width, control.Height));

            ((Rectangle)control.FindName("AdornerCenter")).RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(0, 0)));
            control.RaiseMouseMove(new MouseEventArgs(new Point(26, 14)));
            Assert.Equal((40.0, 20.0, 70.0), (control.Left, control.Top, control.Width));

            ((Rectangle)control.FindName("AdornerNW")).RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(0, 0)));
            control.RaiseMouseMove(new MouseEventArgs(new Point(100, 100)));
            Assert.Equal((100.0, 50.0, 10.0, 10.0), (control.Left, control.Top, control.Width, control.Height));

            ((Rectangle)control.FindName("AdornerCenter")).RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(0, 0)));
            control.RaiseMouseMove(new MouseEventArgs(new Point(30, 20)));
            Assert.Equal((130.0, 70.0, 10.0, 10.0), (control.Left, control.Top, control.Width, control.Height));
        }

        private enum Mode { Fast, Slow }

        [Fact]
        public void RemanentPropertyValidatesNotifiesAndRoundTripsItsXml()
        {
            var owner = new AdornableContainer();
            var notified = new List<string>();
            owner.PropertyChanged += (s, e) => notified.Add(e.PropertyName);
            var changes = new List<(int, int)>();
            var quality = new RemanentProperty<int>(owner, "Quality", 100, true, 0, false, (o, n) => Math.Max(1, n), (o, n) => changes.Add((o, n)));
            Assert.Equal(100, quality.Value);
            var element = new XElement("Settings");
            quality.SaveTo(element);
            Assert.False(element.HasElements);

            quality.Value = -5;
            Assert.Equal(1, quality.Value);
            Assert.Equal(new[] { (100, 1) }, changes);
            Assert.Contains("Quality", notified);
            quality.SaveTo(element);
            Assert.Equal("1", element.Element("Quality").Attribute("value").Value);

            var loaded = new RemanentProperty<int>(owner, "Quality", 100);
            loaded.LoadFrom(element);
            Assert.Equal(1, loaded.Value);
            loaded.LoadFrom(new XElement("Settings"));
            Assert.Equal(100, loaded.Value);
            loaded.LoadFrom(new XElement("Settings", new XElement("Quality", new XAttribute("value", "x"))));
            Assert.Equal(100, loaded.Value);
            var strict = new RemanentProperty<int>(owner, "Quality", 100, false);
            Assert.Throws<Exception>(() => strict.LoadFrom(new XElement("Settings", new XElement("Quality", new XAttribute("value", "x")))));

            var secret = new RemanentProperty<string>(owner, "Password", string.Empty, true, 0, true) { Value = "geheim" };
            var mode = new RemanentProperty<Mode>(owner, "Mode", Mode.Fast) { Value = Mode.Slow };
            var stored = new XElement("Settings");
            secret.SaveTo(stored);
            mode.SaveTo(stored);
            Assert.DoesNotContain("geheim", stored.ToString());
            var secretLoaded = new RemanentProperty<string>(owner, "Password", string.Empty, true, 0, true);
            var modeLoaded = new RemanentProperty<Mode>(owner, "Mode", Mode.Fast);
            secretLoaded.LoadFrom(stored);
            modeLoaded.LoadFrom(stored);
            Assert.Equal(("geheim", Mode.Slow), (secretLoaded.Value, modeLoaded.Value));
        }

        [Fact]
        public void PropertyGridListsTheRemanentPropertiesOfTheSelection()
        {
            var grid = new PropertyGrid();
            Assert.True(grid.ApplyTemplate());
            var layout = (Grid)grid.FindName("LayoutGrid");
            Func<string[]> labels = () => layout.Children.OfType<PropertyLabel>().Select(l => l.Text).ToArray();

            var container = new AdornableContainer();
            grid.PropertyContainer = container;
            Assert.Equal(new[] { "EditMode", "RasterSize", "SnapToRaster" }, labels().OrderBy(x => x));
            Assert.Equal(2, layout.Children.OfType<TextBlock>().Count());

            var first = new NoteControl();
            var second = new NoteControl();
            second.TextRemanentProperty.Value = "other";
            grid.SelectedObjects = new ObservableCollection<object>();
            grid.SelectedObjects.Add(first);
            grid.SelectedObjects.Add(second);
            Assert.Equal(new[] { "Opacity", "Text" }, labels().OrderBy(x => x));
            var textButton = layout.Children.OfType<Grid>().SelectMany(g => g.Children.OfType<Button>()).Single(b => ((RemanentBase)b.Tag).PropertyName == "Text");
            Assert.True(textButton.IsEnabled);
            textButton.RaiseClick();
            Assert.Equal("note", second.TextRemanentProperty.Value);
            first.TextRemanentProperty.Value = "both";
            Assert.Equal("both", second.TextRemanentProperty.Value);

            grid.SelectedObjects = new ObservableCollection<object>();
            Assert.Equal(new[] { "EditMode", "RasterSize", "SnapToRaster" }, labels().OrderBy(x => x));
        }

        [Fact]
        public void ThemeResourceLoaderLoadsAThemeStream()
        {
            const string theme = "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">"
                + "<SolidColorBrush x:Key=\"Accent\" Color=\"#FF102030\" /><Style TargetType=\"Button\" /></ResourceDictionary>";
            var target = new ResourceDictionary();
            ResourceDictionary loaded = ThemeResourceLoader.LoadAndMerge(new MemoryStream(Encoding.UTF8.GetBytes(theme)), target);
            Assert.Same(loaded, target.MergedDictionaries.Single());
            Assert.Equal("#FF102030", ((System.Windows.Media.SolidColorBrush)target["Accent"]).Color.ToString());
            Assert.IsType<Style>(target[typeof(Button)]);
        }

        [Fact]
        public void FadeByTimeFadesWithAge()
        {
            var control = new FadeByTimeTemplatedControl();
            Assert.True(control.ApplyTemplate());
            control.DistanceInSeconds = 0;
            double fresh = control.Opacity;
            control.DistanceInSeconds = 8;
            Assert.True(control.Opacity < fresh);
            Assert.Equal(1.0, control.Scale);
        }

        [Fact]
        public void FadeInControlCollapsesUnlessPinnedAndFollowsItsDock()
        {
            var control = new FadeInTemplatedControl { Delay = 50, Dock = Dock.Right, Width = 80, Height = 30 };
            var root = new Grid();
            root.Children.Add(control);
            (Application.Current ?? new Application()).RootVisual = root;
            var groups = VisualStateManager.GetVisualStateGroups((FrameworkElement)control.FindName("SplitterGrid"));
            Func<string> state = () => ((VisualStateGroup)groups[0]).CurrentState?.Name;
            Assert.Equal(HorizontalAlignment.Right, control.HorizontalAlignment);
            Assert.Equal(Dock.Left, DockPanel.GetDock((UIElement)control.FindName("GridSplitter")));
            Ui.Pump(150);
            Assert.Equal("StartState", state());

            ((UIElement)control.FindName("Interface")).RaiseMouseEnter(new MouseEventArgs(new Point()));
            Ui.Pump(150);
            Assert.Equal("ExpandedState", state());
            control.Pinned = true;
            ((UIElement)control.FindName("ContentGrid")).RaiseMouseEnter(new MouseEventArgs(new Point()), leave: true);
            Ui.Pump(150);
            Assert.Equal("ExpandedState", state());
            control.Pinned = false;
            control.Width = 90;
            ((UIElement)control.FindName("ContentGrid")).RaiseMouseEnter(new MouseEventArgs(new Point()), leave: true);
            Ui.Pump(150);
            Assert.Equal("StartState", state());
            Assert.Equal(90, ((System.Windows.Media.TranslateTransform)((Grid)control.FindName("Animating")).RenderTransform).X);
            Assert.False(((Grid)control.FindName("ContentGrid")).IsHitTestVisible);

            control.Dock = Dock.Top;
            Assert.Equal(VerticalAlignment.Top, control.VerticalAlignment);
            Assert.Equal(Dock.Bottom, DockPanel.GetDock((UIElement)control.FindName("GridSplitter")));
            Application.Current.RootVisual = null;
        }

        [Fact]
        public void ZoomGridRaisesClickDoubleClickAndAreaSelected()
        {
            var grid = new ZoomGrid { Width = 400, Height = 200, CanAreaSelect = true };
            var clicks = new List<Point>();
            var doubles = new List<Point>();
            var areas = new List<ZoomGrid.AreaSelectedEventArgs>();
            grid.Click += (s, e) => clicks.Add(e.Position);
            grid.DoubleClick += (s, e) => doubles.Add(e.Position);
            grid.AreaSelected += (s, e) => areas.Add(e);
            Action<double, double> click = (x, y) =>
            {
                grid.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(x, y)));
                grid.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(x, y)));
            };
            Ui.Run(() => click(10, 20));
            Ui.Pump(500);
            Assert.Equal(new[] { new Point(10, 20) }, clicks);
            Ui.Run(() => { click(30, 30); click(30, 30); });
            Ui.Pump(500);
            Assert.Equal(new[] { new Point(30, 30) }, doubles);
            Assert.Single(clicks);

            Keyboard.Modifiers = ModifierKeys.Control;
            try
            {
                foreach (bool allowZoom in new[] { true, false })
                {
                    grid.AllowZoom = allowZoom;
                    grid.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(100, 50)));
                    grid.RaiseMouseMove(new MouseEventArgs(new Point(40, 150)));
                    grid.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(40, 150)));
                }
            }
            finally
            {
                Keyboard.Modifiers = ModifierKeys.None;
            }
            Assert.Equal(2, areas.Count);
            Assert.All(areas, area => Assert.Equal((400.0, 200.0, 40.0, 50.0, 60.0, 100.0), (area.Width, area.Height, area.SelectedRectXPos, area.SelectedRectYPos, area.SelectedRectWidth, area.SelectedRectHeight)));
        }

        [Fact]
        public void CommandButtonRunsItsCommandAndFollowsCanExecute()
        {
            AdornableControl[] c;
            var container = NewContainer(out c, 10, 40);
            var commandButton = new CommandButton { DelegateCommand = container.DeleteCommand };
            Assert.True(commandButton.ApplyTemplate());
            var button = (Button)commandButton.FindName("Button");
            Assert.False(button.IsEnabled);
            button.RaiseClick();
            Assert.Equal(2, container.Container.Count);
            c[0].IsAdorned = true;
            Assert.True(button.IsEnabled);
            button.RaiseClick();
            Assert.Equal(new[] { c[1] }, container.Container);
            Assert.False(button.IsEnabled);
        }

        [Fact]
        public void CommandCheckButtonFollowsItsCheckProperty()
        {
            var owner = new CheckOwner();
            var button = new CommandCheckButton { CheckProperty = owner.First };
            Assert.True(button.ApplyTemplate());
            var toggle = (ToggleButton)button.FindName("ChkToggle");
            owner.First.DelegateCommand.Execute(null);
            Assert.Equal((true, true), (owner.First.Value, toggle.IsChecked == true));

            button.CheckProperty = owner.Second;
            owner.Second.DelegateCommand.Execute(null);
            owner.First.DelegateCommand.Execute(null);
            Assert.Equal((false, true), (owner.First.Value, toggle.IsChecked == true));
        }

        [Fact]
        public void ZoomVisualizerShowsTheAnimatorsViewport()
        {
            var visualizer = new ZoomVisualizerControl();
            Assert.True(visualizer.ApplyTemplate());
            var zoom = new ZoomAnimator { Width = 200, Height = 100 };
            zoom.ZoomTo(50, 25, 100, 50);
            visualizer.ZoomAnimator = zoom;
            var viewport = (Rectangle)visualizer.FindName("PART_RectangleViewport");
            Assert.True(Deployment.Current.Dispatcher.RunUntil(() => Math.Abs(((viewport.RenderTransform as System.Windows.Media.MatrixTransform)?.Matrix.M11 ?? 0) - 0.5) < 0.01, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void ControlsTakenFromTheScreenAreReleased()
        {
            var root = new Grid();
            (Application.Current ?? new Application()).RootVisual = root;
            WeakReference[] taken = ShowAndTake(root);
            Ui.Pump(300);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.Equal(new[] { false, false, false }, taken.Select(r => r.IsAlive));
            Application.Current.RootVisual = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static WeakReference[] ShowAndTake(Grid root)
        {
            var fadeIn = new FadeInTemplatedControl { Delay = 50 };
            var zoom = new ZoomGrid { Width = 100, Height = 50 };
            root.Children.Add(fadeIn);
            root.Children.Add(zoom);
            Ui.Pump(300);
            root.Children.Clear();
            return new[] { new WeakReference(fadeIn), new WeakReference(zoom), new WeakReference(zoom.ZoomAnimator) };
        }

        [Fact]
        public void LogoControlLoadsItsXamlWithItsNamedParts()
        {
            var logo = new LogoControl();
            var canvas = (Canvas)logo.FindName("AnimatedLogo");
            Assert.Equal(26, canvas.Children.OfType<System.Windows.Shapes.Path>().Count());
            Assert.IsType<Grid>(logo.FindName("StaticLogo"));
            Assert.Equal(26 * 5 + 1, logo.Storyboard.Children.Count);
            logo.Start();
            Assert.All(canvas.Children.OfType<System.Windows.Shapes.Path>(), part => Assert.Equal(1, part.Opacity)); // each part's From-only fade ends at its base value
        }
    }
}
