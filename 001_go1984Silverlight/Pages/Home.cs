/*
 * Defines a navigation page whose XAML is loaded once, guarded by a ready flag in a separate state
 * object; its OnNavigatedTo does nothing. Also holds static helpers, each making one framework
 * call.
 */
namespace go1984Silverlight.Pages {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    public sealed class Home : System.Windows.Controls.Page {
        private go1984Silverlight.NotOOBPage.ComponentState componentState = new go1984Silverlight.NotOOBPage.ComponentState();

        public Home() {
            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) {
        }

        public void InitializeComponent() {
            if (componentState.isReady) return;
            componentState.isReady = true;
            System.Windows.Application.LoadComponent(this, new System.Uri(go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(1, 9L, 2147295939), System.UriKind.Relative));
        }

        /// <summary>
        /// Returns local time from DateTime.Now, not UTC.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static System.DateTime CurrentTimestamp(int key1, short key2) {
            return System.DateTime.Now;
        }

        /// <summary>
        /// Exits only if the calling thread holds the monitor, so a call without the lock does
        /// nothing instead of throwing. It exits once, so a lock entered twice stays held.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void ReleaseLock<T0>(T0 lockObject, short key1, int key2) {
            if (System.Threading.Monitor.IsEntered(lockObject)) System.Threading.Monitor.Exit(lockObject);
        }

        /// <summary>
        /// Returns the Settings object of the given Silverlight host.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Interop.Settings GetHostSettings<T0>(T0 host, short key1, short key2)
            where T0 : System.Windows.Interop.SilverlightHost {
            return host.Settings;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetBindingMode<T0>(T0 binding, System.Windows.Data.BindingMode mode, char key1, int key2)
            where T0 : System.Windows.Data.Binding {
            binding.Mode = mode;
        }

        /// <summary>
        /// Sets the Grid.Row attached property, which affects layout only when the element's parent
        /// is a Grid.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void SetGridRow<T0>(T0 element, int row, short key1, char key2) where T0 : System.Windows.FrameworkElement {
            System.Windows.Controls.Grid.SetRow(element, row);
        }

        /// <summary>
        /// Assigns the brush to the shape's Stroke, replacing any earlier stroke.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static void SetStrokeBrush<T0, T1>(T0 shape, T1 brush, short key1, int key2) where T0 : System.Windows.Shapes.Shape
            where T1 : System.Windows.Media.Brush {
            shape.Stroke = brush;
        }
    }
}
