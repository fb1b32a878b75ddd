using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
  public sealed class ClipGrid : Grid
  {
    private RectangleGeometry clipGeometry;

    public ClipGrid()
    {
      RectangleGeometry geometry = new RectangleGeometry();
      geometry.Rect = new Rect(0, 0, int.MaxValue, int.MaxValue);
      this.ClipGeometry = geometry;
      this.Clip = this.ClipGeometry;
      this.SizeChanged += new SizeChangedEventHandler(this.OnSizeChanged);
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      RectangleGeometry rectangleGeometry = this.ClipGeometry;
      double x = 0.0;
      double y = 0.0;
      Size s = e.NewSize;
      double width = s.Width;
      Size size = e.NewSize;
      double height = size.Height;
      Rect rect = new Rect(x, y, width, height);
      rectangleGeometry.Rect = rect;
    }

    private RectangleGeometry ClipGeometry
    {
      get
      {
        return this.clipGeometry;
      }
      set
      {
        this.clipGeometry = value;
      }
    }
  }
}
