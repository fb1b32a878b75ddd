// Stand-in for Silverlight 5's value types and small framework types (System.Windows):
// geometry structs, alignments, resources, styles, templates and their attributes.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Windows
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty => new Size(double.NegativeInfinity, double.NegativeInfinity);
        public bool IsEmpty => Width < 0;
        public override string ToString() => Width + "," + Height;
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point point1, Point point2)
            : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point1.X - point2.X), Math.Abs(point1.Y - point2.Y)) { }

        public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left => X;
        public double Top => Y;
        public double Right => X + Width;
        public double Bottom => Y + Height;
        public static Rect Empty => new Rect(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity);
        public bool IsEmpty => Width < 0;

        public bool Contains(Point point) => point.X >= X && point.X <= Right && point.Y >= Y && point.Y <= Bottom;

        public void Intersect(Rect rect)
        {
            double left = Math.Max(X, rect.X), top = Math.Max(Y, rect.Y);
            double right = Math.Min(Right, rect.Right), bottom = Math.Min(Bottom, rect.Bottom);
            this = right < left || bottom < top ? Empty : new Rect(left, top, right - left, bottom - top);
        }

        public void Union(Rect rect)
        {
            if (IsEmpty)
            {
                this = rect;
                return;
            }
            if (rect.IsEmpty)
                return;
            double left = Math.Min(X, rect.X), top = Math.Min(Y, rect.Y);
            this = new Rect(left, top, Math.Max(Right, rect.Right) - left, Math.Max(Bottom, rect.Bottom) - top);
        }

        public static bool operator ==(Rect a, Rect b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public override bool Equals(object o) => o is Rect && (Rect)o == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Width.GetHashCode() ^ Height.GetHashCode();
        public override string ToString() => X + "," + Y + "," + Width + "," + Height;
    }

    public struct Thickness
    {
        public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public static bool operator ==(Thickness a, Thickness b) => a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        public static bool operator !=(Thickness a, Thickness b) => !(a == b);
        public override bool Equals(object o) => o is Thickness && (Thickness)o == this;
        public override int GetHashCode() => Left.GetHashCode() ^ Top.GetHashCode();
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this()
        {
            TopLeft = TopRight = BottomRight = BottomLeft = uniformRadius;
        }

        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }

        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public enum Visibility { Visible, Collapsed }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public enum TextAlignment { Center, Left, Right, Justify }

    public enum TextWrapping { Wrap = 2, NoWrap = 1 }

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
        public bool HasTimeSpan => true;
        public static implicit operator Duration(TimeSpan timeSpan) => new Duration(timeSpan);
    }

    public class PropertyPath
    {
        public PropertyPath(string path, params object[] pathParameters)
        {
            Path = path;
        }

        public PropertyPath(object parameter)
        {
            Path = parameter is DependencyProperty ? ((DependencyProperty)parameter).Name : Convert.ToString(parameter);
        }

        public string Path { get; private set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            PreviousSize = previousSize;
            NewSize = newSize;
        }

        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    /// <summary>Keyed resources, merged dictionaries searched last-first, as Silverlight does.</summary>
    public class ResourceDictionary : DependencyObject, IDictionary<object, object>
    {
        private readonly Dictionary<object, object> items = new Dictionary<object, object>();
        private readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();

        public Collection<ResourceDictionary> MergedDictionaries => merged;

        public Uri Source { get; set; }

        public object this[object key]
        {
            get
            {
                object value;
                if (items.TryGetValue(key, out value))
                    return value;
                foreach (var dictionary in merged.Reverse())
                    if (dictionary.Contains(key))
                        return dictionary[key];
                return null;
            }
            set { items[key] = value; }
        }

        public bool Contains(object key) => items.ContainsKey(key) || merged.Any(d => d.Contains(key));
        public void Add(object key, object value) => items.Add(key, value);
        public bool Remove(object key) => items.Remove(key);
        public void Clear() => items.Clear();
        public int Count => items.Count;
        public ICollection<object> Keys => items.Keys;
        public ICollection<object> Values => items.Values;
        public bool IsReadOnly => false;
        public bool ContainsKey(object key) => items.ContainsKey(key);
        public bool TryGetValue(object key, out object value) => items.TryGetValue(key, out value);
        public void Add(KeyValuePair<object, object> item) => items.Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<object, object> item) => items.Contains(item);
        public void CopyTo(KeyValuePair<object, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<object, object>>)items).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<object, object> item) => items.Remove(item.Key);
        public IEnumerator<KeyValuePair<object, object>> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public abstract class SetterBase : DependencyObject
    {
    }

    public sealed class Setter : SetterBase
    {
        public Setter() { }

        public Setter(DependencyProperty property, object value)
        {
            PropertyName = property.Name;
            Value = value;
        }

        /// <summary>The name the XAML gave (Property="..."): kept, not resolved.</summary>
        public string PropertyName { get; set; }
        public object Value { get; set; }
    }

    public sealed class SetterBaseCollection : Collection<SetterBase>
    {
    }

    /// <summary>Stand-in: kept, not applied; only a Template setter is used (Control's default template).</summary>
    public sealed class Style : DependencyObject
    {
        private readonly SetterBaseCollection setters = new SetterBaseCollection();

        public Style() { }

        public Style(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; set; }
        public string TargetTypeName { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters => setters;
    }

    /// <summary>A template holds the XAML of its content and builds a new tree each time.</summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal System.Xml.Linq.XElement Content { get; set; }
        internal Reflection.Assembly Assembly { get; set; }
        /// <summary>The root of the XAML the template is in, whose code-behind handles its events.</summary>
        internal object Owner { get; set; }

        internal DependencyObject Build(Dictionary<string, object> names, List<Tuple<object, Reflection.PropertyInfo, string>> templateBindings = null)
            => Content == null ? null : Markup.XamlLoader.Create(Content, Assembly, names, templateBindings, Owner);
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() => Build(new Dictionary<string, object>());
    }

    /// <summary>SDK's HierarchicalDataTemplate: a TreeViewItem built from it binds its children with ItemsSource.</summary>
    public sealed class HierarchicalDataTemplate : DataTemplate
    {
        public Data.Binding ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }
}

namespace System.Windows.Controls
{
    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public sealed class ItemsPanelTemplate : FrameworkTemplate
    {
    }
}
