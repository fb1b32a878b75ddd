using System;
using System.Threading.Tasks;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    partial class ServerNode
    {
        /// <summary>
        /// The cameras of the server.
        /// </summary>
        public CamerasNode Cameras
        {
            get { return GetCamerasNode(); }
        }

        /// <summary>
        /// The kind of server behind the connection.
        /// </summary>
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Connects to the server (login, server info, licence: ConnectAsync). Once connected,
        /// the camera list is loaded (SendRequestAsync) and the timers run: the refresh timer reloads
        /// the camera list, the multiplex timer starts the live stream loop (RequestAsync).
        /// </summary>
        private void StartEventLoop()
        {
            if (Exited)
                return;

            if (ConnectionState == ConnectionState.Connecting || IsConnected)
                return;

            GetPollTimer().Stop();
            ConnectAsync();
        }

        /// <summary>
        /// Ends the live stream loop and the connection: the timers stop, the loop ends as the
        /// connection state leaves Connected, the cameras and events are cleared (Disconnect).
        /// </summary>
        private async Task ShutdownAsync()
        {
            GetPollTimer().Stop();
            GetMonitorTimer().Stop();
            RefreshTimer.Stop();
            MultiplexTimer.Stop();

            await Disconnect();
        }

        /// <summary>
        /// The request of the connected server: loads (or reloads) its camera list.
        /// </summary>
        private Task SendRequestAsync()
        {
            return LoadCamerasAsync();
        }

        /// <summary>
        /// Starts the live stream loop, which stops the multiplex timer while it runs and starts it
        /// again when it ends (the next tick retries).
        /// </summary>
        private void MultiplexTimerTick(object sender, EventArgs e)
        {
            StartLiveStream();
        }

        /// <summary>
        /// Edits the server's properties (Edit command).
        /// </summary>
        private async void EditAsync(object parameter)
        {
            await PropertiesAsync();
            Modified();
        }

        /// <summary>
        /// The request URL of the server for the given parameters.
        /// </summary>
        internal string BuildUrlForParameters(string parameters, object key1, object key2)
        {
            return BuildUrl(parameters);
        }

        /// <summary>
        /// Finds the event node of an event of the live stream by its name.
        /// </summary>
        private sealed class EventMatcher
        {
            public string ExpectedText;

            public bool MatchesText(EventNode node)
            {
                return node.Text == ExpectedText;
            }
        }

        /// <summary>
        /// Finds the camera node of a camera of the live stream by its id.
        /// </summary>
        private sealed class CameraIdFilter
        {
            public string ExpectedId;

            public bool MatchesId(CameraNode node)
            {
                return node.Id == ExpectedId;
            }
        }
    }
}
