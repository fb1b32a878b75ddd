/*
 * Builds a logo animation in which the parts of AnimatedLogo fly together. Each Path child gets a
 * CompositeTransform and one-second eased animations that start from a random offset, zero opacity
 * and a random angle, and run toward the values the part already holds. A last animation holds
 * StaticLogo's opacity at one once those part animations end. Start runs the shared storyboard,
 * Reset rewinds it, and the AutoReverse property is copied onto it whenever it changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace weldavia.SL.Controls
{
  public partial class LogoControl : UserControl
  {
    public static readonly DependencyProperty AutoReverseProperty = DependencyProperty.Register("AutoReverse", typeof(bool),
      typeof(LogoControl), new PropertyMetadata(OnAutoReverseChanged));

    public LogoControl()
    {
      InitializeComponent();

      // Each control owns one storyboard, and OnAutoReverseChanged overwrites its AutoReverse
      // later.
      Storyboard = new Storyboard {SpeedRatio = 1, AutoReverse = false};

      var random = new Random();
      var parts = (from child in AnimatedLogo.Children
               let path = child as Path
               select path);
      foreach (var part in parts)
      {
        part.CenterOn(new Point(AnimatedLogo.ActualWidth / 2, AnimatedLogo.ActualHeight / 2));

        var transform = new CompositeTransform();
        part.RenderTransform = transform;
        transform.TranslateX = AnimatedLogo.ActualWidth / 2;
        transform.TranslateY = AnimatedLogo.ActualHeight / 2;
        // NextDouble is in [0,1), so the start offset is in [-100,100); for example 0.8 gives
        // 200*0.3 = 60.
        Storyboard.Children.Add(CreateAnimation(part, "(RenderTransform).(CompositeTransform.TranslateX)", 200*(random.NextDouble() - 0.5)));
        Storyboard.Children.Add(CreateAnimation(part, "(RenderTransform).(CompositeTransform.TranslateY)", 200*(random.NextDouble() - 0.5)));
        Storyboard.Children.Add(CreateAnimation(part, "(Opacity)", 0));
        Storyboard.Children.Add(CreateAnimation(part, "(RenderTransform).(CompositeTransform.Rotation)", 0));
        // The start angle is in [-180,180); for example 0.25 gives -0.25*360 = -90 degrees.
        Storyboard.Children.Add(CreateAnimation(part, "(RenderTransform).(CompositeTransform.Rotation)", (random.NextDouble() - 0.5)*360));
      }

      // From and To are both 1, so StaticLogo's opacity is held at one from the one-second mark
      // for 100 ms.
      var staticAnimation = new DoubleAnimation {BeginTime = TimeSpan.FromSeconds(1), Duration = TimeSpan.FromMilliseconds(100), From = 1, To = 1};
      Storyboard.SetTarget(staticAnimation, StaticLogo);
      Storyboard.SetTargetProperty(staticAnimation, new PropertyPath("Opacity"));
      Storyboard.Children.Add(staticAnimation);
    }

    public Storyboard Storyboard { get; private set; }

    private static DoubleAnimation CreateAnimation(DependencyObject target, string propertyPath, double from)
    {
      // Only From is set, so each animation runs from that value to the property's base value, and
      // BackEase with amplitude 0.3 overshoots slightly at both ends.
      var animation = new DoubleAnimation
                {
                  From = from,
                  Duration = new Duration(new TimeSpan(0, 0, 0, seconds: 1)),
                  EasingFunction = new BackEase {Amplitude = 0.3, EasingMode = EasingMode.EaseInOut}
                };
      Storyboard.SetTarget(animation, target);
      Storyboard.SetTargetProperty(animation, new PropertyPath(propertyPath));
      return animation;
    }

    public bool AutoReverse
    {
      get { return (bool) GetValue(AutoReverseProperty); }
      set { SetValue(AutoReverseProperty, value); }
    }

    private static void OnAutoReverseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var logo = d as LogoControl;
      if (logo == null)
        return;
      logo.Storyboard.AutoReverse = logo.AutoReverse;
    }

    public void Start()
    {
      Storyboard.Begin();
    }

    public void Reset()
    {
      // Moves the timeline back to time zero, where the parts show their scattered start values.
      Storyboard.Seek(TimeSpan.Zero);
    }
  }
}
