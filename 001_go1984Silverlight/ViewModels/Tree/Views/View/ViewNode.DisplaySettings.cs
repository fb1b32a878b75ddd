/*
 * Holds a view node's display settings: the background image, its visibility, opacity and stretch,
 * zoom, PTZ-panel and replay options. It also provides a combo box for picking a remote background
 * image and a command that opens the view's window. Every setting except the image is a weldavia
 * RemanentProperty that is created on first access and then cached, either in viewState or in a
 * private field of the node. A plain typed property forwards reads and writes to that object's
 * Value. The background image is kept in viewState and raises a change notification when it is
 * replaced.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    public sealed partial class ViewNode
        : NodeParentNodeChildBase<ViewsNode, ViewNode, NodeBase.NodeBase>
    {
        /// <summary>
        /// Builds a combo box whose items come from the root model's RemoteImageNames and whose
        /// selected item is kept in step with BackgroundImageNameRemanentProperty. The order
        /// matters. The item list is bound first, then the current name is preselected, and only
        /// then is the two-way binding attached. The preselection is therefore applied directly to
        /// the selector rather than pushed through the binding.
        /// </summary>
        private System.Windows.FrameworkElement CreateRemoteImageSelector()
        {
            System.Windows.Controls.ComboBox comboBox = new System.Windows.Controls.ComboBox();
            System.Windows.Data.Binding itemsBinding = new System.Windows.Data.Binding();
            // The items binding gets App.Model.Root.RemoteImageNames as its source through the
            // EventsNode helper before it is applied to the control.
            EventsNode.SetBindingSource<object, System.Windows.Data.Binding>(itemsBinding, App.Model.Root.RemoteImageNames, '˵', '˃');
            CameraNode.FpsEventArgs.BindProperty<System.Windows.FrameworkElement, System.Windows.Data.Binding, System.Windows.DependencyProperty>(comboBox, System.Windows.Controls.ItemsControl.ItemsSourceProperty, itemsBinding, 981, 972);
            // When BackgroundImageName is null, null is passed as the item to select, so nothing
            // is preselected. Otherwise the name is first normalized through
            // MonthNodeControl.NormalizeName so that it can match an entry of the list.
            EventNodeControl.SelectItem<System.Windows.Controls.Primitives.Selector, object>(comboBox, BackgroundImageName == null ? null : MonthNodeControl.NormalizeName<string>(BackgroundImageName, 932, 958), 342, 'Ĝ');
            System.Windows.Data.Binding selectedBinding = new System.Windows.Data.Binding(ServerNode.DecodeString(11, 622503107, 0));
            // The selected-item binding uses the node's remanent property for the background image
            // name as its source, so a user's pick in the combo box writes back into that
            // property.
            EventsNode.SetBindingSource<object, System.Windows.Data.Binding>(selectedBinding, BackgroundImageNameRemanentProperty, '}', 'K');
            selectedBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            comboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, selectedBinding);
            return comboBox;
        }

        /// <summary>
        /// The image is read from and stored in viewState rather than in a field of this node. Only
        /// code inside ViewNode can replace it.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage BackgroundImage
        {
            get
            {
                return viewState.BackgroundImage;
            }
            private set
            {
                // BitmapImage does not overload ==, so this is a reference comparison. Assigning
                // the same instance again returns early and raises no notification.
                if (value == BackgroundImage)
                {
                    return;
                }
                viewState.BackgroundImage = value;
                // The notification is raised after viewState has been updated, so a listener that
                // reads BackgroundImage in its handler sees the new image.
                NotifyPropertyChanged(CameraSelectorUserControl.DecodeString(6, 7L, 2147297014));
            }
        }

        /// <summary>
        /// The ?? pattern creates the property only when viewState has none yet and stores it back
        /// into viewState. Later reads then return that same instance, along with any value it
        /// holds.
        /// </summary>
        public weldavia.SL.Controls.RemanentProperty<bool> BackgroundVisibleRemanentProperty
        {
            get
            {
                return viewState.BackgroundVisibleProperty ?? (viewState.BackgroundVisibleProperty = new weldavia.SL.Controls.RemanentProperty<bool>(this, CameraSelectorUserControl.DecodeString(3, 10L, 2147296961), true, true, 0, false, null, null, true));
            }
        }

        /// <summary>
        /// Reading or writing this property goes through BackgroundVisibleRemanentProperty, so the
        /// first access also creates the underlying remanent object.
        /// </summary>
        public bool BackgroundVisible
        {
            get
            {
                return BackgroundVisibleRemanentProperty.Value;
            }
            set
            {
                BackgroundVisibleRemanentProperty.Value = value;
            }
        }

        /// <summary>
        /// This setting is cached in a private field of the node instead of in viewState, unlike
        /// the background visibility above.
        /// </summary>
        public weldavia.SL.Controls.RemanentProperty<Double> BackgroundOpacityRemanentProperty
        {
            get
            {
                // The typed value passed at construction is 1d, meaning full opacity.
                return backgroundOpacityRemanent ?? (backgroundOpacityRemanent = new weldavia.SL.Controls.RemanentProperty<Double>(this, ServerNodeControl.DecodeString(1, 15, 1, 1706827789), 1d, true, 0, false, null, null, true));
            }
        }

        public Double BackgroundOpacity
        {
            get
            {
                return BackgroundOpacityRemanentProperty.Value;
            }
            set
            {
                BackgroundOpacityRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<Stretch> BackgroundStretchRemanentProperty
        {
            get
            {
                // The typed value passed at construction is Stretch.None, so the image is drawn at
                // its own size until the setting is changed.
                return backgroundStretchRemanent ?? (backgroundStretchRemanent = new weldavia.SL.Controls.RemanentProperty<Stretch>(this, CameraSelectorUserControl.DecodeString(5, 12L, 2147296811), Stretch.None, true, 0, false, null, null, true));
            }
        }

        public Stretch BackgroundStretch
        {
            get
            {
                return BackgroundStretchRemanentProperty.Value;
            }
            set
            {
                BackgroundStretchRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> AllowZoomRemanentProperty
        {
            get
            {
                // Like opacity and stretch, the zoom permission is cached in a field of the node
                // and not in viewState.
                return allowZoomRemanent ?? (allowZoomRemanent = new weldavia.SL.Controls.RemanentProperty<bool>(this, NodeDelegateCommand.DecodeString(6, null, null, 1542339152), true, true, 0, false, null, null, true));
            }
        }

        public bool AllowZoom
        {
            get
            {
                return AllowZoomRemanentProperty.Value;
            }
            set
            {
                AllowZoomRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> AutoZoomRemanentProperty
        {
            get
            {
                // The auto-zoom setting lives in viewState, the same place as the background image
                // and visibility.
                return viewState.AutoZoomProperty ?? (viewState.AutoZoomProperty = new weldavia.SL.Controls.RemanentProperty<bool>(this, ServerNode.DecodeString(0, 622503746, 5), true, true, 0, false, null, null, true));
            }
        }

        public bool AutoZoom
        {
            get
            {
                return AutoZoomRemanentProperty.Value;
            }
            set
            {
                AutoZoomRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> ClientPtzVisibleRemanentProperty
        {
            get
            {
                // The visibility of the client PTZ panel is cached in viewState and constructed
                // with true.
                return viewState.ClientPtzVisibleProperty ?? (viewState.ClientPtzVisibleProperty = new weldavia.SL.Controls.RemanentProperty<bool>(this, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '%', 1385596553, 5), true, true, 0, false, null, null, true));
            }
        }

        public bool ClientPtzVisible
        {
            get
            {
                return ClientPtzVisibleRemanentProperty.Value;
            }
            set
            {
                ClientPtzVisibleRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> ClientPtzPinnedRemanentProperty
        {
            get
            {
                // Unlike most settings in this part of the class, this one is constructed with
                // false both as its typed value and as its last argument.
                return clientPtzPinnedRemanent ?? (clientPtzPinnedRemanent = new weldavia.SL.Controls.RemanentProperty<bool>(this, ServerNode.DecodeString(0, 622503859, 3), false, true, 0, false, null, null, false));
            }
        }

        public bool ClientPtzPinned
        {
            get
            {
                return ClientPtzPinnedRemanentProperty.Value;
            }
            set
            {
                ClientPtzPinnedRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> ZoomVisulizerVisibleRemanentProperty
        {
            get
            {
                // This is cached in a field of the node. The property keeps the spelling
                // ZoomVisulizer, while its backing field is zoomVisualizerVisibleRemanent.
                return zoomVisualizerVisibleRemanent ?? (zoomVisualizerVisibleRemanent = new weldavia.SL.Controls.RemanentProperty<bool>(this, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u000C', 1385596574, 7), true, true, 0, false, null, null, true));
            }
        }

        public bool ZoomVisulizerVisible
        {
            get
            {
                return ZoomVisulizerVisibleRemanentProperty.Value;
            }
            set
            {
                ZoomVisulizerVisibleRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> ReplayPinnedRemanentProperty
        {
            get
            {
                // Like ClientPtzPinned, this pin setting passes false as both its typed value and
                // its last constructor argument.
                return replayPinnedRemanent ?? (replayPinnedRemanent = new weldavia.SL.Controls.RemanentProperty<bool>(this, go1984Silverlight.ViewModels.Tree.PlayManager.DecodeString(2, 464566973, 3L), false, true, 0, false, null, null, false));
            }
        }

        public bool ReplayPinned
        {
            get
            {
                return ReplayPinnedRemanentProperty.Value;
            }
            set
            {
                ReplayPinnedRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> AllowReplayModeRemanentProperty
        {
            get
            {
                // Replay permission is held in viewState and constructed with true.
                return viewState.AllowReplayModeProperty ?? (viewState.AllowReplayModeProperty = new weldavia.SL.Controls.RemanentProperty<bool>(this, ServerNodeControl.DecodeString(8, 6, 17, 1706827816), true, true, 0, false, null, null, true));
            }
        }

        public bool AllowReplayMode
        {
            get
            {
                return AllowReplayModeRemanentProperty.Value;
            }
            set
            {
                AllowReplayModeRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<bool> AutoReplayModeRemanentProperty
        {
            get
            {
                return viewState.AutoReplayModeProperty ?? (viewState.AutoReplayModeProperty = new weldavia.SL.Controls.RemanentProperty<bool>(this, CameraSelectorUserControl.DecodeString(0, 6L, 2147296826), true, true, 0, false, null, null, true));
            }
        }

        public bool AutoReplayMode
        {
            get
            {
                return AutoReplayModeRemanentProperty.Value;
            }
            set
            {
                AutoReplayModeRemanentProperty.Value = value;
            }
        }

        public weldavia.SL.Controls.RemanentProperty<Boolean> ReplayAutoZoomRemanentProperty
        {
            get
            {
                // Boolean and bool name the same type, so this RemanentProperty<Boolean> is
                // created as RemanentProperty<bool> without any conversion.
                return viewState.ReplayAutoZoomProperty ?? (viewState.ReplayAutoZoomProperty = new weldavia.SL.Controls.RemanentProperty<bool>(this, NodeDelegateCommand.DecodeString(8, null, null, 1542339138), true, true, 0, false, null, null, true));
            }
        }

        public Boolean ReplayAutoZoom
        {
            get
            {
                return ReplayAutoZoomRemanentProperty.Value;
            }
            set
            {
                ReplayAutoZoomRemanentProperty.Value = value;
            }
        }

        public NodeDelegateCommand ShowWindowCommand
        {
            get
            {
                // The command is created once and cached. It runs OpenWindow and asks
                // CanExecuteShowWindow whether it is enabled, and it passes this node as its
                // owner.
                return showWindowCommand ?? (showWindowCommand = new NodeBase.NodeDelegateCommand(this, true, new Action<object>(OpenWindow), new Func<object, bool>(CanExecuteShowWindow), ServerNodeControl.DecodeString(3, 4, 14, 1706827861), ServerNode.DecodeString(5, 622503843, 1)));
            }
        }

        /// <summary>
        /// The command is enabled only while Window is null. Once a window has been assigned, the
        /// command reports that it cannot execute.
        /// </summary>
        private Boolean CanExecuteShowWindow(object parameter)
        {
            return Window == null;
        }
    }
}
