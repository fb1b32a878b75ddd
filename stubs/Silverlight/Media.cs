// Stand-in for Silverlight 5's System.Windows.Media, .Media.Imaging and .Media.Animation:
// colours, image sources whose SetSource really decodes JPEG and PNG (StbImageSharp), and a
// Storyboard that completes at once.
using System.IO;
using System.Linq;
using StbImageSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

        public static bool operator ==(Color x, Color y) => x.A == y.A && x.R == y.R && x.G == y.G && x.B == y.B;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color && (Color)o == this;
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public override string ToString() => string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Gray => Color.FromArgb(255, 128, 128, 128);
        public static Color LightGray => Color.FromArgb(255, 211, 211, 211);
        public static Color DarkGray => Color.FromArgb(255, 169, 169, 169);
        public static Color Yellow => Color.FromArgb(255, 255, 255, 0);
        public static Color Orange => Color.FromArgb(255, 255, 165, 0);
    }

    public abstract class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1;
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public sealed class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; private set; }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public abstract class ImageSource : DependencyObject
    {
    }

    /// <summary>Stand-in: Rendering is raised every 20 ms on the dispatcher while anyone listens.</summary>
    public static class CompositionTarget
    {
        private static EventHandler rendering;
        private static System.Windows.Threading.DispatcherTimer timer;

        public static event EventHandler Rendering
        {
            add
            {
                rendering += value;
                if (timer == null)
                {
                    timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(20) };
                    timer.Tick += (s, e) => rendering?.Invoke(null, EventArgs.Empty);
                }
                timer.Start();
            }
            remove
            {
                rendering -= value;
                if (rendering == null)
                    timer.Stop();
            }
        }
    }

    public abstract class CacheMode : DependencyObject
    {
    }

    public struct Matrix
    {
        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            M11 = m11;
            M12 = m12;
            M21 = m21;
            M22 = m22;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public static Matrix Identity => new Matrix(1, 0, 0, 1, 0, 0);
        public bool IsIdentity => this == Identity;

        public Point Transform(Point point) => new Point(point.X * M11 + point.Y * M21 + OffsetX, point.X * M12 + point.Y * M22 + OffsetY);

        public static bool operator ==(Matrix a, Matrix b) => a.M11 == b.M11 && a.M12 == b.M12 && a.M21 == b.M21 && a.M22 == b.M22 && a.OffsetX == b.OffsetX && a.OffsetY == b.OffsetY;
        public static bool operator !=(Matrix a, Matrix b) => !(a == b);
        public override bool Equals(object o) => o is Matrix && (Matrix)o == this;
        public override int GetHashCode() => M11.GetHashCode() ^ OffsetX.GetHashCode() ^ OffsetY.GetHashCode();
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public GeneralTransform Inverse => new MatrixTransform { Matrix = Invert(((Transform)this).Value) };

        private static Matrix Invert(Matrix m)
        {
            double determinant = m.M11 * m.M22 - m.M12 * m.M21;
            return new Matrix(m.M22 / determinant, -m.M12 / determinant, -m.M21 / determinant, m.M11 / determinant,
                (m.M21 * m.OffsetY - m.M22 * m.OffsetX) / determinant, (m.M12 * m.OffsetX - m.M11 * m.OffsetY) / determinant);
        }

        public Point Transform(Point point) => TransformPoint(point);

        internal abstract Point TransformPoint(Point point);

        public bool TryTransform(Point inPoint, out Point outPoint)
        {
            outPoint = Transform(inPoint);
            return true;
        }
    }

    public abstract class Transform : GeneralTransform
    {
        internal abstract Matrix Value { get; }

        internal override Point TransformPoint(Point point) => Value.Transform(point);
    }

    public sealed class MatrixTransform : Transform
    {
        public Matrix Matrix { get; set; } = Matrix.Identity;
        internal override Matrix Value => Matrix;
    }

    public sealed class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
        internal override Matrix Value => new Matrix(1, 0, 0, 1, X, Y);
    }

    public sealed class ScaleTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        internal override Matrix Value => new Matrix(ScaleX, 0, 0, ScaleY, CenterX - ScaleX * CenterX, CenterY - ScaleY * CenterY);
    }

    public sealed class RotateTransform : Transform
    {
        public double Angle { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        internal override Matrix Value => CompositeTransform.Compose(1, 1, Angle, 0, 0, CenterX, CenterY);
    }

    /// <summary>Scale, rotate, then translate, about CenterX/CenterY, as Silverlight composes them (no skew).</summary>
    public class CompositeTransform : Transform
    {
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));

        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double Rotation { get; set; }
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        internal override Matrix Value => Compose(ScaleX, ScaleY, Rotation, TranslateX, TranslateY, CenterX, CenterY);

        internal static Matrix Compose(double scaleX, double scaleY, double angle, double translateX, double translateY, double centerX, double centerY)
        {
            double radians = angle * Math.PI / 180, cos = Math.Cos(radians), sin = Math.Sin(radians);
            double m11 = scaleX * cos, m12 = scaleX * sin, m21 = -scaleY * sin, m22 = scaleY * cos;
            double offsetX = centerX - (centerX * m11 + centerY * m21) + translateX;
            double offsetY = centerY - (centerX * m12 + centerY * m22) + translateY;
            return new Matrix(m11, m12, m21, m22, offsetX, offsetY);
        }
    }

    public sealed class TransformCollection : System.Collections.ObjectModel.Collection<Transform>
    {
    }

    public sealed class TransformGroup : Transform
    {
        private readonly TransformCollection children = new TransformCollection();

        public TransformCollection Children => children;

        internal override Matrix Value
        {
            get
            {
                Matrix result = Matrix.Identity;
                foreach (var child in children)
                {
                    Matrix m = child.Value;
                    result = new Matrix(result.M11 * m.M11 + result.M12 * m.M21, result.M11 * m.M12 + result.M12 * m.M22,
                        result.M21 * m.M11 + result.M22 * m.M21, result.M21 * m.M12 + result.M22 * m.M22,
                        result.OffsetX * m.M11 + result.OffsetY * m.M21 + m.OffsetX, result.OffsetX * m.M12 + result.OffsetY * m.M22 + m.OffsetY);
                }
                return result;
            }
        }
    }

    public abstract class Geometry : DependencyObject
    {
        public Transform Transform { get; set; }
    }

    public sealed class RectangleGeometry : Geometry
    {
        public Rect Rect { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public sealed class PathGeometry : Geometry
    {
        public PathFigureCollection Figures { get; set; } = new PathFigureCollection();
    }

    public sealed class PathFigureCollection : System.Collections.ObjectModel.Collection<PathFigure>
    {
    }

    public sealed class PathFigure : DependencyObject
    {
        public Point StartPoint { get; set; }
        public bool IsClosed { get; set; }
        public bool IsFilled { get; set; } = true;
        public PathSegmentCollection Segments { get; set; } = new PathSegmentCollection();
    }

    public sealed class PathSegmentCollection : System.Collections.ObjectModel.Collection<PathSegment>
    {
    }

    public abstract class PathSegment : DependencyObject
    {
    }

    public sealed class LineSegment : PathSegment
    {
        public Point Point { get; set; }
    }

    public sealed class EllipseGeometry : Geometry
    {
        public Point Center { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference) => (reference as FrameworkElement)?.Parent;
        public static int GetChildrenCount(DependencyObject reference) => ((FrameworkElement)reference).LogicalChildren.Count();
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) => ((FrameworkElement)reference).LogicalChildren.ElementAt(childIndex);
    }

    public sealed class GeometryCollection : System.Collections.ObjectModel.Collection<Geometry>
    {
    }

    public sealed class GeometryGroup : Geometry
    {
        public GeometryCollection Children { get; set; } = new GeometryCollection();
    }

    public abstract class Projection : DependencyObject
    {
    }

    public sealed class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Register("RotationY", typeof(double), typeof(PlaneProjection), null);

        public double RotationX { get; set; }
        public double RotationY { get { return (double)GetValue(RotationYProperty); } set { SetValue(RotationYProperty, value); } }
        public double RotationZ { get; set; }
        public double CenterOfRotationX { get; set; } = 0.5;
        public double CenterOfRotationY { get; set; } = 0.5;
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject
    {
    }

    public sealed class DropShadowEffect : Effect
    {
        public double BlurRadius { get; set; } = 5;
        public double ShadowDepth { get; set; } = 5;
        public Color Color { get; set; }
        public double Opacity { get; set; } = 1;
    }

    public sealed class BlurEffect : Effect
    {
        public double Radius { get; set; } = 5;
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>Decoded pixels, premultiplied ARGB as Silverlight's WriteableBitmap keeps them.</summary>
        internal int[] Buffer { get; set; }

        public void SetSource(Stream streamSource)
        {
            var memory = new MemoryStream();
            streamSource.CopyTo(memory);
            ImageResult image = ImageResult.FromMemory(memory.ToArray(), ColorComponents.RedGreenBlueAlpha);
            var pixels = new int[image.Width * image.Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int r = image.Data[i * 4], g = image.Data[i * 4 + 1], b = image.Data[i * 4 + 2], a = image.Data[i * 4 + 3];
                pixels[i] = (a << 24) | (r * a / 255 << 16) | (g * a / 255 << 8) | (b * a / 255);
            }
            PixelWidth = image.Width;
            PixelHeight = image.Height;
            Buffer = pixels;
            OnSourceSet();
        }

        internal virtual void OnSourceSet() { }
    }

    /// <summary>Pixels as premultiplied ARGB ints, as Silverlight keeps them.</summary>
    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Buffer = new int[pixelWidth * pixelHeight];
        }

        public WriteableBitmap(BitmapSource source)
        {
            PixelWidth = source.PixelWidth;
            PixelHeight = source.PixelHeight;
            Buffer = source.Buffer == null ? new int[PixelWidth * PixelHeight] : (int[])source.Buffer.Clone();
        }

        /// <summary>Stand-in: "renders" an Image showing a bitmap, scaled by the transform's
        /// scale (nearest pixel); any other element gives an empty bitmap of its size.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            var image = element as Controls.Image;
            var source = image == null ? null : image.Source as BitmapSource;
            Matrix m = transform == null ? Matrix.Identity : transform.Value;
            int sourceWidth = source == null ? (int)((element as FrameworkElement)?.ActualWidth ?? 0) : source.PixelWidth;
            int sourceHeight = source == null ? (int)((element as FrameworkElement)?.ActualHeight ?? 0) : source.PixelHeight;
            PixelWidth = Math.Max(1, (int)Math.Round(sourceWidth * m.M11));
            PixelHeight = Math.Max(1, (int)Math.Round(sourceHeight * m.M22));
            Buffer = new int[PixelWidth * PixelHeight];
            if (source == null || source.Buffer == null)
                return;
            for (int y = 0; y < PixelHeight; y++)
                for (int x = 0; x < PixelWidth; x++)
                    Buffer[y * PixelWidth + x] = source.Buffer[Math.Min(source.PixelHeight - 1, (int)(y / m.M22)) * source.PixelWidth + Math.Min(source.PixelWidth - 1, (int)(x / m.M11))];
        }

        public int[] Pixels => Buffer;

        public void Invalidate() { }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage() { }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        public event EventHandler<RoutedEventArgs> ImageOpened;

        internal override void OnSourceSet() => ImageOpened?.Invoke(this, new RoutedEventArgs());
    }
}

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }

    public enum FillBehavior { HoldEnd, Stop }

    public abstract class Timeline : DependencyObject
    {
        public TimeSpan? BeginTime { get; set; } = TimeSpan.Zero;
        public Duration Duration { get; set; }
        public bool AutoReverse { get; set; }
        public double SpeedRatio { get; set; } = 1;
        public FillBehavior FillBehavior { get; set; }

        public event EventHandler Completed;

        internal void OnCompleted() => Completed?.Invoke(this, EventArgs.Empty);

        /// <summary>Sets the animated property to its end value.</summary>
        internal virtual void Finish(DependencyObject target, string path) { }
    }

    public sealed class TimelineCollection : System.Collections.ObjectModel.Collection<Timeline>
    {
    }

    /// <summary>
    /// Stand-in: nothing is animated. Begin puts every animated property at its end value at once
    /// and raises Completed through the dispatcher.
    /// </summary>
    public class Storyboard : Timeline
    {
        private static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), null);
        private static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        private static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);

        private readonly TimelineCollection children = new TimelineCollection();
        private ClockState state = ClockState.Stopped;

        public TimelineCollection Children => children;

        /// <summary>Where TargetName is looked up (the element whose resources hold the storyboard).</summary>
        internal FrameworkElement NameScopeOwner { get; set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) => timeline.SetValue(TargetProperty, target);
        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
        public static string GetTargetName(Timeline element) => (string)element.GetValue(TargetNameProperty);
        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);
        public static PropertyPath GetTargetProperty(Timeline element) => (PropertyPath)element.GetValue(TargetPropertyProperty);

        public void Begin()
        {
            state = ClockState.Filling;
            Finish(null, null);
            Deployment.Current.Dispatcher.BeginInvoke(() => OnCompleted());
        }

        internal override void Finish(DependencyObject target, string path)
        {
            foreach (var child in children)
            {
                var childTarget = (DependencyObject)child.GetValue(TargetProperty);
                string name = GetTargetName(child);
                if (childTarget == null && name != null && NameScopeOwner != null)
                    childTarget = NameScopeOwner.FindName(name) as DependencyObject;
                PropertyPath childPath = GetTargetProperty(child);
                child.Finish(childTarget ?? target, childPath == null ? path : childPath.Path);
            }
        }

        public void Stop() => state = ClockState.Stopped;
        public void Pause() { }
        public void Resume() { }
        public void Seek(TimeSpan offset) { }
        public void SkipToFill() { }
        public ClockState GetCurrentState() => state;
    }

    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public abstract class EasingFunctionBase : DependencyObject
    {
        public EasingMode EasingMode { get; set; }
    }

    public sealed class BackEase : EasingFunctionBase
    {
        public double Amplitude { get; set; } = 1;
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public EasingFunctionBase EasingFunction { get; set; }

        internal override void Finish(DependencyObject target, string path)
        {
            // From alone animates back to the property's base value, which the stand-in never left.
            if (target == null || path == null || To == null)
                return;
            PropertySetter.Set(target, path, (double)To);
        }
    }

    /// <summary>Resolves a property path like "Opacity", "(UIElement.Opacity)" or
    /// "(RenderTransform).(CompositeTransform.TranslateX)" on a target and sets its end.</summary>
    internal static class PropertySetter
    {
        internal static void Set(DependencyObject target, string path, object value)
        {
            string[] steps = path.Split(new[] { ").(" }, StringSplitOptions.None);
            object current = target;
            for (int i = 0; i < steps.Length && current != null; i++)
            {
                string step = steps[i].Trim('(', ')');
                step = step.Substring(step.LastIndexOf('.') + 1);
                var property = current.GetType().GetProperty(step);
                if (property == null)
                    return;
                if (i < steps.Length - 1)
                    current = property.GetValue(current);
                else if (property.CanWrite)
                    property.SetValue(current, Convert.ChangeType(value, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType));
            }
        }
    }
}
