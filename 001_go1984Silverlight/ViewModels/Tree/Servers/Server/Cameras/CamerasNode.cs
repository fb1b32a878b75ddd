/*
 * Groups a server's camera nodes in the tree and arranges the active ones as a grid. A stored
 * column count, held at 1 or more, drives a derived row count. That row count is recomputed
 * whenever the column count or the child collection changes, and either change refreshes the
 * node's commands. Add and remove commands step the column count, and a check property stores the
 * dimm flag. A dispatcher timer started in the constructor keeps cycling a shared column offset
 * over the children. A few static helpers wrap single TimeSpan, TreeView and
 * CancellationTokenSource calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.Xml.Linq;
using go1984Silverlight.Dialogs;
using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using System.Linq;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras
{
    public sealed class
        CamerasNode : NodeParentNodeChildBase
            <ServerNode, CamerasNode, CameraNode>
    {
        private RemanentProperty<int> _columnCountRP;
        private int _rowCount;
        private CheckProperty _dimm;
        private NodeDelegateCommand _columnAdd;
        private NodeDelegateCommand _columnDelete;
        private DispatcherTimer _dispatcherTimerMatrix;
        private ViewsDetail.IndexHolder _columnOffset;

        public CamerasNode()
            : base(false, false, false, true, false, false)
        {
            // The offset lives in a holder object rather than a plain int, so ColumnOffset reads
            // and writes go through that object.
            _columnOffset = new ViewsDetail.IndexHolder();
            CanBeOverlapped = true;
            // The timer starts here and is never stopped in this class, so the tick handler runs
            // for the node's whole lifetime, even while it has no children.
            DispatcherTimerMatrix = new DispatcherTimer();
            DispatcherTimerMatrix.Tick += _dispatcherTimerMatrix_Tick;
            DispatcherTimerMatrix.Interval =
                PlayManager.ToTimeSpan(100d, '\u01C6', '\u01E2');
            DispatcherTimerMatrix.Start();
            Text = ServerNodeControl.DecodeString(3, 1, 4, 1706828927);
            ImageSource = global::ImageResources.GetImageSource(
                ServersNode.DecodeString(2002153109, typeof(CamerasNode), 6));
            // Subscribing here means every add or remove of a camera recomputes RowCount and tells
            // the root model to refresh its cameras.
            Children.CollectionChanged += ChildrenCollectionChanged;
        }

        public override string Id
        {
            get
            {
                // The Id is derived on each read from the enclosing folder node's Id plus a fixed
                // segment, so it changes whenever the folder's Id changes.
                return NodeControlBase.CombinePaths<string, string>(
                    ResolveFolderNode().Id,
                    CameraSelectorUserControl.DecodeString(8, 15L, 2147296196),
                    795, 829);
            }
            protected internal set
            {
                // The setter never stores the value; it only throws InvalidOperationException when
                // the check on the new value against the current Id returns true.
                if (EventNode.CheckStringSuffix<string, string>(value, Id,
                    483, 484))
                    throw new InvalidOperationException(
                        CameraSelectorUserControl.DecodeString(3, 10L,
                            2147296196)
                        + MonthNodeControl.ResolveType<object>(this, 13, 35));
            }
        }

        public override void LoadFrom(XElement element)
        {
            Home.ReleaseLock<object>(this, 225, 161);
            base.LoadFrom(element);
        }

        public RemanentProperty<int> ColumnCountRemanentProperty
        {
            get
            {
                if (_columnCountRP == null)
                {
                    // Created lazily on first access, so ColumnCount, the commands and
                    // UpdateRowCount all share this single instance.
                    _columnCountRP =
                        new RemanentProperty<int>(this,
                            go1984Silverlight.Properties.ResourcesLanguage.
                                Cameras_ColumnCountKey, 0, true, 0, false,
                            (o, n) =>
                            {
                                // Coercion clamps any requested value to at least 1, so setting 0
                                // or -3 yields 1.
                                return Math.Max(1, n);
                            },
                            (o, n) =>
                            {
                                // After each change the row count is recomputed and the node's
                                // commands are refreshed, so ColumnDeleteCommand's can-execute
                                // state follows the new count.
                                UpdateRowCount();
                                ViewsNode.UpdateCommands<object, object>(
                                    this, null, '\u02FF', 750);
                            }, true);
                }
                return _columnCountRP;
            }
        }

        public int ColumnCount
        {
            get { return ColumnCountRemanentProperty.Value; }
            set { ColumnCountRemanentProperty.Value = value; }
        }

        public int RowCount
        {
            get { return _rowCount; }
            private set
            {
                // Returning early on an unchanged value avoids redundant command updates and
                // property-change notifications.
                if (value == RowCount) return;
                _rowCount = value;
                ViewsNode.UpdateCommands<object, object>(this, null,
                    '\u0160', 369);
                NotifyPropertyChanged("RowCount");
            }
        }

        public CheckProperty DimmModeCheckProperty
        {
            get
            {
                // Null-coalescing assignment creates the check property once and reuses it on
                // later reads.
                _ = _dimm
                    ?? (_dimm = new CheckProperty(this,
                        go1984Silverlight.Properties.ResourcesLanguage.
                            Cameras_DimmKey, false, "", "", true, 0, false));
                return _dimm;
            }
        }

        public bool DimmMode
        {
            get { return DimmModeCheckProperty.Value; }
            set { DimmModeCheckProperty.Value = value; }
        }

        public NodeDelegateCommand ColumnAddCommand
        {
            get
            {
                // Adding a column has no upper limit here; the new value still goes through the
                // property's coercion.
                return _columnAdd ?? (_columnAdd = new NodeDelegateCommand(
                  this, false, o => ColumnCount = ColumnCount + 1, o => true,
                  Properties.
                      ResourcesLanguage.Cameras_ColumnCountIncreaseKey,
                  Properties.
                      ResourcesLanguage.
                      Cameras_ColumnCountIncreaseKey));
            }
        }

        public NodeDelegateCommand ColumnDeleteCommand
        {
            get
            {
                // Can-execute is only true above 1, so this command cannot lower the count below
                // one column.
                return _columnDelete
                    ?? (_columnDelete = new NodeDelegateCommand(
                        this, false, o => ColumnCount = ColumnCount - 1,
                        o => ColumnCount > 1,
                        go1984Silverlight.Properties.
                            ResourcesLanguage.Cameras_ColumnCountDecreaseKey,
                        go1984Silverlight.Properties.ResourcesLanguage.
                            Cameras_ColumnCountDecreaseKey));
            }
        }

        public
            IEnumerable<CameraNode>
            CamerasByWebIndex
        {
            get
            {
                // Only active cameras are included, ordered by WebIndex, so inactive children take
                // no grid cell.
                return
                    Children.Where(c => c.Active).
                        OrderBy(c => c.WebIndex);
            }
        }

        public override IEnumerable<NodeBase
            .NodeBase> ChildrenAndFolders
        {
            get
            {
                // Unlike CamerasByWebIndex, this list includes inactive cameras as well: all
                // children sorted by WebIndex come first, then the folders in their existing
                // order.
                return
                    Children.OrderBy(c => c.WebIndex).Select(
                        c => (NodeBase.NodeBase) c).Concat(
                            Folders.Select(c => c as NodeBase.NodeBase));
            }
        }

        private void UpdateRowCount()
        {
            // This branch guards the divisions below against a zero column count.
            if (ColumnCount == 0)
            {
                RowCount = 0;
            }
            else
            {
                // Rows are the ceiling of active cameras over columns: with 7 active cameras and 3
                // columns, 7 / 3 gives 2, and the remainder 1 adds a row, giving 3.
                int cnt =
                    CamerasByWebIndex.Count();
                RowCount = cnt / ColumnCount;
                if (cnt % ColumnCount != 0)
                    RowCount += 1;
            }
        }

        void ChildrenCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateRowCount();
            // CamerasByWebIndex is computed on each read, so listeners are told it changed
            // explicitly here.
            NotifyPropertyChanged("CamerasByWebIndex");
            Model.Root.RefreshCameras();
        }

        private int ColumnOffset
        {
            get { return _columnOffset.Index; }
            set { _columnOffset.Index = value; }
        }

        private DispatcherTimer
            DispatcherTimerMatrix
        {
            get
            {
                return _dispatcherTimerMatrix;
            }
            set
            {
                _dispatcherTimerMatrix = value;
            }
        }

        private void _dispatcherTimerMatrix_Tick(object sender, EventArgs e)
        {
            // With no children the offset is left unchanged.
            if (Children.Count == 0)
            {
                return;
            }
            // The offset wraps to 0 once it reaches the child count and is then incremented, so it
            // stays between 1 and Count. With 3 children it goes 1, 2, 3, 1, …
            if (! (ColumnOffset < Children.Count))
                ColumnOffset = 0;

            ColumnOffset
                += 1;
        }

        internal static double ToSecondsValue(ref TimeSpan span, char seed1,
            char seed2)
        {
            // Only the span's total seconds are returned; the span is not modified.
            return span.TotalSeconds;
        }

        internal static void ExpandAllNodes<T0>(T0 tree, char seed1,
            char seed2) where T0 : System.Windows.Controls.TreeView
        {
            // Expands every item of the given tree view via the toolkit's TreeView extension.
            System.Windows.Controls.TreeViewExtensions.ExpandAll(tree);
        }

        internal static void CancelSource<T0>(T0 source, char seed1,
            int seed2) where T0 : System.Threading.CancellationTokenSource
        {
            // Signals cancellation to every token issued by this source.
            source.Cancel();
        }

        /// <summary>
        /// The path of the configuration request (followed by the ticks) that the server gets when
        /// it is disconnected.
        /// </summary>
        internal static string cameras
        {
            get { return ServerNodeControl.DecodeString(2, 0, 17, 1706829273); }
        }

        /// <summary>
        /// True while the server's connection is being set up, taken down or set up again: the
        /// camera list is reset then.
        /// </summary>
        internal bool GetIsResetting()
        {
            // A node with no parent server is never treated as resetting.
            if (MasterParent == null)
                return false;
            var state = MasterParent.ConnectionState;
            return state == ConnectionState.Connecting
                || state == ConnectionState.Disconnecting
                || state == ConnectionState.Reconnecting;
        }

        /// <summary>
        /// True while the live stream delivers the images of some camera.
        /// </summary>
        public bool IsPlayable
        {
            get { return Children.Any(c => c.IsStreaming()); }
        }

        public int IndexOf(CameraNode camera)
        {
            return Children.IndexOf(camera);
        }

        /// <summary>
        /// Refreshes a camera on its own: loads its last image.
        /// </summary>
        internal async System.Threading.Tasks.Task RefreshCameraAsync(CameraNode camera)
        {
            // Failures while loading the image are caught and logged at warning level with the
            // camera's own logger, so callers awaiting this task never see the exception.
            try
            {
                await camera.LoadImageAsync();
            }
            catch (Exception e)
            {
                camera.Log(LogLevel.Warn, "RefreshCameraAsync: " + e.Message, null);
            }
        }
    }
}
