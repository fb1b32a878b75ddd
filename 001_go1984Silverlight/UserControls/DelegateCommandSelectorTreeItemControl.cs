/*
 * Defines a templated Silverlight control whose look comes from a default style keyed to its own
 * type, plus static helpers that split text, show a message box or call an Encrypt extension only
 * when the XOR of two integer arguments matches a fixed value; otherwise they return null or do
 * nothing.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Controls.Theming;
using weldavia.SL.Core;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;

namespace go1984Silverlight.UserControls
{
    public sealed class DelegateCommandSelectorTreeItemControl : Control
    {
        public DelegateCommandSelectorTreeItemControl()
        {
            // Makes the framework look up this control's template by its own type; without a
            // matching style the control has no template.
            DefaultStyleKey = typeof(DelegateCommandSelectorTreeItemControl);
        }

        internal sealed class ThemeSettings
        {
            internal bool IsEnabled;
            internal bool IsVisible;
            internal ThemeSystemColors SystemColors;
            internal Theme CurrentTheme;

            internal ThemeSettings()
            {
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static string[] SplitText(string text, string[] separators, System.StringSplitOptions options, int key1, int key2)
        {
            // Example: key1 5 and key2 17 give 20, so the text is split; any other pair yields
            // null, which callers must handle.
            return (key1 ^ key2) == 20 ? text.Split(separators, options) : null;
        }
        [System.Security.SecuritySafeCritical]
        internal static void ShowMessage(string text, int key1, char key2)
        {
            // The char key2 takes part in the XOR as its numeric code; on any result but 80 the
            // call does nothing.
            if ((key1 ^ key2) == 80)
            {
                MessageBox.Show(text);
            }
        }
        [System.Security.SecuritySafeCritical]
        internal static string EncryptValue(string value, string key, int key1, int key2)
        {
            // Example: 16 XOR 15 is 31, so Encrypt runs; other pairs return null.
            return (key1 ^ key2) == 31 ? value.Encrypt(key) : null;
        }
    }
}
