/*
 * Prompts for a connection address and credentials, normalizes the address, optionally saves the
 * entries to isolated storage, and then builds the server and camera nodes. The dialog is
 * prefilled from Source, Username and Password, and its remember checkbox from GetIsActive. After
 * OK, those same properties are updated from the dialog and SetupAllTheServersAndCamerasNodes
 * runs. Any other dialog result raises OnExit instead.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using weldavia.SL.Controls;
using go1984Silverlight.Dialogs;
using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree
{

    public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase.NodeBase>
    {

        /// <summary>
        /// Logins and loads the initial setup for all the servers.
        /// </summary>
        public async Task LoginAndSetup()
        {
            var dialog = new DialogBox<UsernamePasswordDialog>(ServersNode.DecodeString(2002152950, typeof(NodeWithChildren<,>.SourceElementFilter), 4), DialogButton.OK, null);
            // The box named UsernameTextBox carries the address held in Source, while
            // DomainTextBox carries Username.
            dialog.DialogControl.UsernameTextBox.Text = Source;
            // Credentials are prefilled only when the remember flag is set; otherwise the checkbox
            // starts cleared and the credential fields keep their defaults.
            if (GetIsActive())
            {
                ((ToggleButton)dialog.DialogControl.RememberCheckBox).IsChecked = true;
                dialog.DialogControl.DomainTextBox.Text = Username;
                dialog.DialogControl.PasswordBox.Password = Password;
            }
            else
            {
                ((ToggleButton)dialog.DialogControl.RememberCheckBox).IsChecked = false;
            }
            var result = await dialog.ShowAsync();
            // Any result other than OK skips saving and setup and ends the session through OnExit.
            if (result == DialogButtonResult.OK)
            {
                var url = dialog.DialogControl.UsernameTextBox.Text;
                Username = dialog.DialogControl.DomainTextBox.Text;
                Password = dialog.DialogControl.PasswordBox.Password;
                // When the address lacks the expected leading text, CombinePaths puts a prefix in
                // front of it, with the prefix as its first argument and the entered text as its
                // second.
                if (!SceneNode.StartsWithText(url, CamerasNodeControl.DecryptString(3709461, null, 1), 611, 591))
                {
                    url = NodeControlBase.CombinePaths(ServersNode.DecodeString(2002152559, typeof(DelegateCommandSelectorTreeItemControl), 2), url, 536, 574);
                }
                // A matching ending is trimmed by RemoveTrailingCharacter, so Source and the saved
                // file both hold the normalized address.
                if (EventNode.CheckStringSuffix(url, CameraSelectorUserControl.DecodeString(8, 3L, 2147295950), 683, 675))
                {
                    url = MonthDetail.RemoveTrailingCharacter(url, 680, 723);
                }
                Source = url;
                // Saving happens only when CheckEnvironment returns true; the server setup at the
                // end runs either way.
                if (DelegateCommandSelectorControl.CheckEnvironment(720, 645))
                {
                    using (var store = ImageViewControl.GetUserStore(679, 677) as IsolatedStorageFile)
                    {
                        // The flag is updated before writing, so the GetIsActive checks below
                        // follow the checkbox as it was when the dialog closed, not the earlier
                        // state.
                        SetIsActive(((ToggleButton)dialog.DialogControl.RememberCheckBox).IsChecked == true);
                        // Any exception while creating or writing the file is caught and ignored,
                        // so setup still continues.
                        try
                        {
                            using (var isolatedFile = NodeRequest.CreateIsolatedFile(store, ServersNode.DecodeString(2002152905, typeof(NodeWithChildrenBase), 0), 922, 'Ω') as IsolatedStorageFileStream)
                            {
                                using (TextWriter tw = new StreamWriter(isolatedFile))
                                {
                                    // Lines are written in a fixed order: the address, then a
                                    // marker chosen by the remember flag, then, only when
                                    // remembering, the username and the password.
                                    ServersNodeControl.WriteMessage(tw, Source, 237, 148);
                                    if (GetIsActive())
                                    {
                                        ServersNodeControl.WriteMessage(tw, CamerasNodeControl.DecryptString(3708960, null, 4), 760, 641);
                                    }
                                    else
                                    {
                                        ServersNodeControl.WriteMessage(tw, ServerNodeControl.DecodeString(6, 2, 1, 1706828990), 978, 939);
                                    }
                                    if (GetIsActive())
                                    {
                                        // Username and password are each passed through
                                        // EncryptValue with a key from PlayManager.DecodeString
                                        // before being written.
                                        ServersNodeControl.WriteMessage(tw, DelegateCommandSelectorTreeItemControl.EncryptValue(Username, PlayManager.DecodeString(6, 464566920, 9L), 1023, 992), 184, 193);
                                        ServersNodeControl.WriteMessage(tw, DelegateCommandSelectorTreeItemControl.EncryptValue(Password, PlayManager.DecodeString(6, 464566920, 0L), 803, 828), 966, 959);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // Runs after any saving, so the servers are set up with the updated Source,
                // Username and Password.
                await SetupAllTheServersAndCamerasNodes();
            }
            else
            {
                OnExit(new ExitEventArgs());
            }
        }
    }
}
