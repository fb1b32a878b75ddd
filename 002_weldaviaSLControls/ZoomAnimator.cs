/*
 * Keeps two CompositeTransforms: a target that commands, Reset and ZoomTo change at once, and an
 * animated copy that a per-frame handler eases toward the target, so an element bound to the
 * animated one glides instead of jumping. Width and Height hold the viewport size, which zooming
 * uses to keep the viewport center fixed and to fit an area. ZoomMin and ZoomMax clamp the scale
 * both in the zoom commands and when the limits themselves change. Each command property lazily
 * builds a DelegateCommand that always can execute and routes a PtzDirection to ExecutePtzCommand.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Resources;

namespace weldavia.SL.Controls
{
  /// <summary>
  /// Offers functionality to animate an element changing render transform.
  /// </summary>
  public sealed class ZoomAnimator : weldavia.Core.NotifiableObject
  {
    /// <summary>
    /// Target transform: every edit lands here, and the rendering handler reads it each frame as
    /// the destination.
    /// </summary>
    private CompositeTransform renderTransform;
    /// <summary>
    /// Eased transform that trails the target; only the rendering handler moves its translation and
    /// scale.
    /// </summary>
    private CompositeTransform renderTranformAnimated;
    /// <summary>
    /// Viewport size, 0 until set; zoom commands use half of it as the fixed center point and
    /// ZoomTo divides it by the area size.
    /// </summary>
    private double width;
    private double height;

    /// <summary>
    /// Initializes a new instance of <see cref="ZoomAnimator"/>.
    /// </summary>
    public ZoomAnimator()
    {
      // The fields are set directly because the ZoomMin and ZoomMax setters write to
      // RenderTransform, which does not exist yet at this point.
      this.zoomMin = 0.01;
      this.zoomMax = 100;
      this.RenderTransform = new CompositeTransform();
      this.RenderTransformAnimated = new CompositeTransform();
      // In a design tool no frame handler is attached, so the animated transform stays at
      // identity.
      if (DesignerProperties.IsInDesignTool) return;
      // The static Rendering event would keep a strong reference to this instance for the life of
      // the application; the weak reference lets the animator be collected.
      WeakReference animator = new WeakReference(this);
      // Declared first as null so the lambda can refer to itself when it unsubscribes.
      EventHandler rendering = null;
      rendering = (sender, e) =>
      {
        ZoomAnimator target = animator.Target as ZoomAnimator;
        // Once the animator is collected, the handler removes itself on the next frame.
        if (target == null) CompositionTarget.Rendering -= rendering;
        else target.CompositionTarget_Rendering(sender, e);
      };
      CompositionTarget.Rendering += rendering;
    }
    /// <summary>
    /// Gets or sets the render transform.
    /// </summary>
    public CompositeTransform RenderTransform
    {
      get { return this.renderTransform; }
      set
      {
        // This is a reference comparison, so assigning a different instance with equal values
        // still notifies; the frame handler reads the property every frame, so a new instance
        // takes effect on the next frame.
        if (value == this.RenderTransform) return;
        this.renderTransform = value;
        this.NotifyPropertyChanged("RenderTransform");
      }
    }

    /// <summary>
    /// Gets or sets the render transform.
    /// </summary>
    public CompositeTransform RenderTransformAnimated
    {
      get { return this.renderTranformAnimated; }
      set
      {
        if (value == this.RenderTransformAnimated) return;
        this.renderTranformAnimated = value;
        this.NotifyPropertyChanged("RenderTransformAnimated");
      }
    }

    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    public double Width
    {
      get { return this.width; }
      set
      {
        // Changes of 0.00001 or less are ignored and raise no notification.
        if (Math.Abs(value - this.Width) <= 0.00001) return;
        this.width = value;
        this.NotifyPropertyChanged("Width");
      }
    }

    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    public double Height
    {
      get { return this.height; }
      set
      {
        if (Math.Abs(value - this.Height) <= 0.00001) return;
        this.height = value;
        this.NotifyPropertyChanged("Height");
      }
    }
    /// <summary>
    /// Each frame moves the animated translation and scale one fifth of the remaining gap toward
    /// the target, an exponential ease; for example TranslateX going from 0 toward 100 takes the
    /// values 20, 36, 48.8 and so on. Center, skew and rotation are copied straight across, so they
    /// jump rather than ease.
    /// </summary>
    void CompositionTarget_Rendering(object sender, EventArgs e)
    {
      // transform speed
      double translateX = this.RenderTransformAnimated.TranslateX + (this.RenderTransform.TranslateX - this.RenderTransformAnimated.TranslateX) / 5;
      // The test uses the animated value from before this step, so the snap to the target happens
      // once the gap is under 1 unit and ends the endless one-fifth approach.
      if (Math.Abs(this.RenderTransformAnimated.TranslateX - this.RenderTransform.TranslateX) < 1) translateX = this.RenderTransform.TranslateX;
      this.RenderTransformAnimated.TranslateX = translateX;
      double translateY = this.RenderTransformAnimated.TranslateY + (this.RenderTransform.TranslateY - this.RenderTransformAnimated.TranslateY) / 5;
      if (Math.Abs(this.RenderTransformAnimated.TranslateY - this.RenderTransform.TranslateY) < 1) translateY = this.RenderTransform.TranslateY;
      this.RenderTransformAnimated.TranslateY = translateY;
      this.RenderTransformAnimated.CenterX = this.RenderTransform.CenterX;
      this.RenderTransformAnimated.CenterY = this.RenderTransform.CenterY;
      // Scale has no snap, so it only approaches the target; for example going from 1 toward 2 it
      // takes the values 1.2, 1.36, 1.488 and so on.
      this.RenderTransformAnimated.ScaleX += (this.RenderTransform.ScaleX - this.RenderTransformAnimated.ScaleX) / 5;
      this.RenderTransformAnimated.ScaleY += (this.RenderTransform.ScaleY - this.RenderTransformAnimated.ScaleY) / 5;
      this.RenderTransformAnimated.SkewX = this.RenderTransform.SkewX;
      this.RenderTransformAnimated.SkewY = this.RenderTransform.SkewY;
      this.RenderTransformAnimated.Rotation = this.RenderTransform.Rotation;
    }
    /// <summary>
    /// Changes only the target transform; the frame handler then eases the animated one after it.
    /// Pan steps are a fixed 10 units whatever the scale, and Up raises TranslateY, which moves the
    /// content down.
    /// </summary>
    internal void ExecutePtzCommand(weldavia.SL.Core.PtzDirection direction)
    {
      // This is an alias for the same object, so edits change RenderTransform in place and no
      // RenderTransform property change is raised.
      CompositeTransform transform = this.RenderTransform;
      switch (direction)
      {
        case weldavia.SL.Core.PtzDirection.Home:
          this.Reset();
          break;
        case weldavia.SL.Core.PtzDirection.Up:
          transform.TranslateY = transform.TranslateY + 10;
          break;
        case weldavia.SL.Core.PtzDirection.RightUp:
          transform.TranslateY = transform.TranslateY + 10;
          transform.TranslateX = transform.TranslateX - 10;
          break;
        case weldavia.SL.Core.PtzDirection.Right:
          transform.TranslateX = transform.TranslateX - 10;
          break;
        case weldavia.SL.Core.PtzDirection.RightDown:
          transform.TranslateY = transform.TranslateY - 10;
          transform.TranslateX = transform.TranslateX - 10;
          break;
        case weldavia.SL.Core.PtzDirection.Down:
          transform.TranslateY = transform.TranslateY - 10;
          break;
        case weldavia.SL.Core.PtzDirection.LeftDown:
          transform.TranslateY = transform.TranslateY - 10;
          transform.TranslateX = transform.TranslateX + 10;
          break;
        case weldavia.SL.Core.PtzDirection.Left:
          transform.TranslateX = transform.TranslateX + 10;
          break;
        case weldavia.SL.Core.PtzDirection.LeftUp:
          transform.TranslateY = transform.TranslateY + 10;
          transform.TranslateX = transform.TranslateX + 10;
          break;
        case weldavia.SL.Core.PtzDirection.ZoomIn:
          // The viewport center is mapped into content coordinates before and after the scale
          // change, and the translation shifts by the difference times the new scale, so the same
          // content point stays at the center. Example: with a 200 by 100 viewport, scale 1 and no
          // translation, the center maps to (100,50) and then to about (95.24,47.62); TranslateX
          // becomes -5 and TranslateY becomes -2.5, and 100*1.05-5 is back to 100.
          Point center = transform.Inverse.Transform(new Point(this.Width / 2, this.Height / 2));
          transform.ScaleX = Math.Min(this.ZoomMax, transform.ScaleX * 1.05);
          // ScaleY is forced to equal ScaleX, so any uneven scale becomes uniform after one zoom
          // step.
          transform.ScaleY = transform.ScaleX;
          Point centerNewScaleTranslate = transform.Inverse.Transform(new Point(this.Width / 2, this.Height / 2));
          transform.TranslateX += (centerNewScaleTranslate.X - center.X) * transform.ScaleX;
          transform.TranslateY += (centerNewScaleTranslate.Y - center.Y) * transform.ScaleY;
          break;
        case weldavia.SL.Core.PtzDirection.ZoomOut:
          Point centerInverse = transform.Inverse.Transform(new Point(this.Width / 2, this.Height / 2));
          // Same center-keeping scheme, dividing by 1.05 with a floor at ZoomMin; for example
          // scale 1 becomes about 0.952.
          transform.ScaleX = Math.Max(this.ZoomMin, transform.ScaleX / 1.05);
          transform.ScaleY = transform.ScaleX;
          Point centerInverseScaleTranslate = transform.Inverse.Transform(new Point(this.Width / 2, this.Height / 2));
          transform.TranslateX += (centerInverseScaleTranslate.X - centerInverse.X) * transform.ScaleX;
          transform.TranslateY += (centerInverseScaleTranslate.Y - centerInverse.Y) * transform.ScaleY;
          break;
        default:
          // Any other enum value throws.
          throw new ArgumentOutOfRangeException("Direction");
      }
    }
    /// <summary>
    /// Resets the control.
    /// </summary>
    public void Reset()
    {
      // Resets only the target; on later frames the animated translation and scale ease back,
      // while center, skew and rotation snap on the next frame.
      this.RenderTransform.TranslateX = this.RenderTransform.TranslateY = 0;
      this.RenderTransform.CenterX = this.RenderTransform.CenterY = 0;
      this.RenderTransform.ScaleX = this.RenderTransform.ScaleY = 1;
      this.RenderTransform.SkewX = this.RenderTransform.SkewY = 0;
      this.RenderTransform.Rotation = 0;
    }
    /// <summary>
    /// Zooms in the control to an area.
    /// </summary>
    /// <param name="left">Left position of area to zoom the control to.</param>
    /// <param name="top">Top position of area to zoom the control to.</param>
    /// <param name="width">Width of area to zoom the control to.</param>
    /// <param name="height">Height of area to zoom the control to.</param>
    public void ZoomTo(double left, double top, double width, double height)
    {
      // The smaller of the two ratios makes the whole area fit with its aspect kept, and the
      // translation puts the area's center at the viewport center. Example: an 800 by 600 viewport
      // and an area at (100,50) sized 200 by 100 give scale min(4,6)=4, TranslateX
      // 400+(-200)*4=-400 and TranslateY 300+(-100)*4=-100, so the area center (200,100) lands at
      // (400,300). This scale is not held within ZoomMin or ZoomMax.
      this.RenderTransform.ScaleX = Math.Min(this.Width / width, this.Height / height);
      this.RenderTransform.ScaleY = this.RenderTransform.ScaleX;
      this.RenderTransform.TranslateX = this.Width / 2 + (-left - width / 2) * this.RenderTransform.ScaleX;
      // ScaleX is used because the previous line made ScaleY equal to it.
      this.RenderTransform.TranslateY = this.Height / 2 + (-top - height / 2) * this.RenderTransform.ScaleX;
    }
    /// <summary>
    /// Scale limits, 0.01 and 100 from the constructor; each setter also clamps the current target
    /// scale.
    /// </summary>
    private double zoomMin;
    private double zoomMax;
    /// <summary>
    /// Gets or sets minimum zoom.
    /// </summary>
    public double ZoomMin
    {
      get { return this.zoomMin; }
      set
      {
        if (Math.Abs(value - this.ZoomMin) <= 0.00001) return;
        this.zoomMin = value;
        // Raising the minimum pulls the current target scale up to it and sets both axes to one
        // value.
        this.RenderTransform.ScaleX = this.RenderTransform.ScaleY = Math.Max(this.ZoomMin, this.RenderTransform.ScaleX);
        this.NotifyPropertyChanged("ZoomMin");
      }
    }
    /// <summary>
    /// Gets or sets maximum zoom.
    /// </summary>
    public double ZoomMax
    {
      get { return this.zoomMax; }
      set
      {
        if (Math.Abs(value - this.ZoomMax) <= 0.00001) return;
        this.zoomMax = value;
        // Lowering the maximum pulls the current target scale down to it, again on both axes.
        this.RenderTransform.ScaleX = this.RenderTransform.ScaleY = Math.Min(this.ZoomMax, this.RenderTransform.ScaleX);
        this.NotifyPropertyChanged("ZoomMax");
      }
    }
    /// <summary>
    /// Get the <see cref="PTZ.LeftUp"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzLeftUpCommand
    {
      get
      {
        // Built on first access and cached, so bindings always get the same instance; the command
        // parameter is ignored and can-execute is always true.
        return this.ptzLeftUpCommand ??
          (this.ptzLeftUpCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.LeftUp)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzLeftUpCommand;
    /// <summary>
    /// Get the <see cref="PTZ.Up"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzUpCommand
    {
      get
      {
        return this.ptzUpCommand ??
          (this.ptzUpCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.Up)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzUpCommand;
    /// <summary>
    /// Get the <see cref="PTZ.RightUp"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzRightUpCommand
    {
      get
      {
        // Like the other pan commands, this goes through ExecutePtzCommand and moves the target by
        // 10 units on each axis it touches.
        return this.ptzRightUpCommand ??
          (this.ptzRightUpCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.RightUp)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzRightUpCommand;
    /// <summary>
    /// Get the <see cref="PTZ.Right"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzRightCommand
    {
      get
      {
        return this.ptzRightCommand ??
          (this.ptzRightCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.Right)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzRightCommand;
    /// <summary>
    /// Get the <see cref="PTZ.RightDown"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzRightDownCommand
    {
      get
      {
        return this.ptzRightDownCommand ??
          (this.ptzRightDownCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.RightDown)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzRightDownCommand;
    /// <summary>
    /// Get the <see cref="PTZ.Down"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzDownCommand
    {
      get
      {
        return this.ptzDownCommand ??
          (this.ptzDownCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.Down)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzDownCommand;
    /// <summary>
    /// Get the <see cref="PTZ.LeftDown"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzLeftDownCommand
    {
      get
      {
        return this.ptzLeftDownCommand ??
          (this.ptzLeftDownCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.LeftDown)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzLeftDownCommand;
    /// <summary>
    /// Get the <see cref="PTZ.Left"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzLeftCommand
    {
      get
      {
        return this.ptzLeftCommand ??
          (this.ptzLeftCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.Left)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzLeftCommand;
    /// <summary>
    /// Get the <see cref="PTZ.Home"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand PtzHomeCommand
    {
      get
      {
        // Home goes through ExecutePtzCommand to Reset, so it clears rotation, skew and center as
        // well as pan and zoom.
        return this.ptzHomeCommand ??
          (this.ptzHomeCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.Home)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand ptzHomeCommand;
    /// <summary>
    /// Get the <see cref="PTZ.ZoomIn"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand ZoomInCommand
    {
      get
      {
        // Each execution scales by 1.05 while keeping the viewport center fixed, capped at
        // ZoomMax.
        return this.zoomInCommand ??
          (this.zoomInCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.ZoomIn)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand zoomInCommand;
    /// <summary>
    /// Get the <see cref="PTZ.ZoomOut"/> command.
    /// </summary>
    public weldavia.SL.Core.DelegateCommand ZoomOutCommand
    {
      get
      {
        // Each execution divides the scale by 1.05 while keeping the viewport center fixed,
        // floored at ZoomMin.
        return this.zoomOutCommand ??
          (this.zoomOutCommand = new weldavia.SL.Core.DelegateCommand(new Action<object>(
          o => this.ExecutePtzCommand(weldavia.SL.Core.PtzDirection.ZoomOut)), new Func<object, bool>(o => true)));
      }
    }
    weldavia.SL.Core.DelegateCommand zoomOutCommand;
  }
}
