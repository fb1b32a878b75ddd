/*
 * Saves the tree's current state to the connected server and tears down server connections.
 * Exiting and disconnecting both await SaveSettingsAsync before they go on, so settings are posted
 * while the server and view nodes still hold their children. A shared saving flag makes
 * overlapping save calls return without posting. The settings are built as an XML document and
 * sent in a POST request, with the Base64-encoded username and password carried in request
 * headers.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase.NodeBase>
    {
        public async void OnExit()
        {
            // When this key check passes, exit is abandoned: only the debug flag flips and nothing
            // is saved.
            if (DayDetail.IsCtrlOrAltPressed<FrameworkElement>(App.MainPage, 'ʣ', 'ˏ'))
            {
                Model.IsDebug = !Model.IsDebug;
                return;
            }

            // Because this method is async void, the exit event is raised only after the save
            // finishes, and an exception from saving goes to the caller's context instead of a
            // returned task.
            await SaveSettingsAsync();
            OnExit(new ExitEventArgs());
        }

        public async Task DisconnectAllServersAsync()
        {
            ConnectionState = ConnectionState.Disconnecting;
            // This must run before the children are cleared below; afterwards the Count check in
            // SaveSettingsAsync would skip the post.
            await SaveSettingsAsync();

            ServersNode.Shutdown();

            ServersNode.Children.Clear();
            ViewsNode.Children.Clear();

            Children.Remove(ServersNode);
            Children.Remove(ViewsNode);

            ConnectionState = ConnectionState.Disconnected;
        }

        public async Task SaveSettingsAsync()
        {
            if (!GetIsConnected())
            {
                return;
            }

            // A second call made while a post is pending returns at once instead of waiting, so
            // that call saves nothing.
            if (GetIsSaving())
            {
                return;
            }

            if (ServersNode == null || ServersNode.Children.Count == 0)
            {
                return;
            }

            try
            {
                // The flag is set inside the try, so the finally block resets it even if building
                // or posting throws.
                SetIsSaving(true);

                var settings = new XElement(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\b', 1385596454, 1),
                                            new XAttribute(NodeDelegateCommand.DecodeString(7, null, null, 1542340259),
                                                           SceneNodeControl.GetVersion(ViewsNodeControl.GetGlobalInstance('̘', '͋'), 795, 'ͪ')));
                settings.Add(Save(false));

                var document = new XDocument(new XDeclaration(NotOOBPage.DecodeString(1578374528, 8L, 0), null, null), settings);

                var now = Home.CurrentTimestamp(580, 555);
                // The request URL is the server Source plus a fixed path and a suffix built from
                // the current timestamp.
                var requestUrl = Source + CamerasNodeControl.DecryptString(3709605, null, 2) + SceneImageInfo.ComputeTicksKey(ref now, 144, 247);
                var escapedUrl = DayDetail.EscapeUri(requestUrl, 'O', 75);

                var headers = new WebHeaderCollection();

                var encoding = PtzViewControl.GetTextEncoding(228, 218);

                var encodedUsername = Convert.ToBase64String(encoding.GetBytes(Username));
                // Base64 of a non-empty string is never empty, so the header is left out only when
                // Username is empty.
                if (!string.IsNullOrEmpty(encodedUsername))
                {
                    headers[CameraSelectorUserControl.DecodeString(3, 11L, 2147295412)] = encodedUsername;
                }

                var encodedPassword = Convert.ToBase64String(encoding.GetBytes(Password));
                if (!string.IsNullOrEmpty(encodedPassword))
                {
                    headers[ServerNodeControl.DecodeString(3, 12, 7, 1706829089)] = encodedPassword;
                }

                await ReplayManager.PostAsyncRequest(escapedUrl, document.ToString(), headers, 94, 9);
            }
            finally
            {
                SetIsSaving(false);
            }
        }
    }
}
