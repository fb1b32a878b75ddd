// Stand-in for Silverlight 5's element tree base (System.Windows): UIElement and
// FrameworkElement keep their values and raise their events; nothing is measured or drawn.
// Raise* methods are the stand-in's own, for a host or a test to play the user's input.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point a, Point b) => !(a == b);
        public override bool Equals(object o) => o is Point && (Point)o == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
        public override string ToString() => X + "," + Y;
    }

    public class UIElement : DependencyObject
    {
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;

        /// <summary>Stand-in only: plays a press of the left mouse button.</summary>
        public void RaiseMouseLeftButtonDown(MouseButtonEventArgs e) => MouseLeftButtonDown?.Invoke(this, e);

        /// <summary>Stand-in only: plays a release of the left mouse button.</summary>
        public void RaiseMouseLeftButtonUp(MouseButtonEventArgs e) => MouseLeftButtonUp?.Invoke(this, e);

        /// <summary>Stand-in only: plays a mouse move.</summary>
        public void RaiseMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
    }

    public static class VisualStateManager
    {
        private static readonly DependencyProperty VisualStateGroupsProperty =
            DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList), typeof(VisualStateManager), null);

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            var groups = (IList)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null)
            {
                groups = new List<VisualStateGroup>();
                obj.SetValue(VisualStateGroupsProperty, groups);
            }
            return groups;
        }
    }

    public sealed class VisualStateGroup : DependencyObject
    {
        private readonly List<VisualState> states = new List<VisualState>();

        public string Name { get; set; }
        public IList States => states;
    }

    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    /// <summary>Stand-in: the position is the one the input was played with.</summary>
    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        public MouseEventArgs(Point position)
        {
            this.position = position;
        }

        public Point GetPosition(UIElement relativeTo) => position;
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(Point position) : base(position) { }

        public bool Handled { get; set; }
    }

    [Flags]
    public enum ModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
        Apple = 8,
    }

    public static class Keyboard
    {
        /// <summary>Settable in the stand-in only: the keys held down.</summary>
        public static ModifierKeys Modifiers { get; set; }
    }
}

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }
}
