/*
 * Moves a view to a new replay time, refreshes its time and mode texts, then points each camera
 * control at the replay stream chosen for that time. The stored last replay time is both compared
 * against and overwritten, so the big-jump event sees the old value. Stream changes for every
 * camera are started first and awaited together at the end. Any failure is logged rather than
 * thrown, and state already updated stays as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.Core;
using Pairs;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    /// <summary>
    /// Node for a single view
    /// </summary>
    public sealed partial class ViewNode : NodeParentNodeChildBase<ViewsNode, ViewNode, NodeBase.NodeBase>
    {
        /// <summary>
        /// Call when replay time changed
        /// </summary>
        /// <param name="replayTime">New replay time</param>
        private async Task SeekToAsync(DateTime replayTime)
        {
            try
            {
                // An unchanged replay time leaves texts, notifications and streams untouched.
                if (this.viewState.LastReplayTime != replayTime)
                {
                    TimeSpan difference = replayTime - this.viewState.LastReplayTime;

                    // Jumps of more than 60 seconds in either direction raise the big-change
                    // event; for example, 10:00:00 to 10:01:30 is 90 seconds.
                    if (Math.Abs(difference.TotalSeconds) > 60)
                    {
                        // This must run before the stored time is overwritten, because the old
                        // value is passed along with the new one.
                        this.OnReplayTimeBigChange(new ReplayTimeBigChangeEventArgs(replayTime, this.viewState.LastReplayTime));
                    }

                    this.viewState.LastReplayTime = replayTime;

                    this.NotifyPropertyChanged(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '9', 1385596484, 2));

                    // Elapsed time is measured from the ReplayTime property to the current local
                    // clock.
                    TimeSpan elapsed = DateTime.Now - this.ReplayTime;

                    int replayHours = Convert.ToInt32(Math.Floor(elapsed.TotalHours));

                    // Example: 2.6 hours elapsed gives floor 2 hours, and 156 - 120 = 36 minutes;
                    // Convert.ToInt32 rounds rather than truncates.
                    int replayMinutes = Convert.ToInt32(elapsed.TotalMinutes - replayHours * 60);

                    string elapsedText;

                    if (replayHours > 0)
                    {
                        elapsedText = String.Concat(new object[] { replayHours, CamerasNodeControl.DecryptString(3709240, null, 1), replayMinutes, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u0089', 1385596508, 5) });
                    }
                    else
                    {
                        elapsedText = String.Concat(replayMinutes, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'N', 1385596510, 7));
                    }

                    // The text is the formatted replay time, a resolved separator string, and the
                    // elapsed text.
                    this.ReplayTimeText = String.Concat(this.ReplayTime.ToString(NodeDelegateCommand.DecodeString(7, null, null, 1542340050)), LocalizedStrings.ResolveString(2, 1437370184, null), elapsedText);

                    // Any ReplayMode value other than true selects the second text.
                    if (this.ReplayMode == true)
                    {
                        this.LiveReplayText = CamerasNodeControl.DecryptString(3709639, null, 5);
                    }
                    else
                    {
                        this.LiveReplayText = CameraSelectorUserControl.DecodeString(7, 6L, 2147295743);
                    }

                    // Without a model or root, only the texts above are refreshed and the camera
                    // streams keep their current state.
                    if (this.Model != null)
                    {
                        if (this.Model.Root != null)
                        {
                            ReplayManager replayManager = this.Model.Root.ReplayManager;

                            List<Task> tasks = new List<Task>();

                            foreach (CameraViewControl cameraViewControl in this.CameraViewControls)
                            {
                                if (cameraViewControl.Camera != null)
                                {
                                    // A camera that has no key in the replay dictionary keeps its
                                    // current stream and distance.
                                    if (replayManager.GetReplaysByCamera().ContainsKey(cameraViewControl.Camera))
                                    {
                                        List<ReplayEntry> replayEntries = replayManager.GetReplaysByCamera()[cameraViewControl.Camera];

                                        if (replayEntries.Any() == true)
                                        {
                                            // CreateTimedEntry pairs each entry with a TimeSpan,
                                            // and GetTimeDifference orders the pairs by it, so the
                                            // first entry is the one chosen.
                                            var tuples = replayEntries.Select<ReplayEntry, Twin<ReplayEntry, TimeSpan>>(this.CreateTimedEntry);

                                            // find the first one with the LOWEST DIFFERENT in TimeSpan
                                            ReplayEntry replayEntry = tuples.OrderBy<Twin<ReplayEntry, TimeSpan>, double>(GetTimeDifference).Select<Twin<ReplayEntry, TimeSpan>, ReplayEntry>(GetTimedEntryItem).FirstOrDefault();

                                            if (replayEntry != null)
                                            {
                                                // A new stream is requested only when it differs
                                                // from the current one, but the distance below is
                                                // updated either way.
                                                if (cameraViewControl.ReplayStream != replayEntry.Stream)
                                                {
                                                    tasks.Add(cameraViewControl.SetReplayStreamAsync(replayEntry.Stream));
                                                }

                                                // The distance is positive when the replay time lies
                                                // after the entry's timestamp; for example, 12:00:30
                                                // against 12:00:00 gives 30.
                                                cameraViewControl.ReplayDistanceInSeconds = (this.ReplayTime - replayEntry.TimeStamp).TotalSeconds;
                                            }
                                        }
                                        else
                                        {
                                            // An empty entry list for a known camera clears its
                                            // stream.
                                            tasks.Add(cameraViewControl.SetReplayStreamAsync(null));
                                        }
                                    }
                                }
                                else
                                {
                                    // A control with no camera has its stream cleared.
                                    tasks.Add(cameraViewControl.SetReplayStreamAsync(null));
                                }
                            }

                            // All stream changes are already running; awaiting them in order means
                            // the first failure jumps to the catch and later tasks are not awaited
                            // here.
                            foreach (Task task in tasks)
                            {
                                await task;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged at critical level with its message and is not rethrown.
                this.Log(LogLevel.Critical, CameraSelectorUserControl.DecodeString(1, 7L, 2147295734) + ex.Message, null);
            }
        }
    }
}
