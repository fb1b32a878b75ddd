/*
 * A dialog holding one text box, which it registers as a focus element and focuses when FocusInit
 * is called.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using weldavia.SL.Controls;
using weldavia.SL.Core;

namespace go1984Silverlight.Dialogs
{
     public sealed partial class InputBoxDialog : FocusUserControl
     {
          public InputBoxDialog()
          {
               InitializeComponent();
               // This must follow InitializeComponent, which creates InputTextBox.
               FocusElements.AddLast(InputTextBox);
          }

          public override bool FocusInit()
          {
               return InputTextBox.Focus();
          }
     }
}
