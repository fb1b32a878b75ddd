/*
 * Moves replay playback forward on each playback-timer tick. The handler stops the timer and
 * advances ReplayTime by the wall-clock time since the last frame, scaled by ReplaySpeedRatio. It
 * then picks a seek target: StartTime when out of range, the new time when a matching camera has
 * an entry within five seconds, otherwise just before the next later entry. The timer restarts
 * only while ReplayMode holds and NodeBase.Exited is false.
 */
using System;
using System.Linq;
using go1984Silverlight.ViewModels.NodeBase;
using weldavia.Core;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    public sealed partial class ViewNode
        : NodeParentNodeChildBase<ViewsNode, ViewNode, NodeBase.NodeBase>
    {
        #region Methods (1) 

        // Private Methods (1) 

        private async void OnTimerTickAsync(object sender, EventArgs eventArgs)
        {
            try
            {
                // Stopping first keeps further ticks from firing while the awaited seeks run; the
                // outer finally restarts the timer.
                GetPlaybackTimer().Stop();

                try
                {
                    if (Model == null)
                        return;

                    if (Model.Root == null)
                        return;

                    if (!ReplayMode)
                    {
                        GetPlaybackTimer().Stop();
                        return;
                    }

                    if (ReplayPaused)
                        return;

                    var startTime = DateTime.Now;
                    // Elapsed is measured from the frame time saved by the previous tick.
                    var elapsed = startTime - GetFrameTime();

                    try
                    {
                        var replayTime = ReplayTime;
                        // For example, 200 ms elapsed at ratio 2 advances 400 ms; a zero or
                        // negative product still advances 1 ms.
                        replayTime = replayTime.AddMilliseconds(Math.Max(1d, elapsed.TotalMilliseconds * ReplaySpeedRatio));

                        if (replayTime < StartTime)
                        {
                            await SeekToAsync(StartTime);
                            return;
                        }

                        // Running past EndTime loops playback back to StartTime.
                        if (replayTime > EndTime)
                        {
                            await SeekToAsync(StartTime);
                            return;
                        }

                        var entries = from camera in GetReplayManager().GetReplaysByCamera()
                                      where ContainsCameraKey(camera)
                                      from entry in camera.Value
                                      where entry.TimeStamp >= replayTime.AddSeconds(-5)
                                      where entry.TimeStamp <= replayTime.AddSeconds(5)
                                      select entry;

                        if (entries.Any())
                        {
                            await SeekToAsync(replayTime);
                            return;
                        }

                        // With nothing near the current time, playback skips the gap to the
                        // earliest entry after it.
                        var eventDateTime = (from camera in GetReplayManager().GetReplaysByCamera()
                                             where ContainsCameraKeyInList(camera)
                                             from entry in camera.Value
                                             where entry.TimeStamp > replayTime
                                             orderby entry.TimeStamp
                                             select entry)
                                             .FirstOrDefault();

                        if (eventDateTime != null)
                        {
                            // Landing five seconds early puts that entry inside the ±5 s window on
                            // the next tick.
                            await SeekToAsync(eventDateTime.TimeStamp.AddSeconds(-5));
                            return;
                        }

                        await SeekToAsync(StartTime);
                    }
                    finally
                    {
                        // Saved even on early return, so the next elapsed value spans exactly one
                        // tick.
                        SetFrameTime(startTime);
                    }
                }
                finally
                {
                    // This also runs after the early returns for a null Model or a paused replay.
                    if (ReplayMode)
                        if (!NodeBase.NodeBase.Exited)
                            GetPlaybackTimer().Start();
                }
            }
            catch (Exception e)
            {
                // Errors are logged here because an async void handler has no caller to receive
                // them.
                Log(LogLevel.Error, "EventsDetailsNodeControl.TimerOnTick " + e.Message);
            }
        }
        #endregion Methods 
    }
}
