/*
 * Describes one image slot of a scene: its position, timestamp and duration, plus a selection
 * flag, a load state and an optional image stream. A new slot starts as Missing. Each real change
 * of State raises a property notification and then calls the owning scene's
 * NotifyImageInfosModified callback, if one is set. Shred disposes a received stream and sets the
 * slot back to Missing, so it also triggers that callback.
 */
using System;
using System.IO;
using weldavia.Core;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    public sealed class SceneImageInfo : NotifiableObject, weldavia.SL.Core.IShredable
    {
        public SceneImageInfo(Scene scene, int position, DateTime timestamp, int duration)
        {
            Scene = scene;
            Position = position;
            Timestamp = timestamp;
            Duration = duration;
            State = PositionState.Missing;
        }

        public int Position { get; private set; }

        public DateTime Timestamp { get; private set; }

        public Int32 Duration { get; private set; }

        private bool selected;

        public bool Selected
        {
            // The getter is private, so only this class can read the flag. The setter is public.
            private get { return selected; }
            set
            {
                // Setting the current value again returns early, so no notification is raised.
                if (value == Selected) return;
                selected = value;
                NotifyPropertyChanged("Selected");
            }
        }

        private PositionState state;

        public PositionState State
        {
            get { return state; }
            set
            {
                if (value == State) return;
                state = value;
                NotifyPropertyChanged("State");
                // This runs only after a real change, and only when the scene has the callback
                // set.
                if (this.Scene.NotifyImageInfosModified != null) this.Scene.NotifyImageInfosModified();
            }
        }

        public Stream Stream { get; set; }

        private Scene Scene { get; set; }

        public void Shred()
        {
            // Shred only acts when the state is Received and a stream is present. In every other
            // case the slot is left as it is.
            if (State == PositionState.Received && Stream != null)
            {
                Stream.Dispose();
                Stream = null;
                State = PositionState.Missing;
            }
        }

        internal struct TimestampHolder
        {
            internal DateTime Stamp;
        }

        internal sealed class ColorSettingsHolder
        {
            internal weldavia.SL.Controls.RemanentProperty<weldavia.SL.Core.WpfColorsEnum> ColorSetting;
        }

        /// <summary>
        /// Returns the ticks of time only when key1 XOR key2 equals 103, and 0 otherwise. Example:
        /// 100 ^ 3 = 103, so those keys give time.Ticks. time is passed by reference but is not
        /// changed.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static long ComputeTicksKey(ref DateTime time, int key1, int key2)
        {
            return (key1 ^ key2) == 103 ? time.Ticks : 0L;
        }
    }
}
