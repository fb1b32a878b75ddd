/*
 * A templated Silverlight control that holds a DelegateCommand in a dependency property, so the
 * command can be assigned by binding, style or code and read back through a plain CLR property.
 */
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
  public sealed class CommandButton : Control
  {
    public CommandButton()
    {
      // Points the default style lookup at this type, so the control takes its template from the
      // theme style keyed by CommandButton.
      this.DefaultStyleKey = typeof (CommandButton);
    }

    public DelegateCommand DelegateCommand
    {
      get
      {
        // Reads and writes go only through GetValue and SetValue, so bound, styled and local
        // values all resolve through the dependency property system.
        return (DelegateCommand) this.GetValue(CommandButton.DelegateCommandProperty);
      }
      set
      {
        this.SetValue(CommandButton.DelegateCommandProperty, value);
      }
    }

    public static readonly DependencyProperty DelegateCommandProperty = DependencyProperty.Register(Strings.Decoder.DecodeString(1774388995, 2, null), typeof (DelegateCommand), typeof (CommandButton), new PropertyMetadata(new PropertyChangedCallback(CommandButton.OnDelegateCommandChanged)));

    private static void OnDelegateCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }
  }
}
