/*
 * Models one event as a tree node that a user switches on or off from its context menu. The
 * constructor registers the lazily built OnCommand and OffCommand, so both are created then and
 * take their labels from Text as it is at that moment. Each command calls SendEventAsync, which
 * sends a request through the grandparent server node and only then stores the new state in isOn
 * through Value. Views observe that state through the Value change notification.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using weldavia.Core;
using weldavia.SL.Core;
using weldavia.SL.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event
{
  public sealed class EventNode : NodeParentNodeChildBase<EventsNode, EventNode, NodeBase.NodeBase>
  {
    bool isOn;
    public EventNode()
      : base(false, false, false, false, false,false)
    {
      // Reading the getters here creates both commands, so later reads return these same
      // instances.
      AddToMenuItems(OnCommand);
      AddToMenuItems(OffCommand);

    }

    protected internal override Type CustomTreeItemControlType
    {
      get
      {
        return typeof(EventTreeItem);
      }
    }


    /// <summary>
    /// The parent EventsNode's own parent is taken to be the server that owns the event and builds
    /// its URLs.
    /// </summary>
    ServerNode GetServerNode()
    {
      return this.MasterParent.MasterParent;
    }


    public bool Value
    {
      get { return isOn; }
      set
      {
        // Setting the current value again raises no change notification.
        if (value == Value) return;
        isOn = value;
        NotifyPropertyChanged("Value");
      }
    }

    /// <summary>
    /// Failures inside this async void method are caught and logged, so none escape to the
    /// command's caller.
    /// </summary>
    async void SendEventAsync(bool value)
    {
      try
      {
        DateTime now = go1984Silverlight.Pages.Home.CurrentTimestamp(384, 495);
        // Text is inserted as it stands, and the requested state becomes ",1" for on or ",2" for
        // off.
        await RequestStringAsync(GetServerNode().BuildUrl("VC,cm:GetBaseRow,9,1,9559827,0,22,12,31,mi:Port,29,10,mi:UserSessionId,17,13,st:," + Text + ",1,3," + (value?",1":",2") + ",-1,-1,0,23,'d',0," + go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene.SceneImageInfo.ComputeTicksKey(ref now, 73, 46)));
        // Value changes only after the request completes without throwing, so a failed switch
        // leaves the previous state shown.
        Value = value;
      }
      catch (Exception ex)
      {
        // Only the exception message is logged, and the flag is left untouched.
        Log(LogLevel.Error, "Switching event " + Text + " failed: " + ex.Message, null);
      }
    }
   
    public NodeDelegateCommand OnCommand
    {
      get
      {
        // The can-execute delegate always returns true, so the command is never disabled.
        return onCommand ?? (onCommand = new NodeDelegateCommand(this, true,
        (_) =>
        {
          SendEventAsync(true);
        },
       (_) =>
       {
         return true;
       }, Text+" ON", "Prepínač AUTOSTART"));
      }
    }
    NodeDelegateCommand onCommand;
    NodeDelegateCommand offCommand;
    public NodeDelegateCommand OffCommand
    {
      get
      {
        return offCommand ?? (offCommand = new NodeDelegateCommand(this, true,
        (_) =>
        {
          SendEventAsync(false);
        },
       (_) =>
       {
         return true;
       }, Text + " OFF", "Prepínač AUTOSTART"));

      }
    }

    /// <summary>
    /// Holds fields only and has no behaviour, and nothing shown here creates or reads it.
    /// </summary>
    internal sealed class Go1984NodeState
    {
      internal NodeBase.NodeBase Node;
      internal ObservableCollection<CameraNode> Cameras;
      internal long Ticks;
      internal string Name;
      internal RemanentProperty<bool> TreePinned;
      internal RemanentProperty<double> ViewPropertyGridWidth;
      internal RemanentProperty<bool> ViewPropertyGridPinned;
      internal RemanentProperty<bool> PlayPinned;
      internal RemanentProperty<double> DimmValue;
      internal NodeDelegateCommand DarkCommand;
      internal NodeDelegateCommand LightCommand;
      internal NodeDelegateCommand ExitCommand;
      internal NodeDelegateCommand FullScreenCommand;
      internal NodeDelegateCommand PlayCommand;
      internal NodeDelegateCommand PauseCommand;
      internal bool IsCheckingUpdate;
      internal NodeDelegateCommand CheckForUpdateCommand;
      internal NodeDelegateCommand ClearLocalCacheCommand;
      internal Dictionary<string, BitmapImage> ImageCache;
      internal CheckProperty HPCActive;
      internal InfoRow UsernameInfo;
      internal DispatcherTimer RefreshTimer;
      internal InfoRow FooterRow;
      internal InfoRow DetailRow;
      internal InfoRow SummaryRow;
      internal InfoRow ToolbarRow;
      internal System.Windows.Controls.TreeView ServerTree;
      internal ICollectionView CameraView;
      internal ServersNode ServersRoot;
      internal bool IsExpanded;
      internal bool IsSelected;
      internal bool IsReadOnly;
    }

    [System.Security.SecuritySafeCritical]
    internal static string GetCommandText<T>(T command, int key1, int key2) where T : DelegateCommand
    {
      // Returns the command's Text only when key1 XOR key2 is 45 (for example 40 and 5); otherwise
      // it returns null.
      return (key1 ^ key2) == 45 ? command.Text : null;
    }
    [System.Security.SecuritySafeCritical]
    internal static bool CheckStringSuffix<T0, T1>(T0 first, T1 second, int key1, int key2)
    {
      // The XOR result minus 7 selects the comparison, so 7 gives inequality, 8 (for example 12
      // and 4) gives EndsWith, and anything else gives false.
      switch ((key1 ^ key2) - 7)
      {
        case 0:
          return (first as string) != (second as string);
        case 1:
          // Arguments that are not strings become null through the as casts, and a null first
          // argument makes EndsWith throw.
          return (first as string).EndsWith(second as string);
        default:
          return false;
      }
    }
    [System.Security.SecuritySafeCritical]
    internal static void SetSnapToRaster(AdornableContainer container, bool value, char key1, int key2)
    {
      // The char key is widened to int before the XOR, and the container is changed only when the
      // result is 116.
      if ((key1 ^ key2) == 116)
      {
        container.SnapToRaster = value;
      }
    }
  }
}
