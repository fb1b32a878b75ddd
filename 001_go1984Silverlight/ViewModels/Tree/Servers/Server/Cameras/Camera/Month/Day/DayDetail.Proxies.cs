using System;
using System.Security;
using System.Windows;
using System.Windows.Input;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day
{
    partial class DayDetail
    {
        [SecuritySafeCritical]
        internal static bool IsCtrlOrAltPressed<T>(T element, char key1, char key2) where T : FrameworkElement
        {
            return (key1 ^ key2) == 108 ? (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) != ModifierKeys.None : false;
        }
        [SecuritySafeCritical]
        internal static string EscapeUri(string value, char key1, int key2)
        {
            return (key1 ^ key2) == 4 ? Uri.EscapeUriString(value) : null;
        }
    }
}
