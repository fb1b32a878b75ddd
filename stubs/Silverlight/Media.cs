// Stand-in for Silverlight 5's System.Windows.Media, .Media.Imaging and .Media.Animation:
// colours, image sources whose SetSource really decodes JPEG and PNG (StbImageSharp), and a
// Storyboard that completes at once.
using System.IO;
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

    public abstract class ImageSource : DependencyObject
    {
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
    public abstract class Timeline : DependencyObject
    {
        public event EventHandler Completed;

        protected void OnCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>Stand-in: nothing is animated; Begin completes at once.</summary>
    public sealed class Storyboard : Timeline
    {
        public void Begin() => OnCompleted();

        public void Stop() { }
    }
}
