/*
 * Loads the dialog's XAML once and binds each named element to its field, so the constructor in
 * the other part of the class can use them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public partial class ServerPropertiesDialog
    {
        #region Generated Code

        internal Grid mainGrid;

        internal TextBox nameTextBox;
        internal TextBox addressTextBox;
        internal TextBox portTextBox;
        internal TextBox userNameTextBox;
        internal PasswordBox passwordBox;
        internal Slider qualitySlider;
        internal CheckBox useSslCheckBox;

        public void InitializeComponent()
        {
            if (componentState.isReady)
            {
                return;
            }
            componentState.isReady = true;
            Application.LoadComponent(this, new Uri(CameraSelectorUserControl.DecodeString(6, 2L, 2147295930), UriKind.Relative));

            mainGrid = (Grid)this.FindName(ServerNodeControl.DecodeString(8, 10, 24, 1706828831));
            nameTextBox = (TextBox)this.FindName(CamerasNodeControl.DecryptString(3709065, null, 1));
            addressTextBox = (TextBox)this.FindName(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'û', 1385595009, 1));
            portTextBox = (TextBox)this.FindName(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '4', 1385595060, 0));
            userNameTextBox = (TextBox)this.FindName(CameraSelectorUserControl.DecodeString(5, 2L, 2147295913));
            passwordBox = (PasswordBox)this.FindName(ServersNode.DecodeString(2002153186, typeof(CameraNode.CameraPollStateMachine), 4));
            qualitySlider = (Slider)this.FindName(global::Pairs.LocalizedStrings.ResolveString(2, 1437369994, null));
            useSslCheckBox = (CheckBox)this.FindName(NodeDelegateCommand.DecodeString(4, null, null, 1542339983));
        }
        #endregion
    }
}
