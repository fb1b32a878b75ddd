/*
 * Exposes PTZ, zoom and preset commands for one camera node, and finds, plays or adds that
 * camera's recorded scenes in the month/day/scene tree below it. Each command is created on first
 * read and then cached, either in the shared controlState or in a field of this node, so bindings
 * get the same instance every time. Every move command funnels into MovePtzAsync with one
 * PtzDirection value. Scene lookups walk the children in order: the month whose range contains the
 * scene date, then the day with that exact date, then the scene node. A counter in controlState
 * tracks how many users are currently accessing scenes.
 */
#pragma warning disable 1591

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using weldavia.SL.Core;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode>
    {
        /// <summary>
        /// Always enabled, because AlwaysAllow returns true; the label text comes from a decoded
        /// string.
        /// </summary>
        public NodeDelegateCommand PtzLeftDownCommand
        {
            get
            {
                if (controlState.PtzLeftDownCommand == null)
                    controlState.PtzLeftDownCommand = new NodeDelegateCommand(this, true,
                        OnPtzLeftDown,
                        AlwaysAllow,
                        ServersNode.DecodeString(2002152799, typeof(NodeParentNodeChildBase<,,>.AddFolderStateMachine), 0),
                        null);
                return controlState.PtzLeftDownCommand;
            }
        }

        private bool AlwaysAllow(object parameter)
        {
            return true;
        }
        private void OnPtzLeftDown(object parameter)
        {
            MovePtzAsync(PtzDirection.LeftDown);
        }



        /// <summary>
        /// Same pattern as the other moves, but its label comes from the localized string table and
        /// not from a decoded string.
        /// </summary>
        public NodeDelegateCommand PtzDownCommand
        {
            get
            {
                if (controlState.PtzDownCommand == null)
                    controlState.PtzDownCommand = new NodeDelegateCommand(this, true,
                        OnPtzDown,
                        CanPtzDown,
                        Pairs.LocalizedStrings.ResolveString(2, 1437369783, null),
                        null);
                return controlState.PtzDownCommand;
            }
        }

        private bool CanPtzDown(object parameter)
        {
            return true;
        }
        private void OnPtzDown(object parameter)
        {
            MovePtzAsync(PtzDirection.Down);
        }


        /// <summary>
        /// Cached in its own field and not in controlState, so it is not shared through that state
        /// object.
        /// </summary>
        public NodeDelegateCommand PtzRightDownCommand
        {
            get
            {
                if (ptzRightDownCommand == null)
                    ptzRightDownCommand = new NodeDelegateCommand(this, true,
                        OnPtzRightDown,
                        CanPtzRightDown,
                        ServersNode.DecodeString(2002152748, typeof(ScenePlayMode), 7),
                        null);
                return ptzRightDownCommand;
            }
        }

        private bool CanPtzRightDown(object parameter)
        {
            return true;
        }
        private void OnPtzRightDown(object parameter)
        {
            MovePtzAsync(PtzDirection.RightDown);
        }


        public NodeDelegateCommand PtzHomeCommand
        {
            get
            {
                if (controlState.PtzHomeCommand == null)
                    controlState.PtzHomeCommand = new NodeDelegateCommand(this, true,
                        OnPtzHome,
                        CanPtzHome,
                        go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(2, 0L, 2147297267),
                        null);
                return controlState.PtzHomeCommand;
            }
        }

        private bool CanPtzHome(object parameter)
        {
            return true;
        }
        private void OnPtzHome(object parameter)
        {
            MovePtzAsync(PtzDirection.Home);
        }



        /// <summary>
        /// Zoom in and zoom out are the only movement commands gated by a condition; both read
        /// CanZoom, so they enable and disable together.
        /// </summary>
        public NodeDelegateCommand ZoomInCommand
        {
            get
            {
                if (controlState.ZoomInCommand == null)
                    controlState.ZoomInCommand = new NodeDelegateCommand(this, true,
                        OnZoomIn,
                        CanZoomIn,
                        NodeDelegateCommand.DecodeString(7, null, null, 1542339215),
                        null);
                return controlState.ZoomInCommand;
            }
        }
        private bool CanZoomIn(object parameter)
        {
            return CanZoom;
        }
        private void OnZoomIn(object parameter)
        {
            MovePtzAsync(PtzDirection.ZoomIn);
        }

        public NodeDelegateCommand ZoomOutCommand
        {
            get
            {
                if (zoomOutCommand == null)
                    zoomOutCommand = new NodeDelegateCommand(this, true,
                        OnZoomOut,
                        CanZoomOut,
                        go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(3, 0L, 2147297227),
                        null);
                return zoomOutCommand;
            }
        }
        private bool CanZoomOut(object parameter)
        {
            return CanZoom;
        }
        private void OnZoomOut(object parameter)
        {
            MovePtzAsync(PtzDirection.ZoomOut);
        }

        /// <summary>
        /// Lock-free subscription: it reads the current delegate, builds a combined one, and
        /// publishes it with CompareExchange only if the field still holds what was read. If
        /// another thread changed the field in between, the loop retries with the newer value, so
        /// no concurrent subscription is lost.
        /// </summary>
        public event PtzCommandSentHandler PtzCommandSent
        {
            add
            {
                PtzCommandSentHandler current = ptzCommandSentHandler;
                PtzCommandSentHandler previous;
                do
                {
                    previous = current;
                    PtzCommandSentHandler combined = (PtzCommandSentHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref ptzCommandSentHandler, combined, previous);
                }
                while (current != previous);
            }
            // Mirrors add: Delegate.Remove on a snapshot, retried until the CompareExchange sees
            // an unchanged field.
            remove
            {
                PtzCommandSentHandler current = ptzCommandSentHandler;
                PtzCommandSentHandler previous;
                do
                {
                    previous = current;
                    PtzCommandSentHandler reduced = (PtzCommandSentHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref ptzCommandSentHandler, reduced, previous);
                }
                while (current != previous);
            }
        }
        /// <summary>
        /// Does nothing when there are no subscribers; otherwise passes this node as the sender.
        /// </summary>
        private void RaisePtzCommandSent(PtzCommandSentEventArgs e)
        {
            if (ptzCommandSentHandler != null)
                ptzCommandSentHandler(this, e);
        }

        /// <summary>
        /// Silently does nothing if the scene is null or if no month, day or scene node matches.
        /// The date part of StartTime picks both the month and the day.
        /// </summary>
        public void SelectScene(Scene scene)
        {
            if (scene is Scene)
            {
                var getMonthNode =
                    (from mn in this.Children
                     where mn.Month.Contains(scene.StartTime.Date)
                     select mn).FirstOrDefault();

                // Get the days from the month
                if (getMonthNode is MonthNode)
                {
                    var getDayNode =
                        (from dn in getMonthNode.Children
                         where dn.DayDate.Date == scene.StartTime.Date
                         select dn).FirstOrDefault();
                    if (getDayNode is DayNode)
                    {
                        // Fills the day with all of its scene nodes first, so GetSceneNode can
                        // find a scene that had not been added to the tree yet.
                        getDayNode.AddAllScenesToTree();
                        var getSceneNode = getDayNode.GetSceneNode(scene);
                        if (getSceneNode is SceneNode)
                        {
                            getSceneNode.Play();
                            // Restarts playback from position 0 after Play, so selecting a scene
                            // always begins at its start.
                            getSceneNode.Scene.GotoPosition(0, true);

                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the scene whose start is nearest to playTime, before or after it. Scenes must
        /// hold at least one entry, because index 0 is read before the loop. For example, with
        /// playTime 10:00 and starts at 9:50, 10:05 and 10:20, the gaps are 10, 5 and 20 minutes,
        /// so the 10:05 scene wins. Because the comparison is strict, a tie keeps the earlier entry
        /// in the list.
        /// </summary>
        public Scene GetBestScene(DateTime playTime)
        {
            Scene scene = Scenes[0];
            for (int i = 1; i < Scenes.Count; i++)
            {
                TimeSpan tsCurrent = Scenes[i].StartTime - playTime;
                if (Math.Abs(tsCurrent.TotalMilliseconds) < Math.Abs((scene.StartTime - playTime).TotalMilliseconds))
                    scene = Scenes[i];
            }
            return scene;
        }

        /// <summary>
        /// Each call must be balanced by one SceneUnAccess; SceneAccessed reports true while any
        /// call is still unbalanced.
        /// </summary>
        public void SceneAccess()
        {
            controlState.SceneAccessCount++;
        }
        /// <summary>
        /// Decrements before it checks, so an unbalanced call pushes the count below zero and then
        /// throws.
        /// </summary>
        public void SceneUnAccess()
        {
            controlState.SceneAccessCount--;
            if (controlState.SceneAccessCount < 0)
                throw new InvalidOperationException("Scene is not currently accessed. Check your design.");
        }

        public bool SceneAccessed
        {
            get
            {
                return controlState.SceneAccessCount > 0;
            }
        }

        /// <summary>
        /// A null Scenes list counts as having no scenes, so callers need no separate null check.
        /// </summary>
        public bool HasScenes
        {
            get
            {
                if (Scenes == null) return false;
                return (Scenes.Count > 0);
            }
        }

        /// <summary>
        /// Hands the scene to the month node whose range contains its date, which creates the day
        /// and scene nodes. Returns null when no month child covers that date.
        /// </summary>
        public SceneNode AddToTree(Scene scene)
        {
            // List All Camera Months
            var getMonthNode =
                (from mn in this.Children
                 where mn.Month.Contains(scene.StartTime.Date)
                 select mn).FirstOrDefault();

            if (getMonthNode is MonthNode)
                return getMonthNode.AddToTree(scene);

            return null;
        }

        public NodeDelegateCommand Preset1Command
        {
            get
            {
                if (preset1Command == null)
                    preset1Command = new NodeDelegateCommand(this, true,
                        ExecutePreset1,
                        CanExecutePreset1,
                        NodeDelegateCommand.DecodeString(8, null, null, 1542339254),
                        null);
                return preset1Command;
            }
        }

        /// <summary>
        /// The preset is available only when Preset1 holds a non-empty string.
        /// </summary>
        private bool CanExecutePreset1(object parameter)
        {
            return !string.IsNullOrEmpty(Preset1);
        }
        /// <summary>
        /// Starts a replay through ReplayFromAsync with a decoded string argument, not with the
        /// Preset1 value.
        /// </summary>
        private void ExecutePreset1(object parameter)
        {
            ReplayFromAsync(CamerasNodeControl.DecryptString(3708963, null, 7));
        }
    }
}
