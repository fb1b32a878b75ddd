/*
 * Represents one recorded scene as a node in the server, camera, month and day tree, and drives
 * playback of that scene when the node becomes active. ApplyPlayback hands the scene to the shared
 * PlayManager, seeks to its position time and preloads the frames of the neighbouring scenes.
 * ReleasePlayback clears the PlayManager's scene and unloads those frames. The neighbouring scenes
 * are found by position in the Scenes list three levels above the node. HandleSceneEndBehaviour
 * picks what happens once the play time passes the scene's end. The save commands write the
 * scene's AVI, fetched from the server, or its current image to a file the user picks.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using go1984Silverlight.ViewModels.NodeBase;
using weldavia.SL.Controls;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    public sealed class SceneNode : NodeParentNodeChildBase<DayNode, SceneNode, NodeBase.NodeBase>
    {
        #region Fields

        private DelegateCommand _saveAviCommand;
        private DelegateCommand _saveImageCommand;
        /// <summary>
        /// Set while an AVI download runs; CanGetAvi reads it to keep a second download from
        /// starting.
        /// </summary>
        private bool _isWorking;
        private ObservableCollection<MenuItem> _detailMenuItems;
        private Scene _scene;
        private NodeDelegateCommand _nextSceneCommand;
        private NodeDelegateCommand _previousSceneCommand;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Each save command is passed to AddToMenuItems twice, once with null and once with
        /// DetailMenuItems, so it appears in both places.
        /// </summary>
        public SceneNode() : base(false, false, false, false, false, false)
        {
            ImageSource = ImageResources.GetImage("scene_16.png");
            CanBeOverlapped = true;
            DetailMenuItems = new ObservableCollection<MenuItem>();
            AddToMenuItems(SaveAviCommand, null);
            AddToMenuItems(SaveAviCommand, DetailMenuItems);
            AddToMenuItems(SaveImageCommand, null);
            AddToMenuItems(SaveImageCommand, DetailMenuItems);
        }

        /// <summary>
        /// The scene must not be null, because its Time is read straight away for the node's text.
        /// </summary>
        public SceneNode(Scene scene) : this()
        {
            Scene = scene;
            Text = Scene.Time;
        }

        #endregion

        #region Public Properties

        public ObservableCollection<MenuItem> DetailMenuItems
        {
            get { return _detailMenuItems; }
            private set { _detailMenuItems = value; }
        }

        public CameraNode CameraNode
        {
            get { return MasterParent.CameraNode; }
        }

        public Scene Scene
        {
            get { return _scene; }
            private set { _scene = value; }
        }

        public NodeDelegateCommand NextSceneCommand
        {
            get
            {
                // Created on first read and cached, so the same command instance is returned each
                // time.
                return _nextSceneCommand ??
                       (_nextSceneCommand =
                           new NodeDelegateCommand(this, false, SelectNextScene, CanSelectNextScene, "next_24.png", null));
            }
        }

        private bool CanSelectNextScene(object parameter)
        {
            return MasterParent.CanSelectNext;
        }

        private void SelectNextScene(object parameter)
        {
            CameraNode.SelectScene(NextScene);
        }

        public NodeDelegateCommand PreviousSceneCommand
        {
            get
            {
                return _previousSceneCommand ??
                       (_previousSceneCommand =
                           new NodeDelegateCommand(this, false, SelectPreviousScene, CanSelectPreviousScene, "previous_24.png", null));
            }
        }

        private bool CanSelectPreviousScene(object parameter)
        {
            return MasterParent.CanSelectPrevious;
        }

        private void SelectPreviousScene(object parameter)
        {
            CameraNode.SelectScene(PreviousScene);
        }

        public Scene PreviousScene
        {
            get
            {
                // Uses the list's order: the previous scene is the entry after this one and the
                // next scene is the entry before it. With three scenes and this one at index 1,
                // PreviousScene is index 2 and NextScene is index 0.
                var index = MasterParent.MasterParent.MasterParent.Scenes.IndexOf(Scene);
                // For the last entry the condition fails and null is returned, so the callers
                // check for null.
                if (index < MasterParent.MasterParent.MasterParent.Scenes.Count() - 1)
                {
                    return MasterParent.MasterParent.MasterParent.Scenes[index + 1];
                }
                return null;
            }
        }

        public Scene NextScene
        {
            get
            {
                var index = MasterParent.MasterParent.MasterParent.Scenes.IndexOf(Scene);
                // For the first entry there is nothing before it, so the result is null.
                if (index > 0)
                {
                    return MasterParent.MasterParent.MasterParent.Scenes[index - 1];
                }
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every scene is added to the tree before the base call and selection, so the neighbours
        /// exist as siblings. The PlayManager gets the scene before GotoPlayTime seeks it to the
        /// scene's position time.
        /// </summary>
        internal override void ApplyPlayback()
        {
            MasterParent.AddAllScenesToTree();
            base.ApplyPlayback();
            Scene.SelectScene();
            this.UpdateDelegateCommands(null);
            Model.Root.PlayManager.Scene = Scene;
            Model.Root.PlayManager.GotoPlayTime(Scene.GetPositionTime());
            Scene.CheckForStartPosition();
            // Frames of both neighbours are loaded ahead of time so that switching scenes at the
            // end of this one can start quickly.
            if (PreviousScene != null)
                PreviousScene.LoadFrames();
            if (NextScene != null)
                NextScene.LoadFrames();
        }

        /// <summary>
        /// Selects the node in the tree: its detail shows and plays the scene.
        /// </summary>
        internal void Play()
        {
            ExpandAndSelect();
        }

        internal override void ReleasePlayback()
        {
            // Undoes ApplyPlayback: the PlayManager loses the scene, and this scene's frames and
            // both neighbours' frames are unloaded.
            base.ReleasePlayback();
            Model.Root.PlayManager.Scene = null;
            Scene.UnloadFrames();
            if (PreviousScene != null)
                PreviousScene.UnloadFrames();
            if (NextScene != null)
                NextScene.UnloadFrames();
        }

        public void HandleSceneEndBehaviour(DateTime playTime)
        {
            // The comparison is strict. With a start of 10:00:00 and a duration of 30 seconds, a
            // play time of exactly 10:00:30 does nothing and any later time triggers the end
            // behaviour.
            var endTime = Scene.StartTime + Scene.Duration;
            var doEnd = playTime > endTime;
            if (!doEnd)
                return;
            switch (App.Model.Root.SceneEndBehaviour)
            {
                case SceneEndBehaviour.Repeat:
                    Scene.GotoPosition(0, true);
                    break;
                case SceneEndBehaviour.NextScene:
                    var nextScene = NextScene;
                    if (nextScene != null)
                    {
                        // The neighbour is only selected once the requested position has arrived.
                        // Until then this call does nothing, and a later call with a time still
                        // past the end tries again.
                        nextScene.GotoPosition(0, false);
                        var positionReceived = nextScene.RequestedPositionIsReceived;
                        if (positionReceived)
                        {
                            CameraNode.SelectScene(nextScene);
                        }
                    }
                    break;
                case SceneEndBehaviour.PreviousScene:
                    var previousScene = PreviousScene;
                    if (previousScene != null)
                    {
                        previousScene.GotoPosition(0, false);
                        var positionReceived = previousScene.RequestedPositionIsReceived;
                        if (positionReceived)
                        {
                            CameraNode.SelectScene(previousScene);
                        }
                    }
                    break;
                case SceneEndBehaviour.Stop:
                    return;
                default:
                    // Any value the switch does not handle throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public DelegateCommand SaveAviCommand
        {
            get { return _saveAviCommand ?? (_saveAviCommand = new DelegateCommand(GetAvi, CanGetAvi, null, "save_avi_24.png")); }
        }

        private bool CanGetAvi(object parameter)
        {
            return !IsWorking;
        }

        private async void GetAvi(object parameter)
        {
            // The flag is set and the commands are refreshed before the dialog opens, so the save
            // button stays disabled for the whole download.
            IsWorking = true;
            try
            {
                this.UpdateDelegateCommands(null);
                var dialog = new SaveFileDialog
                {
                    Filter = "AVI|*.avi",
                    DefaultFileName = CameraNode.Text + " " + Scene.StampString + ".avi"
                };
                if (dialog.ShowDialog() == true)
                {
                    using (var saveStream = dialog.OpenFile())
                    {
                        // The camera's text and the scene file go into the query string without
                        // escaping.
                        var path =
                            CameraNode.Server.BuildUrl(
                                "/scene.aspx?s=requestavi&cam=" + CameraNode.Text + "&file=" + Scene.SceneFile);
                        // The server response is copied into the chosen file, and both streams are
                        // disposed when the copy finishes.
                        using (var requestStream = await RequestStreamAsync(path, null, null))
                        {
                            await requestStream.CopyToAsync(saveStream);
                        }
                    }
                }
            }
            finally
            {
                // Runs on success, on a cancelled dialog and on an exception, so the command is
                // always enabled again.
                IsWorking = false;
                this.UpdateDelegateCommands(null);
            }
        }

        private bool IsWorking
        {
            get { return _isWorking; }
            set { _isWorking = value; }
        }

        public DelegateCommand SaveImageCommand
        {
            get { return _saveImageCommand ?? (_saveImageCommand = new DelegateCommand(GetImage, CanGetImage, "photo_24.png", null)); }
        }

        private bool CanGetImage(object parameter)
        {
            return true;
        }

        private async void GetImage(object parameter)
        {
            // Stays empty on success or a cancelled dialog. It carries the exception text out of
            // the catch so the message box is awaited after it.
            var error = string.Empty;
            try
            {
                var dialog = new SaveFileDialog
                {
                    Filter = "JPEG|*.jpg",
                    DefaultFileName = CameraNode.Text + " " + Scene.StampString + " " + Scene.Stamp + ".jpg"
                };
                if (dialog.ShowDialog() == true)
                {
                    using (var saveStream = dialog.OpenFile())
                    {
                        await Scene.SaveCurrentPositionAsync(saveStream);
                        // Returns straight after saving, so no message box follows a successful
                        // save.
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                error = "Fehler: " + e.Message;
            }
            if (!string.IsNullOrEmpty(error))
                await Model.ShowMessageBoxAsync("Fehler", error, null);
        }

        #endregion

        [System.Security.SecuritySafeCritical]
        internal static string GetOSPlatform(Global global, int key1, int key2)
        {
            // The platform is returned only when the two keys XOR to 55, for example 50 and 5. Any
            // other pair gives null.
            return (key1 ^ key2) == 55 ? global.OSPlatform : null;
        }
        [System.Security.SecuritySafeCritical]
        internal static bool StartsWithText(string text, string prefix, int key1, int key2)
        {
            // The prefix is only tested when the keys XOR to 44, for example 40 and 4. Any other
            // pair gives false without looking at the text.
            return (key1 ^ key2) == 44 ? text.StartsWith(prefix) : false;
        }
        [System.Security.SecuritySafeCritical]
        internal static DelegateCommand GetUnselectAllCommand(AdornableContainer container)
        {
            return container.UnselectAllCommand;
        }
    }
}
