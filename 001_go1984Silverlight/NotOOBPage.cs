using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Threading.Tasks;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Views;

namespace go1984Silverlight
{
    public sealed partial class NotOOBPage : Page
    {
        public NotOOBPage()
        {
            this.InitializeComponent();
            if (CameraTreeItem.IsMacPlatform(ViewsNodeControl.GetGlobalInstance('Í', '\u009E'), 141, 180))
            {
                this.titleText.Visibility = Visibility.Visible;
            }
            else
            {
                this.titleText.Visibility = Visibility.Collapsed;
            }
            CheckForUpdates();
            logoControl.Reset();
            logoControl.Visibility = Visibility.Collapsed;
            ShowLogo();
        }

        private async void ShowLogo()
        {
            await TaskEx.Delay(1200);
            logoControl.Start();
            logoControl.Visibility = Visibility.Visible;
        }

        private void CheckForUpdates()
        {
            switch (Application.Current.InstallState)
            {
                case InstallState.NotInstalled:
                    retryButton.Visibility = Visibility.Visible;
                    overlayGrid.Visibility = Visibility.Collapsed;
                    messageText.Visibility = Visibility.Collapsed;
                    detailText.Visibility = Visibility.Collapsed;
                    break;
                case InstallState.Installing:
                    retryButton.Visibility = Visibility.Collapsed;
                    overlayGrid.Visibility = Visibility.Collapsed;
                    messageText.Visibility = Visibility.Visible;
                    detailText.Visibility = Visibility.Collapsed;
                    break;
                case InstallState.Installed:
                    retryButton.Visibility = Visibility.Collapsed;
                    overlayGrid.Visibility = Visibility.Visible;
                    messageText.Visibility = Visibility.Collapsed;
                    detailText.Visibility = Visibility.Collapsed;
                    break;
                case InstallState.InstallFailed:
                    retryButton.Visibility = Visibility.Collapsed;
                    overlayGrid.Visibility = Visibility.Collapsed;
                    messageText.Visibility = Visibility.Collapsed;
                    detailText.Visibility = Visibility.Visible;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            
        }


        private void InstallButton(object sender, RoutedEventArgs e)
        {
            Application.Current.InstallStateChanged -= Application_Install;
            Application.Current.InstallStateChanged += Application_Install;
            Application.Current.Install();
        }

        private void Application_Install(object sender, EventArgs e)
        {
            CheckForUpdates();
        }
    }
}
