/*
 * Dialog that adds its username, domain and password fields to the inherited focus list and puts
 * the cursor in the first field that still needs input.
 */
#region

using System.Windows.Controls;
using System.Windows.Media.Animation;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using weldavia.SL.HPC71;

#endregion

namespace go1984Silverlight.Dialogs
{
    public sealed partial class UsernamePasswordDialog : FocusUserControl
    {
        public UsernamePasswordDialog()
        {
            InitializeComponent();
            FocusElements.AddLast(UsernameTextBox);
            FocusElements.AddLast(DomainTextBox);
            FocusElements.AddLast(PasswordBox);
        }

        public override bool FocusInit()
        {
            // A blank username gets focus; otherwise the domain text is selected first so typing
            // replaces it.
            if (UsernameTextBox.Text.IsNullOrWhiteSpace())
            {
                return UsernameTextBox.Focus();
            }
            DomainTextBox.SelectAll();
            return DomainTextBox.Focus();              
        }
    }
}
