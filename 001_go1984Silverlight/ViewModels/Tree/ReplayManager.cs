/*
 * Keeps replay entries grouped by camera in a shared state object and exposes the replay time
 * window. Setting StartTime or EndTime only raises a modified flag; a one-second dispatcher timer
 * started in the constructor checks the flag, clears it and raises the start-or-end-changed
 * notifications, so several edits within one tick produce a single notification. RegisterCamera
 * adds an empty list for each camera, and RemoveCameraFromMemory passes every entry of a camera to
 * RemoveReplayEntry before dropping its list.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using weldavia.Core;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
#endregion

namespace go1984Silverlight.ViewModels.Tree
{
  public sealed partial class ReplayManager : NotifiableObject
  {
    #region DiskCached

    public const bool DiskCacheEnabled = false;

    public static bool DiskCacheActive { get; private set; }

    #endregion

    #region Limits

    public const long MaxMemoryUsage = 100*1024*1024; // most be =<  DiskChaceSize!
    public const long MinDiskCacheSize = 20*1024*1024;
    public const long MaxDiskCacheSize = 100*1024*1024;

    public const long MinNonDiskCacheSize = 5*1024*1024;

    public const long CacheDeleteHysterese = 2*1024*1024;

    #endregion

    #region StartOrEndChanged

    private StartOrEndChangedHandler startOrEndChangedDelegate;
    private static CancellationTokenSource cancellationSource;

    private SceneDetail.ReplayManagerState state = new SceneDetail.ReplayManagerState();

    protected bool StartOrEndModified
    {
      get
      {
        return state.StartOrEndModified;
      }
      set
      {
        state.StartOrEndModified = value;
      }
    }

    private static Task pendingTask;

    private static Task GetPendingTask()
    {
      return (pendingTask);
    }

    private static void SetPendingTask(Task task)
    {
      pendingTask = task;
    }

    internal static void ResetStaticState()
    {
    }

    private void StartOrEndModifiedTimerTick(object sender, EventArgs e)
    {
      // The timer fires every second whether or not anything changed, so without this check
      // listeners would be notified on every tick.
      if (!StartOrEndModified)
        return;

      // The flag is cleared before raising, so a time set by a handler during the event sets it
      // again and is reported on the next tick.
      StartOrEndModified = false;
      RaiseStartOrEndChanged(new StartOrEndChangedEventArgs(StartTime, EndTime));

      NotifyPropertyChanged("Duration");
      NotifyPropertyChanged(StartOrEndChangedEventArgs.Pn_StartOrEndChanged);
    }

    protected DispatcherTimer StartOrEndModifiedTimer
    {
      get
      {
        return state.StartOrEndModifiedTimer;
      }
      set
      {
        state.StartOrEndModifiedTimer = value;
      }
    }

    /// <summary>
    /// Returns the live dictionary held in the state object, so callers such as RegisterCamera
    /// change it directly.
    /// </summary>
    internal Dictionary<CameraNode, List<ReplayEntry>> GetReplaysByCamera()
    {
      return state.RTPs;
    }

    internal void SetReplaysByCamera(Dictionary<CameraNode, List<ReplayEntry>> replaysByCamera)
    {
      state.RTPs = replaysByCamera;
    }

    #endregion

    #region MemoryUsage

    public long MemoryUsage { get; private set; }

    /// <summary>
    /// True only when at least one camera has a non-empty list; a null or empty dictionary gives
    /// false.
    /// </summary>
    internal bool HasReplayEntries()
    {
      if (GetReplaysByCamera() == null)
        return (false);
      if (GetReplaysByCamera().Count == 0)
        return (false);

      foreach (var aKvp in GetReplaysByCamera())
      {
        if (aKvp.Value.Count > 0)
          return (true);
        else
          continue;
      }

      return (false);
    }

    private ReplayEntry GetEarliestEntry()
    {
      if (HasReplayEntries() == false)
        return (null);

      // Takes index 0 of each non-empty list as that camera's earliest entry; for example, first
      // entries at 10:00 and 09:30 give the 09:30 entry.
      var allEntries = GetReplaysByCamera().Where(kvp => kvp.Value.Count > 0).Select(kvp => kvp.Value[0]).OrderBy(re => re.TimeStamp);

      return (allEntries.First());
    }

    private ReplayEntry GetLatestEntry()
    {
      if (HasReplayEntries() == false)
        return (null);

      // Takes each list's last element and sorts them ascending, so Last yields the newest of
      // those tails.
      var allEntries = GetReplaysByCamera().Where(kvp => kvp.Value.Count > 0).Select(kvp => kvp.Value[kvp.Value.Count - 1]).OrderBy(re => re.TimeStamp);

      return (allEntries.Last());
    }

    #endregion

    public DateTime StartTime
    {
      get
      {
        return (state.StartTime);
      }
      set
      {
        // Assigning an unchanged value leaves the flag alone, so no notification is raised for it.
        if (StartTime == value)
          return;

        state.StartTime = value;
        StartOrEndModified = true;
      }
    }

    public DateTime EndTime
    {
      get
      {
        return (state.EndTime);
      }
      set
      {
        if (EndTime == value)
          return;

        state.EndTime = value;
        StartOrEndModified = true;
      }
    }

    public ReplayManager()
    {
      SetReplaysByCamera(new Dictionary<CameraNode, List<ReplayEntry>>());
      ResetStaticState();

      // With a 1000 ms interval, a change can be reported up to about one second after it is made.
      StartOrEndModifiedTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(1000)};
      StartOrEndModifiedTimer.Tick += StartOrEndModifiedTimerTick;
      StartOrEndModifiedTimer.Start();
    }

    public void RegisterCamera(CameraNode cameraNode)
    {
      // Registering a camera again is ignored and keeps its existing entries.
      if (GetReplaysByCamera().ContainsKey(cameraNode) == false)
        GetReplaysByCamera().Add(cameraNode, new List<ReplayEntry>());
    }

    public void RemoveCameraFromMemory(CameraNode cameraNode)
    {
      // An unregistered camera is ignored.
      if (GetReplaysByCamera().ContainsKey(cameraNode) == false)
        return;

      var entries = GetReplaysByCamera()[cameraNode];

      // The loop works on a snapshot, so it is unaffected if RemoveReplayEntry changes the
      // camera's list.
      var released = entries.ToArray();

      for (var i = 0; i < released.Length; i++)
      {
        var entry = released[i];
        RemoveReplayEntry(entry);
      }

      entries.Clear();

      GetReplaysByCamera().Remove(cameraNode);
    }
  }
}
