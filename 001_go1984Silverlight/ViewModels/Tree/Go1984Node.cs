/*
 * Go1984Node is the node that owns the servers and views subtrees. Its constructor creates the
 * request, play and replay managers, subscribes to application install-state and full-screen
 * events, and registers the menu commands. It creates the servers and views child nodes when they
 * are absent, then tries to restore a source and, when a stored marker matches, credentials from
 * isolated storage. Next it builds two collection views of InfoRow entries, one for the client
 * environment and one for the server connection, and finally starts a one-second dispatcher timer.
 * LoadFrom raises a loading flag around the base load so that Modified ignores changes made during
 * deserialization.
 */
namespace go1984Silverlight.ViewModels.Tree
{
	using System;
	using System.Windows;
	using System.Windows.Data;
	using System.ComponentModel;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.Xml.Linq;
	using System.IO.IsolatedStorage;
    using System.IO;
	using System.Windows.Threading;
	using System.Windows.Browser;

	using weldavia.Core;
	using weldavia.SL.Controls;
	using weldavia.SL.Core;

	using Pairs;

	using go1984Silverlight;
	using go1984Silverlight.Pages;
	using go1984Silverlight.UserControls;
	using go1984Silverlight.ViewModels.Tree.Servers;
	using go1984Silverlight.ViewModels.Tree.Servers.Server;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
	using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
	using go1984Silverlight.ViewModels.Tree.Views;
	using go1984Silverlight.ViewModels.Tree.Views.View;
	using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
	using go1984Silverlight.ViewModels.NodeBase;

    /// <summary>
    /// Represents a composite/recursive tree node. The core of the tree object model.
    /// </summary>
	
	public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase>
	{
        private DateTime timestamp = Home.CurrentTimestamp(796, 883);
        private ConnectionState connectionState;
        private int refreshLevel = 5;
        private long memoryLimit;
        private string sourceUrl = string.Empty;
        private string username = string.Empty;
        private RemanentProperty<double> treeWidth;
        private RemanentProperty<bool> monthPtzPinned;
        private RemanentProperty<bool> camerasPtzPinnedRemanentProperty;
        private RemanentProperty<bool> nextPinned;
        private RemanentProperty<bool> previousPinned;
        private RemanentProperty<SceneEndBehaviour> sceneEndBehaviour;
        private RemanentProperty<ScenePlayMode> scenePlayMode;
        private ExitHandler exitHandler;
        private NodeDelegateCommand normalScreenCommand;
        private string unhandledExceptionText;
        private ObservableCollection<string> remoteImageNames;
        private InfoRow sourceInfo;
        private string selectedName;
        private PlayManager playManager;
        private ReplayManager replayManager;
        private bool isReady;
        private InfoRow connectionInfo;
        private InfoRow versionInfo;
        private ICollectionView infosViewCache;
        private ViewsNode viewsNode;
        private bool isActive;
        /// <summary>
        /// Holds the username InfoRow that GetUsernameInfo and SetUsernameInfo read and write, so
        /// that row is not stored in a field of this class.
        /// </summary>
        private EventNode.Go1984NodeState commands = new EventNode.Go1984NodeState();

		/// <summary>
		/// Constructor.
		/// </summary>
		public Go1984Node() : base()
		{
            // When this check returns true, the constructor returns at once. No managers, child
            // nodes, info views or timer are created, and their properties keep their default
            // values.
            if (DelegateCommandSelectorControl.CheckEnvironment(45, 121))
            {
                return;
            }

            Text = NotOOBPage.DecodeString(1578374468, 2L, 8);
            ImageSource = ImageResources.GetImage(NotOOBPage.DecodeString(1578374277, 5L, 8));
			LocalChildren = true;

			// The play and replay managers must exist before ReplayManager.MemoryUsage is read for
			// the replay memory row further down. Reading it earlier would throw on a null
			// manager.
			NodeRequestManager = new NodeRequestManager(this);
            PlayManager = new PlayManager();
            ReplayManager = new ReplayManager();
            // These handlers are attached to application-wide objects, which keep a reference to
            // this node for as long as they stay subscribed.
            Application.Current.InstallStateChanged += new EventHandler(HandleInstallStateChanged);
            Application.Current.Host.Content.FullScreenChanged += new EventHandler(OnFullScreenChanged);
            // menu items
            AddToMenuItems(this.ClearLocalCacheCommand);
            AddToMenuItems(FullScreenCommand);
            AddToMenuItems(NormalScreenCommand);
            AddToMenuItems(ExitCommand);

            // Each child node is created only while its property is still null, so a value
            // assigned earlier is kept.
            ConnectionState = ConnectionState.Disconnected;
            if (ServersNode == null)
            {
                ServersNode = new ServersNode { MasterParent = this, Id = PlayManager.DecodeString(4, 464568283, 3L) };
            }
            if (ViewsNode == null)
            {
                ViewsNode = new ViewsNode { MasterParent = this, Id = PlayManager.DecodeString(4, 464566807, 4L) };
            }

            // Source is cleared here, so the storage restore below runs unless something between
            // here and the check assigns a non-empty Source.
            Source = string.Empty;
            if (DelegateCommandSelectorControl.CheckEnvironment(29, 75))
            {
                DelegateCommandSelectorTreeItemControl.ShowMessage(LocalizedStrings.ResolveString(0, 1437369852, null), 17, 'A');
            }
            if (string.IsNullOrEmpty(Source))
            {
                using (IsolatedStorageFile l_Store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Any exception from storage access, reading or decryption is swallowed. The
                    // constructor then continues with whatever Source, Username and Password were
                    // assigned before the failure.
                    try
                    {
                        // The existence check and the OpenFile call each use their own decoded
                        // name.
                        if (l_Store.FileExists(ServersNode.DecodeString(2002152907, typeof(PlayManager), 2)))
                        {
                            using (IsolatedStorageFileStream l_File = l_Store.OpenFile(ServersNode.DecodeString(2002152897, typeof(ViewControl), 8), FileMode.Open))
                            {
                                using (StreamReader l_reader = new StreamReader(l_File))
                                {
                                    // The first line becomes Source. The second line is compared
                                    // with a decoded marker. Only on a match is the node made
                                    // active and the next two lines decrypted into Username and
                                    // Password, each with its own key and character pair.
                                    Source = l_reader.ReadLine();
                                    if (l_reader.ReadLine() == CamerasNodeControl.DecryptString(3708966, null, 2))
                                    {
                                        SetIsActive(true);
                                        Username = TreeItemControl.DecryptString(l_reader.ReadLine(), PlayManager.DecodeString(6, 464566920, 6L), '˗', 'ʗ');
                                        Password = TreeItemControl.DecryptString(l_reader.ReadLine(), PlayManager.DecodeString(0, 464566926, 3L), 'ϋ', '\u038B');
                                    }
                                }
                            }
                        }
                        // Only the presence of this file matters; its content is never read, and
                        // its existence switches the model into debug mode.
                        if (l_Store.FileExists(ServerNode.DecodeString(2, 622502045, 1)))
                        {
                            Model.IsDebug = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // These rows are kept in properties as well as being added to the client collection
            // below, so the collection holds the same objects the properties refer to.
            // GetTotalMemory(false) reports current allocation without forcing a collection first.
            InstallStateInfo = new InfoRow { Caption = PlayManager.DecodeString(8, 464567217, 13L), Value = InstallState };
            MemoryUsageInfo = new InfoRow { Caption = ServerNode.DecodeString(13, 622502029, 7), Value = GC.GetTotalMemory(false).ToString(CultureInfo.InvariantCulture) };
            ReplayMemoryUsageInfo = new InfoRow { Caption = ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '²', 1385597030, 0), Value = ReplayManager.MemoryUsage.ToString(CultureInfo.InvariantCulture) };
            ApplicationInfo = new InfoRow { Caption = ServerNode.DecodeString(7, 622502019, 6), Value = ServerNodeControl.DecodeString(3, 10, 4, 1706829581) };
            RuntimeInfo = new InfoRow { Caption = ServerNode.DecodeString(0, 622502136, 8), Value = ServerNodeControl.DecodeString(5, 12, 22, 1706829579) };
            // cache usage
            if (DelegateCommandSelectorControl.CheckEnvironment(906, 991))
            {
                using (IsolatedStorageFile l_Store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Quota and used size are read only when the environment check passes.
                    // Otherwise CacheQuota and CacheUsedSize keep their earlier values.
                    CacheQuota = l_Store.Quota;
                    CacheUsedSize = l_Store.UsedSize;

                }
            }
            PageInfo = new InfoRow { Caption = ServersNode.DecodeString(2002152171, typeof(App), 5), Value = ServerNodeControl.DecodeString(5, 2, 13, 1706829579) };

			// The initializer adds eight rows whose values come from helper calls on a shared
			// global instance. Numbers and booleans are formatted with the invariant culture, so
			// they read the same in every locale.
			var l_NewItems = new ObservableCollection<InfoRow>
			{
                new InfoRow { Caption = NodeDelegateCommand.DecodeString(0, null, null, 1542340260), Value = SceneNodeControl.GetVersion(ViewsNodeControl.GetGlobalInstance('Ġ', 'ų'), 27, 'j') },
                new InfoRow { Caption = ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u000C', 1385597040, 7), Value = MonthNode.RefreshEventArgs.ReadBuildStamp(ViewsNodeControl.GetGlobalInstance('ȧ', 'ɴ'), 701, 762) },
                new InfoRow { Caption = CameraSelectorUserControl.DecodeString(2, 3L, 2147297135), Value = ViewsNodeControl.GetProcessorCount(ViewsNodeControl.GetGlobalInstance('Ϝ', 'Ώ'), 643, 'ʻ').ToString(CultureInfo.InvariantCulture) },
                new InfoRow { Caption = NodeDelegateCommand.DecodeString(8, null, null, 1542337904), Value = MonthDetail.GetOsVersion(ViewsNodeControl.GetGlobalInstance('ȝ', 'Ɏ'), 310, 332) },
                new InfoRow { Caption = PlayManager.DecodeString(3, 464567214, 8L), Value = SceneNode.GetOSPlatform(ViewsNodeControl.GetGlobalInstance('Ξ', 'ύ'), 712, 767) },
                new InfoRow { Caption = NodeDelegateCommand.DecodeString(0, null, null, 1542337900), Value = CameraTreeItem.IsMacPlatform(ViewsNodeControl.GetGlobalInstance('ę', 'Ŋ'), 64, 121).ToString(CultureInfo.InvariantCulture) },
                new InfoRow { Caption = CamerasNodeControl.DecryptString(3710096, null, 3), Value = Go1984TreeItem.CheckGlobalPermissions(ViewsNodeControl.GetGlobalInstance('\u034F', '̜'), 's', 71).ToString(CultureInfo.InvariantCulture) },
                new InfoRow { Caption = NotOOBPage.DecodeString(1578374328, 6L, 8), Value = Go1984TreeItem.CheckGlobalPermissions(ViewsNodeControl.GetGlobalInstance('˿', 'ʬ'), '̰', 773).ToString(CultureInfo.InvariantCulture) },
			};
            // The property-held rows follow the eight initializer rows, in the order shown, so
            // they appear after them in the client view.
            l_NewItems.Add(InstallStateInfo);
            l_NewItems.Add(MemoryUsageInfo);
            l_NewItems.Add(ReplayMemoryUsageInfo);
            l_NewItems.Add(ApplicationInfo);
            l_NewItems.Add(RuntimeInfo);
            l_NewItems.Add(PageInfo);
            // next rows obtains by browser user agent information
            if (DelegateCommandSelectorControl.CheckEnvironment(91, 12))
            {
                // BrowserInformation can be null; in that case none of the six browser rows is
                // added.
                var l_browser = HtmlPage.BrowserInformation;
                if (l_browser != null)
                {
                    l_NewItems.Add(new InfoRow { Caption = CamerasNodeControl.DecryptString(3710114, null, 2), Value = l_browser.Name });
                    l_NewItems.Add(new InfoRow { Caption = CameraSelectorUserControl.DecodeString(4, 1L, 2147297126), Value = l_browser.Platform });
                    l_NewItems.Add(new InfoRow { Caption = LocalizedStrings.ResolveString(3, 1437369806, null), Value = l_browser.ProductName });
                    l_NewItems.Add(new InfoRow { Caption = PlayManager.DecodeString(0, 464567202, 3L), Value = l_browser.ProductVersion });
                    l_NewItems.Add(new InfoRow { Caption = ServerNode.DecodeString(8, 622502119, 7), Value = l_browser.BrowserVersion.ToString() });
                    l_NewItems.Add(new InfoRow { Caption = ServersNode.DecodeString(2002152181, typeof(Duo<,>), 0), Value = l_browser.CookiesEnabled.ToString(CultureInfo.InvariantCulture) });
                }
            }

            // The client view is taken from a CollectionViewSource wrapping the collection, so
            // ClientInfosView shows these rows without copying them.
            var l_CollectionViewSource = new CollectionViewSource { Source = l_NewItems };
            ClientInfosView = l_CollectionViewSource.View;

            var l_ServerViewItems = new ObservableCollection<InfoRow>();
            // The source and username rows capture Source and Username as they stand after the
            // storage restore, so restored values appear in the server view. The source row lives
            // in a field, while the username row lives in the commands state object.
            SetSourceInfo(new InfoRow { Caption = CameraSelectorUserControl.DecodeString(3, 2L, 2147297142), Value = Source });
            l_ServerViewItems.Add(GetSourceInfo());
            SetUsernameInfo(new InfoRow { Caption = PlayManager.DecodeString(0, 464567041, 13L), Value = Username });
            l_ServerViewItems.Add(GetUsernameInfo());

            var l_ServerItemSource = new CollectionViewSource { Source = l_ServerViewItems };
            ServerInfosView = l_ServerItemSource.View;

            // The timer starts last, after every info row and view exists. DispatcherTimer raises
            // Tick on the UI thread about every 1000 ms for as long as it runs.
            ModifiedTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
            ModifiedTimer.Tick += new EventHandler(ModifiedTimerTick);
            ModifiedTimer.Start();


		}
        /// <summary>
        /// Loads the node from XML element.
        /// </summary>
        /// <param name="element">Element, from containing the node can be loaded.</param>

        public override void LoadFrom(XElement element)
        {
            // While ISLoading is true, Modified returns early, so property changes made by the
            // base load do not mark the node as modified.
            this.ISLoading = true;
            try
            {
                base.LoadFrom(element);
            }
            finally
            {
                // The flag is reset in finally, so a failing load cannot leave Modified disabled.
                this.ISLoading = false;
            }
        }

        /// <summary>
        /// Reads through the commands object rather than a field, matching SetUsernameInfo.
        /// </summary>
        private InfoRow GetUsernameInfo()
        {
            return commands.UsernameInfo;
        }

        private void SetUsernameInfo(InfoRow value)
        {
            commands.UsernameInfo = value;
        }

        private InfoRow GetSourceInfo()
        {
            return sourceInfo;
        }

        private void SetSourceInfo(InfoRow value)
        {
            sourceInfo = value;
        }

        /// <summary>
        /// The selectedName accessor pair sets the field directly and raises no change
        /// notification.
        /// </summary>
        private string GetSelectedName()
        {
            return selectedName;
        }

        private void SetSelectedName(string value)
        {
            selectedName = value;
        }

        /// <summary>
        /// The setter is private and is used only by the constructor, so the manager instance never
        /// changes after construction.
        /// </summary>
        public PlayManager PlayManager
        {
            get { return playManager; }
            private set { playManager = value; }
        }

        public ReplayManager ReplayManager
        {
            get { return replayManager; }
            private set { replayManager = value; }
        }

        /// <summary>
        /// This override skips all work during loading, including the base call, so a deserialized
        /// node starts out unmodified.
        /// </summary>
        public override void Modified()
		{
            if (ISLoading)
                return;
			base.Modified();
            // IsModified is assigned only when it is false; once set, later calls leave it
            // unchanged.
            if (!IsModified)
                IsModified = true;
		}
	}

}
