/*
 * Refreshes the tree root from the configuration served at Source and falls back to interactive
 * login when the attempt fails. RefreshAsync sends a GET-style stream request with encoded
 * credential headers, then either loads the returned XML into the node tree or, on an empty reply,
 * builds a single server from the Source URL and connects it. Failures and HTTP status codes are
 * caught and turned into a Disconnected state, an optional message box and a call to
 * LoginAndSetup.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using weldavia.Core;
using weldavia.SL.Core;
using Pairs;
using go1984Silverlight.ViewModels.NodeBase;
using System.Net;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase.NodeBase>
    {
        public async System.Threading.Tasks.Task RefreshAsync()
        {
            bool unauthorized = false;
            // Default status shown in the error message when no HTTP status code is available,
            // such as for a non-web exception.
            string statusText = CameraSelectorUserControl.DecodeString(4, 0L, 2147295444);

            try
            {
                ConnectionState = ConnectionState.Connecting;

                // The current tick count is appended, so every request URL differs from the
                // previous one.
                string url = string.Concat(Source, ServerNodeControl.DecodeString(2, 0, 17, 1706829273), DateTime.Now.Ticks);
                if (!string.IsNullOrEmpty(GetSelectedName()))
                    url = string.Concat(url, ServerNode.DecodeString(15, 622503450, 5), GetSelectedName());

                string requestUrl = Uri.EscapeUriString(url);
                Log(LogLevel.Error, string.Concat(PlayManager.DecodeString(1, 464568203, 10L), Source), null);

                var headers = new WebHeaderCollection();
                // Credentials are sent as Base64 of the encoded bytes; the header is set only when
                // that result is non-empty, which means an empty Username adds no header.
                var username = Convert.ToBase64String(PtzViewControl.GetTextEncoding(571, 517).GetBytes(Username));
                if (!string.IsNullOrEmpty(username))
                    headers[CameraSelectorUserControl.DecodeString(1, 8L, 2147295414)] = username;

                var password = Convert.ToBase64String(PtzViewControl.GetTextEncoding(888, 838).GetBytes(Password));
                if (!string.IsNullOrEmpty(password))
                    headers[ServerNodeControl.DecodeString(1, 4, 0, 1706829091)] = password;

                using (Stream responseData = await RequestStreamAsync(requestUrl, headers, null))
                {
                    // The servers and views nodes are attached at most once, before any parsing,
                    // so they exist even when the reply is null or empty.
                    if (!Children.Contains(ServersNode))
                        Children.Add(ServersNode);
                    if (!Children.Contains(ViewsNode))
                        Children.Add(ViewsNode);

                    if (responseData != null)
                    {
                        // A non-empty reply is treated as a configuration document; an empty one
                        // means the Source itself is a server to connect to directly.
                        if (responseData.Length != 0)
                        {
                            XElement config = XElement.Load(responseData);
                            XAttribute versionAttribute = config.Attribute(NodeDelegateCommand.DecodeString(1, null, null, 1542340261));

                            // A configuration whose version attribute parses and is newer than the
                            // locally built version is rejected. The method then returns early,
                            // which also skips LoginAndSetup.
                            if (versionAttribute != null
                                && Version.TryParse(versionAttribute.Value, out Version configVersion)
                                && configVersion > new Version(SceneNodeControl.GetVersion(ViewsNodeControl.GetGlobalInstance('\u0362', '\u0331'), 823, '\u0346')))
                            {
                                await this.Model.ShowMessageBoxAsync(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u00FB', 1385595836, 1), CameraSelectorUserControl.DecodeString(0, 3L, 2147295280) + versionAttribute.Value, null);
                                ConnectionState = ConnectionState.Disconnected;
                                SetConnecting(false);
                                return;
                            }

                            // Only the child element named after this class, Go1984Node, is
                            // loaded.
                            this.LoadFrom(config.Element(typeof(Go1984Node).Name));
                            RemoteImageDir(AddRemoteImageNames);
                        }
                        else
                        {
                            ServersNode.AddCommand.Execute(false);

                            // This relies on the add command having created a child; if none
                            // exists, First throws, and the catch block marks the node
                            // Disconnected.
                            ServerNode server = ServersNode.Children.First();
                            server.SetPollingFlag(true);

                            var sourceUri = new Uri(Source);
                            server.Name = sourceUri.Host;
                            if (server.Name == ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\n', 1385595160, 2))
                                server.Name = LocalizedStrings.ResolveString(6, 1437370240, null);

                            server.Host = sourceUri.Host;
                            server.Port = sourceUri.Port;
                            // Uri.Port is -1 when neither the URI nor its scheme supplies a port,
                            // so 80 is used.
                            if (server.Port == -1)
                                server.Port = 80;

                            server.Username = Username;
                            server.Password = Password;

                            if (sourceUri.Scheme == PlayManager.DecodeString(0, 464567400, 12L))
                                server.UseSSL = true;

                            server.ConnectCommand.Execute(null);
                        }
                    }
                }

                // This is also reached when the reply stream is null, which leaves the node
                // Connected without any loaded configuration.
                ConnectionState = ConnectionState.Connected;
                SetConnecting(false);
            }
            catch (Exception e)
            {
                var webException = e as WebException;
                if (webException != null)
                {
                    var response = webException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        // A 401 response suppresses the error message box below, leaving the
                        // follow-up login to handle it. Any other status replaces the default
                        // status text, for example "NotFound".
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            unauthorized = true;
                        }
                        else
                        {
                            statusText = response.StatusCode.ToString();
                        }
                    }
                }

                ConnectionState = ConnectionState.Disconnected;
                Log(LogLevel.Error, $"{PlayManager.DecodeString(5, 464568207, 2L)}{Source}{PlayManager.DecodeString(4, 464567396, 5L)}{e.Message}", null);
            }

            // The error message box appears only when reporting is enabled, the failure was not a
            // 401 and a Source is set.
            if (ShouldReportError() && !unauthorized && !string.IsNullOrEmpty(Source))
            {
                await this.Model.ShowMessageBoxAsync(NotOOBPage.DecodeString(1578374471, 7L, 2), string.Concat(LocalizedStrings.ResolveString(1, 1437370339, null), Source, NodeDelegateCommand.DecodeString(7, null, null, 1542339024), statusText), null);
            }

            // Any failure ends here in Disconnected, which hands control to the login flow.
            if (ConnectionState == ConnectionState.Disconnected)
                await LoginAndSetup();
        }
    }
}
