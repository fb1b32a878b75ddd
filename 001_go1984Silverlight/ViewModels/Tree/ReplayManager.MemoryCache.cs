/*
 * Keeps recent camera image streams in memory, grouped per camera node, as a replay cache capped
 * by MaxMemoryUsage. AddCachedImageStreamAsync and ClearCacheAsync queue their work onto the
 * caller's synchronization context, so the shared dictionary and MemoryUsage are changed from that
 * one thread. Each added stream adds its length to MemoryUsage, and the earliest entries are
 * evicted until the total fits again. GetReplayGeometry then turns the cached timestamps into a
 * normalised timeline drawing with one horizontal band per camera. All queued work uses the static
 * Cts token, which ApplicationExit cancels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.NodeBase;
using weldavia.Core;
using Pairs;
using System.Threading;
using System.Threading.Tasks;

namespace go1984Silverlight.ViewModels.Tree
{
  public sealed partial class ReplayManager
    : NotifiableObject
  {
        /// <summary>
        /// Returns null without storing anything when the camera has no list in the dictionary yet,
        /// so cameras must be registered before images for them are accepted.
        /// </summary>
        private ReplayEntry AddReplayEntry(Tree.Servers.Server.Cameras.Camera.CameraNode cameraNode,
                DateTime timeStamp,
                Stream stream)
        {
            if (null == cameraNode)
                throw new ArgumentNullException(Views.View.ViewControls.CameraSelectorUserControl.DecodeString(8, 9L, 2147295642));
            if (null == stream)
                throw new ArgumentNullException(Views.View.ViewControls.CameraSelectorUserControl.DecodeString(4, 8L, 2147295715));

            if (GetReplaysByCamera().ContainsKey(cameraNode))
            {
                var entry = new ReplayEntry();
                entry.CameraNode = cameraNode;
                entry.Stream = stream;
                entry.TimeStamp = timeStamp;

                GetReplaysByCamera()[cameraNode].Add(entry);

                //stream memory report quick and dirty
                MemoryUsage += stream.Length;
                // Eviction can remove the entry just added if it is the earliest one, and the loop
                // also stops once the cache is empty, even when a single stream is larger than
                // MaxMemoryUsage.
                while (MemoryUsage > MaxMemoryUsage)
                {
                    if (!HasReplayEntries())
                        break;
                    //remove the oldest item
                    RemoveReplayEntry(this.GetEarliestEntry());
                }
                // StartTime and EndTime are only refreshed while entries remain; after the cache
                // empties they keep their previous values.
                if (HasReplayEntries())
                {
                    StartTime = GetEarliestEntry().TimeStamp;
                    EndTime = this.GetLatestEntry().TimeStamp;
                }

                return entry;
            }

            return null;
        }

        private void RemoveReplayEntry(ReplayEntry entry)
        {
            // Throws when the entry is not in its camera's list, which stops MemoryUsage from
            // being reduced twice for the same stream.
            if (!GetReplaysByCamera()[entry.CameraNode].Remove(entry))
                throw new InvalidOperationException(StartOrEndChangedEventArgs.DecodeString(null, '!', 1385596516, 0));

            // Length is read before Close because many stream types, such as MemoryStream, throw
            // when Length is read after they are closed.
            MemoryUsage -= entry.Stream.Length;
            entry.Stream.Close();
        }

        public async Task AddCachedImageStreamAsync(Tree.Servers.Server.Cameras.Camera.CameraNode cameraNode,
                DateTime timeStamp,
                Stream stream)
        {
            // TaskScheduler.FromCurrentSynchronizationContext needs a context, so this must be
            // called from the UI thread. If Cts is already cancelled, the work never runs and the
            // await throws.
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    AddReplayEntry(cameraNode, timeStamp, stream);
                }, ReplayManager.Cts.Token, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Being async void, the caller cannot await completion, so code that runs straight after
        /// this call may still see the old entries.
        /// </summary>
        public async void ClearCacheAsync()
        {
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    foreach (var entry in GetReplaysByCamera().Values.SelectMany(entries => entries))
                        entry.Stream.Close();
                    GetReplaysByCamera().Clear();
                    MemoryUsage = 0;
                }, ReplayManager.Cts.Token, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());       
        }
        

        public event StartOrEndChangedHandler StartOrEndChanged
        {
            add { startOrEndChangedDelegate += value; }
            remove { startOrEndChangedDelegate -= value; }
        }
            /// <summary>
            /// Raises StartOrEndChanged with this manager as the sender when at least one handler
            /// is attached.
            /// </summary>
            void RaiseStartOrEndChanged(StartOrEndChangedEventArgs e)
            {
                if (this.startOrEndChangedDelegate != null)
                    this.startOrEndChangedDelegate(this, e);
            }

            public Geometry GetReplayGeometry(out DateTime startTime, out DateTime endTime, IEnumerable<Tree.Servers.Server.Cameras.Camera.CameraNode> cameras)
            {
                var figureCollection = new PathFigureCollection();

                // Only the requested cameras are drawn, in GetWebIndex order, which sets the
                // vertical order of the bands.
                var cameraReplays = GetReplaysByCamera().Where(n => cameras.Contains(n.Key));
                var cameraReplaysInOrder = from cameraReplay in cameraReplays
                                           orderby GetWebIndex(cameraReplay) ascending
                                           select cameraReplay;
                var pathCount = cameraReplaysInOrder.Count();
                // The time span is taken from every cached camera, not just the requested ones, so
                // the bands of all cameras share one time axis.
                var pathFigureTimeStamps = from replays in GetReplaysByCamera()
                                           from entry in replays.Value
                                           orderby entry.TimeStamp ascending
                                           select entry.TimeStamp;
                var array = pathFigureTimeStamps.ToArray();

                if (array.Any())
                {
                    startTime = array.First();
                    endTime = array.Last();
                }
                else
                {
                    var now = go1984Silverlight.Pages.Home.CurrentTimestamp(288, 335);
                    startTime = Tree.Servers.Server.Events.EventsNode.OffsetDateTime(ref now, -1d, 45, '^');
                    endTime = go1984Silverlight.Pages.Home.CurrentTimestamp(301, 322);
                }

                var startEnd = endTime.Subtract(startTime);
                var diff = startEnd.TotalMilliseconds;

                //draw a line segment for each image, split by camera
                double yPos = 0;
                foreach (KeyValuePair<go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.CameraNode, List<ReplayEntry>> cameraReplay in cameraReplaysInOrder)
                {
                    foreach (var cacheEntry in cameraReplay.Value)
                    {
                        var pos = cacheEntry.TimeStamp.Subtract(startTime);
                        // Example: with a 60 s span, an image 30 s after startTime gives xPos 0.5.
                        // If every timestamp is the same, diff is 0 and all lines sit at x 0.
                        double xPos = diff > 0 ? pos.TotalMilliseconds / diff : 0;
                        PathFigure pathFigure = new PathFigure();
                        // With three cameras, the second has yPos 1 and spans y 1/3 to 2/3. When
                        // no cameras match, the loop never runs, so pathCount 0 is never used as a
                        // divisor.
                        pathFigure.StartPoint = new Point(xPos, yPos / pathCount);
                        pathFigure.Segments.Add(new LineSegment { Point = new Point(xPos, (yPos + 1) / pathCount) });
        
                        figureCollection.Add(pathFigure); 
                    }
                    yPos++;                          
                }

                return new PathGeometry { Figures = figureCollection };
            }

            public static CancellationTokenSource Cts
            {
                // Created lazily and shared by every instance. Once cancelled it is not replaced,
                // so all later queued work is skipped.
                get { return cancellationSource ?? (cancellationSource = new CancellationTokenSource()); }
            }
            public void ApplicationExit()
            {
                // Passing false makes every cancellation callback run before any of their
                // exceptions are thrown together.
                Cts.Cancel(false);
            }

            private static Pair<string, string> CreatePair(string first, string second)
            {
                return new Pair<string, string>(first, second);
            }

            private static string GetValue(Pair<string, string> e)
            {
                return e.Second;
            }

            private static string JoinKeyValue(Pair<string, string> e)
            {
                // Joins First and Second through NodeControlBase.CombinePaths.
                return NodeControlBase.CombinePaths(e.First, e.Second, 60, 27);
            }
    }
}
