/*
 * Holds the application-wide view model as a lazily created singleton that owns the root of the
 * node tree and shared UI settings. The static constructor runs once before first use. It reads
 * the build stamp and version into Global.Instance, registers each PropertyControl subclass with
 * AdornableControl and loads a fallback image. The first read of Instance builds the model, whose
 * constructor maps each node type to its detail view, raises the thread pool minimum and routes
 * two URL prefixes to the client HTTP stack. It then starts RefreshTree, which creates the root
 * node and loads its children asynchronously. The theme, menu-open and live flags are all stored
 * on one shared ThemeSettings object.
 */
namespace go1984Silverlight.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Net;
    using System.Net.Browser;
    using System.Windows.Media;
    using System.Windows.Controls.Theming;
    using System.Windows.Browser;
    using System.IO;
    using System.Xml.Linq;
    using System.Threading;
    using System.Collections.Specialized;

    using weldavia.Core;
    using weldavia.SL.Core;
    using System.Reflection;
    using weldavia.SL.Controls;
    using System.Windows.Media.Imaging;
    using System.Threading.Tasks;
    using go1984Silverlight.ViewModels.Tree;
    using go1984Silverlight.ViewModels.Tree.Servers;
    using go1984Silverlight.ViewModels.Tree.Servers.Server;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
    using go1984Silverlight.ViewModels.Tree.Views.View;
    using go1984Silverlight.ViewModels.Tree.Views;

    using go1984Silverlight.Dialogs;
    using go1984Silverlight.UserControls;

    public sealed class Model : NotifiableObject
    {
        #region Singleton

        /// <summary>
        /// Marked volatile so the unlocked null check in Instance sees a fully published reference
        /// from another thread.
        /// </summary>
        static volatile Model instance = null;
        static readonly object lockobj = new object();

        public static Model Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the model exists,
                // and the inner check stops two threads that both passed the outer check from
                // building two models.
                if (instance == null)
                {
                    bool lockTaken = false;

                    try
                    {
                        Monitor.Enter(lockobj, ref lockTaken);

                        if (instance == null)
                        {
                            // The instance is assigned before RefreshTree runs, so code reached
                            // from RefreshTree that reads Model.Instance gets this object instead
                            // of re-entering construction.
                            instance = new Model();
                            // RefreshTree is async void, so it runs only up to its first
                            // incomplete await; Instance returns while the root node may still be
                            // checking for updates or loading children.
                            instance.RefreshTree();
                        }
                    }
                    finally
                    {
                        // lockTaken guards the exit so Monitor.Exit is called only if Enter
                        // actually acquired the lock.
                        if (lockTaken)
                            Monitor.Exit(lockobj);
                    }
                }
                return instance;
            }
        }

        #endregion

        public static readonly BitmapImage NoImage = new BitmapImage();

        /// <summary>
        /// Keeps the same resource stream that NoImage was loaded from, so callers that need raw
        /// image bytes can read it.
        /// </summary>
        public static Stream NoImageStream { get; private set; }

        public static readonly WriteableBitmap NoBitmap;

        Go1984Node _Root = null;

        readonly UniqueNodeObservableCollection<Go1984Node> _Children = new UniqueNodeObservableCollection<Go1984Node>();

        bool _IsDebug = false;

        static Model()
        {
            string version = string.Empty;
            try
            {
                var assembly = typeof(Model).Assembly;
                foreach (string resourceName in assembly.GetManifestResourceNames())
                {
                    if (resourceName.Contains("versionno.txt"))
                    {
                        using (var stream = assembly.GetManifestResourceStream(resourceName))
                        using (var reader = new StreamReader(stream))
                        {
                            // Any resource whose name contains the marker sets the build stamp, so
                            // if several match, the last one read wins.
                            Global.Instance.BuildStamp = reader.ReadToEnd().Replace("BUILD_STAMP_SEARCH", "BUILD_STAMP_REPLACEMENT");
                        }
                    }
                }

                foreach (string part in assembly.FullName.Split(new char[] { ',' }))
                {
                    if (part.Contains("VERSION_KEY_PART"))
                    {
                        // Takes the 7 characters that start 8 positions past the prefix inside the
                        // matching part of the assembly full name.
                        version = part.Substring(part.IndexOf("VERSION_KEY_PREFIX") + 8, 7);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while reading resources or parsing the name leaves the version empty
                // instead of stopping type initialization.
                version = string.Empty;
            }

            Global.Instance.Version = version;

            var propertyControlTypes = typeof(Model).Assembly
                  .GetTypes()
                  .Where(type => type.IsSubclassOf(typeof(PropertyControl)));
            // Each PropertyControl subclass is keyed by its simple type name, so AdornableControl
            // can look the type up by name later.
            foreach (Type propertyControlType in propertyControlTypes)
            {
                AdornableControl.KnownTypes.Add(propertyControlType.Name, propertyControlType);
            }

            var noImageResource = Application.GetResourceStream(new Uri("images/NoImage.jpg", UriKind.Relative));
            NoImageStream = noImageResource.Stream;
            NoImage.SetSource(noImageResource.Stream);
            // NoBitmap is a writable copy built from NoImage after NoImage has its source, so it
            // holds the same fallback picture.
            NoBitmap = new WriteableBitmap(NoImage);
        }

        Model()
        {
            // Each Register call pairs a tree node type with the detail type shown for it; these
            // calls run once, when the singleton is first built.
            NodeBase.NodeBase.Register(typeof(Go1984Node), typeof(Go1984TreeDetail));
            NodeBase.NodeBase.Register(typeof(ServersNode), typeof(ServersDetail));
            NodeBase.NodeBase.Register(typeof(ServerNode), typeof(ServerDetail));
            NodeBase.NodeBase.Register(typeof(CamerasNode), typeof(CamerasDetail));
            NodeBase.NodeBase.Register(typeof(CameraNode), typeof(CameraDetail));
            NodeBase.NodeBase.Register(typeof(MonthNode), typeof(MonthDetail));
            NodeBase.NodeBase.Register(typeof(DayNode), typeof(DayDetail));
            NodeBase.NodeBase.Register(typeof(SceneNode), typeof(SceneDetail));
            NodeBase.NodeBase.Register(typeof(EventsNode), typeof(EventsDetail));
            NodeBase.NodeBase.Register(typeof(EventNode), typeof(EventDetail));
            NodeBase.NodeBase.Register(typeof(ViewsNode), typeof(ViewsDetail));
            NodeBase.NodeBase.Register(typeof(ViewNode), typeof(ViewDetail));

            int workerThreads;
            int completionPortThreads;
            try
            {
                try
                {
                    ThreadPool.GetMinThreads(out workerThreads, out completionPortThreads);
                    ThreadPool.GetMaxThreads(out workerThreads, out completionPortThreads);
                    // Raises the pool minimum to 128 worker and completion threads, or to the pool
                    // maximum if that is smaller, so many parallel requests start without waiting
                    // for pool growth.
                    ThreadPool.SetMinThreads(Math.Min(128, workerThreads), Math.Min(128, completionPortThreads));
                    ThreadPool.GetMinThreads(out workerThreads, out completionPortThreads);
                }
                finally
                {
                    ThreadPool.GetMinThreads(out workerThreads, out completionPortThreads);
                }
            }
            catch (Exception)
            {
            }

            // Requests whose URLs start with these prefixes use Silverlight's client HTTP stack
            // instead of the browser stack.
            WebRequest.RegisterPrefix(ReplayManager.StartOrEndChangedEventArgs.HttpPrefix, WebRequestCreator.ClientHttp);
            WebRequest.RegisterPrefix(ServersNode.HttpsPrefix, WebRequestCreator.ClientHttp);

            // ChildrenAndFolders is computed from Children, so each change to Children is reported
            // as a change to ChildrenAndFolders.
            Children.CollectionChanged += new NotifyCollectionChangedEventHandler(Children_CollectionChanged);
        }

        void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.NotifyPropertyChanged(nameof(ChildrenAndFolders));
        }

        async void RefreshTree()
        {
            Application.Current.Host.Settings.EnableAutoZoom = false;
            Colors = new ThemeSystemColors();
            Brushes = new ThemeSystemBrushes();

            var root = new Go1984Node();
            root.Id = "Go1984";
            Root = root;
            // Adding the root to Children raises the ChildrenAndFolders notification before any
            // data has been loaded.
            Children.Add(Root);
            // The update check is awaited to completion before the root's children are loaded.
            await Root.CheckForUpdateAsync(true);
            await Root.EnsureChildrenLoadedAsync();
        }

        public async Task<DialogButtonResult> ShowMessageDialogAsync(string caption, string text, DialogButton dialogButtons, string iconname = "symbol_questionmark.png")
        {
            var dialog = new DialogBox<MessageDialog>(caption, dialogButtons);
            dialog.DialogControl.MessageText.Text = text;
            // A null or empty icon name shows the dialog without an icon; otherwise the image is
            // sized to the bitmap's pixel dimensions.
            if (false == string.IsNullOrEmpty(iconname))
            {
                BitmapSource bi = ImageResources.GetImage(iconname);
                dialog.DialogControl.IconImage.Width = bi.PixelWidth;
                dialog.DialogControl.IconImage.Height = bi.PixelHeight;
                dialog.DialogControl.IconImage.Source = ImageResources.GetImage(iconname);
            }
            // Completes with the button the user chose from the set given in dialogButtons.
            return await dialog.ShowAsync();
        }

        /// <summary>
        /// Same as ShowMessageDialogAsync but with only an OK button, no icon by default and no
        /// result returned.
        /// </summary>
        public async Task ShowMessageBoxAsync(string caption, string text, string iconname  = null)
        {
            var dialog = new DialogBox<MessageDialog>(caption, DialogButton.OK);
            dialog.DialogControl.MessageText.Text = text;
            if (false == string.IsNullOrEmpty(iconname))
            {
                BitmapSource bi = ImageResources.GetImage(iconname);
                dialog.DialogControl.IconImage.Width = bi.PixelWidth;
                dialog.DialogControl.IconImage.Height = bi.PixelHeight;
                dialog.DialogControl.IconImage.Source = ImageResources.GetImage(iconname);
            }
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Shows a different dialog for the Installed and InstallFailed states; the chosen button
        /// is not used.
        /// </summary>
        public async void CurrentInstallStateChanged(object sender, System.EventArgs e)
        {
            if (Application.Current.InstallState == InstallState.Installed)
            {
                await ShowMessageDialogAsync("You need the Go1984 services", "Shall we put you in a taxi to the downloads page?", DialogButton.YesNo);
            }
            if (Application.Current.InstallState == InstallState.InstallFailed)
            {
                await ShowMessageDialogAsync("Go1984 Services", "The Go1984 services is still being installed", DialogButton.YesNo, "images/symbol_wrench.png");
            }
        }


        public ThemeSystemColors Colors
        {
            get
            {
                // The colors are stored on the shared ThemeSettings object, not in a field of the
                // model.
                return themeSystemMembers.SystemColors;
            }
            set
            {
                themeSystemMembers.SystemColors = value;
            }
        }

        public ThemeSystemBrushes Brushes { get; private set; }

        public Go1984Node Root
        {
            get { return _Root; }
            private set
            {
                // Notifies only when the reference actually changes.
                if (value != Root)
                {
                    _Root = value;

                    base.NotifyPropertyChanged("Root");
                }
            }
        }

        public UniqueNodeObservableCollection<Go1984Node> Children
        {
            get { return _Children; }
        }


        public IEnumerable<NodeBase.NodeBase> ChildrenAndFolders
        {
            get
            {
                // Gives a NodeBase-typed view of Children; it is re-evaluated on each enumeration.
                return Children.Select(c => (NodeBase.NodeBase)c);
            }
        }

        #region  theme

        DelegateCommandSelectorTreeItemControl.ThemeSettings themeSystemMembers = new DelegateCommandSelectorTreeItemControl.ThemeSettings();

        internal Theme GetTheme()
        {
            return themeSystemMembers.CurrentTheme;
        }

        internal void SetTheme(Theme value)
        {
            themeSystemMembers.CurrentTheme = value;
        }

        #endregion

        #region Change handling

        /// <summary>
        /// Returns the current shared Shredder each time it is read.
        /// </summary>
        public Shredder Shredder { get { return weldavia.SL.Core.Shredder.Current; } }

        public bool MenuIsOpen
        {
            // The menu-open state is stored in ThemeSettings.IsEnabled.
            get { return themeSystemMembers.IsEnabled; }
            set
            {
                if (value != MenuIsOpen)
                {
                    themeSystemMembers.IsEnabled = value;

                    base.NotifyPropertyChanged("MenuIsOpen");
                }
            }
        }

        public IEnumerable<NodeDelegateCommand> PublicDelegateCommands
        {
            get
            {
                // Flattens the public commands of the root and every descendant into one sequence;
                // it needs Root to be set, which RefreshTree does.
                return Root.DescendantsAndSelf.SelectMany((NodeBase.NodeBase node) => node.PublicNodeDelegateCommands, (NodeBase.NodeBase node, NodeDelegateCommand command) => command);
            }
        }

        public Action PublicDelegateCommandsChanged { get; set; }

        public IEnumerable<string> PublicDelegateCommandPathes
        {
            get
            {
                // Same walk as PublicDelegateCommands, but yields each command's FullText.
                return Root.DescendantsAndSelf.SelectMany((NodeBase.NodeBase node) => node.PublicNodeDelegateCommands, (NodeBase.NodeBase node, NodeDelegateCommand command) => command.FullText);
            }
        }


        #endregion

        public static bool Installed
        {
            get
            {
                return Application.Current.InstallState == InstallState.Installed;
            }
        }

        public void ApplicationExit()
        {
            // Passes the exit to the root and to every descendant node.
            foreach (var node in Root.DescendantsAndSelf)
            {
                node.ApplicationExit();
            }
        }

        public bool IsDebug
        {
            get
            {
                return _IsDebug;
            }
            set
            {
                // Notifies only on a real change, so setting the same value raises nothing.
                if (value != IsDebug)
                {
                    _IsDebug = value;
                    base.NotifyPropertyChanged(nameof(IsDebug));
                }
            }
        }

        public bool EnforceLive
        {
            // The live flag is stored in ThemeSettings.IsVisible and notifies only when the value
            // changes.
            get { return themeSystemMembers.IsVisible; }
            set
            {
                if (value != EnforceLive)
                {
                    themeSystemMembers.IsVisible = value;
                    base.NotifyPropertyChanged(nameof(EnforceLive));
                }
            }
        }
    }
}
