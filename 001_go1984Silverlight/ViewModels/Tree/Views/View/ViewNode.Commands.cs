/*
 * Supplies the view node's commands and helpers. Replay speed is doubled or halved within fixed
 * bounds. In edit mode a new control is placed at a free spot. The window zoom animator can be
 * aimed at a camera control, and the replay control height is persisted. Command and property
 * objects are built lazily on first read: most are cached in viewState, the faster-replay command
 * in a field. The small static and instance helpers are shaped as delegates for query pipelines
 * over control types, attributes, adorners, cameras and replay entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using Pairs;

#pragma warning disable 1591
namespace go1984Silverlight.ViewModels.Tree.Views.View {
  public sealed partial class ViewNode : NodeParentNodeChildBase <ViewsNode, ViewNode, NodeBase.NodeBase> {

    /// <summary>
    /// Throws InvalidOperationException when the control's AdornableControl is not an
    /// AdornableControl, which includes null. This check runs before the animator check, so it
    /// throws even without an animator. With no animator it returns silently; otherwise it zooms to
    /// the adorner's left, top, width and height.
    /// </summary>
    public void ZoomTo (CameraViewControl cameraViewControl) {
      var cvc = cameraViewControl.AdornableControl as AdornableControl;
      if (cvc == null) {
        throw new InvalidOperationException();
      }
      if (WindowZoomAnimator == null) {
        return;
      }
      WindowZoomAnimator.ZoomTo (cvc.Left, cvc.Top, cvc.Width, cvc.Height);
    }

    #region ReplayFasterCommand
    /// <summary>
    /// Gets the ReplayFasterCommand.
    /// </summary>
    public NodeDelegateCommand ReplayFasterCommand {
      // Unlike the other commands here, this one is cached in replayFasterCommandField rather than
      // in viewState.
      get {
        return replayFasterCommandField ?? (replayFasterCommandField = new NodeDelegateCommand (this, true, ReplayFaster, CanReplayFaster, Properties.Resources.ReplayFasterCommandTextSource, null));
      }
    }

    bool CanReplayFaster (object e) {
      // Enabled while the ratio is below 128, so from 1 seven doublings reach 128 and then disable
      // it.
      return ReplaySpeedRatio < 128;
    }

    void ReplayFaster (object e) {
      ReplaySpeedRatio *= 2;
    }
    #endregion
    #region ReplaySlowerCommand
    /// <summary>
    /// Gets the ReplaySlowerCommand.
    /// </summary>
    public NodeDelegateCommand ReplaySlowerCommand {
      get {
        return viewState.ReplaySlowerCommand ?? (viewState.ReplaySlowerCommand = new NodeDelegateCommand (this, true, ReplaySlower, CanReplaySlower, Properties.Resources.ReplaySlowerCommandTextSource, null));
      }
    }

    bool CanReplaySlower (object e) {
      // The mirror bound of the faster command: from 1, seven halvings reach 1/128. If the ratio
      // is a power of two, doubling and halving stay exact in double, so both bounds are met
      // exactly.
      return ReplaySpeedRatio > 7.8125e-3 /* 1/128 */;
    }

    void ReplaySlower (object e) {
      ReplaySpeedRatio /= 2;
    }
    #endregion
    #region AddControlCommand
    /// <summary>
    /// Gets the AddControlCommand.
    /// </summary>
    public DelegateCommand AddControlCommand {
      get {
        // A plain DelegateCommand with a tooltip, not a NodeDelegateCommand bound to this node.
        return viewState.AddControlCommand ?? (viewState.AddControlCommand = new DelegateCommand (AddControl, CanAddControl, Properties.Resources.AddControlCommandTextSource, Properties.Resources.AddControlCommandToolTipSource));
      }
    }

    bool CanAddControl (object e) {
      return AdornableContainer.EditMode;
    }

    void AddControl (object e) {
      var cp = new PointHolder();
      // Edit mode is checked again because Execute can be called without consulting CanAddControl.
      if (!AdornableContainer.EditMode) {
        return;
      }
      cp.AnchorPoint = new Point (10, 10);
      // Walks the anchor diagonally in steps of 10 while any existing control is near it. Past
      // Width-20 or Height-20 it falls back to the centre. For example, with Width 400 and Height
      // 300, Y reaches 290 > 280, so the anchor becomes (200,150) even if that spot is taken.
      while (AdornableContainer.AdornableControls.Where (cp.IsNearAnchor).Any()) {
        cp.AnchorPoint = new Point (cp.AnchorPoint.X + 10, cp.AnchorPoint.Y + 10);
        if (cp.AnchorPoint.X > Width - 20 || cp.AnchorPoint.Y > Height - 20) {
          cp.AnchorPoint = new Point (Width / 2, Height / 2);
          break;
        }
      }
      ZoomAnimator.Reset();
      var cc = CreateSelectedViewControl();
      cc.AddedManual();
      // New controls start at 160 by 80, and resizing cannot take them below 10 in either
      // direction.
      var ra = new AdornableControl (cp.AnchorPoint.X, cp.AnchorPoint.Y);
      ra.Width = 160;
      ra.Height = 80;
      ra.MinHeight = 10;
      ra.MinWidth = 10;
      ra.Content = cc;
      AdornableContainer.AddAdornerControl (ra);
      // Unselecting all first and adorning afterwards leaves the new control adorned. In the
      // reverse order the unselect would run last.
      AdornableContainer.UnselectAllCommand.Execute (null);
      ra.IsAdorned = true;
    }

    #endregion
    #region ReplayControlHeight
    /// <summary>
    /// Gets the ReplayControlHeightRemanentProperty.
    /// </summary>
    public RemanentProperty <double> ReplayControlHeightRemanentProperty {
      get {
        // Persisted under the key "ReplayControlHeight" with a default of 80, and cached in
        // viewState.
        return viewState.ReplayControlHeightProperty ?? (viewState.ReplayControlHeightProperty = new RemanentProperty<double> (this, "ReplayControlHeight", 80, true));
      }
    }

    public double ReplayControlHeight {
      get {
        return ReplayControlHeightRemanentProperty.Value;
      }
      set {
        ReplayControlHeightRemanentProperty.Value = value;
      }
    }

    #endregion
    #region ReplayTimeBigChange
    /// <summary>
    /// Explicit accessors forward subscriptions to the replayTimeBigChangeHandler field, which
    /// OnReplayTimeBigChange invokes.
    /// </summary>
    public event ReplayTimeBigChangeHandler ReplayTimeBigChange {
      add {
        replayTimeBigChangeHandler += value;
      }
      remove {
        replayTimeBigChangeHandler -= value;
      }
    }

    void OnReplayTimeBigChange (ReplayTimeBigChangeEventArgs e) {
      // With no subscribers nothing is raised. Otherwise handlers get this node as sender.
      if (replayTimeBigChangeHandler == null) {
        return;
      }
      replayTimeBigChangeHandler (this, e);
    }
    #endregion

    static bool IsPropertyControlType (Type e) {
      // IsSubclassOf is strict, so PropertyControl itself returns false.
      return e.IsSubclassOf (typeof (PropertyControl));
    }

    static IEnumerable <object> GetAttributes (Type e) {
      // Passing false leaves out attributes inherited from base types.
      return e.GetCustomAttributes (false);
    }

    static Slot <Type, object> CreateTypeObjectPair (Type type, object attribute) {
      return new Slot <Type, object> (type, attribute);
    }

    static bool IsPresetMatch (Slot <Type, object> e) {
      return e.End is PresetTag;
    }

    static Pair2 <Slot <Type, object>, PresetTag> CreatePairWithPresetTag (Slot <Type, object> e) {
      // Meant to follow IsPresetMatch. For a non-PresetTag attribute Second is null, and
      // ToTypeNameKeyValue would then throw on GetName.
      return new Pair2 <Slot <Type, object>, PresetTag> (e, e.End as PresetTag);
    }

    static KeyValuePair <Type, string> ToTypeNameKeyValue (Pair2 <Slot <Type, object>, PresetTag> e) {
      return new KeyValuePair <Type, string> (e.First.Start, e.Second.GetName());
    }

    static bool IsCameraAdorner (AdornableControl e) {
      return e.Content is CameraViewControl;
    }

    static Couple <AdornableControl, CameraViewControl> CreateAdornerCameraPair (AdornableControl e) {
      return new Couple <AdornableControl, CameraViewControl> (e, e.Content as CameraViewControl);
    }

    static bool HasCamera (Couple <AdornableControl, CameraViewControl> e) {
      return e.Right.Camera != null;
    }

    static int GetWebIndex (Couple <AdornableControl, CameraViewControl> e) {
      // Dereferences Camera, so it relies on HasCamera having filtered out adorners without one.
      return e.Right.Camera.WebIndex;
    }

    static CameraViewControl GetCameraView (Couple <AdornableControl, CameraViewControl> e) {
      return e.Right;
    }

    static CameraNode GetCamera (CameraViewControl e) {
      return e.Camera;
    }

    bool ContainsCameraKey (KeyValuePair <CameraNode, List <ReplayEntry>> e) {
      // Keeps only the replay lists whose camera belongs to this view's Cameras.
      return Cameras.Contains (e.Key);
    }

    static IEnumerable <ReplayEntry> GetEntries (KeyValuePair <CameraNode, List <ReplayEntry>> e) {
      return e.Value;
    }

    static Pair <KeyValuePair <CameraNode, List <ReplayEntry>>, ReplayEntry> CreateCameraEntryPair (KeyValuePair <CameraNode, List <ReplayEntry>> camera, ReplayEntry entry) {
      return new Pair <KeyValuePair <CameraNode, List <ReplayEntry>>, ReplayEntry> (camera, entry);
    }

    static ReplayEntry GetEntry (Pair <KeyValuePair <CameraNode, List <ReplayEntry>>, ReplayEntry> e) {
      return e.Second;
    }

    bool ContainsCameraKeyInList (KeyValuePair <CameraNode, List <ReplayEntry>> e) {
      return Cameras.Contains (e.Key);
    }

    static IEnumerable <ReplayEntry> GetEntryList (KeyValuePair <CameraNode, List <ReplayEntry>> e) {
      return e.Value;
    }

    static Pair <KeyValuePair <CameraNode, List <ReplayEntry>>, ReplayEntry> CreateTrackedEntryPair (KeyValuePair <CameraNode, List <ReplayEntry>> camera, ReplayEntry entry) {
      return new Pair <KeyValuePair <CameraNode, List <ReplayEntry>>, ReplayEntry> (camera, entry);
    }

    static DateTime GetTimeStamp (Pair <KeyValuePair <CameraNode, List <ReplayEntry>>, ReplayEntry> e) {
      return e.Second.TimeStamp;
    }

    static ReplayEntry GetEntryValue (Pair <KeyValuePair <CameraNode, List <ReplayEntry>>, ReplayEntry> e) {
      return e.Second;
    }

    Twin <ReplayEntry, TimeSpan> CreateTimedEntry (ReplayEntry e) {
      // The offset is positive when the entry lies before the current ReplayTime.
      return new Twin <ReplayEntry, TimeSpan> (e, ReplayTime - e.TimeStamp);
    }

    static double GetTimeDifference (Twin <ReplayEntry, TimeSpan> e) {
      // Absolute distance in milliseconds. An entry 1.5 s after ReplayTime gives -1500 ms, which
      // becomes 1500, so earlier and later entries rank alike.
      return Math.Abs (e.Right.TotalMilliseconds);
    }

    static ReplayEntry GetTimedEntryItem (Twin <ReplayEntry, TimeSpan> e) {
      return e.Left;
    }
  }
}
#pragma warning restore 1591
