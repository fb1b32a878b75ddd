using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Views;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class Go1984Node
    {
        private string password = string.Empty;
        private bool isSaving;
        private bool isConnecting;
        private readonly ObservableCollection<CameraNode> cameras = new ObservableCollection<CameraNode>();

        /// <summary>
        /// The address of the gateway that serves the configuration.
        /// </summary>
        public string Source
        {
            get { return sourceUrl; }
            set
            {
                if (value == sourceUrl) return;
                sourceUrl = value;
                if (GetSourceInfo() != null)
                    GetSourceInfo().Value = value;
                NotifyPropertyChanged("Source");
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                if (value == password) return;
                password = value;
                NotifyPropertyChanged("Password");
            }
        }

        public ConnectionState ConnectionState
        {
            get { return connectionState; }
            set
            {
                if (value == connectionState) return;
                connectionState = value;
                NotifyPropertyChanged("ConnectionState");
            }
        }

        public ServersNode ServersNode { get; private set; }

        public ViewsNode ViewsNode
        {
            get { return viewsNode; }
            private set { viewsNode = value; }
        }

        public ServersNode Servers
        {
            get { return ServersNode; }
        }

        public InfoRow ApplicationInfo { get; private set; }
        public InfoRow InstallStateInfo { get; private set; }
        public InfoRow MemoryUsageInfo { get; private set; }
        public InfoRow ReplayMemoryUsageInfo { get; private set; }
        public InfoRow RuntimeInfo { get; private set; }
        public InfoRow PageInfo { get; private set; }

        public long CacheQuota { get; private set; }
        public long CacheUsedSize { get; private set; }
        public ICollectionView ClientInfosView { get; private set; }
        public ICollectionView ServerInfosView { get; private set; }

        private bool ISLoading { get; set; }

        /// <summary>
        /// Settings changed since they were last posted.
        /// </summary>
        public bool IsModified { get; private set; }

        private bool LocalChildren { get; set; }

        private DispatcherTimer ModifiedTimer { get; set; }

        /// <summary>
        /// Posts changed settings once a second at most.
        /// </summary>
        private async void ModifiedTimerTick(object sender, EventArgs e)
        {
            MemoryUsageInfo.Value = GC.GetTotalMemory(false).ToString(System.Globalization.CultureInfo.InvariantCulture);
            ReplayMemoryUsageInfo.Value = ReplayManager.MemoryUsage.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (!IsModified || GetIsSaving())
                return;
            IsModified = false;
            await SaveSettingsAsync();
        }

        private void OnFullScreenChanged(object sender, EventArgs e)
        {
            this.UpdateDelegateCommands();
        }

        private bool GetIsConnected()
        {
            return ConnectionState == ConnectionState.Connected;
        }

        private bool GetIsSaving()
        {
            return isSaving;
        }

        private void SetIsSaving(bool value)
        {
            isSaving = value;
        }

        private void SetConnecting(bool value)
        {
            isConnecting = value;
            NotifyPropertyChanged("IsConnecting");
        }

        public bool IsConnecting
        {
            get { return isConnecting; }
        }

        private bool ShouldReportError()
        {
            return ConnectionState == ConnectionState.Disconnected;
        }

        /// <summary>
        /// Loads the configuration of the gateway just logged into.
        /// </summary>
        private Task SetupAllTheServersAndCamerasNodes()
        {
            SetConnecting(true);
            return RefreshAsync();
        }

        /// <summary>
        /// The cameras of all servers.
        /// </summary>
        public ObservableCollection<CameraNode> Cameras
        {
            get { return cameras; }
        }

        public void RefreshCameras()
        {
            var current = ServersNode == null ? new CameraNode[0] : ServersNode.Descendants.OfType<CameraNode>().ToArray();
            foreach (var camera in cameras.Except(current).ToArray())
                cameras.Remove(camera);
            foreach (var camera in current.Except(cameras).ToArray())
                cameras.Add(camera);
        }

        public NodeHistory History
        {
            get { return NodeHistory.Instance; }
        }

        /// <summary>
        /// How many scenes a day's page shows.
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// The main page's navigation tree.
        /// </summary>
        public TreeView TreeView { get; set; }

        public void Reload()
        {
            RefreshAsync();
        }

        /// <summary>
        /// At start: the remembered gateway's configuration, else the login.
        /// </summary>
        public async Task EnsureChildrenLoadedAsync()
        {
            if (string.IsNullOrEmpty(Source))
                await LoginAndSetup();
            else
                await RefreshAsync();
        }

        private void ExitAsync(object parameter)
        {
            OnExit();
        }
    }
}
