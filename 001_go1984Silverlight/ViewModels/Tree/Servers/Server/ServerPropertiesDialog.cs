/*
 * Backs a server properties dialog. The constructor loads the controls, then adds the five
 * connection and login inputs to the FocusElements list from the FocusUserControl base, in the
 * order name, address, port, user name, password. FocusInit later puts focus in the name box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerPropertiesDialog : FocusUserControl
    {
        /// <summary>
        /// Shared with InitializeComponent in the other part of this class: its isReady flag makes
        /// any later call to InitializeComponent return at once.
        /// </summary>
        private NotOOBPage.ComponentState componentState = new NotOOBPage.ComponentState();

        public ServerPropertiesDialog()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because until then these control fields are still
            // null.
            this.FocusElements.AddLast(this.nameTextBox);
            this.FocusElements.AddLast(this.addressTextBox);
            this.FocusElements.AddLast(this.portTextBox);
            this.FocusElements.AddLast(this.userNameTextBox);
            this.FocusElements.AddLast(this.passwordBox);
        }

        #region Public methods

        /// <summary>
        /// Selects all of the name text first, so typing replaces it; returns whatever Focus
        /// reports.
        /// </summary>
        public override bool FocusInit()
        {
            this.nameTextBox.SelectAll();
            return this.nameTextBox.Focus();
        }
        #endregion
    }
}
