using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.Tree;
using weldavia.SL.Core;
using Xunit;

namespace go1984Silverlight.Tests
{
    public class StartTests
    {
        [Fact]
        public void OutOfBrowserTheHostStartsMainPageOverTheModelsTreeAndExitEndsIt()
        {
            ServerTests.ForgetLogin();
            Environment.SetEnvironmentVariable("SL_OUT_OF_BROWSER", "1");
            App app = null;
            bool exited = false;
            try
            {
                Ui.Run(() =>
                {
                    app = new App();
                    ServerTests.ForgetModel(); // a new model, as in a new process, whichever test ran before
                    app.Exit += (s, e) => exited = true;
                    app.RaiseStartup();
                });
                Ui.Pump(300);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_OUT_OF_BROWSER", null);
            }
            Assert.Same(App.MainPage, app.RootVisual);
            Go1984Node root = Model.Instance.Root;
            Assert.Equal("Go1984", root.Id);
            Assert.NotNull(root.TreeView);
            Assert.True(root.ServersNode.AddCommand.CanExecute(null));
            Assert.Equal(16, ((System.Windows.Media.Imaging.BitmapSource)root.ServersNode.AddCommand.Image).PixelWidth);
            var login = Global.Instance.OverlayGrid.Children.OfType<Grid>().Single(g => g.Children.OfType<UsernamePasswordDialog>().Any());
            var dialog = login.Children.OfType<UsernamePasswordDialog>().Single();

            string source;
            using (var server = go1984Server.Go1984Server.StartNew(new go1984Server.ServerOptions()))
            {
                source = server.BaseUrl;
                Ui.Run(() =>
                {
                    ((TextBox)dialog.FindName("UsernameTextBox")).Text = server.BaseUrl;
                    ((TextBox)dialog.FindName("DomainTextBox")).Text = "admin";
                    ((PasswordBox)dialog.FindName("PasswordBox")).Password = "go1984";
                    ((Button)login.FindName("Ok")).RaiseClick();
                });
                Assert.True(System.Windows.Deployment.Current.Dispatcher.RunUntil(() => root.ConnectionState == go1984Silverlight.ViewModels.Tree.Servers.Server.ConnectionState.Connected, TimeSpan.FromSeconds(10)));
            Assert.Equal(source, root.Source);
            Assert.Equal(new go1984Silverlight.ViewModels.NodeBase.NodeBase[] { root.ServersNode, root.ViewsNode }, root.Children);
            Assert.Single(root.ServersNode.Children);

            foreach (var node in new go1984Silverlight.ViewModels.NodeBase.NodeBase[] { root, root.ServersNode, root.ViewsNode })
            {
                Ui.Run(() => TreeViewExtensions.SelectItem(root.TreeView, node));
                Ui.Pump(300);
                var shownDetails = ((Grid)App.MainPage.FindName("GridContents")).Children.OfType<go1984Silverlight.ViewModels.NodeBase.NodeControlBase>().Where(d => d.Visibility == Visibility.Visible).ToArray();
                Assert.Same(node, Assert.Single(shownDetails).DataContext);
            }

                Ui.Run(() => root.ExitCommand.Execute(null));
                Assert.True(System.Windows.Deployment.Current.Dispatcher.RunUntil(() => exited, TimeSpan.FromSeconds(10)));
            }
        }

        [Fact]
        public void InTheBrowserTheInstallPageInstallsAndFollowsTheInstallState()
        {
            App app = null;
            Ui.Run(() =>
            {
                app = new App();
                app.RaiseStartup();
            });
            var page = Assert.IsType<NotOOBPage>(app.RootVisual);
            Func<string, Visibility> shown = name => ((UIElement)page.FindName(name)).Visibility;
            Assert.Equal(InstallState.NotInstalled, app.InstallState);
            Assert.Equal((Visibility.Visible, Visibility.Collapsed), (shown("retryButton"), shown("overlayGrid")));

            Ui.Run(() => ((Button)page.FindName("retryButton")).RaiseClick());
            Assert.Equal(InstallState.Installing, app.InstallState);
            Assert.Equal((Visibility.Collapsed, Visibility.Visible), (shown("retryButton"), shown("messageText")));
            Ui.Pump(100);
            Assert.Equal(InstallState.Installed, app.InstallState);
            Assert.Equal((Visibility.Visible, Visibility.Collapsed), (shown("overlayGrid"), shown("messageText")));
        }
    }
}
