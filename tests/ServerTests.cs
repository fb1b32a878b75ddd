using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using go1984Server;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using Xunit;

namespace go1984Silverlight.Tests
{
    /// <summary>The server jobs, through the program's classes against the server stand-in.</summary>
    public sealed class ServerTests : IDisposable
    {
        private readonly List<Go1984Server> standIns = new List<Go1984Server>();
        private readonly List<Go1984Node> roots = new List<Go1984Node>();
        private Go1984Node root;

        internal static bool Wait(Func<bool> condition, double seconds = 10)
        {
            return Deployment.Current.Dispatcher.RunUntil(condition, TimeSpan.FromSeconds(seconds));
        }

        internal Go1984Server NewStandIn(ServerOptions options = null)
        {
            var standIn = Go1984Server.StartNew(options ?? new ServerOptions());
            standIns.Add(standIn);
            return standIn;
        }

        /// <summary>
        /// Starts the program as the host does, with a new model as a new process would have, and
        /// logs into the gateway through the login dialog; returns the gateway's first server.
        /// </summary>
        internal ServerNode Start(Go1984Server gateway, bool connected = true)
        {
            ForgetLogin();
            Launch();
            Grid login = null;
            Assert.True(Wait(() => (login = Overlay<UsernamePasswordDialog>()) != null));
            var dialog = login.Children.OfType<UsernamePasswordDialog>().Single();
            Ui.Run(() =>
            {
                ((TextBox)dialog.FindName("UsernameTextBox")).Text = gateway.BaseUrl;
                ((TextBox)dialog.FindName("DomainTextBox")).Text = "admin";
                ((PasswordBox)dialog.FindName("PasswordBox")).Password = "go1984";
                ((Button)login.FindName("Ok")).RaiseClick();
            });
            Assert.True(Wait(() => root.ConnectionState == ConnectionState.Connected && root.ServersNode.Children.Count > 0));
            var server = root.ServersNode.Children[0];
            if (connected)
                Assert.True(Wait(() => server.IsConnected && server.Cameras.Children.Count == gateway.Cameras.Count), server.Status);
            return server;
        }

        /// <summary>Starts the program as the host does, keeping what the isolated storage holds; returns its root.</summary>
        internal Go1984Node Launch()
        {
            Environment.SetEnvironmentVariable("SL_OUT_OF_BROWSER", "1"); // until Dispose: out of browser, elevated
            Ui.Run(() =>
            {
                var app = new App();
                ForgetModel();
                app.RaiseStartup();
            });
            roots.Add(root = Model.Instance.Root);
            return root;
        }

        /// <summary>Forgets the login that "remember" stored.</summary>
        internal static void ForgetLogin()
        {
            using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists("login.txt"))
                    store.DeleteFile("login.txt");
        }

        /// <summary>
        /// Drops the model singleton and the detail views kept for the main page, so that the next
        /// start creates them anew, as a new process would.
        /// </summary>
        internal static void ForgetModel()
        {
            typeof(Model).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ((System.Collections.IDictionary)typeof(go1984Silverlight.ViewModels.NodeBase.NodeBase).GetField("details", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        internal static Grid Overlay<T>()
        {
            return Global.Instance.OverlayGrid.Children.OfType<Grid>().LastOrDefault(g => g.Children.OfType<T>().Any());
        }

        /// <summary>The elements an items control built for its items.</summary>
        internal static List<T> Items<T>(ItemsControl items)
        {
            return Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(items)).Select(i => VisualTreeHelper.GetChild(items, i)).Cast<T>().ToList();
        }

        /// <summary>The element and all those below it.</summary>
        internal static IEnumerable<DependencyObject> Below(DependencyObject element)
        {
            return new[] { element }.Concat(Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(element)).SelectMany(i => Below(VisualTreeHelper.GetChild(element, i))));
        }

        /// <summary>The items a tree, or an item of it, shows under it.</summary>
        internal static List<TreeViewItem> TreeItems(ItemsControl items)
        {
            return Items<DependencyObject>(items).OfType<TreeViewItem>().ToList();
        }

        /// <summary>The name a tree item shows: the first text of the element its template made.</summary>
        internal static TextBlock Name(TreeViewItem item)
        {
            return Below(VisualTreeHelper.GetChild(item, 0)).OfType<TextBlock>().First();
        }

        /// <summary>The tree's item of the node, found as the user finds it: by name, from the top down to the node.</summary>
        internal static TreeViewItem TreeItem(TreeView tree, ViewModels.NodeBase.NodeBase node)
        {
            ItemsControl item = tree;
            foreach (var step in node.AncestorsToRoot.Reverse())
                item = TreeItems(item).Single(i => Name(i).Text == step.Text);
            return (TreeViewItem)item;
        }

        /// <summary>The menu a right click on the element opens: the context menu of the element or of the nearest one above it.</summary>
        internal static MenuItem Menu(FrameworkElement element, ICommand command)
        {
            while (ContextMenuService.GetContextMenu(element) == null)
                element = (FrameworkElement)element.Parent;
            return Items<MenuItem>(ContextMenuService.GetContextMenu(element)).Single(m => m.Command == command);
        }

        /// <summary>Two clicks of the left button at the point, as the user's double click.</summary>
        internal static void DoubleClick(UIElement element, Point at)
        {
            Ui.Run(() =>
            {
                for (int click = 0; click < 2; click++)
                {
                    element.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(at));
                    element.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(at));
                }
            });
        }

        internal static CameraNode Camera(ServerNode server, string name)
        {
            return server.Cameras.Children.Single(c => c.Text == name);
        }

        /// <summary>
        /// Answers a view control's camera dialog (its camera's "..." button) as the user does: the tree lists
        /// the server's cameras by name under it; clicks the named one and presses the button. Returns the camera
        /// selected when the dialog opened.
        /// </summary>
        internal static CameraNode PickCamera(RemanentProperty<string> cameraID, string camera, string button = "Ok")
        {
            Task<bool> shown = null;
            Ui.Run(() => { shown = cameraID.PropertyDialog(); });
            var box = Overlay<CameraSelectorUserControl>();
            var tree = (TreeView)box.Children.OfType<CameraSelectorUserControl>().Single().FindName("CameraTree");
            var cameras = TreeItems(TreeItem(tree, Model.Instance.Root.ServersNode.Children.Single().Cameras));
            Assert.Equal(new[] { "Entrance", "Yard PTZ", "Garage", "Storage" }, cameras.Select(i => Name(i).Text));
            Assert.True(Wait(() => tree.SelectedItem != null, 5));
            var opened = (CameraNode)tree.SelectedItem;
            Ui.Run(() =>
            {
                Name(cameras.Single(i => Name(i).Text == camera)).RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(1, 1)));
                ((Button)box.FindName(button)).RaiseClick();
            });
            Ui.Run(() => shown);
            return opened;
        }

        private static BitmapSource Icon(string name)
        {
            return ImageResources.GetImage(name);
        }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                foreach (var server in roots.SelectMany(r => r.ServersNode.Children).Where(s => s.DisconnectCommand.CanExecute(null)))
                    server.DisconnectCommand.Execute(null);
            });
            Ui.Pump(50);
            foreach (var standIn in standIns)
                standIn.Dispose();
            Environment.SetEnvironmentVariable("SL_OUT_OF_BROWSER", null);
        }

        [Fact]
        public void ServersAreAddedEditedAndRemovedThroughTheirDialogStoredAtTheGatewayAndBackAfterARestart()
        {
            var gateway = NewStandIn();
            Start(gateway);
            var servers = root.ServersNode;

            // Add: the new server's properties dialog, filled in as the user does (its fields' names are
            // the decoded strings of its InitializeComponent: AllCheckBox is the name, and so on).
            Ui.Run(() => servers.AddCommand.Execute(null));
            var added = servers.Children.Last();
            Grid dialog = Overlay<ServerPropertiesDialog>();
            Assert.NotNull(dialog);
            var fields = dialog.Children.OfType<ServerPropertiesDialog>().Single();
            Assert.Same(added, fields.DataContext);
            Assert.Equal("Server", ((TextBox)fields.FindName("AllCheckBox")).Text);
            Ui.Run(() =>
            {
                ((TextBox)fields.FindName("AllCheckBox")).Text = "Second";
                ((TextBox)fields.FindName("ResolutionComboBox")).Text = "127.0.0.1";
                ((TextBox)fields.FindName("DescriptionTextBox")).Text = gateway.Port.ToString();
                ((TextBox)fields.FindName("CameraTextBox")).Text = "admin";
                ((PasswordBox)fields.FindName("PtzTextBox")).Password = "go1984";
                ((Button)dialog.FindName("Ok")).RaiseClick();
            });
            Assert.Equal(("Second", "Second", "127.0.0.1", gateway.Port, "admin", "go1984", 100), (added.Name, added.Text, added.Host, added.Port, added.Username, added.Password, added.Quality));

            // Edit, from the server's menu: Cancel keeps the values (the dialog shows them again, the default
            // quality too), OK takes them.
            foreach (var button in new[] { "Cancel", "Ok" })
            {
                Ui.Run(() => Menu(Name(TreeItem(root.TreeView, added)), added.EditCommand).RaiseClick());
                dialog = Overlay<ServerPropertiesDialog>();
                fields = dialog.Children.OfType<ServerPropertiesDialog>().Single();
                Assert.Equal(("Second", gateway.Port.ToString(), 100.0), (((TextBox)fields.FindName("AllCheckBox")).Text, ((TextBox)fields.FindName("DescriptionTextBox")).Text, ((Slider)fields.FindName("RecordCheckBox")).Value));
                Ui.Run(() =>
                {
                    ((Slider)fields.FindName("RecordCheckBox")).Value = 70;
                    ((Button)dialog.FindName(button)).RaiseClick();
                });
                Assert.Equal(button == "Ok" ? 70 : 100, added.Quality);
                Assert.Null(Overlay<ServerPropertiesDialog>());
            }
            Assert.True(Wait(() => gateway.Settings != null && gateway.Settings.Contains("Second") && !root.IsModified, 5));

            // A restart of the program loads them from the gateway.
            Start(gateway, false);
            var restored = root.ServersNode.Children.Single(s => s.Name == "Second");
            Assert.Equal(("127.0.0.1", gateway.Port, "admin", "go1984", 70), (restored.Host, restored.Port, restored.Username, restored.Password, restored.Quality));
            Assert.Equal(2, root.ServersNode.Children.Count);
            Assert.True(Wait(() => root.ServersNode.Children[0].IsConnected)); // saved connected: its state loads last, after its address

            // Remove (the message box is answered OK), and the gateway forgets it.
            Ui.Run(() => restored.RemoveCommand.Execute(null));
            Assert.DoesNotContain(restored, root.ServersNode.Children);
            Assert.True(Wait(() => !gateway.Settings.Contains("Second"), 5));
        }

        [Fact]
        public void ConnectTakesTheLicenseAndFollowsTheStateRefusesOldServersAndWrongLoginsAndDisconnects()
        {
            var stand = NewStandIn(new ServerOptions { LicenseId = "LIC-42", Edition = "Enterprise" });
            var server = Start(stand);
            Assert.Equal((ConnectionState.Connected, "Connected", "LIC-42", "Enterprise"), (server.ConnectionState, server.Status, server.LicenseID, server.Edition));
            Assert.True(Wait(() => server.ImageSource == Icon("server_connected_16.png")), "icon server_connected_16.png");
            Assert.Single(stand.Sessions);

            Ui.Run(() => Menu(Name(TreeItem(root.TreeView, server)), server.DisconnectCommand).RaiseClick()); // the server's tree item's menu
            Assert.True(Wait(() => server.ConnectionState == ConnectionState.Disconnected && stand.Sessions.Count == 0));
            Assert.Empty(server.Cameras.Children);
            Assert.True(Wait(() => server.ImageSource == Icon("server_offline_16.png")), "icon server_offline_16.png");

            // A server older than 3.7.2.3 or than the client is refused with the program's message.
            foreach (var version in new[] { "3.7.2.2", "3.8.3.6" })
            {
                stand.Options.Version = version;
                Ui.Run(() => server.ConnectCommand.Execute(null));
                Assert.True(Wait(() => server.ConnectionState == ConnectionState.ConnectError));
                Assert.StartsWith("Server version too old: ", server.Status);
                Assert.Contains(version, server.Status);
                Assert.True(Wait(() => server.ImageSource == Icon("server_disconnected_16.png")), "icon server_disconnected_16.png");
                Ui.Run(() => server.DisconnectCommand.Execute(null));
                Assert.True(Wait(() => server.ConnectionState == ConnectionState.Disconnected));
            }
            stand.Options.Version = "3.8.3.7";

            // A wrong password gets 401; a server that accepts no more logins 406.
            server.Password = "wrong";
            Ui.Run(() => server.ConnectCommand.Execute(null));
            Assert.True(Wait(() => server.ConnectionState == ConnectionState.ConnectOK));
            Assert.Contains("401", server.Status);
            Ui.Run(() => server.DisconnectCommand.Execute(null));
            server.Password = "go1984";
            stand.Options.RefuseLogins = true;
            Assert.True(Wait(() => server.ConnectionState == ConnectionState.Disconnected));
            Ui.Run(() => server.ConnectCommand.Execute(null));
            Assert.True(Wait(() => server.ConnectionState == ConnectionState.ConnectOK));
            Assert.Equal("Server refused the connection (406)", server.Status);
            Assert.Equal(new[] { 401, 406 }, stand.Requests.Where(r => r.Route.StartsWith("login-")).Select(r => r.Status));
        }

        [Fact]
        public void CameraListGivesEachCameraItsNameFlagsPtzCapabilitiesAndPresets()
        {
            var stand = NewStandIn();
            var server = Start(stand);
            Assert.Equal(new[] { "Entrance", "Yard PTZ", "Garage", "Storage" }, server.Cameras.Children.Select(c => c.Text));
            Assert.Equal(new[] { true, true, true, false }, server.Cameras.Children.Select(c => c.Active));
            Assert.Equal(new[] { false, false, true, false }, server.Cameras.Children.Select(c => c.Error));
            var yard = Camera(server, "Yard PTZ");
            Assert.True(yard.IsPtz && yard.IsIP && yard.CanPan && yard.CanTilt && yard.CanZoom && yard.CanSliderZoom && yard.CanPreset && yard.CanClickPT && yard.CanAreaZoom);
            Assert.False(yard.CanManualFocus || yard.CanAutoFocus || yard.CanManualIris);
            Assert.Equal(new[] { "Gate", "Parking", "Door", "Fence", "" }, new[] { yard.Preset1, yard.Preset2, yard.Preset3, yard.Preset4, yard.Preset16 });
            var entrance = Camera(server, "Entrance");
            Assert.False(entrance.IsPtz || entrance.CanPreset || entrance.CanPan);
            Assert.True(Wait(() => server.Cameras.Children.All(c => c.Scenes.Count > 0 && c.Children.Count > 0)));
            Assert.DoesNotContain(root.LogsWithChildren, e => e.Level >= LogLevel.Warning && !e.Message.StartsWith("Loading configuration from"));

            // A camera the server no longer lists leaves with the next reload of the list; the cameras' row count follows.
            var told = new List<string>();
            server.Cameras.PropertyChanged += (s, e) => told.Add(e.PropertyName);
            lock (stand.Sync)
                stand.Cameras.RemoveAll(c => c.Name == "Garage");
            Assert.True(Wait(() => server.Cameras.Children.Count == 3, 8));
            Assert.Equal((1, true), (server.Cameras.RowCount, told.Contains("RowCount")));
        }

        [Fact]
        public void LiveStreamDecodesFramesCountsFpsUpdatesTimesAndMotionManagedAndThroughHpcAndEndsOnDisconnect()
        {
            var stand = NewStandIn();
            var server = Start(stand);
            var entrance = Camera(server, "Entrance");
            var yard = Camera(server, "Yard PTZ");
            Func<CameraNode, int> pixel = camera => camera.FullBitmap.Pixels[60 * camera.FullBitmap.PixelWidth + 300];
            // The frame's colour at (300, 60): the camera's colour, shaded by 7/8.
            Action<CameraNode, byte[]> looksLike = (camera, rgb) =>
            {
                Assert.Equal((320, 240), (camera.FullBitmap.PixelWidth, camera.FullBitmap.PixelHeight));
                int p = pixel(camera);
                Assert.InRange((p >> 16) & 255, rgb[0] * 7 / 8 - 12, rgb[0] * 7 / 8 + 12);
                Assert.InRange((p >> 8) & 255, rgb[1] * 7 / 8 - 12, rgb[1] * 7 / 8 + 12);
                Assert.InRange(p & 255, rgb[2] * 7 / 8 - 12, rgb[2] * 7 / 8 + 12);
            };
            // Managed decoding: each frame a new bitmap. Through HPC: decoded into the same one.
            foreach (bool hpc in new[] { false, true })
            {
                root.HPCActive = hpc;
                int count = stand.LiveAnswerCount;
                Assert.True(Wait(() => stand.LiveAnswerCount > count + 2 && entrance.FullBitmap != null && yard.FullBitmap != null));
                var bitmap = entrance.FullBitmap;
                var pixels = bitmap.Pixels.ToArray();
                Assert.True(Wait(() => hpc ? !bitmap.Pixels.SequenceEqual(pixels) : entrance.FullBitmap != bitmap));
                Assert.Equal(hpc, bitmap == entrance.FullBitmap);
                looksLike(entrance, stand.FindCamera("Entrance").Color);
                looksLike(yard, stand.FindCamera("Yard PTZ").Color);
            }
            Assert.True(Wait(() => entrance.FPS != null && int.Parse(entrance.FPS) > 0));
            Assert.InRange((stand.FindCamera("Entrance").LastImage - entrance.LiveImageDateTime).TotalSeconds, 0, 2);
            Assert.InRange((DateTime.Now - entrance.MotionDateTime).TotalSeconds, 0, 5);
            Assert.Equal(1.0, entrance.MotionOpacity);
            Assert.True(Wait(() => yard.MotionOpacity < 1.0), "no motion on the yard: its image dims");
            Assert.Equal("0", Camera(server, "Garage").FPS); // the camera with an error sends no frames

            Ui.Run(() => server.DisconnectCommand.Execute(null));
            Assert.True(Wait(() => server.ConnectionState == ConnectionState.Disconnected));
            Ui.Pump(600);
            int answers = stand.LiveAnswerCount;
            Ui.Pump(1500);
            Assert.Equal(answers, stand.LiveAnswerCount);
        }

        [Fact]
        public void TheCameraDetailShowsTheCamerasLiveFrame()
        {
            var stand = NewStandIn();
            var entrance = Camera(Start(stand), "Entrance");
            var image = (Image)ArchiveTests.Select<CameraDetail>(entrance).FindName("image");
            Assert.True(Wait(() => entrance.FullBitmap != null && entrance.FullBitmap.PixelWidth == 320)); // a frame of the stream
            Assert.Same(entrance.FullBitmap, image.Source);
            // The image's context menu stretches it to fill.
            Ui.Run(() => Menu(image, entrance.StretchUniformToFillCommand).RaiseClick());
            Assert.Equal(Stretch.UniformToFill, entrance.Stretch);
        }

        [Fact]
        public void TheTreeShowsTheNodesByNameNestedDownToADaysScenesAndACamerasItemShowsItsThumbnail()
        {
            var stand = NewStandIn();
            var entrance = Camera(Start(stand), "Entrance");
            Assert.True(Wait(() => entrance.Children.Count > 0 && entrance.Children[0].Children.Count > 0));
            var day = entrance.Children[0].Children[0];

            // A click on the day's name selects it, and its scenes come under it; each item from the top down lists its node's children.
            Ui.Run(() => Name(TreeItem(root.TreeView, day)).RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(1, 1))));
            Assert.True(Wait(() => day.Children.Count > 0 && TreeItems(TreeItem(root.TreeView, day)).Count == day.Children.Count, 5));
            Assert.Equal(new[] { root.Text }, TreeItems(root.TreeView).Select(i => Name(i).Text));
            foreach (var node in day.AncestorsToRoot)
                Assert.Equal(node.ChildrenAndFolders.Select(c => c.Text), TreeItems(TreeItem(root.TreeView, node)).Select(i => Name(i).Text));

            var icon = (Image)Below(VisualTreeHelper.GetChild(TreeItem(root.TreeView, entrance), 0)).OfType<CameraTreeItem>().Single().FindName("Icon");
            Assert.True(Wait(() => entrance.ModelBitmap != null && icon.Source == entrance.ModelBitmap));
        }

        [Fact]
        public void TheCamerasDetailShowsEachCamerasThumbnailDimmedWithoutMotionLitByTheMouseAndADoubleClickShowsItsMonthsAnew()
        {
            var stand = NewStandIn();
            var server = Start(stand);
            var detail = ArchiveTests.Select<CamerasDetail>(server.Cameras);
            var items = (ItemsControl)detail.FindName("MonthContentPresenter");
            var images = Items<Image>(items);
            Assert.Equal(server.Cameras.Children, images.Select(i => i.DataContext));
            Assert.True(Wait(() => images.All(i => i.Source == ((CameraNode)i.DataContext).ModelBitmap) && images[0].Source != null));

            // No motion on the yard: its image dims, the mouse entering it lights it up, and it dims again.
            var yard = images[1];
            var camera = (CameraNode)yard.DataContext;
            Assert.True(Wait(() => yard.Opacity < 1));
            Assert.Equal(camera.MotionOpacity, yard.Opacity);
            Ui.Run(() => detail.RaiseMouseEnter(new MouseEventArgs(new Point(5, 5)) { OriginalSource = yard }));
            Assert.Equal(1.0, yard.Opacity);
            Assert.True(Wait(() => yard.Opacity < 1));

            // A double click on it shows its months anew.
            Assert.True(Wait(() => camera.Children.Count > 0));
            var refreshed = new List<object>();
            foreach (var month in camera.Children)
                month.Refresh += (sender, e) => refreshed.Add(sender);
            DoubleClick(yard, new Point(5, 5));
            Assert.Equal(camera.Children, refreshed);
        }

        [Fact]
        public void FrameRateAndZoomModeReachTheServerWithCameraAndValue()
        {
            var stand = NewStandIn();
            var server = Start(stand);
            var yard = Camera(server, "Yard PTZ");
            Ui.Run(() =>
            {
                yard.SetFpsAsync(1.5);
                yard.SetSliderZoomAsync(3);
                Camera(server, "Entrance").SetSliderZoomAsync(4);
            });
            Assert.True(Wait(() => stand.Commands.Count(c => c.Kind == "FPS" || c.Kind == "Mode") == 2, 5));
            Ui.Pump(200);
            var commands = stand.Commands.Where(c => c.Kind == "FPS" || c.Kind == "Mode").Select(c => c.ToString()).OrderBy(c => c);
            Assert.Equal(new[] { "FPS Yard PTZ FPS=10", "Mode Yard PTZ Mode=3" }, commands);
            Assert.Equal((10, 3), (stand.FindCamera("Yard PTZ").Fps, stand.FindCamera("Yard PTZ").Mode));
        }

        [Fact]
        public void EventsOfTheStreamBecomeEventNodesWhoseOnOffCommandsTheServerRecords()
        {
            var stand = NewStandIn();
            var server = Start(stand);
            EventsNode events = null;
            Assert.True(Wait(() => (events = server.Children.OfType<EventsNode>().FirstOrDefault()) != null && events.Children.Count == 2));
            Assert.Equal(new[] { ("Alarm", false), ("Motion detection", true) }, events.Children.Select(e => (e.Text, e.Value)));

            var alarm = events.Children[0];
            Ui.Run(() =>
            {
                alarm.OnCommand.Execute(null);
                events.Children[1].OffCommand.Execute(null);
            });
            Assert.True(Wait(() => stand.Commands.Count(c => c.Kind == "Event") == 2, 5));
            Assert.Equal(new[] { "Event  name=Alarm&on=1", "Event  name=Motion detection&on=0" }, stand.Commands.Where(c => c.Kind == "Event").Select(c => c.ToString()).OrderBy(c => c));
            Assert.True(Wait(() => alarm.Value && !events.Children[1].Value));
        }

        [Fact]
        public void SavingALiveSnapshotWritesTheLastJpegToTheChosenFile()
        {
            var stand = NewStandIn();
            var server = Start(stand);
            var entrance = Camera(server, "Entrance");
            root.HPCActive = false; // the shown frame and the saved file decode alike
            var shown = entrance.FullBitmap;
            Assert.True(Wait(() => entrance.FullBitmap != shown && entrance.FullBitmap.PixelWidth == 320));
            lock (stand.Sync)
                stand.FindCamera("Entrance").Active = false; // no more frames: the last one stays
            int answers = stand.LiveAnswerCount;
            Assert.True(Wait(() => stand.LiveAnswerCount >= answers + 3));

            string path = Path.Combine(Path.GetTempPath(), "go1984-snapshot-" + Guid.NewGuid().ToString("N") + ".jpg");
            Environment.SetEnvironmentVariable("SL_SAVE_FILE", path);
            try
            {
                Ui.Run(() => entrance.SaveImageCommand.Execute(null));
                Assert.True(Wait(() => File.Exists(path) && new FileInfo(path).Length > 0, 5));
                Ui.Pump(100);
                var saved = new BitmapImage();
                using (var file = File.OpenRead(path))
                    saved.SetSource(file);
                Assert.Equal(entrance.FullBitmap.Pixels, new WriteableBitmap(saved).Pixels);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_SAVE_FILE", null);
                File.Delete(path);
            }
        }
    }
}
