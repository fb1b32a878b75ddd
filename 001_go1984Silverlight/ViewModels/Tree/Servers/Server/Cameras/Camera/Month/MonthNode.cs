/*
 * Models one month of a camera in the tree. It owns DayNode children keyed by calendar date.
 * FindOrAddDay and SelectOrCreateChildTimeAsync create these children on demand, and ClearDays
 * removes them. Scenes are found through their day, which first builds all of its scene nodes. The
 * node also tracks one hovered scene, raises a Refresh event from DoRefresh, and lists the month's
 * dates for a bound control. A few static helpers act only when two keys XOR to a fixed value.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using weldavia.Core;
using go1984Silverlight.Dialogs;
using go1984Silverlight.UserControls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month
{
    public sealed class MonthNode : NodeParentNodeChildBase<CameraNode, MonthNode, DayNode>
    {
        /// <summary>
        /// Holder whose Stamp backs MonthDate, so reading or setting MonthDate goes through this
        /// object.
        /// </summary>
        private SceneImageInfo.TimestampHolder Container;

        public DateTime MonthDate
        {
            get
            {
                return Container.Stamp;
            }
            private set
            {
                Container.Stamp = value;
            }
        }

        public CameraNode CameraNode
        {
            get
            {
                return this.MasterParent;
            }
        }

        Scene _HoveredScene;

        public Scene HoveredScene
        {
            get
            {
                return _HoveredScene;
            }
            set
            {
                // The hover only changes when the value differs. The old scene is unhovered before
                // the new one is hovered, so at most one scene is hovered here. The change
                // notification is raised only on a real change.
                if (value != this.HoveredScene)
                {
                    if (this._HoveredScene != null)
                    {
                        _HoveredScene.Unhover();
                    }
                    this._HoveredScene = value;
                    if (value != null)
                    {
                        _HoveredScene.Hover();
                    }
                    NotifyPropertyChanged("HoveredScene");
                }
            }
        }

        public MonthNode()
            : base(false, false, false, false, false, false)
        { }

        public MonthNode(DateTime month)
            : this()
        {
            this.MonthDate = month;
            // The "MMM yy" format gives the culture's abbreviated month name and a two-digit year.
            // MonthDate keeps the full value passed in, not only its first day.
            Text = month.ToString("MMM yy");
            ImageSource = ImageResources.GetImage("Empty");
        }

        internal DayNode FindOrAddDay(DateTime date)
        {
            // Days match on the date part only, so two times on the same day share one DayNode and
            // no duplicate is added. A new day gets its MasterParent set before it joins Children.
            DayNode day = Children.Where(x => x.DayDate == date.Date).FirstOrDefault();
            if (day == null)
            {
                day = new DayNode(date.Date);
                day.MasterParent = this;
                Children.Add(day);
            }
            return day;
        }

        internal void ClearDays()
        {
            // Each day is cleared before the collection is emptied, so days release their own
            // content first.
            foreach (DayNode day in Children)
            {
                day.Clear();
            }
            Children.Clear();
        }
        public SceneNode AddToTree(Scene scene)
        {
            // Unlike FindOrAddDay, this never creates a day. It returns null when the scene's day
            // is absent. Otherwise every scene node of that day is built before this scene's node
            // is looked up.
            DayNode day = Children.Where(x => x.DayDate == scene.DayDate).FirstOrDefault();
            if (day == null)
            {
                return null;
            }
            else
            {
                day.AddAllScenesToTree();
            }
            return day.GetSceneNode(scene);
        }

        internal override void Reset()
        {
            // Clearing the hover first calls Unhover on the current scene before the base reset
            // runs.
            this.HoveredScene = null;
            base.Reset();
        }
        public delegate void RefreshHandler(object sender, RefreshEventArgs e);
        public event RefreshHandler Refresh = null;

        void RaiseRefresh(RefreshEventArgs e)
        {
            if (Refresh != null)
            {
                Refresh(this, e);
            }
        }

        public void DoRefresh()
        {
            this.RaiseRefresh(new RefreshEventArgs());
        }

        public sealed class RefreshEventArgs : EventArgs
        {
            public RefreshEventArgs() : base()
            {

            }

            internal sealed class SceneHolder
            {
                internal Day.Scene.Scene Scene;
            }

            internal sealed class SceneState
            {
                internal DateTime Date;
                internal int Index;
                internal bool InfosReceived;
                internal bool Finished;
                internal bool Accessed;
                internal Action NotifyInfoReceived;
                internal System.Collections.ObjectModel.ObservableCollection<Day.Scene.SceneImageInfo> ImageInfos;
            }

            [System.Security.SecuritySafeCritical]
            internal static string ReadBuildStamp(weldavia.SL.Core.Global global, int key1, int key2)
            {
                // Returns the build stamp only when key1 XOR key2 is 71, for example 64 and 7. Any
                // other pair gives null.
                return (key1 ^ key2) == 71 ? global.BuildStamp : null;
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static void StartTimer<T>(T timer, int key1, int key2) where T : DispatcherTimer
        {
            // The timer starts only when key1 XOR key2 is 28, for example 16 and 12. Otherwise the
            // call does nothing.
            if ((key1 ^ key2) == 28)
            {
                timer.Start();
            }
        }
        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Media.Color ChooseColor(char key1, int key2)
        {
            // The char is used by its code, so 'a' (97) with 62 gives 95 and selects
            // WindowFrameColor. Any other pair gives the default Color, whose channels are all
            // zero.
            return (key1 ^ key2) == 95 ? SystemColors.WindowFrameColor : default(System.Windows.Media.Color);
        }

        /// <summary>
        /// The days of the month (MonthControl's rows bind to them by index).
        /// </summary>
        public System.Collections.Generic.IList<DateTime> Month
        {
            get
            {
                // A new list is built on each get. It walks from the 1st until the month changes,
                // giving 28 to 31 entries, so index 0 is day 1.
                var days = new System.Collections.Generic.List<DateTime>();
                for (DateTime day = new DateTime(MonthDate.Year, MonthDate.Month, 1); day.Month == MonthDate.Month; day = day.AddDays(1))
                    days.Add(day);
                return days;
            }
        }

        /// <summary>
        /// Selects the day of the time in the tree, created when it is not there yet.
        /// </summary>
        internal System.Threading.Tasks.Task SelectOrCreateChildTimeAsync(DateTime time)
        {
            // The work runs synchronously. The returned task is already complete and carries the
            // DayNode as its result.
            DayNode day = FindOrAddDay(time);
            day.ExpandAndSelect();
            return System.Threading.Tasks.Task.FromResult(day);
        }
    }
}
