/*
 * Connects this server node to its host and then keeps polling it. ConnectAsync returns early when
 * there is no host or the node is already connected; otherwise it marks the node Connecting and
 * starts the monitor timer. When no last error is stored, it sends a login request with base64
 * username and password headers. It then fetches server info and checks it with TryParseServerInfo
 * and ApplyLicenseDetails. Only after both pass does it mark the node Connected, send a first
 * request and start the monitor, refresh and multiplex timers, after which RefreshTimerTick
 * repeats SendRequestAsync.
 */
using System;
using System.Text;



using System.Net;

using System.Windows.Media;



using weldavia.Core;

using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using go1984Silverlight.ViewModels.Tree.Views.View;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode : NodeParentNodeChildBase<ServersNode, ServerNode, NodeBase.NodeBase>
    {
        #region Timers

        /// <summary>
        /// The timer is stopped before the await and restarted in finally, so a slow
        /// SendRequestAsync cannot overlap with the next tick, and a failed request still resumes
        /// polling.
        /// </summary>
        private async void RefreshTimerTick(object sender, EventArgs e)
        {
            if (!IsConnected)
            {
                return;
            }

            RefreshTimer.Stop();

            try
            {
                await SendRequestAsync();
            }
            finally
            {
                // Polling is not resumed once NodeBase.NodeBase.Exited is set.
                if (!NodeBase.NodeBase.Exited)
                {
                    RefreshTimer.Start();
                }
            }
        }

        #endregion

        private async void ConnectAsync()
        {
            if (string.IsNullOrEmpty(Host))
            {
                return;
            }

            if (IsConnected)
            {
                return;
            }

            ConnectionState = ConnectionState.Connecting;

            try
            {
                StartMonitorTimer();

                if (string.IsNullOrEmpty(GetLastError()))
                {
                    Status = PlayManager.DecodeString(2, 464568303, 4L);

                    WebHeaderCollection headerCollection = new WebHeaderCollection();

                    // An empty Username gives an empty base64 string, so the header is left out. A
                    // null one makes GetBytes throw, which ends in the outer catch.
                    string username = Convert.ToBase64String(PtzViewControl.GetTextEncoding(54, 8).GetBytes(Username));

                    if (!string.IsNullOrEmpty(username))
                    {
                        headerCollection[CameraSelectorUserControl.DecodeString(1, 15L, 2147295414)] = username;
                    }

                    string password = Convert.ToBase64String(PtzViewControl.GetTextEncoding(837, 891).GetBytes(Password));

                    if (!string.IsNullOrEmpty(password))
                    {
                        headerCollection[ServerNodeControl.DecodeString(5, 9, 17, 1706829095)] = password;
                    }

                    try
                    {
                        // The current timestamp is passed by reference to ComputeTicksKey, and the
                        // result becomes part of the request path.
                        DateTime requestTime = Home.CurrentTimestamp(345, 310);

                        string requestURI = BuildRequestUrl(CamerasNodeControl.ConcatText<object, object>(Pairs.LocalizedStrings.ResolveString(1, 1437369964, null), SceneImageInfo.ComputeTicksKey(ref requestTime, 945, 982), 371, 'Ř'));

                        SetLastError(await RequestStringAsync(requestURI, headerCollection));
                    }
                    catch (WebException wex)
                    {
                        // Only HTTP status 406 is handled here. A WebException without an HTTP
                        // response, or with any other status, is rethrown to the outer catch.
                        HttpWebResponse response = wex.Response as HttpWebResponse;

                        if (response == null || (int)response.StatusCode != 406)
                        {
                            throw;
                        }

                        ChangeConnectionState(NodeDelegateCommand.DecodeString(1, null, null, 1542340544), true);

                        // ShowName is queued on the dispatcher only when the node is not already
                        // dirty, so repeated 406 replies do not queue repeated calls.
                        if (!GetDirty())
                        {
                            SetDirty(true);

                            Dispatcher.BeginInvoke(new Action(ShowName));
                        }

                        return;
                    }
                }

                Status = CamerasNodeControl.DecryptString(3709413, null, 2);

                Log(LogLevel.Info, NodeDelegateCommand.DecodeString(0, null, null, 1542340586), null);

                DateTime infoTime = Home.CurrentTimestamp(828, 851);

                // The server-info request is sent with null headers, unlike the login request.
                string message = await RequestStringAsync(BuildRequestUrl(CamerasNodeControl.ConcatText<object, object>(CamerasNodeControl.DecryptString(3709437, null, 8), SceneImageInfo.ComputeTicksKey(ref infoTime, 929, 966), 60, '\u0017')), null);

                string address;

                // When parsing fails, the address returned through the out parameter is combined
                // into the state message, and the flag passed is false.
                if (!TryParseServerInfo(message, out address))
                {
                    ImageSource = ImageResources.GetImage(CamerasNodeControl.DecryptString(3709328, null, 2));

                    ChangeConnectionState(NodeControlBase.CombinePaths<string, string>(ServerNodeControl.DecodeString(0, 3, 17, 1706829101), address, 833, 871), false);

                    return;
                }

                // A failed license check logs LicenseID before changing state, so the rejected
                // license can be identified in the log.
                if (!ApplyLicenseDetails(message))
                {
                    ImageSource = ImageResources.GetImage(CamerasNodeControl.DecryptString(3709332, null, 6));

                    Log(LogLevel.Info, Go1984TreeItem.ConcatenateValues<string, string, string>(ServersNode.DecodeString(2002153466, typeof(NodeDelegateCommand), 1), LicenseID, ServerNodeControl.DecodeString(6, 9, 23, 1706829183), 'Đ', 279), null);

                    ChangeConnectionState(NotOOBPage.DecodeString(1578374899, 6L, 0), false);

                    return;
                }

                // The state is set to Connected before the first SendRequestAsync, and the three
                // timers start only after that request completes.
                ConnectionState = ConnectionState.Connected;

                await SendRequestAsync();

                GetMonitorTimer().Start();

                RefreshTimer.Start();

                MultiplexTimer.Start();

                ImageSource = ImageResources.GetImage(ServersNode.DecodeString(2002153383, typeof(NodeRequestManager.PathFilter), 6));

                Status = DecodeString(15, 622503308, 0);

                // When GetPollingFlag returns true, the root ViewsNode also creates a view once
                // the connection is up.
                if (GetPollingFlag())
                {
                    await Model.Root.ViewsNode.CreateViewAsync(true, CameraSelectorUserControl.DecodeString(0, 8L, 2147295364));
                }
            }
            catch (Exception ex)
            {
                // Any other failure, including a rethrown non-406 WebException, is reported with
                // its exception message and the flag true.
                ChangeConnectionState(ex.Message, true);
            }
        }
    }
}
