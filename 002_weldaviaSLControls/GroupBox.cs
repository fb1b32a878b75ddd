/*
 * A content control that holds any content together with a Caption string and a HasCaption flag,
 * both stored as dependency properties, and stretches itself and its content to fill the space it
 * gets.
 */
using System.Windows;
using System.Windows.Controls;

namespace weldavia.SL.Controls
{

  public sealed class GroupBox : ContentControl
  {

    public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string),
      typeof(GroupBox), new PropertyMetadata(OnCaptionChanged));

    public static readonly DependencyProperty HasCaptionProperty = DependencyProperty.Register("HasCaption", typeof(bool),
      typeof(GroupBox), new PropertyMetadata(OnHasCaptionChanged));

    public GroupBox()
    {
      // Keying the default style on this type makes the framework apply GroupBox's own style and
      // template instead of ContentControl's.
      DefaultStyleKey = typeof(GroupBox);
      // The registration metadata gives no default, so a bool would start false; the constructor
      // sets it to true instead.
      HasCaption = true;
      HorizontalContentAlignment = HorizontalAlignment.Stretch;
      VerticalContentAlignment = VerticalAlignment.Stretch;
      HorizontalAlignment = HorizontalAlignment.Stretch;
      VerticalAlignment = VerticalAlignment.Stretch;
    }

    public string Caption
    {
      get { return (string) GetValue(CaptionProperty); }
      set { SetValue(CaptionProperty, value); }
    }

    private static void OnCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    public bool HasCaption
    {
      get { return (bool) GetValue(HasCaptionProperty); }
      set { SetValue(HasCaptionProperty, value); }
    }

    private static void OnHasCaptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }
  }
}
