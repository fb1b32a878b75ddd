/*
 * Hosts the main layout: a navigation tree on one side and a content frame that shows the page for
 * the selected tree node. When a node is selected, it becomes the current node and a 100 ms timer
 * is restarted. When the timer fires, it prepares that node and navigates the frame to a URI
 * ending in the node's Id. When the frame finishes navigating, the node id is read back out of the
 * URI so browser navigation can be recorded in the model's history. When the model root raises
 * Exit, a logo animation plays and the main window closes once the animation completes.
 */
namespace go1984Silverlight {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using weldavia.SL.Controls;
    
    
    public sealed class MainPage : System.Windows.Controls.UserControl {
        /// <summary>
        /// Set by InitializeComponent so the XAML is loaded and the fields are bound only once per
        /// instance.
        /// </summary>
        bool contentLoaded;
        /// <summary>
        /// Starts as the model root and is replaced on each tree selection. It is the node the next
        /// timer tick navigates to.
        /// </summary>
        go1984Silverlight.ViewModels.NodeBase.NodeBase currentNode;
        internal System.Windows.Controls.Grid LayoutGrid;
        internal System.Windows.Controls.Theming.Theme AppTheme;
        internal System.Windows.Controls.DockPanel MainDockPanel;
        internal System.Windows.Controls.Grid ContentGrid;
        internal System.Windows.Controls.Frame ContentFrame;
        internal weldavia.SL.Controls.FadeInTemplatedControl SplashFadeControl;
        internal System.Windows.Controls.TreeView NavigationTree;
        internal System.Windows.Controls.Grid SidebarGrid;
        internal System.Windows.Controls.Grid FooterGrid;
        internal weldavia.SL.Controls.LogoControl Logo;
        /// <summary>
        /// Backing storage for RefreshTimer; the page keeps its timer here rather than in its own
        /// field.
        /// </summary>
        private go1984Silverlight.Dialogs.MessageDialog.TimerHolder timerHolder = new go1984Silverlight.Dialogs.MessageDialog.TimerHolder();
        
        public MainPage() {
            this.InitializeComponent();
            go1984Silverlight.ViewModels.NodeBase.NodeWithChildrenBase.SetOverlayGrid<System.Windows.Controls.Grid, weldavia.SL.Core.Global>(go1984Silverlight.ViewModels.Tree.Views.ViewsNodeControl.GetGlobalInstance('\u026B', '\u0238'), this.SidebarGrid, 705, 685);
            this.MinWidth = 160d;
            this.MinHeight = 80d;
            go1984Silverlight.ViewModels.Model.Instance.Root.TreeView = this.NavigationTree;
            go1984Silverlight.ViewModels.Model.Instance.SetTheme(this.AppTheme);
            // Bindings in the XAML resolve against the shared model singleton, which also gets the
            // tree and theme above.
            this.DataContext = go1984Silverlight.ViewModels.Model.Instance;
            ContentGrid.Children.Clear();
            // Used as a one-shot delay: each tick stops it. Selections that come within 100 ms of
            // each other therefore lead to a single navigation, to the last node selected.
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            this.RefreshTimer = timer;
            this.RefreshTimer.Tick += this.RefreshTimer_Tick;
            // Set before Start, so the first tick navigates the frame to the root's page.
            this.CurrentNode = go1984Silverlight.ViewModels.Model.Instance.Root;
            this.RefreshTimer.Start();
            go1984Silverlight.ViewModels.Model.Instance.Root.Exit += new go1984Silverlight.ViewModels.Tree.Go1984Node.ExitHandler(this.Root_Exit);
        }

        void Root_Exit(object sender, go1984Silverlight.ViewModels.Tree.Go1984Node.ExitEventArgs e) {
            FooterGrid.Visibility = System.Windows.Visibility.Visible;
            // Makes the footer visible, then resets and starts the logo. The window closes only
            // when the logo's storyboard raises Completed.
            go1984Silverlight.ViewModels.Tree.Servers.Server.Events.EventsNode.ResetLogo(Logo, 821, '\u030A');
            go1984Silverlight.ViewModels.Tree.Views.AddViewDialog.StartLogo(Logo, '\u0307', 833);
            Logo.Storyboard.Completed += this.LogoStoryboard_Completed;
        }

        void LogoStoryboard_Completed(object sender, System.EventArgs e) {
            System.Windows.Application.Current.MainWindow.Close();
        }

        System.Windows.Threading.DispatcherTimer RefreshTimer {
            get { return timerHolder.Timer; }
            set { this.timerHolder.Timer = value; }
        }

        go1984Silverlight.ViewModels.NodeBase.NodeBase CurrentNode {
            get { return currentNode; }
            set { currentNode = value; }
        }

        /// <summary>
        /// Stops the timer first so it fires once per Start. The node is prepared before
        /// navigating. The target is the string from DecodeString joined with the node's Id, so a
        /// node with Id "7" gives a relative URI ending in "7".
        /// </summary>
        void RefreshTimer_Tick(object sender, System.EventArgs e) {
            this.RefreshTimer.Stop();
            this.CurrentNode.Prepare();
            ContentFrame.Navigate(new System.Uri(string.Concat(go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(3, 9L, 2147295941), this.CurrentNode.Id), UriKind.Relative));
        }

        /// <summary>
        /// Only NodeBase items are accepted. A null new value, as when the selection is cleared, is
        /// ignored, and any other item type throws.
        /// </summary>
        void NavigationTree_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e) {
            if (e.NewValue is go1984Silverlight.ViewModels.NodeBase.NodeBase) {
                this.CurrentNode = e.NewValue as go1984Silverlight.ViewModels.NodeBase.NodeBase;
                this.CurrentNode.Expand();
                App.Model.Root.History.TreeNodeSelected(this.CurrentNode);
                // Stopping and starting resets the full 100 ms wait, so the tick comes 100 ms
                // after the latest selection.
                this.RefreshTimer.Stop();
                this.RefreshTimer.Start();
            }
            else if (e.NewValue != null) {
                throw new System.InvalidOperationException(go1984Silverlight.ViewModels.NodeBase.NodeDelegateCommand.DecodeString(3, null, null, 1542339599));
            }
        }

        void ResetButton_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Reset runs before Reload, so the reload starts from the reset state.
            go1984Silverlight.ViewModels.Model.Instance.Root.Reset();
            go1984Silverlight.ViewModels.Model.Instance.Root.Reload();
        }

        void ContentFrame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e) {
            // Replace removes every occurrence of the decoded string, not only a leading one, and
            // what remains is used as the node id.
            string id = e.Uri.ToString().Replace(go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(5, 8L, 2147295939), go1984Silverlight.ViewModels.Tree.ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u00B3', 1385595163, 1));
            go1984Silverlight.ViewModels.NodeBase.NodeBase node = App.Model.Root.GetNodeWidthId(id) as go1984Silverlight.ViewModels.NodeBase.NodeBase;
            // A URI with no matching node is ignored. History is recorded only when the found node
            // is not its own SelectedNode.
            if ((node != null) && (node.SelectedNode != node)) {
                App.Model.Root.History.BrowserNavigatedTo(node);
            }
        }

        void UserControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
        }
        
        /// <summary>
        /// Fields stay null until this runs. Each one is looked up by its XAML name, which differs
        /// from the field name, for example "Tree" for NavigationTree and "Events" for FooterGrid.
        /// </summary>
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/go1984Silverlight;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutGrid = ((System.Windows.Controls.Grid)(this.FindName("main")));
            this.AppTheme = ((System.Windows.Controls.Theming.Theme)(this.FindName("theme")));
            this.MainDockPanel = ((System.Windows.Controls.DockPanel)(this.FindName("DockPanel17")));
            this.ContentGrid = ((System.Windows.Controls.Grid)(this.FindName("GridContents")));
            this.ContentFrame = ((System.Windows.Controls.Frame)(this.FindName("ContentFrame")));
            this.SplashFadeControl = ((weldavia.SL.Controls.FadeInTemplatedControl)(this.FindName("Blur")));
            this.NavigationTree = ((System.Windows.Controls.TreeView)(this.FindName("Tree")));
            this.SidebarGrid = ((System.Windows.Controls.Grid)(this.FindName("mygrid")));
            this.FooterGrid = ((System.Windows.Controls.Grid)(this.FindName("Events")));
            this.Logo = ((weldavia.SL.Controls.LogoControl)(this.FindName("Logo")));
        }
    }
}
