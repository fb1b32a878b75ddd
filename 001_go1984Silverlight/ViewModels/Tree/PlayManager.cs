/*
 * Drives time-based playback of the selected scene from a 50 ms DispatcherTimer. On each tick
 * while Playing, the wall-clock time since LastTime is scaled by the root's ScenePlayMode and
 * added to PlayTime. The PlayTime setter then moves the Scene to that time, or hands the scene's
 * end to the selected SceneNode. LastTime is shared by the tick, Active and GotoPlayTime, and each
 * of them resets it so that time spent idle or seeking is not replayed as a jump.
 */
using System;
using System.Windows.Threading;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.Core;
using weldavia.SL.Controls;
using weldavia.SL.Core;
namespace go1984Silverlight.ViewModels.Tree
{
    public sealed class PlayManager: NotifiableObject
    {
        // fields
        private DispatcherTimer                                     _dispatcherTimer;
        #region mScene
        private Scene                                               mScene;
        #endregion
        #region mLastTime
        /// <summary>
        /// Wall-clock time of the last tick or reset; the next tick measures elapsed real time from
        /// here.
        /// </summary>
        private DateTime                                            mLastTime;
        #endregion
        
        #region mActive
        private bool                                                mActive;
        #endregion
        #region mPlaying
        private bool                                                mPlaying;
        #endregion
        
        #region mPlayTime
        /// <summary>
        /// Position in recorded time that playback has reached; it is distinct from the wall clock.
        /// </summary>
        private DateTime                                            mPlayTime;
        #endregion
        
        
        
        // behavior
        public PlayManager()
        {
            // This goes through the setter, so if App.Model.Root is still null the value is not
            // stored and both PlayTime and LastTime stay at DateTime.MinValue.
            PlayTime                                                = DateTime.Now;
            LastTime                                                = PlayTime;

            // The timer keeps firing whether or not Playing is set, so LastTime is refreshed on
            // every tick.
            DispatcherTimer                                         = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            _dispatcherTimer.Tick                                      += DispatcherTimer_Tick;
            _dispatcherTimer.Start();
        }
        
        public Scene                                                Scene
        {
            get { return mScene; }
            set { mScene = value; }
        }
        private DateTime                                            PlayTime
        {
            get { return mPlayTime; }
            set
            {
                // A tick with zero elapsed time gives an unchanged value and does nothing here.
                if ( mPlayTime == value ) return;

                if ( App.Model.Root == null ) return;

                mPlayTime                                           = value;

                // The new time is kept, but the scene is not moved; resetting LastTime stops the
                // paused period from being counted later.
                if ( !Playing || Scene == null )
                {
                    LastTime                                        = DateTime.Now;
                    return;
                }

                // A scene at its start position only moves to the first position on this tick, and
                // the time-based seek begins on the next tick.
                if ( Scene.IsStartPosition() )
                {
                    Scene.GotoFirstPosition();
                    return;
                }

                // Every mode ignores the time value and steps one position per tick, so the
                // playback speed follows the timer rate and not the recording.
                if ( App.Model.Root.ScenePlayMode == ScenePlayMode.Every )
                {
                    if ( !Scene.IsEndPosition )
                    {
                        // Once the last position is reached, end handling is passed to the
                        // selected SceneNode with the current PlayTime.
                        Scene.GotoNextPosition( true , true );
                        return;
                    }

                    var sceneNode                                   = App.Model.Root.SelectedNode as SceneNode;
                    if ( sceneNode != null )
                        sceneNode.HandleSceneEndBehaviour( PlayTime );
                    return;
                }

                // In the other modes the scene seeks straight to PlayTime while its recording
                // covers that time.
                if ( Scene.HasTime( PlayTime ) )
                {
                    Scene.GotoPosition( PlayTime , true );
                    return;
                }

                // PlayTime lies outside the scene, so the scene is moved to its end. The end
                // behaviour only runs once that requested position has been received, so a later
                // tick can trigger it.
                Scene.GotoEndPosition( false );

                if ( Scene.RequestedPositionIsReceived )
                {
                    var endNode                                     = App.Model.Root.SelectedNode as SceneNode;
                    if ( endNode != null )
                        endNode.HandleSceneEndBehaviour( PlayTime );
                }
            }
        }
        private DateTime                                            LastTime
        {
            get { return mLastTime; }
            set { mLastTime = value; }
        }
        private DispatcherTimer                                     DispatcherTimer
        {
            get { return _dispatcherTimer; }
            set { _dispatcherTimer = value; }
        }
        public bool                                                 Playing
        {
            get { return mPlaying; }
            set
            {
                if ( value != Playing )
                {
                    mPlaying                                        = value;

                    if ( value )
                    {
                        // On starting, this checks the scene of the selected SceneNode, not the
                        // Scene property. A scene at its start is moved to position 0.
                        var sceneNode                               = App.Model.Root.SelectedNode as SceneNode;
                        if ( sceneNode != null )
                        if ( sceneNode                              .Scene.IsStartPosition() )
                             sceneNode                              .Scene.GotoPosition( 0 , true );
                    }

                    NotifyPropertyChanged          ( nameof         (       Playing                                          ));
                }
            }
        }
        public bool                                                 Active
        {
            get { return mActive; }
            set
            {
                if ( mActive == value ) return;

                mActive                                             = value;
                
                // Restarts elapsed-time measurement from now whenever the active state flips.
                LastTime                                            = DateTime.Now;
            }
        }

        
        // methods
        private void DispatcherTimer_Tick(object sender, EventArgs e )
        {
            var now                                                 = DateTime.Now;

            if ( Playing )
            {
                // Example: a tick 50 ms after LastTime gives 50 ms; Slow4 turns that into 12.5 ms
                // of PlayTime, and Fast2 into 100 ms.
                var delta                                           = now - LastTime ;
                var interval                                        = delta.TotalMilliseconds;
                switch ( App.Model.Root.ScenePlayMode )
                {
                    case ScenePlayMode.Realtime : interval          *= 1; break;
                    case ScenePlayMode.Slow4 :    interval          /= 4; break;
                    case ScenePlayMode.Slow2 :    interval          /= 2; break;
                    case ScenePlayMode.Fast2 :    interval          *= 2; break;
                    case ScenePlayMode.Fast4 :    interval          *= 4; break;
                    // Every leaves the interval as measured; the PlayTime setter ignores the value
                    // in this mode anyway.
                    case ScenePlayMode.Every :                        break;
                    // Any other mode value throws from inside the timer's Tick handler.
                    default : throw new ArgumentOutOfRangeException ();
                }
                PlayTime                                            = PlayTime + TimeSpan .FromMilliseconds( interval );
            }

            // Updated on every tick, including while paused, so that resuming playback does not
            // add the paused span.
            LastTime                                                = now;
        }

        public void GotoPlayTime(DateTime playTime )
        {
            // LastTime is reset before the seek so that the next tick adds only the time after
            // this call. The setter then moves the scene at once when Playing.
            LastTime                                                = DateTime.Now;
            PlayTime                                                = playTime;
        }

        internal static string DecodeString(int key1, int id, long key2)
        {
            // Looks up an entry in StringTable under this method's name, using id XOR key1 as the
            // index.
            return weldavia.SL.Core.Internal.StringTable.Lookup("PlayManager.DecodeString", id ^ key1);
        }

        /// <summary>
        /// Holds remanent view properties, timers, commands, a background image and zoom state as
        /// plain internal fields with no behaviour of its own.
        /// </summary>
        internal sealed class ViewState
        {
            internal weldavia.SL.Controls.RemanentProperty<bool> BackgroundVisibleProperty, ReplayAutoZoomProperty, AutoZoomProperty, AllowReplayModeProperty, ClientPtzVisibleProperty, AutoReplayModeProperty, ShowOnStartupProperty;
            internal weldavia.SL.Controls.RemanentProperty<string> TitleProperty;
            internal weldavia.SL.Controls.RemanentProperty<double> ReplayControlHeightProperty, WidthProperty;
            internal System.Windows.Threading.DispatcherTimer ReplayTimer, playbackTimer, viewUpdateTimer;
            internal bool IsUploading, ReplayMode, replayModeFromAutomatic;
            internal DateTime LastReplayTime, startTime;
            internal NodeBase.NodeDelegateCommand ReplaySlowerCommand;
            internal weldavia.SL.Core.DelegateCommand AddControlCommand;
            internal System.Windows.Media.Imaging.BitmapImage BackgroundImage;
            internal string SelectedViewControl, livereplaytxt;
            internal weldavia.SL.Controls.ZoomAnimator ZoomAnimation;
            internal weldavia.SL.Controls.AdornableContainer adornableContainer;
            internal System.Windows.Rect zoomRect;
        }

        [System.Security.SecuritySafeCritical]
        internal static int GetStringLength(string value, int key1, char key2)
        {
            // Returns the string's length only when key1 XOR key2 equals 61, and returns 0
            // otherwise.
            return (key1 ^ key2) == 61 ? value.Length : 0;
        }
        [System.Security.SecuritySafeCritical]
        internal static TimeSpan ToTimeSpan(double milliseconds, char key1, char key2)
        {
            // Converts milliseconds to a TimeSpan only when key1 XOR key2 equals 36. Otherwise it
            // returns the default, a zero TimeSpan.
            return (key1 ^ key2) == 36 ? TimeSpan.FromMilliseconds(milliseconds) : default(TimeSpan);
        }
    }
}
