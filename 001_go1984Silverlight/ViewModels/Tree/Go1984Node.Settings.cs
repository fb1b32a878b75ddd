/*
 * Holds the tree node's user settings: a user name plus width, pin, scene and dim values, each
 * backed by a RemanentProperty<T> that is created on first use and that the matching plain
 * property reads and writes through. Several of these backing objects are stored on the shared
 * commands object rather than in this node's own fields, so any code in the class that reads
 * commands sees the same instances. Overlapped combines TreePinned with the selected node's
 * CanBeOverlapped flag, and a change to TreePinned raises a property-change notification through a
 * callback. Two commands apply a theme taken from Model.GetTheme() with a relative resource Uri,
 * and the Exit event keeps its handler list with compare-and-swap updates that need no lock.
 */
namespace go1984Silverlight.ViewModels.Tree
{
    using System;
    using System.Threading;
    using System.Windows.Controls.Theming;
    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Servers;
    using go1984Silverlight.ViewModels.Tree.Servers.Server;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
    using go1984Silverlight.ViewModels.Tree.Views;
    using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
    using weldavia.SL.Controls;

    /// <summary>Node of tree</summary>
    /// <preliminary>yes</preliminary>
    public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase>
    {
        /// <summary>User name</summary>
        /// <preliminary>yes</preliminary>
        public string Username
        {
            [global::System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return this.username;
            }
            [global::System.Diagnostics.DebuggerStepThrough()]
            set
            {
                // Compares against the getter, which returns the field, so assigning the same
                // string does nothing: no store, no mirror to the info object, and no change
                // notification.
                if (value != this.Username)
                {
                    this.username = value;
                    // The info object is only updated when GetUsernameInfo returns one; on null
                    // only the field changes. The call is made again for the write, so both calls
                    // must return the same object for the mirror to land where it was checked.
                    if (this.GetUsernameInfo() != null)
                    {
                        this.GetUsernameInfo().Value = value;
                    }
                    // Raised after both the field and the info object hold the new value, so a
                    // listener that reads either one sees the update.
                    base.NotifyPropertyChanged(PlayManager.DecodeString(6, 464567047, 12L));
                }
            }
        }

        /// <summary>Overlapped</summary>
        /// <preliminary>yes</preliminary>
        public bool Overlapped
        {
            get
            {
                // With nothing selected, the tree overlaps whenever it is unpinned: TreePinned
                // false gives true, TreePinned true gives false.
                if (this.SelectedNode == null)
                {
                    return !this.TreePinned;
                }
                // With a selection and an unpinned tree, the selected node decides; for example
                // TreePinned false with CanBeOverlapped false gives false.
                if (!this.TreePinned)
                {
                    return this.SelectedNode.CanBeOverlapped;
                }
                // A pinned tree is never overlapped, whatever is selected.
                return false;
            }
        }

        /// <summary>Width of Tree</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<double> TreeWidthRemanentProperty
        {
            get
            {
                // Created once, on the first read of this property or of TreeWidth, and kept in
                // this node's own field; later reads return the same instance.
                if (this.treeWidth == null)
                {
                    // The key comes from NotOOBPage.DecodeString; besides the key, 320 is the only
                    // argument that differs from the view property grid width below, which passes
                    // 200 in the same position.
                    this.treeWidth = new RemanentProperty<double>(this, NotOOBPage.DecodeString(1578373965, 6L, 5), 320, true, 0, false, null, null, true);
                }
                return this.treeWidth;
            }
        }

        /// <summary>Width of Tree</summary>
        /// <preliminary>yes</preliminary>
        public double TreeWidth
        {
            get
            {
                // Both accessors go through the RemanentProperty, so the first get or set of
                // TreeWidth creates the backing object.
                return this.TreeWidthRemanentProperty.Value;
            }
            set
            {
                this.TreeWidthRemanentProperty.Value = value;
            }
        }

        /// <summary>Tree pinned</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<bool> TreePinnedRemanentProperty
        {
            get
            {
                // Kept on the shared commands object rather than a field of this node, so the
                // instance is shared with whatever else in the class reads commands.TreePinned.
                if (this.commands.TreePinned == null)
                {
                    // The only settings property in this part of the class that passes a change
                    // callback; OnTreePinnedChanged is handed in the argument position where every
                    // other property passes null.
                    this.commands.TreePinned = new RemanentProperty<bool>(this, PlayManager.DecodeString(0, 464567187, 7L), true, true, 0, false, null, this.OnTreePinnedChanged, true);
                }
                return this.commands.TreePinned;
            }
        }

        /// <summary>Tree pinned</summary>
        /// <preliminary>yes</preliminary>
        public bool TreePinned
        {
            get
            {
                return this.TreePinnedRemanentProperty.Value;
            }
            set
            {
                this.TreePinnedRemanentProperty.Value = value;
            }
        }

        /// <summary>
        /// Invoked by the TreePinned backing property with the new and old values; it raises a
        /// notification for the name returned by NodeDelegateCommand.DecodeString so that bindings
        /// re-read that property.
        /// </summary>
        private void OnTreePinnedChanged(bool value, bool oldd)
        {
            base.NotifyPropertyChanged(NodeDelegateCommand.DecodeString(8, null, null, 1542337900));
        }

        /// <summary>Width of view property grid</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<double> ViewPropertyGridWidthRemanentProperty
        {
            get
            {
                // Lazy creation as for the other settings, but stored on commands, like
                // TreePinned, PlayPinned and DimmValue.
                if (this.commands.ViewPropertyGridWidth == null)
                {
                    this.commands.ViewPropertyGridWidth = new RemanentProperty<double>(this, ServerNode.DecodeString(5, 622502098, 1), 200, true, 0, false, null, null, true);
                }
                return this.commands.ViewPropertyGridWidth;
            }
        }

        /// <summary>Width of view property grid</summary>
        /// <preliminary>yes</preliminary>
        public double ViewPropertyGridWidth
        {
            get
            {
                return this.ViewPropertyGridWidthRemanentProperty.Value;
            }
            set
            {
                this.ViewPropertyGridWidthRemanentProperty.Value = value;
            }
        }

        /// <summary>View property grid pinned</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<bool> ViewPropertyGridPinnedRemanentProperty
        {
            get
            {
                if (this.commands.ViewPropertyGridPinned == null)
                {
                    // Same argument pattern as TreePinned, apart from the key, and without a
                    // change callback, so changes to this pin raise no extra notification from
                    // this class.
                    this.commands.ViewPropertyGridPinned = new RemanentProperty<bool>(this, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'ÿ', 1385597005, 7), true, true, 0, false, null, null, true);
                }
                return this.commands.ViewPropertyGridPinned;
            }
        }

        /// <summary>View property grid pinned</summary>
        /// <preliminary>yes</preliminary>
        public bool ViewPropertyGridPinned
        {
            get
            {
                return this.ViewPropertyGridPinnedRemanentProperty.Value;
            }
            set
            {
                this.ViewPropertyGridPinnedRemanentProperty.Value = value;
            }
        }

        /// <summary>Pinned by MonthPtzUserControl</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<bool> MonthPtzPinnedRemanentProperty
        {
            get
            {
                // Unlike the tree and grid settings, this one is cached in a field of this node
                // rather than on commands.
                if (this.monthPtzPinned == null)
                {
                    this.monthPtzPinned = new RemanentProperty<bool>(this, ServerNode.DecodeString(4, 622502207, 4), false, true, 0, false, null, null, true);
                }
                return this.monthPtzPinned;
            }
        }

        /// <summary>Pinned by MonthPtzUserControl</summary>
        /// <preliminary>yes</preliminary>
        public bool MonthPtzPinned
        {
            get
            {
                return this.MonthPtzPinnedRemanentProperty.Value;
            }
            set
            {
                this.MonthPtzPinnedRemanentProperty.Value = value;
            }
        }

        /// <summary>Pin of camera PTZ</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<bool> CamerasPtzPinnedRemanentProperty
        {
            get
            {
                if (this.camerasPtzPinnedRemanentProperty == null)
                {
                    // Cached in this node's own field, with false in the value position like
                    // MonthPtzPinned; the other pins pass true there.
                    this.camerasPtzPinnedRemanentProperty = new RemanentProperty<bool>(this, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'V', 1385597011, 2), false, true, 0, false, null, null, true);
                }
                return this.camerasPtzPinnedRemanentProperty;
            }
        }

        /// <summary>Pin of camera PTZ</summary>
        /// <preliminary>yes</preliminary>
        public bool CamerasPtzPinned
        {
            get
            {
                return this.CamerasPtzPinnedRemanentProperty.Value;
            }
            set
            {
                this.CamerasPtzPinnedRemanentProperty.Value = value;
            }
        }

        /// <summary>pin for PlayButton</summary>
        /// <remarks>true - window remains open; false - window closes after usage</remarks>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<bool> PlayPinnedRemanentProperty
        {
            get
            {
                if (this.commands.PlayPinned == null)
                {
                    // Here the key comes from Pairs.LocalizedStrings.ResolveString rather than a
                    // DecodeString call; the backing object is stored on commands.
                    this.commands.PlayPinned = new RemanentProperty<bool>(this, global::Pairs.LocalizedStrings.ResolveString(3, 1437369820, null), true, true, 0, false, null, null, true);
                }
                return this.commands.PlayPinned;
            }
        }

        /// <summary>pin for PlayButton</summary>
        /// <remarks>true - window remains open; false - window closes after usage</remarks>
        /// <preliminary>yes</preliminary>
        public bool PlayPinned
        {
            get
            {
                return this.PlayPinnedRemanentProperty.Value;
            }
            set
            {
                this.PlayPinnedRemanentProperty.Value = value;
            }
        }

        /// <summary>pin for NextButton</summary>
        /// <remarks>true - window remains open; false - window closes after usage</remarks>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<bool> NextPinnedRemanentProperty
        {
            get
            {
                // Early-return form of the same lazy pattern: the cached instance is returned at
                // once, otherwise it is created, stored and returned.
                if (this.nextPinned != null)
                {
                    return this.nextPinned;
                }
                this.nextPinned = new RemanentProperty<bool>(this, ServersNode.DecodeString(2002152142, typeof(ServerNode.RefreshTimerState), 4), true, true, 0, false, null, null, true);
                return this.nextPinned;
            }
        }

        /// <summary>pin for NextButton</summary>
        /// <remarks>true - window remains open; false - window closes after usage</remarks>
        /// <preliminary>yes</preliminary>
        public bool NextPinned
        {
            [global::System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return this.NextPinnedRemanentProperty.Value;
            }
            set
            {
                this.NextPinnedRemanentProperty.Value = value;
            }
        }

        /// <summary>pin for PreviousButton</summary>
        /// <remarks>true - window remains open; false - window closes after usage</remarks>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<bool> PreviousPinnedRemanentProperty
        {
            get
            {
                if (this.previousPinned != null)
                {
                    return this.previousPinned;
                }
                // Built like the next-button pin with true in the value position, but its key
                // comes from Pairs.LocalizedStrings.ResolveString.
                this.previousPinned = new RemanentProperty<bool>(this, global::Pairs.LocalizedStrings.ResolveString(1, 1437369641, null), true, true, 0, false, null, null, true);
                return this.previousPinned;
            }
        }

        /// <summary>pin for PreviousButton</summary>
        /// <remarks>true - window remains open; false - window closes after usage</remarks>
        /// <preliminary>yes</preliminary>
        public bool PreviousPinned
        {
            get
            {
                return this.PreviousPinnedRemanentProperty.Value;
            }
            set
            {
                this.PreviousPinnedRemanentProperty.Value = value;
            }
        }

        /// <summary>Behaviour in Scene at the end</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<SceneEndBehaviour> SceneEndBehaviourRemanentProperty
        {
            get
            {
                if (this.sceneEndBehaviour != null)
                {
                    return this.sceneEndBehaviour;
                }
                // An enum-typed setting; SceneEndBehaviour.Stop is passed in the value position
                // where the other settings pass their numbers and flags.
                this.sceneEndBehaviour = new RemanentProperty<SceneEndBehaviour>(this, ServerNodeControl.DecodeString(5, 8, 12, 1706828076), SceneEndBehaviour.Stop, true, 0, false, null, null, true);
                return this.sceneEndBehaviour;
            }
        }

        /// <summary>Behaviour in Scene at the end</summary>
        /// <preliminary>yes</preliminary>
        public SceneEndBehaviour SceneEndBehaviour
        {
            [global::System.Diagnostics.DebuggerStepThrough()]
            get
            {
                return this.SceneEndBehaviourRemanentProperty.Value;
            }
            [global::System.Diagnostics.DebuggerStepThrough()]
            set
            {
                this.SceneEndBehaviourRemanentProperty.Value = value;
            }
        }

        /// <summary>Mode in Scene</summary>
        /// <preliminary>yes</preliminary>
        public RemanentProperty<ScenePlayMode> ScenePlayModeRemanentProperty
        {
            get
            {
                if (this.scenePlayMode != null)
                {
                    return this.scenePlayMode;
                }
                // ScenePlayMode.Realtime is passed in the value position; the object is cached in
                // this node's own field.
                this.scenePlayMode = new RemanentProperty<ScenePlayMode>(this, CameraSelectorUserControl.DecodeString(8, 3L, 2147297094), ScenePlayMode.Realtime, true, 0, false, null, null, true);
                return this.scenePlayMode;
            }
        }

        /// <summary>Mode in Scene</summary>
        /// <preliminary>yes</preliminary>
        public ScenePlayMode ScenePlayMode
        {
            get
            {
                return this.ScenePlayModeRemanentProperty.Value;
            }
            set
            {
                this.ScenePlayModeRemanentProperty.Value = value;
            }
        }

        public RemanentProperty<double> DimmValueRemanentProperty
        {
            get
            {
                // Stored on commands like the other shared settings; 0.3 is passed in the value
                // position.
                if (this.commands.DimmValue == null)
                {
                    this.commands.DimmValue = new RemanentProperty<double>(this, NotOOBPage.DecodeString(1578373956, 9L, 0), 0.3, true, 0, false, null, null, true);
                }
                return this.commands.DimmValue;
            }
        }

        public double DimmValue
        {
            get
            {
                // Reads and writes go through the backing property, so the first access of
                // DimmValue creates it.
                return this.DimmValueRemanentProperty.Value;
            }
            set
            {
                this.DimmValueRemanentProperty.Value = value;
            }
        }

        public NodeDelegateCommand DarkCommand
        {
            get
            {
                // The command is built once and kept on commands, so every read returns the same
                // instance and its bindings stay attached.
                if (this.commands.DarkCommand == null)
                {
                    // The NodeDelegateCommand receives this node, the execute and can-execute
                    // handlers, and a name from NotOOBPage.DecodeString.
                    this.commands.DarkCommand = new NodeDelegateCommand(this, false, this.ExecuteDark, this.CanExecuteDark, NotOOBPage.DecodeString(1578374001, 15L, 1), null);
                }
                return this.commands.DarkCommand;
            }
        }

        /// <summary>
        /// Always returns true, so the command is always enabled whatever context is passed.
        /// </summary>
        private bool CanExecuteDark(object context)
        {
            return true;
        }

        private void ExecuteDark(object context)
        {
            // Applies the theme returned by Model.GetTheme() with a relative Uri taken from
            // CameraSelectorUserControl.DecodeString; the two numbers are passed to ApplyTheme as
            // they are.
            AddViewDialog.ApplyTheme<Theme, Uri>(this.Model.GetTheme(), new System.Uri(CameraSelectorUserControl.DecodeString(4, 1L, 2147297114), System.UriKind.Relative), 593, 578);
        }

        public NodeDelegateCommand LightCommand
        {
            get
            {
                if (this.commands.LightCommand == null)
                {
                    // Built the same way as DarkCommand, with its own name and handlers, and
                    // likewise cached on commands.
                    this.commands.LightCommand = new NodeDelegateCommand(this, false, this.ExecuteLight, this.CanExecuteLight, ServerNode.DecodeString(11, 622502178, 8), null);
                }
                return this.commands.LightCommand;
            }
        }

        private bool CanExecuteLight(object context)
        {
            // Always true, so this command is enabled in every context too.
            return true;
        }

        private void ExecuteLight(object context)
        {
            // Same call as ExecuteDark, but with a different relative Uri and a different pair of
            // numbers.
            AddViewDialog.ApplyTheme<Theme, Uri>(this.Model.GetTheme(), new System.Uri(NodeDelegateCommand.DecodeString(6, null, null, 1542337809), System.UriKind.Relative), 880, 867);
        }

        /// <summary>Occurs on exit</summary>
        /// <preliminary>yes</preliminary>
        public event ExitHandler Exit
        {
            add
            {
                // Starts from a snapshot of the handler field; the loop below retries until its
                // update is stored against an unchanged field.
                ExitHandler current = this.exitHandler;
                ExitHandler previous;
                do
                {
                    previous = current;
                    // Delegate.Combine builds a new delegate and leaves the existing list
                    // unchanged, so a reader that already holds the old list is not affected.
                    ExitHandler combined = (ExitHandler)Delegate.Combine(previous, value);
                    // Stores the combined list only if the field still equals the snapshot, and
                    // returns the value that was actually there. If another thread added or
                    // removed a handler in the meantime, the loop runs again with that value, so
                    // no subscription is lost.
                    current = Interlocked.CompareExchange(ref this.exitHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                // Same compare-and-swap loop as add, applied to removal.
                ExitHandler current = this.exitHandler;
                ExitHandler previous;
                do
                {
                    previous = current;
                    // Delegate.Remove drops the last occurrence of value; if value is not in the
                    // list the list comes back unchanged, and removing the only handler yields
                    // null.
                    ExitHandler remaining = (ExitHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref this.exitHandler, remaining, previous);
                }
                while (current != previous);
            }
        }
    }
}
