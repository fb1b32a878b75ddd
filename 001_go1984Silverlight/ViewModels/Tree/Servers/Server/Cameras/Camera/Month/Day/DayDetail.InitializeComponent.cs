/*
 * Loads this control's XAML markup once per instance, then binds its named ItemsControl to a
 * field.
 */
using System;
using System.Windows.Controls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day
{
    public sealed 
        partial class DayDetail
    {
        private ItemsControl ViewContainer;
        /// <summary>
        /// Set on first call so repeat calls return early.
        /// </summary>
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;

            _contentLoaded = true;

            // Load the XAML document
            var resourceLocater = new Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Cameras/Camera/Month/Day/DayDetail.xaml", UriKind.Relative);
            App.LoadComponent(this, resourceLocater);

            // Connect the named control objects to local variables
            ViewContainer = (ItemsControl)FindName("ViewContainer");
        }
    }
}
