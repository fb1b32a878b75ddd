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

        [System.Security.SecuritySafeCritical]
        internal static System.DateTime CurrentTimestamp(int e, short h) {
            return System.DateTime.Now;
        }

        [System.Security.SecuritySafeCritical]
        internal static void ReleaseLock<T0>(T0 e, short h, int w) {
            if (System.Threading.Monitor.IsEntered(e)) System.Threading.Monitor.Exit(e);
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Interop.Settings GetHostSettings<T0>(T0 e, short h, short w)
            where T0 : System.Windows.Interop.SilverlightHost {
            return e.Settings;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetBindingMode<T0>(T0 e, System.Windows.Data.BindingMode h, char w, int x)
            where T0 : System.Windows.Data.Binding {
            e.Mode = h;
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetGridRow<T0>(T0 e, int h, short w, char x) where T0 : System.Windows.FrameworkElement {
            System.Windows.Controls.Grid.SetRow(e, h);
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetStrokeBrush<T0, T1>(T0 e, T1 h, short w, int x) where T0 : System.Windows.Shapes.Shape
            where T1 : System.Windows.Media.Brush {
            e.Stroke = h;
        }
    }
}
