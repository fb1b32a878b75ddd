/*
 * Makes a content element movable and resizable on an edit surface and stores it as XML.
 * Rectangles named in the control template act as nine handles. Pressing one records which handle
 * it is, captures the mouse and may snap the box to the container's raster; mouse moves then shift
 * the transform's translation or change Width and Height, and releasing or losing capture ends the
 * drag and asks the container for an undo point. Position lives in a CompositeTransform, so Left,
 * Top, Right and Bottom all read and write its translation. The owning AdornableContainer is
 * handed on to PropertyControl content and told of selection changes, and LoadFrom and SaveTo
 * round-trip position, size, selection and content type through the static KnownTypes map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Media;
using weldavia.SL.Core;

namespace weldavia.SL.Controls
{
  /// <summary>
  /// Content host with selection state (IsAdorned), drag handles and XML persistence; it relies on
  /// an AdornableContainer being assigned before the user interacts with it.
  /// </summary>
  public class AdornableControl : ContentControl, ILoadSave
  {
    /// <summary>
    /// Backing field for AdornableContainer; the setter copies it to PropertyControl content.
    /// </summary>
    private AdornableContainer _adornableContainer;

    /// <summary>
    /// Created lazily by KnownTypes and shared by every instance.
    /// </summary>
    private static Dictionary<string, Type> _knownTypes;
    
    /// <summary>
    /// Aligning to the parent's left and top makes the transform's TranslateX and TranslateY act as
    /// the control's left and top offsets. IsAdorned = false equals the property's default, so no
    /// change callback runs here while the container is still null.
    /// </summary>
    public AdornableControl()
    {
      HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
      VerticalAlignment = System.Windows.VerticalAlignment.Top;
      RenderTransform = new CompositeTransform { TranslateX = 0.0, TranslateY = 0.0, ScaleX = 1, ScaleY = 1 };
      AdornerWidth = 5;
      AdornerHeight = 5;
      IsAdorned = false;

      SizeChanged += AdornableControlSizeChanged;
      MouseMove += AdornableControlMouseMove;
      MouseLeftButtonDown += AdornableControlMouseLeftButtonDown;
      MinWidth = 10;
      MinHeight = 10;
    }

    /// <summary>
    /// Position is stored in the CompositeTransform created by the parameterless constructor, which
    /// runs first.
    /// </summary>
    public AdornableControl(double left, double top) : this()
    {
      Left = left;
      Top = top;
    }

    /// <summary>
    /// In edit mode a click first clears all selection through the container's command and then
    /// toggles this control's IsAdorned. Clicking the one control that is already the only
    /// selection returns early, so it stays selected.
    /// </summary>
    void AdornableControlMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (!AdornableContainer.EditMode)
        return;
      if( AdornableContainer.AdornedControls.Count() == 1 && IsAdorned)
        return;
      if (AdornableContainer != null)
        AdornableContainer.UnselectAllCommand.Execute(null);
      IsAdorned = !IsAdorned;
      // Marked handled so the click does not go on to parent elements.
      e.Handled = true;
    }

    /// <summary>
    /// New content is sized to this control's current actual size; a PropertyControl also gets the
    /// container and a reference back to this control.
    /// </summary>
    protected override void OnContentChanged(object oldContent, object newContent)
    {
      base.OnContentChanged(oldContent, newContent);
      var f = newContent as FrameworkElement;
      if (f == null)
        return;

      var pc = f as PropertyControl;
      if (pc != null)
      {
        pc.AdornableContainer = AdornableContainer;
        pc.AdornableControl = this;
      }
      f.Width = ActualWidth;
      f.Height = ActualHeight;
    }

    /// <summary>
    /// Runs only during a handle drag started in AdornerMouseLeftButtonDown. The delta between the
    /// last and current snapped positions is applied per handle: west and north handles move the
    /// origin and shrink the size, east and south handles only grow or shrink the size, and Center
    /// hands the move to the container.
    /// </summary>
    void AdornableControlMouseMove(object sender, MouseEventArgs e)
    {
      if (IsMouseCaptured)
      {
        var lastPos = MouseMovePos;
        MouseMovePos = e.GetPosition(this).SnapToRaster(AdornableContainer.RasterSize, AdornableContainer.SnapToRaster);

        var ct = RenderTransform as CompositeTransform;
        if (ct == null)
          return;

        var dx = 0.0;
        var dy = 0.0;

        // handle single adorner movements
        switch (MouseAdornerKind)
        {
          case AdornerKind.NorthWest:
          case AdornerKind.West:
          case AdornerKind.SouthWest:
            dx = Math.Min(Width - MinWidth, MouseMovePos.X - lastPos.X);
            ct.TranslateX = ct.TranslateX + dx;
            break;
        }
        switch (MouseAdornerKind)
        {
          case AdornerKind.NorthWest:
          case AdornerKind.North:
          case AdornerKind.NorthEast:
            // Same cap as for dx, using Height and MinHeight, so the bottom edge stays in place.
            dy = Math.Min(Height - MinHeight, MouseMovePos.Y - lastPos.Y);
            ct.TranslateY = ct.TranslateY + dy;
            break;
        }

        switch (MouseAdornerKind)
        {
          case AdornerKind.Center:
            dx = MouseMovePos.X - lastPos.X;
            // Center drags do not change this control's own transform; the container receives the
            // offsets.
            this.AdornableContainer.TranslateX(dx);
            break;
        }
        switch (MouseAdornerKind)
        {
          case AdornerKind.Center:
            dy = MouseMovePos.Y - lastPos.Y;
            this.AdornableContainer.TranslateY(dy);
            break;
        }
        switch (MouseAdornerKind)
        {
          case AdornerKind.NorthEast:
          case AdornerKind.East:
          case AdornerKind.SouthEast:
            // Right-side handles change only the width; the left edge stays fixed.
            Width = Math.Max(MinWidth, Width + (MouseMovePos.X - lastPos.X));
            break;
        }
        switch (MouseAdornerKind)
        {
          case AdornerKind.SouthWest:
          case AdornerKind.South:
          case AdornerKind.SouthEast:
            Height = Math.Max(MinHeight, Height + (MouseMovePos.Y - lastPos.Y));
            break;
        }
        switch (MouseAdornerKind)
        {
          case AdornerKind.West:
          case AdornerKind.SouthWest:
          case AdornerKind.NorthWest:
            // Applied after the origin shift above; both use the same mouse delta, so the opposite
            // edge keeps its position.
            Width = Math.Max(MinWidth, Width - (MouseMovePos.X - lastPos.X));
            break;
        }
        switch (MouseAdornerKind)
        {
          case AdornerKind.North:
          case AdornerKind.NorthEast:
          case AdornerKind.NorthWest:
            Height = Math.Max(MinHeight, Height - (MouseMovePos.Y - lastPos.Y));
            break;
        }
        // Read again after the changes above, so the next event's delta is measured against the
        // control as it now stands rather than as it stood before this move.
        MouseMovePos = e.GetPosition(this).SnapToRaster(AdornableContainer.RasterSize, AdornableContainer.SnapToRaster);
      }
    }

    void AdornableControlSizeChanged(object sender, SizeChangedEventArgs e)
    {
      RecalcAdorners();
    }

    /// <summary>
    /// Places the handle offsets half the actual size out from the center; for a 100 by 40 control
    /// this gives left -50, right 50, top -20, bottom 20. Content is then resized to fill the
    /// control.
    /// </summary>
    void RecalcAdorners()
    {
      var actualSize = new Size(ActualWidth, ActualHeight);
      AdornerLeft = -actualSize.Width / 2;
      AdornerRight = -AdornerLeft;
      AdornerTop = -actualSize.Height / 2;
      AdornerBottom = -AdornerTop;

      var f = Content as FrameworkElement;
      if (f == null)
        return;

      f.Width = ActualWidth;
      f.Height = ActualHeight;
    }

    /// <summary>
    /// Handle rectangles from the template; any whose part is missing stays null and gets no
    /// handler.
    /// </summary>
    Rectangle AdornerNW { get; set; }

    Rectangle AdornerN { get; set; }

    Rectangle AdornerNE { get; set; }

    Rectangle AdornerW { get; set; }

    Rectangle AdornerE { get; set; }

    Rectangle AdornerSW { get; set; }

    Rectangle AdornerS { get; set; }

    Rectangle AdornerSE { get; set; }

    Rectangle AdornerCenter { get; set; }

    /// <summary>
    /// Looks up each of the nine named parts and wires the same press handler to every one found.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      AdornerNW = GetTemplateChild("AdornerNW") as Rectangle;
      if (AdornerNW != null)
      {
        AdornerNW.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerN = GetTemplateChild("AdornerN") as Rectangle;
      if (AdornerN != null)
      {
        AdornerN.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerNE = GetTemplateChild("AdornerNE") as Rectangle;
      if (AdornerNE != null)
      {
        AdornerNE.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerW = GetTemplateChild("AdornerW") as Rectangle;
      if (AdornerW != null)
      {
        AdornerW.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerE = GetTemplateChild("AdornerE") as Rectangle;
      if (AdornerE != null)
      {
        AdornerE.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerSW = GetTemplateChild("AdornerSW") as Rectangle;
      if (AdornerSW != null)
      {
        AdornerSW.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerS = GetTemplateChild("AdornerS") as Rectangle;
      if (AdornerS != null)
      {
        AdornerS.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerSE = GetTemplateChild("AdornerSE") as Rectangle;
      if (AdornerSE != null)
      {
        AdornerSE.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
      AdornerCenter = GetTemplateChild("AdornerCenter") as Rectangle;
      if (AdornerCenter != null)
      {
        AdornerCenter.MouseLeftButtonDown += AdornerMouseLeftButtonDown;
      }
    }

    /// <summary>
    /// Maps the pressed rectangle to its AdornerKind, then captures the mouse. Without capture the
    /// method returns and mouse moves are ignored, because AdornableControlMouseMove checks
    /// IsMouseCaptured.
    /// </summary>
    void AdornerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var s = sender as Rectangle;
      if (s == AdornerNW)
        MouseAdornerKind = AdornerKind.NorthWest;
      else if (s == AdornerN)
        MouseAdornerKind = AdornerKind.North;
      else if (s == AdornerNE)
        MouseAdornerKind = AdornerKind.NorthEast;
      else if (s == AdornerW)
        MouseAdornerKind = AdornerKind.West;
      else if (s == AdornerE)
        MouseAdornerKind = AdornerKind.East;
      else if (s == AdornerSW)
        MouseAdornerKind = AdornerKind.SouthWest;
      else if (s == AdornerS)
        MouseAdornerKind = AdornerKind.South;
      else if (s == AdornerSE)
        MouseAdornerKind = AdornerKind.SouthEast;
      else if (s == null)
      {
        // A sender that is not a Rectangle clears the handle kind and starts no drag.
        MouseAdornerKind = AdornerKind.None;
        return;
      }
      else if (s == AdornerCenter)
        MouseAdornerKind = AdornerKind.Center;

      IsMouseCaptured = CaptureMouse();
      if (!IsMouseCaptured)
        return;

      // Snaps the origin and shortens or lengthens the size by the same shift so right and bottom
      // edges stay where they were, then snaps the size itself. For instance, if a left of 23
      // snaps to 20, a width of 50 becomes 53 before its own snapping.
      if (AdornableContainer.SnapToRaster)
      {
        var p = new Point(Left, Top).SnapToRaster(AdornableContainer.RasterSize, AdornableContainer.SnapToRaster);
        Width = Width - (Left - p.X);
        Height = Height - (Top - p.Y);
        Left = p.X;
        Top = p.Y;
        p = new Point(Width, Height).SnapToRaster(AdornableContainer.RasterSize, AdornableContainer.SnapToRaster);
        Width = p.X;
        Height = p.Y;
      }
      // Both positions start equal so the first move event sees only the distance moved since the
      // press.
      MouseDownPos = e.GetPosition(this).SnapToRaster(AdornableContainer.RasterSize, AdornableContainer.SnapToRaster);
      MouseMovePos = MouseDownPos;
      e.Handled = true;
    }

    Point MouseMovePos { get; set; }

    Point MouseDownPos { get; set; }

    /// <summary>
    /// Set from CaptureMouse's result and cleared when the drag ends; it gates dragging and undo
    /// creation.
    /// </summary>
    bool IsMouseCaptured { get; set; }

    /// <summary>
    /// A release ends the drag only if one is in progress, and is then marked handled.
    /// </summary>
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonUp(e);
      if (!IsMouseCaptured)
        return;
      DoCaptureLost();
      e.Handled = true;
    }

    /// <summary>
    /// Called both on button release and on lost capture; the flag check means whichever comes
    /// first creates the undo point and the other does nothing, so a drag yields one undo point.
    /// </summary>
    void DoCaptureLost()
    {
      if (!IsMouseCaptured)
        return;
      IsMouseCaptured = false;
      AdornableContainer.CreateUndoPoint();
    }

    protected override void OnLostMouseCapture(MouseEventArgs e)
    {
      base.OnLostMouseCapture(e);
      DoCaptureLost();
    }

    /// <summary>
    /// Meant to be bound to a zoom grid's width by BindToZoomGrid; the constructor's value of 5
    /// holds until then.
    /// </summary>
    public static readonly DependencyProperty AdornerWidthProperty =
      DependencyProperty.Register(
        "AdornerWidth", typeof (double), typeof (AdornableControl),
        new PropertyMetadata(AdornableControlAdornerWidthPropertyChangedCallback));

    public double AdornerWidth
    {
      get { return (double) GetValue(AdornerWidthProperty); }
      private set { SetValue(AdornerWidthProperty, value); }
    }

    /// <summary>
    /// Any change recomputes the handle offsets and content size.
    /// </summary>
    private static void AdornableControlAdornerWidthPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {

      var uc = d as AdornableControl;
      if (uc == null)
        return;
      uc.RecalcAdorners();
    }

    public static readonly DependencyProperty AdornerHeightProperty =
      DependencyProperty.Register(
        "AdornerHeight", typeof (double), typeof (AdornableControl),
        new PropertyMetadata(AdornableControlAdornerHeightPropertyChangedCallback));

    public double AdornerHeight
    {
      get { return (double)GetValue(AdornerHeightProperty); }
      private set { SetValue(AdornerHeightProperty, value); }
    }

    private static void AdornableControlAdornerHeightPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var uc = d as AdornableControl;
      if (uc == null)
        return;
      uc.RecalcAdorners();
    }

    /// <summary>
    /// Set only by RecalcAdorners; AdornerRight, AdornerTop and AdornerBottom follow the same
    /// pattern.
    /// </summary>
    public static readonly DependencyProperty AdornerLeftProperty =
      DependencyProperty.Register(
        "AdornerLeft", typeof(double), typeof(AdornableControl),
        new PropertyMetadata(AdornableControlAdornerLeftPropertyChangedCallback));

    public double AdornerLeft
    {
      get { return (double)GetValue(AdornerLeftProperty); }
      private set { SetValue(AdornerLeftProperty, value); }
    }

    private static void AdornableControlAdornerLeftPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    public static readonly DependencyProperty AdornerRightProperty =
      DependencyProperty.Register(
        "AdornerRight", typeof(double), typeof(AdornableControl),
        new PropertyMetadata(AdornableControlAdornerRightPropertyChangedCallback));

    public double AdornerRight
    {
      get { return (double)GetValue(AdornerRightProperty); }
      private set { SetValue(AdornerRightProperty, value); }
    }

    private static void AdornableControlAdornerRightPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }
    public static readonly DependencyProperty AdornerTopProperty =
      DependencyProperty.Register(
        "AdornerTop", typeof(double), typeof(AdornableControl),
        new PropertyMetadata(AdornableControlAdornerTopPropertyChangedCallback));

    public double AdornerTop
    {
      get { return (double)GetValue(AdornerTopProperty); }
      private set { SetValue(AdornerTopProperty, value); }
    }

    private static void AdornableControlAdornerTopPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }
    public static readonly DependencyProperty AdornerBottomProperty =
      DependencyProperty.Register(
        "AdornerBottom", typeof(double), typeof(AdornableControl),
        new PropertyMetadata(AdornableControlAdornerBottomPropertyChangedCallback));

    public double AdornerBottom
    {
      get { return (double)GetValue(AdornerBottomProperty); }
      private set { SetValue(AdornerBottomProperty, value); }
    }

    private static void AdornableControlAdornerBottomPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Selection state; each change is reported to the container.
    /// </summary>
    public static readonly DependencyProperty IsAdornedProperty = DependencyProperty.Register(
        "IsAdorned", typeof(bool), typeof(AdornableControl), 
        new PropertyMetadata(AdornableControlIsAdornedPropertyChangedCallback));

    public bool IsAdorned
    {
      get { return (bool)GetValue(IsAdornedProperty); }
      set { SetValue(IsAdornedProperty, value); }
    }

    /// <summary>
    /// Reads the container without a null check, so a change away from the default needs
    /// AdornableContainer set first.
    /// </summary>
    private static void AdornableControlIsAdornedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var uc = d as AdornableControl;
      if (uc == null)
        return;
      uc.AdornableContainer.IsAdornedChanged(uc);
    }

    /// <summary>
    /// Handle picked by the last press; the move handler switches on it.
    /// </summary>
    AdornerKind MouseAdornerKind { get; set; }

    /// <summary>
    /// Only this class can read the container; setting the same value again does nothing.
    /// </summary>
    public AdornableContainer AdornableContainer
    {
      private get {return _adornableContainer;}
      set 
      {
        if (_adornableContainer == value)
          return;
        _adornableContainer = value;
        var f = Content as FrameworkElement;
        if (f == null)
          return;
        var pc = f as PropertyControl;
        if (pc != null)
          pc.AdornableContainer = AdornableContainer;
      }
    }

    /// <summary>
    /// Reads 0 when the transform is not a CompositeTransform, and setting is then ignored.
    /// </summary>
    public double Left
    {
      get
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct == null)
          return 0.0;
        return ct.TranslateX;
      }
      internal set
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct != null)
          ct.TranslateX = value;
      }
    }
    public double Top
    {
      get
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct == null)
          return 0.0;
        return ct.TranslateY;
      }
      internal set
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct != null)
          ct.TranslateY = value;
      }
    }

    /// <summary>
    /// Right edge derived from the translation and Width; setting it moves the control without
    /// resizing. Example: TranslateX 20 and Width 50 give 70.
    /// </summary>
    internal double Right
    {
      get
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct == null)
          return 0.0;
        return ct.TranslateX + Width;
      }
      set
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct != null)
          ct.TranslateX = value - Width;
      }
    }

    /// <summary>
    /// Bottom edge computed like Right, from TranslateY and Height.
    /// </summary>
    internal double Bottom
    {
      get
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct == null)
          return 0.0;
        return ct.TranslateY + Height;
      }
      set
      {
        var ct = RenderTransform as CompositeTransform;
        if (ct != null)
          ct.TranslateY = value - Height;
      }
    }

    // bind AdornerWidthProperty and AdornerHeightProperty to the given zoomGrid
    public void BindToZoomGrid(FrameworkElement zoomGrid)
    {
      // A binding on the dependency property, which the private CLR setter does not block.
      SetBinding(AdornerWidthProperty, new Binding("ActualWidth") { Source = zoomGrid });
      SetBinding(AdornerHeightProperty, new Binding("ActualHeight") { Source = zoomGrid });
    }

    /// <summary>
    /// Keys must match the short type name that SaveTo writes as ContentType, since LoadFrom looks
    /// it up directly.
    /// </summary>
    public static Dictionary<string, Type> KnownTypes
    {
      get { return _knownTypes ?? (_knownTypes = new Dictionary<string, Type>()); }
    }

    /// <summary>
    /// Returns without changes if the element or any of ContentType, LocX, LocY, Width or Height is
    /// missing; IsAdorned and ContentData are optional. Numbers are parsed with the invariant
    /// culture, matching SaveTo.
    /// </summary>
    public void LoadFrom(XElement element)
    {
      try
      {
        if (element == null)
          return;
        var contentType = element.Attribute("ContentType");
        if (contentType == null)
          return;
        var locX = element.Attribute("LocX");
        if (locX == null)
          return;
        var locY = element.Attribute("LocY");
        if (locY == null)
          return;
        var width = element.Attribute("Width");
        if (width == null)
          return;
        var height = element.Attribute("Height");
        if (height == null)
          return;
        var isAdorned = element.Attribute("IsAdorned");
        var typeName = contentType.Value;
        Width = Convert.ToDouble(width.Value, CultureInfo.InvariantCulture);
        Height = Convert.ToDouble(height.Value, CultureInfo.InvariantCulture);
        Left = Convert.ToDouble(locX.Value, CultureInfo.InvariantCulture);
        Top = Convert.ToDouble(locY.Value, CultureInfo.InvariantCulture);
        if (isAdorned != null)
          IsAdorned = Convert.ToBoolean(isAdorned.Value, CultureInfo.InvariantCulture);
        // An unknown name throws, which the catch below reports; a null entry leaves the current
        // content as it is.
        var type = KnownTypes[typeName];
        if (type != null)
          Content = Activator.CreateInstance(type);
        var pc = Content as PropertyControl;
        if (pc != null)
          pc.AdornableContainer = AdornableContainer;
        var data = element.Element("ContentData");
        if (data != null)
          Content.LoadProperties(data);
      }
      catch (Exception e)
      {
        // Any parse or lookup failure ends the load here and is shown to the user instead of being
        // passed on to the caller.
        MessageBox.Show("AdornableControl.LoadFrom: " + e.Message);
      }
    }

    /// <summary>
    /// Adds attributes to the given element and writes nothing when there is no content; values use
    /// the invariant culture so LoadFrom can parse them on any locale.
    /// </summary>
    public void SaveTo(XElement element)
    {
      if (element == null)
        return;
      if (Content == null)
        return;
      var typeAttribute = new XAttribute("ContentType", Content.GetType().Name);
      var data = new XElement("ContentData");
      element.Add( new object[]{
        typeAttribute
      , new XAttribute("LocX", Left.ToString(CultureInfo.InvariantCulture))
      , new XAttribute("LocY", Top.ToString(CultureInfo.InvariantCulture))
      , new XAttribute("Width", Width.ToString(CultureInfo.InvariantCulture))
      , new XAttribute("Height", Height.ToString(CultureInfo.InvariantCulture))
      , new XAttribute("IsAdorned", IsAdorned.ToString(CultureInfo.InvariantCulture))
      }
      );
      Content.SaveProperties(data);
      // An empty ContentData element is left out; LoadFrom treats its absence as nothing to
      // restore.
      if (data.HasElements || data.HasAttributes)
        element.Add(data);
    }

  }
}
