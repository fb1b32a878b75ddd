// Stand-in for Silverlight 5's element tree base (System.Windows): UIElement and
// FrameworkElement keep their values and raise their events; nothing is measured or drawn.
// An element's ActualWidth/ActualHeight are its Width/Height (0 when unset). Loaded is raised,
// through the dispatcher, when an element joins a tree whose root is the application's
// RootVisual. Raise* methods are the stand-in's own, for a host or a test to play the user's input.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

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
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);

        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public bool IsHitTestVisible { get; set; } = true;
        public Point RenderTransformOrigin { get; set; }
        public Projection Projection { get; set; }
        public Geometry Clip { get; set; }
        public Effect Effect { get; set; }
        public bool AllowDrop { get; set; }
        public bool UseLayoutRounding { get; set; }
        public CacheMode CacheMode { get; set; }
        public Size DesiredSize => RenderSize;
        public virtual Size RenderSize => new Size(0, 0);

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseButtonEventHandler MouseRightButtonDown;
        public event MouseButtonEventHandler MouseRightButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseWheelEventHandler MouseWheel;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event MouseEventHandler LostMouseCapture;

        public bool CaptureMouse() => true;

        public void ReleaseMouseCapture()
        {
            var e = new MouseEventArgs(new Point()) { OriginalSource = this };
            (this as Controls.Control)?.RouteLostMouseCapture(e);
            LostMouseCapture?.Invoke(this, e);
        }

        /// <summary>Stand-in: nothing is laid out, so an element stands where its Canvas.Left/Top put it.</summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            double x = Controls.Canvas.GetLeft(this), y = Controls.Canvas.GetTop(this);
            return new MatrixTransform { Matrix = new Matrix(1, 0, 0, 1, double.IsNaN(x) ? 0 : x, double.IsNaN(y) ? 0 : y) };
        }

        public void UpdateLayout() { }
        public void InvalidateMeasure() { }
        public void InvalidateArrange() { }
        public void Measure(Size availableSize) { }
        public void Arrange(Rect finalRect) { }

        internal void OnGotFocus() => GotFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        internal void OnLostFocus() => LostFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        /// <summary>Raises a routed event here and on each parent in turn until it is handled.</summary>
        private void Bubble<T>(T e, Func<UIElement, Delegate> handlers, Func<T, bool> handled, Action<UIElement> classHandler = null) where T : RoutedEventArgs
        {
            e.OriginalSource = e.OriginalSource ?? this;
            for (UIElement element = this; element != null; element = (element as FrameworkElement)?.Parent as UIElement)
            {
                classHandler?.Invoke(element);
                handlers(element)?.DynamicInvoke(element, e);
                if (handled(e))
                    return;
            }
        }

        /// <summary>Stand-in only: plays a press of the left mouse button.</summary>
        public void RaiseMouseLeftButtonDown(MouseButtonEventArgs e) => Bubble(e, x => x.MouseLeftButtonDown, a => a.Handled);

        /// <summary>Stand-in only: plays a release of the left mouse button.</summary>
        public void RaiseMouseLeftButtonUp(MouseButtonEventArgs e) => Bubble(e, x => x.MouseLeftButtonUp, a => a.Handled, x => (x as Controls.Control)?.RouteMouseLeftButtonUp(e));

        /// <summary>Stand-in only: plays a press of the right mouse button.</summary>
        public void RaiseMouseRightButtonDown(MouseButtonEventArgs e) => Bubble(e, x => x.MouseRightButtonDown, a => a.Handled);

        /// <summary>Stand-in only: plays a mouse move.</summary>
        public void RaiseMouseMove(MouseEventArgs e) => Bubble(e, x => x.MouseMove, a => false);

        /// <summary>Stand-in only: plays the mouse entering or leaving.</summary>
        public void RaiseMouseEnter(MouseEventArgs e, bool leave = false) => (leave ? MouseLeave : MouseEnter)?.Invoke(this, e);

        /// <summary>Stand-in only: plays a turn of the mouse wheel.</summary>
        public void RaiseMouseWheel(MouseWheelEventArgs e) => Bubble(e, x => x.MouseWheel, a => a.Handled);

        /// <summary>Stand-in only: plays a key going down or up.</summary>
        public void RaiseKey(KeyEventArgs e, bool up = false) => Bubble(e, x => up ? x.KeyUp : x.KeyDown, a => a.Handled);
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizeChanged));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizeChanged));
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(OnDataContextChanged));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);

        private ResourceDictionary resources;

        public string Name { get; set; }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
        public double ActualHeight => double.IsNaN(Height) ? 0 : Height;
        public override Size RenderSize => new Size(ActualWidth, ActualHeight);
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public FlowDirection FlowDirection { get; set; }
        public Cursor Cursor { get; set; }
        public Style Style { get; set; }
        public object ToolTip { get; set; }

        /// <summary>Inherited down the tree, as in Silverlight.</summary>
        public object DataContext
        {
            get
            {
                object value = ReadLocalValue(DataContextProperty);
                if (value != DependencyProperty.UnsetValue)
                    return value;
                var parent = Parent as FrameworkElement;
                return parent == null ? null : parent.DataContext;
            }
            set { SetValue(DataContextProperty, value); }
        }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public DependencyObject Parent { get; private set; }

        internal bool IsLoaded { get; private set; }

        /// <summary>The names of the XAML this element is the root of.</summary>
        internal Dictionary<string, object> NameScope { get; set; }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;
        public event DependencyPropertyChangedEventHandler DataContextChanged;

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FrameworkElement)d).DataContextChanged?.Invoke(d, e);
            ((FrameworkElement)d).RefreshTreeBindings();
        }

        /// <summary>The DataContext of this element and those below it, or the names they see, may have changed.</summary>
        internal void RefreshTreeBindings()
        {
            RefreshBindings();
            (GetValue(Controls.ContextMenuService.ContextMenuProperty) as FrameworkElement)?.RefreshTreeBindings();
            foreach (var child in LogicalChildren.ToList())
                (child as FrameworkElement)?.RefreshTreeBindings();
        }

        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            double oldValue = e.OldValue is double ? (double)e.OldValue : 0;
            Size previous = e.Property == WidthProperty ? new Size(double.IsNaN(oldValue) ? 0 : oldValue, element.ActualHeight) : new Size(element.ActualWidth, double.IsNaN(oldValue) ? 0 : oldValue);
            element.SizeChanged?.Invoke(element, new SizeChangedEventArgs(previous, element.RenderSize));
            element.LayoutUpdated?.Invoke(element, EventArgs.Empty);
        }

        /// <summary>The elements directly below this one.</summary>
        internal virtual IEnumerable<DependencyObject> LogicalChildren => Enumerable.Empty<DependencyObject>();

        public object FindName(string name)
        {
            for (DependencyObject scope = this; scope != null; scope = (scope as FrameworkElement)?.Parent)
            {
                var element = scope as FrameworkElement;
                object found;
                if (element != null && element.NameScope != null && element.NameScope.TryGetValue(name, out found))
                    return found;
            }
            return Find(this, name);
        }

        private static object Find(DependencyObject item, string name)
        {
            var element = item as FrameworkElement;
            if (element == null)
                return null;
            if (element.Name == name)
                return element;
            foreach (var child in element.LogicalChildren)
            {
                object found = Find(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp) => GetBinding(dp);

        internal static void Attach(DependencyObject child, DependencyObject parent)
        {
            var element = child as FrameworkElement;
            if (element == null)
                return;
            element.Parent = parent;
            element.RefreshTreeBindings();
            var parentElement = parent as FrameworkElement;
            if (parentElement != null && parentElement.IsLoaded)
                element.Load();
        }

        internal static void Detach(DependencyObject child)
        {
            var element = child as FrameworkElement;
            if (element == null)
                return;
            element.Parent = null;
            element.Unload();
        }

        internal void Load()
        {
            if (IsLoaded)
                return;
            IsLoaded = true;
            OnLoading();
            foreach (var child in LogicalChildren.ToList())
                (child as FrameworkElement)?.Load();
            Dispatcher.BeginInvoke(() => { if (IsLoaded) Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); });
        }

        private void Unload()
        {
            if (!IsLoaded)
                return;
            IsLoaded = false;
            foreach (var child in LogicalChildren.ToList())
                (child as FrameworkElement)?.Unload();
            Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal virtual void OnLoading() { }
    }

    public sealed class VisualStateGroup : DependencyObject
    {
        private readonly List<VisualState> states = new List<VisualState>();

        public string Name { get; set; }
        public IList States => states;
        public VisualState CurrentState { get; internal set; }
        public event EventHandler<VisualStateChangedEventArgs> CurrentStateChanged;

        internal void OnChanged(VisualState oldState, Controls.Control control)
            => CurrentStateChanged?.Invoke(this, new VisualStateChangedEventArgs { OldState = oldState, NewState = CurrentState, Control = control });
    }

    public sealed class VisualStateChangedEventArgs : EventArgs
    {
        public VisualState OldState { get; set; }
        public VisualState NewState { get; set; }
        public Controls.Control Control { get; set; }
    }

    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }

    public class VisualTransition : DependencyObject
    {
        public string From { get; set; }
        public string To { get; set; }
        public Duration GeneratedDuration { get; set; }
        public Storyboard Storyboard { get; set; }
    }

    /// <summary>States are kept and their storyboards begun (they complete at once); nothing is animated.</summary>
    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty =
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

        public static bool GoToState(Controls.Control control, string stateName, bool useTransitions)
        {
            FrameworkElement root = control.TemplateRoot ?? control;
            foreach (VisualStateGroup group in GetVisualStateGroups(root))
                foreach (VisualState state in group.States)
                    if (state.Name == stateName)
                    {
                        VisualState old = group.CurrentState;
                        group.CurrentState = state;
                        state.Storyboard?.Begin();
                        group.OnChanged(old, control);
                        return true;
                    }
            return false;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public delegate void MouseWheelEventHandler(object sender, MouseWheelEventArgs e);

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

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
        public int ClickCount { get; set; } = 1;
    }

    public class MouseWheelEventArgs : MouseEventArgs
    {
        public MouseWheelEventArgs(Point position, int delta) : base(position)
        {
            Delta = delta;
        }

        public int Delta { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        public KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }
        public int PlatformKeyCode => (int)Key;
        public bool Handled { get; set; }
    }

    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Ctrl = 5, Alt = 6, CapsLock = 7, Escape = 8, Space = 9,
        PageUp = 10, PageDown = 11, End = 12, Home = 13, Left = 14, Up = 15, Right = 16, Down = 17, Insert = 18, Delete = 19,
        D0 = 20, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 30, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1 = 56, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        NumPad0 = 68, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply = 78, Add = 79, Subtract = 80, Decimal = 81, Divide = 82, Unknown = 255,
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

    public sealed class Cursor
    {
        internal Cursor(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
        public override string ToString() => Name;
    }

    public static class Cursors
    {
        public static readonly Cursor Arrow = new Cursor("Arrow");
        public static readonly Cursor Hand = new Cursor("Hand");
        public static readonly Cursor Wait = new Cursor("Wait");
        public static readonly Cursor IBeam = new Cursor("IBeam");
        public static readonly Cursor SizeNS = new Cursor("SizeNS");
        public static readonly Cursor SizeWE = new Cursor("SizeWE");
        public static readonly Cursor SizeNWSE = new Cursor("SizeNWSE");
        public static readonly Cursor SizeNESW = new Cursor("SizeNESW");
        public static readonly Cursor SizeAll = new Cursor("SizeAll");
        public static readonly Cursor None = new Cursor("None");
        public static readonly Cursor Stylus = new Cursor("Stylus");
        public static readonly Cursor Eraser = new Cursor("Eraser");
    }
}
