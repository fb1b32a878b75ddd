/*
 * Clips the grid's content to its own bounds, so children drawn past the edges are cut off. One
 * rectangle geometry is assigned as Clip once, then resized on every SizeChanged.
 */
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
      // Starts effectively unclipped until the first layout reports a real size.
      geometry.Rect = new Rect(0, 0, int.MaxValue, int.MaxValue);
      this.ClipGeometry = geometry;
      this.Clip = this.ClipGeometry;
      this.SizeChanged += new SizeChangedEventHandler(this.OnSizeChanged);
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Changing the shared geometry's Rect updates the clip without reassigning Clip.
      this.ClipGeometry.Rect = new Rect(0.0, 0.0, e.NewSize.Width, e.NewSize.Height);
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
