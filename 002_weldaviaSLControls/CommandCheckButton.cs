/*
 * A templated Silverlight control that mirrors the boolean of a CheckProperty object onto a
 * template ToggleButton and onto a visual state. Assigning CheckProperty moves this control's
 * OnChanged handler from the old object's Changed event to the new one. Each change then sets the
 * toggle's IsChecked and picks a state name through VisualStyle. The VisualStyle change callback
 * passes that name to VisualStateManager.GoToState.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
 

namespace weldavia.SL.Controls
{
  [TemplateVisualState(Name="Checked", GroupName="CheckStates")]
  [TemplateVisualState(Name="Unchecked", GroupName="CheckStates")]
  public sealed class CommandCheckButton : Control
  {
    public static readonly DependencyProperty CheckPropertyProperty  =  DependencyProperty.Register("CheckProperty", typeof(CheckProperty), typeof(CommandCheckButton), new PropertyMetadata(new PropertyChangedCallback(CommandCheckButton.CheckProperty_Changed)));

    public CheckProperty CheckProperty
    {
      get
      {
        return (CheckProperty) (GetValue(CommandCheckButton.CheckPropertyProperty));
      }
      set
      {
        SetValue(CommandCheckButton.CheckPropertyProperty, value);
      }
    }
    
    public static readonly DependencyProperty VisualStyleProperty  =  DependencyProperty.Register("VisualStyle", typeof(string), typeof(CommandCheckButton), new PropertyMetadata(new PropertyChangedCallback(CommandCheckButton.VisualStyleProperty_Changed)));

    public string VisualStyle
    {
      get
      {
        return (string) (GetValue(CommandCheckButton.VisualStyleProperty));
      }
      set
      {
        SetValue(CommandCheckButton.VisualStyleProperty, value);
      }
    }
    
    public CommandCheckButton()
    {
      base.DefaultStyleKey  =  typeof(CommandCheckButton);
    }
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      _button  =  GetTemplateChild(@"ChkToggle") as ToggleButton;
      // The template must contain a ToggleButton named ChkToggle, since the cast result is used
      // without a null check.
      _button.DataContext  =  this;
      // Each branch assigns two different names so that the second assignment always changes the
      // value and fires VisualStyleProperty_Changed. For example, a true value ends on Collapsed
      // even if VisualStyle already held Collapsed.
      if (CheckProperty != null && CheckProperty.Value)
      {
        VisualStyle  =  @"Expanded";
        VisualStyle  =  @"Collapsed";
      }
      else
      {
        VisualStyle  =  @"Collapsed";
        VisualStyle  =  @"Expanded";
      }
      
    }
  
    private ToggleButton _button { get; set; }
    
    private static void CheckProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CommandCheckButton control;
      if (!((control = d as CommandCheckButton) is CommandCheckButton)) return;
      if (e.NewValue == null) return;
      CheckProperty property;
      // Unhooking from the replaced object stops it from driving this control after the swap.
      if ((property = e.OldValue as CheckProperty) is CheckProperty)
        if (property.Changed != null)
          property.Changed -= new Action<bool,bool>(control.OnChanged);
      if (control.CheckProperty != null)
        control.CheckProperty.Changed += new Action<bool,bool>(control.OnChanged);
    
      
    }
    
    private void OnChanged(bool oldValue, bool newValue)
    {
      // _button stays null until the template is applied, but the visual state is still updated.
      // True maps to Collapsed and false maps to Expanded.
      if (this._button != null) this._button.IsChecked  =  new bool?(newValue);
      if (newValue)
        VisualStyle  =  @"Collapsed";
      else
        VisualStyle  =  @"Expanded";
      
    }
    
    private static void VisualStyleProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      CommandCheckButton control;
      if (!((control = d as CommandCheckButton) is CommandCheckButton)) return;
      // Passing false for transitions makes the state switch immediately.
      VisualStateManager.GoToState(control, control.VisualStyle, false);
    }
  }
  
}
