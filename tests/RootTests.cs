using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Server;
using weldavia.SL.Core;
using Xunit;

namespace go1984Silverlight.Tests
{
    /// <summary>The root node's jobs (issue 9), through Go1984Node and its commands against the server stand-in.</summary>
    public sealed class RootTests : IDisposable
    {
        private readonly ServerTests host = new ServerTests();

        public void Dispose()
        {
            Keyboard.Modifiers = ModifierKeys.None;
            Ui.Run(() =>
            {
                if (Application.Current.Host.Content.IsFullScreen)
                    Application.Current.Host.Content.IsFullScreen = false;
            });
            host.Dispose();
            ServerTests.ForgetLogin();
        }

        private static string[] StoredLogin()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var reader = new StreamReader(store.OpenFile("login.txt", FileMode.Open)))
                return reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static T Field<T>(UsernamePasswordDialog dialog, string name) where T : class
        {
            return (T)dialog.FindName(name);
        }

        /// <summary>The login dialog shown (another than <paramref name="before"/>).</summary>
        private static Grid LoginDialog(Grid before = null)
        {
            Grid login = null;
            Assert.True(ServerTests.Wait(() => (login = ServerTests.Overlay<UsernamePasswordDialog>()) != null && login != before, 5), "no login dialog");
            Assert.Single(Global.Instance.OverlayGrid.Children.OfType<Grid>(), g => g.Children.OfType<UsernamePasswordDialog>().Any());
            return login;
        }

        private static void Login(Grid login, string url, string user, string password, bool remember)
        {
            var dialog = login.Children.OfType<UsernamePasswordDialog>().Single();
            Ui.Run(() =>
            {
                Field<TextBox>(dialog, "UsernameTextBox").Text = url;
                Field<TextBox>(dialog, "DomainTextBox").Text = user;
                Field<PasswordBox>(dialog, "PasswordBox").Password = password;
                Field<ToggleButton>(dialog, "RememberCheckBox").IsChecked = remember;
                ((Button)login.FindName("Ok")).RaiseClick();
            });
        }

        private static bool Connected(Go1984Node root)
        {
            return root.ConnectionState == ConnectionState.Connected && root.ServersNode.Children.Count > 0;
        }

        /// <summary>Starts the program and logs into the gateway (ServerTests.Start); returns the root.</summary>
        private Go1984Node StartConnected(Go1984Server stand)
        {
            host.Start(stand);
            return Model.Instance.Root;
        }

        /// <summary>The item of the root's menu, from its tree item.</summary>
        private static MenuItem Menu(Go1984Node root, ICommand command)
        {
            return ServerTests.Menu(ServerTests.Name(ServerTests.TreeItem(root.TreeView, root)), command);
        }

        /// <summary>The text of the message dialog shown, after which its OK is clicked; null when none is shown.</summary>
        private static string Message(double seconds = 5)
        {
            Grid box = null;
            if (!ServerTests.Wait(() => (box = ServerTests.Overlay<MessageDialog>()) != null, seconds))
                return null;
            string text = ((TextBlock)box.Children.OfType<MessageDialog>().Single().FindName("DescriptionTextBox")).Text;
            Ui.Run(() => ((Button)box.FindName("Ok")).RaiseClick());
            return text;
        }

        [Fact]
        public void GatewayLoginAsksAgainOn401AndARememberedLoginIsStoredEncryptedAndLogsInAtTheNextStart()
        {
            var stand = host.NewStandIn();
            ServerTests.ForgetLogin();
            var root = host.Launch();
            var first = LoginDialog();
            Login(first, stand.BaseUrl, "admin", "wrong", true);

            // 401: no message, the login again, filled in as remembered.
            Assert.True(ServerTests.Wait(() => stand.Requests.Any(r => r.Route == "settings-unauthorized"), 5));
            var again = LoginDialog(first);
            var dialog = again.Children.OfType<UsernamePasswordDialog>().Single();
            Assert.Equal((stand.BaseUrl, "admin", "wrong", true), (Field<TextBox>(dialog, "UsernameTextBox").Text, Field<TextBox>(dialog, "DomainTextBox").Text, Field<PasswordBox>(dialog, "PasswordBox").Password, Field<ToggleButton>(dialog, "RememberCheckBox").IsChecked == true));
            Assert.Null(ServerTests.Overlay<MessageDialog>());
            Assert.Equal(ConnectionState.Disconnected, root.ConnectionState);
            Login(again, stand.BaseUrl, "admin", "go1984", true);
            Assert.True(ServerTests.Wait(() => Connected(root)));

            // Stored: the address, "1", the user name and password encrypted.
            var stored = StoredLogin();
            Assert.Equal(4, stored.Length);
            Assert.Equal((stand.BaseUrl, "1"), (stored[0], stored[1]));
            Assert.DoesNotContain("admin", stored[2]);
            Assert.DoesNotContain("go1984", stored[3]);

            // The next start logs in with it, without asking.
            int settingsRequests = stand.Requests.Count(r => r.Route == "settings");
            root = host.Launch();
            Assert.Equal((stand.BaseUrl, "admin", "go1984"), (root.Source, root.Username, root.Password));
            Assert.True(ServerTests.Wait(() => Connected(root)));
            Assert.Null(ServerTests.Overlay<UsernamePasswordDialog>());
            Assert.Equal(settingsRequests + 1, stand.Requests.Count(r => r.Route == "settings"));
        }

        [Fact]
        public void ALoginNotRememberedKeepsOnlyTheAddressAndTheNextStartAsksAgain()
        {
            var stand = host.NewStandIn();
            ServerTests.ForgetLogin();
            var root = host.Launch();
            Login(LoginDialog(), stand.BaseUrl.Substring("http://".Length) + "/", "admin", "go1984", false); // without scheme, with a slash
            Assert.True(ServerTests.Wait(() => Connected(root)));
            Assert.Equal(stand.BaseUrl, root.Source);
            Assert.Equal(new[] { stand.BaseUrl, "0" }, StoredLogin());

            root = host.Launch();
            Assert.Equal((stand.BaseUrl, "", ""), (root.Source, root.Username, root.Password));
            var login = LoginDialog(); // the configuration without credentials got 401
            var dialog = login.Children.OfType<UsernamePasswordDialog>().Single();
            Assert.Equal((stand.BaseUrl, "", "", false), (Field<TextBox>(dialog, "UsernameTextBox").Text, Field<TextBox>(dialog, "DomainTextBox").Text, Field<PasswordBox>(dialog, "PasswordBox").Password, Field<ToggleButton>(dialog, "RememberCheckBox").IsChecked == true));
            Assert.Contains(stand.Requests, r => r.Route == "settings-unauthorized");
            Login(login, stand.BaseUrl, "admin", "go1984", false);
            Assert.True(ServerTests.Wait(() => Connected(root)));
        }

        [Fact]
        public void SettingsArePostedWhenChangedAndTheNextStartLoadsThem()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            int saved = stand.SettingsSaveCount;
            Ui.Run(() =>
            {
                root.ScenePlayMode = ScenePlayMode.Slow2;
                root.DimmValue = 0.5;
            });
            Assert.True(ServerTests.Wait(() => stand.SettingsSaveCount > saved && !root.IsModified, 5));
            var posted = System.Xml.Linq.XElement.Parse(stand.Settings);
            Assert.Equal(("Settings", "3.8.3.7"), (posted.Name.LocalName, (string)posted.Attribute("Version")));
            Assert.NotNull(posted.Element("Go1984Node"));

            host.Start(stand, false);
            root = Model.Instance.Root;
            Assert.Equal((ScenePlayMode.Slow2, 0.5), (root.ScenePlayMode, root.DimmValue));
        }

        [Fact]
        public void UpdateCheckComparesTheGatewaysBuildStampWithTheProgramsAndSaysSo()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            Assert.True(root.CheckForUpdateCommand.CanExecute(null));
            Ui.Run(() => root.CheckForUpdateCommand.Execute(null));
            Assert.Equal("No update is available.", Message());

            stand.Options.BuildStamp = "3.9.0.0";
            Ui.Run(() => root.CheckForUpdateCommand.Execute(null));
            Assert.Equal("Version 3.9.0.0 is available. Installed version: 3.8.3.7", Message());
            Assert.Equal(2, stand.Requests.Count(r => r.Route == "versionno"));
        }

        [Fact]
        public void FullScreenAndNormalScreenSwitchTheWindowAndOfferEachOther()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            var content = Application.Current.Host.Content;
            Assert.Equal((true, false), (root.FullScreenCommand.CanExecute(null), root.NormalScreenCommand.CanExecute(null)));
            Ui.Run(() => Menu(root, root.FullScreenCommand).RaiseClick());
            Assert.True(content.IsFullScreen);
            Assert.Equal((false, true), (root.FullScreenCommand.CanExecute(null), root.NormalScreenCommand.CanExecute(null)));
            Ui.Run(() => Menu(root, root.NormalScreenCommand).RaiseClick());
            Assert.False(content.IsFullScreen);
            Assert.Equal((true, false), (root.FullScreenCommand.CanExecute(null), root.NormalScreenCommand.CanExecute(null)));
        }

        [Fact]
        public void DarkAndLightThemesAreAppliedToTheMainPage()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            var theme = (System.Windows.Controls.Theming.Theme)App.MainPage.FindName("theme");
            foreach (var (command, name) in new[] { (root.DarkCommand, "Dark"), (root.LightCommand, "Light") })
            {
                Ui.Run(() => command.Execute(null));
                Assert.Equal("/go1984Silverlight;component/Themes/" + name + ".xaml", theme.ThemeUri.OriginalString);
                Assert.NotNull(Application.GetResourceStream(theme.ThemeUri));
            }
        }

        [Fact]
        public void ClearLocalCacheIsNotOfferedWithoutDiskCacheAndEmptiesTheReplayOfLiveFrames()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            Assert.False(root.ClearLocalCacheCommand.CanExecute(null)); // the disk cache is off in this build
            Assert.True(ServerTests.Wait(() => root.ReplayManager.MemoryUsage > 0, 5));
            Ui.Run(() => root.ClearLocalCacheCommand.Execute(null));
            Ui.Pump(300);
            long usage = root.ReplayManager.MemoryUsage;
            Assert.Equal(0, usage);
            int answers = stand.LiveAnswerCount;
            Assert.True(ServerTests.Wait(() => stand.LiveAnswerCount > answers + 2, 5));
            Assert.Equal(usage, root.ReplayManager.MemoryUsage);
        }

        [Fact]
        public void ExitWithCtrlOrAltTogglesDebugModeElseSavesTheSettingsAndExits()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            bool exited = false;
            Application.Current.Exit += (s, e) => exited = true;
            bool debug = Model.Instance.IsDebug;
            foreach (var modifier in new[] { ModifierKeys.Control, ModifierKeys.Alt })
            {
                Keyboard.Modifiers = modifier;
                Ui.Run(() => Menu(root, root.ExitCommand).RaiseClick());
                Assert.Equal(debug = !debug, Model.Instance.IsDebug);
            }
            Ui.Pump(200);
            Assert.False(exited);

            Keyboard.Modifiers = ModifierKeys.None;
            int saved = stand.SettingsSaveCount;
            Ui.Run(() => Menu(root, root.ExitCommand).RaiseClick());
            Assert.True(ServerTests.Wait(() => exited));
            Assert.Equal(saved + 1, stand.SettingsSaveCount);
            Assert.Equal(debug, Model.Instance.IsDebug);
        }

        [Fact]
        public void HistoryGoesBackAndForwardThroughTheSelectedNodesAndStopsAtEitherEnd()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            typeof(NodeHistory).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null); // a new process's history
            var history = root.History;
            var server = root.ServersNode.Children[0];
            foreach (var node in new NodeBase[] { root.ServersNode, root.ViewsNode, server })
                Ui.Run(() => TreeViewExtensions.SelectItem(root.TreeView, node));
            Func<object> selected = () => root.TreeView.SelectedItem;

            Assert.False(history.ForwardCommand.CanExecute(null));
            Ui.Run(() => history.BackwardCommand.Execute(null));
            Assert.Same(root.ViewsNode, selected());
            Ui.Run(() => history.BackwardCommand.Execute(null));
            Assert.Same(root.ServersNode, selected());
            Assert.False(history.BackwardCommand.CanExecute(null));
            Ui.Run(() => history.ForwardCommand.Execute(null));
            Assert.Same(root.ViewsNode, selected());
            Ui.Run(() => history.ForwardCommand.Execute(null));
            Assert.Same(server, selected());
            Assert.False(history.ForwardCommand.CanExecute(null));

            // A node selected after going back ends the way forward.
            Ui.Run(() => history.BackwardCommand.Execute(null));
            Ui.Run(() => TreeViewExtensions.SelectItem(root.TreeView, root));
            Assert.False(history.ForwardCommand.CanExecute(null));
            Ui.Run(() => history.BackwardCommand.Execute(null));
            Assert.Same(root.ViewsNode, selected());
            Ui.Pump(300);
            var shown = ((Grid)App.MainPage.FindName("GridContents")).Children.OfType<NodeControlBase>().Single(d => d.Visibility == Visibility.Visible);
            Assert.Same(root.ViewsNode, shown.DataContext);
        }

        [Fact]
        public void TheLogShowsErrorsAndInformationOfTheNodeAndBelowButNotDebugAndAsFiltered()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            var yard = ServerTests.Camera(root.ServersNode.Children[0], "Yard PTZ");
            Ui.Run(() =>
            {
                yard.PtzLeftCommand.Execute(null); // logged as Debug
                yard.Preset1Command.Execute(null); // logged as Information
            });
            Assert.True(ServerTests.Wait(() => root.LogsWithChildren.Any(e => e.Node == yard && e.Level == LogLevel.Information), 5));
            var levels = root.LogsWithChildren.Select(e => e.Level).Distinct().ToArray();
            Assert.Contains(LogLevel.Error, levels);
            Assert.Contains(LogLevel.Information, levels);
            Assert.DoesNotContain(LogLevel.Debug, levels);
            Assert.DoesNotContain(LogLevel.Trace, levels);
            Assert.Empty(yard.LogsWithChildren.Where(e => e.Node != yard));

            root.LogFilterInfo = false;
            Assert.DoesNotContain(root.LogsWithChildren, e => e.Level == LogLevel.Information);
            root.LogFilterError = false;
            Assert.DoesNotContain(root.LogsWithChildren, e => e.Level == LogLevel.Error);
        }

        [Fact]
        public void ClientInfoRowsTellVersionBuildSystemMemoryAndInstallState()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            var rows = root.ClientInfosView.Cast<InfoRow>().ToDictionary(r => r.Caption, r => r.Value);
            Assert.Equal("3.8.3.7", rows["Version"]);
            Assert.Equal("3.8.3.7", rows["Build"]);
            Assert.Equal(Environment.ProcessorCount.ToString(), rows["Processors"]);
            Assert.Equal(Environment.OSVersion.Version.ToString(), rows["OS Version"]);
            Assert.Equal(("True", "True", "Installed"), (rows["Out of Browser"], rows["Elevated Permissions"], rows["Install State"]));
            Assert.True(long.Parse(rows["Memory"]) > 0);
            Assert.True(ServerTests.Wait(() => long.Parse(root.ReplayMemoryUsageInfo.Value) > 0, 5)); // follows the replay of the live frames
            var server = root.ServerInfosView.Cast<InfoRow>().ToDictionary(r => r.Caption, r => r.Value);
            Assert.Equal((stand.BaseUrl, "admin"), (server["Source"], server["Username"]));
        }

        [Fact]
        public void TheHpcTestOpensTheChosenSelFileAndReadsItThroughHpc()
        {
            var stand = host.NewStandIn();
            var root = StartConnected(stand);
            Ui.Run(() => TreeViewExtensions.SelectItem(root.TreeView, root));
            Ui.Pump(300);
            var detail = ((Grid)App.MainPage.FindName("GridContents")).Children.OfType<Go1984TreeDetail>().Single();
            var button = (Button)((Border)((Grid)detail.Content).Children[1]).Child;
            root.HPCActive = true;
            string path = Path.Combine(Path.GetTempPath(), "go1984-hpc-" + Guid.NewGuid().ToString("N") + ".sel");
            File.WriteAllBytes(path, FrameMaker.Make(stand.Cameras[0], DateTime.Now)); // a JPEG, as the .sel files HPC reads
            try
            {
                foreach (var chosen in new[] { path, path + ".missing" })
                {
                    Environment.SetEnvironmentVariable("SL_OPEN_FILE", chosen);
                    Ui.Run(() => button.RaiseClick());
                    Ui.Pump(200);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_OPEN_FILE", null);
                File.Delete(path);
            }
            // Only the file that is not there failed (as an unhandled exception, which the program logs).
            var failed = root.LogsWithChildren.Where(e => e.Message.StartsWith("Unhandled exception") && e.Message.Contains(Path.GetFileName(path))).ToArray();
            Assert.EndsWith(".missing'.", Assert.Single(failed).Message);
        }
}
}
