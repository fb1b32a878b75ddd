/*
 * Turns a timestamp in seconds since 1970 into a month child node, creating that month if needed,
 * and hands the date to the month so it can select or create the matching time. The file also
 * holds the node's persisted view settings (stretch mode, pinned states) and its commands for
 * stretch, image saving and PTZ movement. Each setting and command is built on first access and
 * then cached, either in the shared controlState object or in a field of this node. No call order
 * is required, because every getter creates its object on demand.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using weldavia.Core;

using weldavia.SL.Controls;
using weldavia.SL.Core;

using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Views;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
  public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.MonthNode>
  {


    #region RefreshAsync
    /// <param name="timestamp">The timestamp in seconds since 1970-01-01.</param>
    async internal void SelectTimeAsync(double timestamp)
    {
      // Zero, negative and NaN timestamps fail this test, so nothing is selected or created for
      // them.
      if (timestamp > 0.0)
      {
        // The epoch has no time zone and none is applied. For example, 90061 seconds gives
        // 1970-01-02 01:01:01. A value past the DateTime range makes this addition throw.
        DateTime date = new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(timestamp);
        MonthNode node = GetOrCreateMonth(date);
        if (node != null)
        {
          // Selecting inside the month happens only after the month node exists in Children.
          // Callers cannot await this async void method, so they continue before the selection
          // finishes.
          await node.SelectOrCreateChildTimeAsync(date);
        } //  if
      } // if
    }
    #endregion

    /// <summary>
    /// Finds or creates the child node for the month of the given date. In the shown code the
    /// result is never null.
    /// </summary>
    private MonthNode GetOrCreateMonth(DateTime date)
    {
      // Months are keyed by their first day at midnight, so 2014-03-17 14:25 and 2014-03-31 23:59
      // both map to 2014-03-01 00:00.
      DateTime dateT = new DateTime(date.Year, date.Month, 1);
      // This is an exact DateTime comparison against MonthDate. If two children have the same
      // month, only the first one is used.
      MonthNode node = Children.Where(x => x.MonthDate == dateT).FirstOrDefault();
      if (node == null)
      {
        // A new month gets this node as MasterParent and joins Children. A second call for the
        // same month then finds it instead of adding a duplicate.
        node = new MonthNode(dateT);
        node.MasterParent = this;
        Children.Add(node);
      }
      return node;
    }

    /// <summary>
    /// True while the camera's recorded scenes show as thumbnails (a day of them open in the tree,
    /// DayNode.Expand/Collapse; full size while the mouse is over a preview, Scene.SetCameraPreview):
    /// the live images of the camera pause then, the live request asks the server not to send them.
    /// </summary>
    internal bool GetShowsRecordingThumbs()
    {
      return showsRecordingThumbs;
    }

    /// <summary>
    /// Only stores the flag. No change notification is raised here.
    /// </summary>
    internal void SetShowsRecordingThumbs(bool value)
    {
      showsRecordingThumbs = value;
    }

    #region StretchRemanentProperty property
    /// <summary>
    /// Property "StretchRemanentProperty".
    /// </summary>
    public RemanentProperty<Stretch> StretchRemanentProperty
    {
      get
      {
        // The property is created on first read with the default UniformToFill and kept in
        // controlState. Every later read returns that same instance.
        if (controlState.StretchMode == null)
        {
          controlState.StretchMode = new RemanentProperty<Stretch>(this, "StretchRemanentProperty", Stretch.UniformToFill, true, 0, false, null, null, true);
        } //  if
        return controlState.StretchMode;
      }
    }
    #endregion

    #region Stretch property
    /// <summary>
    /// Property "Stretch".
    /// </summary>
    public Stretch Stretch
    {
      get
      {
        // Reads and writes go through the remanent property, so the first access of either one
        // creates it.
        return StretchRemanentProperty.Value;
      }
      set
      {
        StretchRemanentProperty.Value = value;
      }
    }
    #endregion

    #region PresetsPinnedRemanentProperty property
    /// <summary>
    /// Property "PresetsPinnedRemanentProperty".
    /// </summary>
    public RemanentProperty<bool> PresetsPinnedRemanentProperty
    {
      get
      {
        if (controlState.PresetsPinned == null)
        {
          // Stored under the name "PresetsPinned" with a default of false. It is cached in
          // controlState like the stretch setting.
          controlState.PresetsPinned = new RemanentProperty<bool>(this, "PresetsPinned", false, true, 0, false, null, null, true);
        } //  if
        return controlState.PresetsPinned;
      }
    }
    #endregion

    #region PresetsPinned property
    /// <summary>
    /// Property "PresetsPinned".
    /// </summary>
    public bool PresetsPinned
    {
      get
      {
        // Forwards to the remanent property, creating it on first use.
        return PresetsPinnedRemanentProperty.Value;
      }
      set
      {
        PresetsPinnedRemanentProperty.Value = value;
      }
    }
    #endregion

    #region PtzPinnedRemanentProperty property
    /// <summary>
    /// Property "PtzPinnedRemanentProperty".
    /// </summary>
    public RemanentProperty<bool> PtzPinnedRemanentProperty
    {
      get
      {
        if (controlState.PtzPinned == null)
        {
          // Stored under the name "PtzPinned" with a default of false, following the same lazy
          // pattern as PresetsPinned.
          controlState.PtzPinned = new RemanentProperty<bool>(this, "PtzPinned", false, true, 0, false, null, null, true);
        } //  if
        return controlState.PtzPinned;
      }
    }
    #endregion

    #region PtzPinned property
    /// <summary>
    /// Property "PtzPinned".
    /// </summary>
    public bool PtzPinned
    {
      get
      {
        return PtzPinnedRemanentProperty.Value;
      }
      set
      {
        PtzPinnedRemanentProperty.Value = value;
      }
    }
    #endregion

    #region ClientPtzPinnedRemanentProperty property
    /// <summary>
    /// Property "ClientPtzPinnedRemanentProperty".
    /// </summary>
    public RemanentProperty<bool> ClientPtzPinnedRemanentProperty
    {
      get
      {
        // Unlike the pinned settings above, this property is cached in a field of the node itself,
        // not in controlState.
        if (clientPtzPinnedProperty == null)
        {
          clientPtzPinnedProperty = new RemanentProperty<bool>(this, "ClientPtzPinned", false, true, 0, false, null, null, true);
        } //  if
        return clientPtzPinnedProperty;
      }
    }
    #endregion

    #region ClientPtzPinned property
    /// <summary>
    /// Property "ClientPtzPinned".
    /// </summary>
    public bool ClientPtzPinned
    {
      get
      {
        // Forwards to the lazily created property, so reading it also creates it.
        return ClientPtzPinnedRemanentProperty.Value;
      }
      set
      {
        ClientPtzPinnedRemanentProperty.Value = value;
      }
    }
    #endregion

    #region ClientRecordingPtzPinnedRemanentProperty property
    /// <summary>
    /// Property "ClientRecordingPtzPinnedRemanentProperty".
    /// </summary>
    public RemanentProperty<bool> ClientRecordingPtzPinnedRemanentProperty
    {
      get
      {
        // Stored under the name "ClientRecordingPtzPinned" with a default of false, and cached in
        // a node field.
        if (clientRecordingPtzPinnedProperty == null)
        {
          clientRecordingPtzPinnedProperty = new RemanentProperty<bool>(this, "ClientRecordingPtzPinned", false, true, 0, false, null, null, true);
        } //  if
        return clientRecordingPtzPinnedProperty;
      }
    }
    #endregion

    #region ClientRecordingPtzPinned property
    /// <summary>
    /// Property "ClientRecordingPtzPinned".
    /// </summary>
    public bool ClientRecordingPtzPinned
    {
      get
      {
        // Forwards to the lazily created property above.
        return ClientRecordingPtzPinnedRemanentProperty.Value;
      }
      set
      {
        ClientRecordingPtzPinnedRemanentProperty.Value = value;
      }
    }
    #endregion

    #region StretchUniformCommand property
    /// <summary>
    /// Property "StretchUniformCommand".
    /// </summary>
    public NodeDelegateCommand StretchUniformCommand
    {
      get
      {
        if (controlState.StretchUniformCommand == null)
        {
          // The command is bound to this node with false as its second argument. Its can-execute
          // check always returns true, so it is always enabled.
          controlState.StretchUniformCommand = new NodeDelegateCommand(
            this,
            false,
            SetStretchUniform,
            CanStretchUniform,
            Properties.Resources.STRETCH_UNIFORM,
            null);
        } //  if
        return controlState.StretchUniformCommand;
      }
    }

    private bool CanStretchUniform(object ignored)
    {
      return true;
    }

    private void SetStretchUniform(object ignored)
    {
      // Sets the persisted Stretch property, which goes through StretchRemanentProperty.
      Stretch = Stretch.Uniform;
    }
    #endregion

    #region StretchUniformToFillCommand property
    /// <summary>
    /// Property "StretchUniformToFillCommand".
    /// </summary>
    public NodeDelegateCommand StretchUniformToFillCommand
    {
      get
      {
        // ReferenceEquals skips any overloaded == on the command type. Otherwise the null check
        // and caching match the other getters.
        if (ReferenceEquals(controlState.StretchUniformToFillCommand, null))
        {
          controlState.StretchUniformToFillCommand = new NodeDelegateCommand(
            this,
            false,
            SetStretchUniformToFill,
            CanStretchUniformToFill,
            Properties.Resources.STRETCH_UNIFORMTOFILL,
            null);
        } //  if
        return controlState.StretchUniformToFillCommand;
      }
    }

    private bool CanStretchUniformToFill(object ignored)
    {
      return true;
    }

    private void SetStretchUniformToFill(object ignored)
    {
      // Sets the persisted Stretch property, which goes through StretchRemanentProperty.
      Stretch = Stretch.UniformToFill;
    }
    #endregion

    #region SaveImageCommand property
    /// <summary>
    /// Property "SaveImageCommand".
    /// </summary>
    public DelegateCommand SaveImageCommand
    {
      get
      {
        if (controlState.SaveImageCommand == null)
        {
          // Unlike the stretch and PTZ commands, this is a plain DelegateCommand with no node
          // argument. Its action is SaveImageAsync, and its last argument is the p_KEY_S resource.
          controlState.SaveImageCommand =
            new DelegateCommand(
              SaveImageAsync,
              CanSaveImage,
            Properties.Resources.SAVE_IMAGE,
              Properties.Resources.p_KEY_S
            );
        } //  if
        return controlState.SaveImageCommand;
      }
    }
    #endregion

    private bool CanSaveImage(object ignored)
    {
      // Always true, so saving an image is never disabled by this check.
      return true;
    }

    #region PtzLeftUpCommand property
    /// <summary>
    /// Property "PtzLeftUpCommand".
    /// </summary>
    public NodeDelegateCommand PtzLeftUpCommand
    {
      get
      {
        if (ptzLeftUpCommand == null)
        {
          // The PTZ commands pass true as their second argument, where the stretch commands pass
          // false. This one is cached in a node field.
          ptzLeftUpCommand = new NodeDelegateCommand(
            this,
            true,
            ExecutePtzLeftUp,
            CanPtzLeftUp,
            Properties.Resources.p_PTZ_LEFTUP,
            null);
        } //  if
        return ptzLeftUpCommand;
      }
    }

    private bool CanPtzLeftUp(object ignored)
    {
      return true;
    }

    private void ExecutePtzLeftUp(object ignored)
    {
      // MovePtzAsync is not awaited here, so the command returns before the camera move completes.
      MovePtzAsync(PtzDirection.LeftUp);
    }
    #endregion

    #region PtzUpCommand property
    /// <summary>
    /// Property "PtzUpCommand".
    /// </summary>
    public NodeDelegateCommand PtzUpCommand
    {
      get
      {
        // Unlike the other PTZ directions shown, the up command is cached in controlState.
        if (controlState.PtzUpCommand == null)
        {
          controlState.PtzUpCommand = new NodeDelegateCommand(
           this,
            true,
            ExecutePtzUp,
            CanPtzUp,
            Properties.Resources.p_PTZ_UP,
            null);
        }
        return controlState.PtzUpCommand;
      }
    }

    private bool CanPtzUp(object ignored)
    {
      return true;
    }

    private void ExecutePtzUp(object ignored)
    {
      // Started without awaiting, like the other PTZ directions.
      MovePtzAsync(PtzDirection.Up);
    }
    #endregion

    #region PtzRightUpCommand property
    /// <summary>
    /// Property "PtzRightUpCommand".
    /// </summary>
    public NodeDelegateCommand PtzRightUpCommand
    {
      get
      {
        // Cached in a node field and built only once.
        if (ptzRightUpCommand == null)
        {
          ptzRightUpCommand = new NodeDelegateCommand(
            this,
            true,
            ExecutePtzRightUp,
            CanPtzRightUp,
            Properties.Resources.p_PTZ_RIGHTUP,
            null);
        } //  if
        return ptzRightUpCommand;
      }
    }

    private bool CanPtzRightUp(object ignored)
    {
      return true;
    }

    private void ExecutePtzRightUp(object ignored)
    {
      // Started without awaiting; the command returns at once.
      MovePtzAsync(PtzDirection.RightUp);
    }
    #endregion

    #region PtzLeftCommand property
    /// <summary>
    /// Property "PtzLeftCommand".
    /// </summary>
    public NodeDelegateCommand PtzLeftCommand
    {
      get
      {
        // Cached in a node field and built only once.
        if (ptzLeftCommand == null)
        {
          ptzLeftCommand = new NodeDelegateCommand(
            this,
            true,
            ExecutePtzLeft,
            CanPtzLeft,
            Properties.Resources.p_PTZ_LEFT,
            null);
        } //  if
        return ptzLeftCommand;
      }
    }

    private bool CanPtzLeft(object ignored)
    {
      return true;
    }

    private void ExecutePtzLeft(object ignored)
    {
      // Started without awaiting; the command returns at once.
      MovePtzAsync(PtzDirection.Left);
    }
    #endregion

    #region PtzRightCommand property
    /// <summary>
    /// Property "PtzRightCommand".
    /// </summary>
    public NodeDelegateCommand PtzRightCommand
    {
      get
      {
        // Cached in a node field and built only once, with true as its second argument like the
        // other PTZ commands.
        if (ptzRightCommand == null)
        {
          ptzRightCommand = new NodeDelegateCommand(
            this,
            true,
            ExecutePtzRight,
            CanPtzRight,
            Properties.Resources.p_PTZ_RIGHT,
            null);
        } //  if
        return ptzRightCommand;
      }
    }

    private bool CanPtzRight(object ignored)
    {
      // Always true, so moving right is never disabled by this check.
      return true;
    }

    private void ExecutePtzRight(object ignored)
    {
      // Started without awaiting, like the other PTZ directions.
      MovePtzAsync(PtzDirection.Right);
    }
    #endregion
  }
}
