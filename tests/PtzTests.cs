using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.SL.Controls;
using go1984Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using Xunit;

namespace go1984Silverlight.Tests
{
    /// <summary>The PTZ and preset jobs (issue 6), through the program's classes against the server stand-in.</summary>
    public sealed class PtzTests : IDisposable
    {
        private readonly ServerTests host = new ServerTests();

        public void Dispose() => host.Dispose();

        private static string[] Sent(Go1984Server stand, string kind, int count)
        {
            Assert.True(ServerTests.Wait(() => stand.Commands.Count(c => c.Kind == kind) >= count, 5), kind + " commands: " + stand.Commands.Count(c => c.Kind == kind));
            return stand.Commands.Where(c => c.Kind == kind).Select(c => c.ToString()).ToArray();
        }

        [Fact]
        public void DirectionCommandsSendTheirPtzRequestAndZoomIsNotOfferedWithoutCapability()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var yard = ServerTests.Camera(server, "Yard PTZ");
            var commands = new (ICommand Command, string Direction)[]
            {
                (yard.PtzLeftCommand, "Left"), (yard.PtzRightCommand, "Right"), (yard.PtzUpCommand, "Up"), (yard.PtzDownCommand, "Down"),
                (yard.PtzLeftUpCommand, "UpLeft"), (yard.PtzRightUpCommand, "UpRight"), (yard.PtzLeftDownCommand, "DownLeft"), (yard.PtzRightDownCommand, "DownRight"),
                (yard.PtzHomeCommand, "Stop") /* the centre button: the string table has no Home */, (yard.ZoomInCommand, "ZoomIn"), (yard.ZoomOutCommand, "ZoomOut"),
            };
            foreach (var (command, direction) in commands)
            {
                int before = stand.Commands.Count(c => c.Kind == "PTZ");
                Assert.True(command.CanExecute(null), direction);
                Ui.Run(() => command.Execute(null));
                Assert.Equal("PTZ Yard PTZ PTZ=" + direction, Sent(stand, "PTZ", before + 1).Last());
            }

            // A camera without PTZ (its zoom capability off) is not offered zooming.
            var entrance = ServerTests.Camera(server, "Entrance");
            Assert.False(entrance.CanZoom);
            Assert.False(entrance.ZoomInCommand.CanExecute(null));
            Assert.False(entrance.ZoomOutCommand.CanExecute(null));
        }

        [Fact]
        public void PresetsOneToSixteenSendTheirNumberAndOnlyNamedPresetsAreOffered()
        {
            var stand = host.NewStandIn();
            var yardStand = stand.FindCamera("Yard PTZ");
            for (int i = 4; i < 15; i++) // 16 stays without a name
                yardStand.Presets[i] = "P" + (i + 1);
            var server = host.Start(stand);
            var yard = ServerTests.Camera(server, "Yard PTZ");
            var presets = new ICommand[]
            {
                yard.Preset1Command, yard.Preset2Command, yard.Preset3Command, yard.Preset4Command,
                yard.Preset5Command, yard.Preset6Command, yard.Preset7Command, yard.Preset8Command,
                yard.Preset9Command, yard.Preset10Command, yard.Preset11Command, yard.Preset12Command,
                yard.Preset13Command, yard.Preset14Command, yard.Preset15Command, yard.Preset16Command,
            };
            Assert.Equal(new[] { "Gate", "Parking", "Door", "Fence", "P5", "" }, new[] { yard.Preset1, yard.Preset2, yard.Preset3, yard.Preset4, yard.Preset5, yard.Preset16 });
            for (int n = 1; n <= 16; n++)
            {
                var command = presets[n - 1];
                Assert.Equal(n != 16, command.CanExecute(null)); // a preset without a name is not offered
                Ui.Run(() => command.Execute(null));
                Assert.Equal("Preset Yard PTZ preset=" + n, Sent(stand, "Preset", n).Last());
                Assert.Equal(n, yardStand.Preset);
            }
            Assert.False(ServerTests.Camera(server, "Entrance").Preset1Command.CanExecute(null)); // no PTZ: no presets
        }

        [Fact]
        public void CameraDetailClickPanTiltAreaZoomAndWheelZoomSendValuesFromTheMouse()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var yard = ServerTests.Camera(server, "Yard PTZ");
            CameraDetail detail = null;
            ZoomGrid grid = null;
            Ui.Run(() =>
            {
                detail = new CameraDetail { DataContext = yard };
                var image = (Image)detail.FindName("image");
                image.Width = 320;
                image.Height = 240;
                grid = (ZoomGrid)detail.FindName("zoomGrid");
                grid.Width = 400;
                grid.Height = 200;
            });
            Assert.Same(yard, detail.DataContext);
            Ui.Pump(1100); // the wheel zooms at most once a second
            Keyboard.Modifiers = ModifierKeys.Control;
            try
            {
                // Ctrl+click: pan/tilt to the point, with the image's size.
                Ui.Run(() =>
                {
                    grid.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(200, 60)));
                    grid.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(200, 60)));
                });
                Ui.Pump(500);
                Assert.Equal("Move Yard PTZ P=200&T=60&Z=320&N=240", Sent(stand, "Move", 1).Single());

                // Ctrl+drag: area zoom with the grid's size and the area; an empty area as well.
                Action<Point, Point> drag = (from, to) => Ui.Run(() =>
                {
                    grid.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(from));
                    grid.RaiseMouseMove(new MouseEventArgs(to));
                    grid.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(to));
                });
                drag(new Point(100, 50), new Point(40, 150));
                drag(new Point(40, 50), new Point(40, 50));
                Ui.Pump(500);
                Assert.Equal(new[] { "Update Yard PTZ Z=400&N=200&W=40&H=50&I=100&M=150" }, Sent(stand, "Update", 1));
                // The empty area is no area zoom: the grid makes it a click, which pans/tilts to the point.
                Assert.Equal("Move Yard PTZ P=40&T=50&Z=320&N=240", Sent(stand, "Move", 2).Last());
                Assert.Single(stand.Commands, c => c.Kind == "Update");

                // Ctrl+wheel: up zooms in, down (a second later) out.
                Ui.Run(() => grid.RaiseMouseWheel(new MouseWheelEventArgs(new Point(10, 10), 120)));
                Ui.Pump(1100);
                Ui.Run(() => grid.RaiseMouseWheel(new MouseWheelEventArgs(new Point(10, 10), -120)));
                Assert.Equal(new[] { "PTZ Yard PTZ PTZ=ZoomIn", "PTZ Yard PTZ PTZ=ZoomOut" }, Sent(stand, "PTZ", 2));
            }
            finally
            {
                Keyboard.Modifiers = ModifierKeys.None;
            }
        }
    
        [Fact]
        public void PtzAndPresetViewControlsRunTheCommandsOfTheCameraTheyAreSetTo()
        {
            var stand = host.NewStandIn();
            var server = host.Start(stand);
            var yard = ServerTests.Camera(server, "Yard PTZ");
            // In the view, each control's camera is picked in its camera dialog.
            var view = ViewModels.Model.Instance.Root.ViewsNode.Children.Single();
            var ptz = ViewTests.AddControl<PtzViewControl>(view, "Ptz Control");
            var presets = ViewTests.AddControl<PresetViewControl>(view, "Ptz Presets");
            ServerTests.PickCamera(ptz.CameraIDRemanentProperty, "Yard PTZ");
            ServerTests.PickCamera(presets.CameraIDRemanentProperty, "Yard PTZ");
            Assert.Same(yard, ptz.Camera);
            Assert.Same(yard, presets.Camera);
            // The preset buttons offered are Yard PTZ's named presets.
            var buttons = ((StackPanel)((Grid)presets.FindName("ContentGrid")).Children[1]).Children.OfType<Button>();
            Assert.Equal(new[] { true, true, true, true, false }, buttons.Select(b => b.Command.CanExecute(null)).Take(5));
            // Their buttons, as the user clicks them.
            Ui.Run(() =>
            {
                ((RepeatButton)ptz.FindName("LeftButton")).RaiseClick();
                ((RepeatButton)ptz.FindName("ZoomInButton")).RaiseClick();
            });
            Assert.Equal(new[] { "PTZ Yard PTZ PTZ=Left", "PTZ Yard PTZ PTZ=ZoomIn" }, Sent(stand, "PTZ", 2).OrderBy(c => c)); // sent at once: either may arrive first
            Ui.Run(() => buttons.ElementAt(2).RaiseClick());
            Assert.Equal(new[] { "Preset Yard PTZ preset=3" }, Sent(stand, "Preset", 1));
        }
    }
}
