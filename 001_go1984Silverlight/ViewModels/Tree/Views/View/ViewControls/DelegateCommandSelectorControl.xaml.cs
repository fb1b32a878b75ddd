/*
 * Loads its XAML layout once, wires a grid, tree view and list box found by their XAML names, and
 * offers a static check that picks one runtime environment test from two integer keys.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;


namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls {
    public sealed class DelegateCommandSelectorControl : System.Windows.Controls.UserControl {
        
        internal System.Windows.Controls.Grid RootGrid;
        
        internal System.Windows.Controls.TreeView ServerTree;
        
        internal System.Windows.Controls.ListBox CommandPathList;
        
        /// <summary>
        /// Set on the first InitializeComponent call so later calls return before loading the XAML
        /// again.
        /// </summary>
        private bool _contentLoaded;
        
        public DelegateCommandSelectorControl() {
            InitializeComponent();
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/go1984Silverlight;component/ViewModels/Tree/Views/View/ViewControls/Delegat" +
                        "eCommandSelectorControl.xaml", System.UriKind.Relative));
            this.RootGrid = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.ServerTree = ((System.Windows.Controls.TreeView)(this.FindName("CameraTreeViewControl")));
            this.CommandPathList = ((System.Windows.Controls.ListBox)(this.FindName("CameraSelectedListBox")));
        }

        [System.Security.SecuritySafeCritical]
        internal static bool CheckEnvironment(int key1, int key2)
        {
            // The keys select a check by XOR minus 84; for example, 80 and 4 give 84, so case 0
            // runs the designer-tool test.
            switch ((key1 ^ key2) - 84)
            {
                case 0:
                    return System.ComponentModel.DesignerProperties.IsInDesignTool;
                case 1:
                    return System.IO.IsolatedStorage.IsolatedStorageFile.IsEnabled;
                case 2:
                    return !System.Windows.Application.Current.IsRunningOutOfBrowser;
                case 3:
                    return System.Windows.Browser.HtmlPage.IsEnabled;
                // Any other key pair, including one whose result is below zero, yields false.
                default:
                    return false;
            }
        }
    }
}
