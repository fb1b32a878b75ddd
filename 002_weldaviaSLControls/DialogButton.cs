/*
 * Declares dialog button types: a plain result enum, a flags enum whose bits combine into button
 * sets, and an interface for moving focus within a dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace weldavia.SL.Controls
{
    /// <summary>
    /// OK shares Ok's value 2, so both names compare equal; these values differ from the
    /// DialogButton bits, where Ok is 4.
    /// </summary>
    public enum DialogButtonResult { Yes, No, Ok, Cancel, OK = Ok }
    /// <summary>
    /// Each single button owns one bit, so YesNoCancel is 1|2|8 = 11.
    /// </summary>
    [Flags]
    public enum DialogButton
    {
        None = 0,
        Yes = 1, 
        No = 1 << 1, 
        Ok = 1 << 2, 
        Cancel = 1 << 3,
        YesNo = Yes | No,
        YesNoCancel = Yes | No | Cancel,
        OkCancel = Ok | Cancel,
        OK = Ok,
        OKCancel = OkCancel
    }

    public interface IDialogBoxFocus
    {
        bool FocusInit();
        bool FocusPrevious();
        bool FocusNext();
    }
}
