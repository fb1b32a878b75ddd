/*
 * Displays a thumbnail for a bound Scene and lets the mouse drive it: entering switches the scene
 * to its preview, moving scrubs through it by mapping the pointer's horizontal fraction to a
 * position, and leaving restores the camera thumb. Double-clicks raise DoubleClick. Every handler
 * does nothing while Scene is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using weldavia.SL.Core;
using System;
using System.Windows.Controls.Primitives;

namespace go1984Silverlight.UserControls
{
    public sealed class ThumbControl : UserControl
    {
        /// <summary>
        /// Backing delegate for DoubleClick; the accessors combine and remove subscribers on it.
        /// </summary>
        private DoubleClickHandler _doubleClick;
        public event DoubleClickHandler DoubleClick
        {
            add
            {
                _doubleClick = (DoubleClickHandler)Delegate.Combine(_doubleClick, value);
            }
            remove
            {
                _doubleClick = (DoubleClickHandler)Delegate.Remove(_doubleClick, value);
            }
        }

        private void OnDoubleClick(DoubleClickEventArgs e)
        {
            // The type test fails when no handler is attached, so raising with no subscribers is a
            // no-op.
            if (_doubleClick is DoubleClickHandler)
            {
                _doubleClick(this, e);
            }
        }

        private void HandleDoubleClick(FrameworkElement element, Point position, MouseButtonEventArgs e)
        {
            if (Scene == null)
            {
                return;
            }
            OnDoubleClick(new DoubleClickEventArgs(element, position, e));
        }

        public static readonly DependencyProperty SceneProperty = DependencyProperty.Register("Scene", typeof(Scene), typeof(ThumbControl), new PropertyMetadata(OnScenePropertyChanged));
       
        public Scene Scene
        {
            // The getter is private, so outside code can assign a scene but not read it back.
            private get { return (Scene)GetValue(SceneProperty); }
            set { SetValue(SceneProperty, value); }
        }

        private static void OnScenePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }
        private bool _contentLoaded;

        public ThumbControl()
        {
            InitializeComponent();

            // Hands HandleDoubleClick to the library's double-click registration as its callback.
            this.RegisterDoubleClick(HandleDoubleClick);       
       }

        /// <summary>
        /// The _contentLoaded flag makes repeat calls return before reloading the XAML.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Uri resourceLocator = new Uri("/go1984Silverlight;component/UserControls/ThumbControl.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        #region Mouse events

        private void MouseOver(object sender, MouseEventArgs e)
        {
            if (Scene == null)
            {
                return;
            }
            FrameworkElement thumb = sender as FrameworkElement;
            if (thumb is FrameworkElement)
            {
                Point pos = e.GetPosition(thumb);

                // The pointer's share of the width scales to the scene's count; X 50 on a 200-wide
                // thumb with Count 40 gives 10.
                var position = Convert.ToInt32(pos.X / thumb.ActualWidth * Scene.Count);
               
                Scene.GotoPosition(position, true);
            }
        }

        private void MouseLeave(object sender, MouseEventArgs e)
        {
            if (Scene == null)
            {
                return;
            }

            Scene.SetCameraThumb();
        }

        private void MouseEnter(object sender, MouseEventArgs e)
        {
            if (Scene == null)
            {
                return;
            }
            
            Scene.SetCameraPreview();
        }
        #endregion Mouse events
    }
}
