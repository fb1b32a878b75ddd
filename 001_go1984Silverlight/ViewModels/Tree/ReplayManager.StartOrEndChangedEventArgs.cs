/*
 * Carries the start and end times of a replay range as event data for ReplayManager, keeping the
 * start inside a SceneImageInfo.TimestampHolder and the end in a plain DateTime field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using weldavia.Core;

using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class ReplayManager : NotifiableObject
    {
        public partial class StartOrEndChangedEventArgs : EventArgs
        {
            SceneImageInfo.TimestampHolder startTime;
            /// <summary>
            /// Reads and writes pass straight through to the holder's Stamp.
            /// </summary>
            public DateTime StartTime { get { return startTime.Stamp; } set { startTime.Stamp = value; } }
            DateTime endTime;
            public DateTime EndTime { get { return endTime; } set { endTime = value; } }

            public StartOrEndChangedEventArgs(DateTime startTime, DateTime endTime)
            {
                // Assigns through the properties, so the start value is stored in the holder's
                // Stamp.
                this.StartTime = startTime;
                this.EndTime = endTime;
            }
        }
    }
}
