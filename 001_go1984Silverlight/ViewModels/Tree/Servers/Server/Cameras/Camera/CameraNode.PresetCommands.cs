/*
 * Exposes fifteen lazily built commands for camera presets 2 through 16, plus the teardown done
 * when the camera node is deleted or the application exits. Each preset property builds its
 * command on first read and returns that same instance afterwards. The command's can-execute check
 * is true only when the matching PresetN string holds text, and executing it starts
 * ReplayFromAsync. Deleted stops the motion timer, empties scenes, clears every month's days and
 * the child list, then removes the camera from ReplayManager's memory. The exiting flag is raised
 * both by Deleted and by ApplicationExit.
 */
namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Documents;
	using System.Windows.Ink;
	using System.Windows.Media.Animation;
	using go1984Silverlight.ViewModels.NodeBase;
	using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
	using weldavia.SL.Core;

	public sealed partial class CameraNode :
		NodeParentNodeChildBase<CamerasNode, CameraNode, Month.MonthNode>
	{
		#region PresetCommands

		/// <summary>
		/// Builds a NodeDelegateCommand bound to this node on first read and stores it in
		/// controlState rather than in a field of this class; presets 7, 10, 11, 13 and 15 also
		/// cache in controlState, and the rest use fields.
		/// </summary>
		public NodeDelegateCommand Preset2Command
		{
			get
			{
				// Creation happens only while the cached slot is null, so every later read returns
				// the same command object. The fifth constructor argument comes from a
				// DecodeString call, and the last is null.
				if (controlState.Preset2Command == null)
					controlState.Preset2Command = new NodeDelegateCommand(this, true, ExecutePreset2, CanExecutePreset2, ServerNode.DecodeString(12, 622501908, 0), null);
				return controlState.Preset2Command;
			}
		}

		/// <summary>
		/// Returns false for both null and empty, so a preset with no text gives a command that
		/// cannot execute. An empty Preset2 ("") gives false; any non-empty value gives true. The
		/// parameter is ignored.
		/// </summary>
		private bool CanExecutePreset2(object parameter)
		{
			return !String.IsNullOrEmpty(Preset2);
		}

		/// <summary>
		/// ReplayFromAsync gets its argument from NodeDelegateCommand.DecodeString, not from the
		/// Preset2 property; Preset2 only controls whether the command may run.
		/// </summary>
		private void ExecutePreset2(object parameter)
		{
			ReplayFromAsync(NodeDelegateCommand.DecodeString(3, null, null, 1542339248));
		}

		/// <summary>
		/// Presets 3, 5, 10 and 11 use a plain DelegateCommand, built without the node reference
		/// and the boolean that the NodeDelegateCommand constructor takes.
		/// </summary>
		public DelegateCommand Preset3Command
		{
			get
			{
				// The field is filled only when it is null, so the command is built once for the
				// life of this node.
				if (preset3Command == null)
					preset3Command = new DelegateCommand(ExecutePreset3, CanExecutePreset3, CameraSelectorUserControl.DecodeString(1, 5L, 2147297218), null);
				return preset3Command;
			}
		}

		private bool CanExecutePreset3(object parameter)
		{
			// Uses the same rule as every other preset: null or "" disables the command, and any
			// non-empty text enables it.
			return !String.IsNullOrEmpty(Preset3);
		}

		private void ExecutePreset3(object parameter)
		{
			ReplayFromAsync(CamerasNodeControl.DecryptString(3710188, null, 8));
		}

		public NodeDelegateCommand Preset4Command
		{
			get
			{
				if (preset4Command == null)
					preset4Command = new NodeDelegateCommand(this, true, ExecutePreset4, CanExecutePreset4, ServerNode.DecodeString(13, 622501889, 0), null);
				return preset4Command;
			}
		}

		private bool CanExecutePreset4(object parameter)
		{
			return !String.IsNullOrEmpty(Preset4);
		}

		private void ExecutePreset4(object parameter)
		{
			ReplayFromAsync(NotOOBPage.DecodeString(1578374206, 4L, 3));
		}

		public DelegateCommand Preset5Command
		{
			get
			{
				if (preset5Command == null)
					preset5Command = new DelegateCommand(ExecutePreset5, CanExecutePreset5, CamerasNodeControl.DecryptString(3710184, null, 0), null);
				return preset5Command;
			}
		}

		private bool CanExecutePreset5(object parameter)
		{
			return !String.IsNullOrEmpty(Preset5);
		}

		private void ExecutePreset5(object parameter)
		{
			ReplayFromAsync(ServerNode.DecodeString(4, 622502008, 2));
		}

		public NodeDelegateCommand Preset6Command
		{
			get
			{
				if (preset6Command == null)
					preset6Command = new NodeDelegateCommand(this, true, ExecutePreset6, CanExecutePreset6, PlayManager.DecodeString(0, 464567070, 5L), null);
				return preset6Command;
			}
		}

		private bool CanExecutePreset6(object parameter)
		{
			return !String.IsNullOrEmpty(Preset6);
		}

		private void ExecutePreset6(object parameter)
		{
			ReplayFromAsync(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u0089', 1385596877, 8));
		}

		/// <summary>
		/// Follows the same pattern as Preset2Command: it is cached in controlState, gated on
		/// Preset7 and replays from a decoded string.
		/// </summary>
		public NodeDelegateCommand Preset7Command
		{
			get
			{
				if (controlState.Preset7Command == null)
					controlState.Preset7Command = new NodeDelegateCommand(this, true, ExecutePreset7, CanExecutePreset7, ServerNodeControl.DecodeString(3, 4, 8, 1706828023), null);
				return controlState.Preset7Command;
			}
		}

		private bool CanExecutePreset7(object parameter)
		{
			return !String.IsNullOrEmpty(Preset7);
		}

		private void ExecutePreset7(object parameter)
		{
			ReplayFromAsync(PlayManager.DecodeString(6, 464567063, 5L));
		}

		public NodeDelegateCommand Preset8Command
		{
			get
			{
				if (preset8Command == null)
					preset8Command = new NodeDelegateCommand(this, true, ExecutePreset8, CanExecutePreset8, global::Pairs.LocalizedStrings.ResolveString(1, 1437369741, null), null);
				return preset8Command;
			}
		}

		private bool CanExecutePreset8(object parameter)
		{
			return !String.IsNullOrEmpty(Preset8);
		}

		private void ExecutePreset8(object parameter)
		{
			ReplayFromAsync(ServersNode.DecodeString(2002152757, typeof(global::Pairs.LocalizedStrings), 1));
		}

		public NodeDelegateCommand Preset9Command
		{
			get
			{
				if (preset9Command == null)
					preset9Command = new NodeDelegateCommand(this, true, ExecutePreset9, CanExecutePreset9, ServerNodeControl.DecodeString(4, 11, 28, 1706828005), null);
				return preset9Command;
			}
		}

		private bool CanExecutePreset9(object parameter)
		{
			return !String.IsNullOrEmpty(Preset9);
		}

		private void ExecutePreset9(object parameter)
		{
			ReplayFromAsync(global::Pairs.LocalizedStrings.ResolveString(3, 1437369752, null));
		}

		/// <summary>
		/// Is a plain DelegateCommand, yet it is cached in controlState, as Preset11Command also
		/// is.
		/// </summary>
		public DelegateCommand Preset10Command
		{
			get
			{
				if (controlState.Preset10Command == null)
					controlState.Preset10Command = new DelegateCommand(ExecutePreset10, CanExecutePreset10, ServerNodeControl.DecodeString(2, 5, 11, 1706828012), null);
				return controlState.Preset10Command;
			}
		}

		private bool CanExecutePreset10(object parameter)
		{
			return !String.IsNullOrEmpty(Preset10);
		}

		private void ExecutePreset10(object parameter)
		{
			ReplayFromAsync(ServerNodeControl.DecodeString(0, 0, 28, 1706828058));
		}

		public DelegateCommand Preset11Command
		{
			get
			{
				if (controlState.Preset11Command == null)
					controlState.Preset11Command = new DelegateCommand(ExecutePreset11, CanExecutePreset11, CameraSelectorUserControl.DecodeString(6, 13L, 2147297232), null);
				return controlState.Preset11Command;
			}
		}

		private bool CanExecutePreset11(object parameter)
		{
			return !String.IsNullOrEmpty(Preset11);
		}

		private void ExecutePreset11(object parameter)
		{
			ReplayFromAsync(CameraSelectorUserControl.DecodeString(6, 7L, 2147297068));
		}

		public NodeDelegateCommand Preset12Command
		{
			get
			{
				if (preset12Command == null)
					preset12Command = new NodeDelegateCommand(this, true, ExecutePreset12, CanExecutePreset12, CamerasNodeControl.DecryptString(3710196, null, 3), null);
				return preset12Command;
			}
		}

		private bool CanExecutePreset12(object parameter)
		{
			return !String.IsNullOrEmpty(Preset12);
		}

		private void ExecutePreset12(object parameter)
		{
			ReplayFromAsync(NodeDelegateCommand.DecodeString(0, null, null, 1542339247));
		}

		public NodeDelegateCommand Preset13Command
		{
			get
			{
				if (controlState.Preset13Command == null)
					controlState.Preset13Command = new NodeDelegateCommand(this, true, ExecutePreset13, CanExecutePreset13, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u00B6', 1385596869, 4), null);
				return controlState.Preset13Command;
			}
		}

		private bool CanExecutePreset13(object parameter)
		{
			return !String.IsNullOrEmpty(Preset13);
		}

		private void ExecutePreset13(object parameter)
		{
			ReplayFromAsync(CamerasNodeControl.DecryptString(3710091, null, 8));
		}

		public NodeDelegateCommand Preset14Command
		{
			get
			{
				if (preset14Command == null)
					preset14Command = new NodeDelegateCommand(this, true, ExecutePreset14, CanExecutePreset14, ServerNode.DecodeString(7, 622502015, 1), null);
				return preset14Command;
			}
		}

		private bool CanExecutePreset14(object parameter)
		{
			return !String.IsNullOrEmpty(Preset14);
		}

		private void ExecutePreset14(object parameter)
		{
			ReplayFromAsync(NotOOBPage.DecodeString(1578374198, 4L, 7));
		}

		public NodeDelegateCommand Preset15Command
		{
			get
			{
				if (controlState.Preset15Command == null)
					controlState.Preset15Command = new NodeDelegateCommand(this, true, ExecutePreset15, CanExecutePreset15, ServersNode.DecodeString(2002152765, typeof(UserControls.DayControl.DayFilter), 5), null);
				return controlState.Preset15Command;
			}
		}

		private bool CanExecutePreset15(object parameter)
		{
			return !String.IsNullOrEmpty(Preset15);
		}

		private void ExecutePreset15(object parameter)
		{
			ReplayFromAsync(ServerNode.DecodeString(10, 622501997, 7));
		}

		public NodeDelegateCommand Preset16Command
		{
			get
			{
				if (preset16Command == null)
					preset16Command = new NodeDelegateCommand(this, true, ExecutePreset16, CanExecutePreset16, PlayManager.DecodeString(0, 464567053, 11L), null);
				return preset16Command;
			}
		}

		private bool CanExecutePreset16(object parameter)
		{
			return !String.IsNullOrEmpty(Preset16);
		}

		private void ExecutePreset16(object parameter)
		{
			// Preset16 is the last preset. Its command is cached in a field and replays from a
			// string returned by ReplayManager.StartOrEndChangedEventArgs.DecodeString.
			ReplayFromAsync(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '\u00AA', 1385596884, 1));
		}

		#endregion PresetCommands

		/// <summary>
		/// The base shutdown runs first. The exiting flag is raised only after it returns, so base
		/// code still reads the flag's previous value.
		/// </summary>
		protected internal override void ApplicationExit()
		{
			base.ApplicationExit();

			SetIsExiting(true);
		}

		/// <summary>
		/// Reads the isExiting field. Once either SetIsExiting(true) call has run, this returns
		/// true, and nothing in these members sets it back to false.
		/// </summary>
		private bool GetIsExiting()
		{
			return isExiting;
		}

		private void SetIsExiting(bool value)
		{
			isExiting = value;
		}

		/// <summary>
		/// Tears the node down in a fixed order: flag, timer, scenes, months, child list, replay
		/// memory. Each step guards against null where the object may be absent.
		/// </summary>
		public override void Deleted()
		{
			// Raises the exiting flag before any cleanup step, so the flag is already true while
			// the timer, scenes and children are being cleared.
			SetIsExiting(true);

			// GetMotionTimer may return null, and Stop is called only on a non-null timer.
			if (GetMotionTimer() != null)
				GetMotionTimer().Stop();

			// Scenes may be null. A null collection is skipped and is not recreated.
			if (Scenes != null)
				Scenes.Clear();

			// Each month's days must be cleared while the months are still reachable through
			// Children. Once Children.Clear runs, the loop would have nothing left to visit.
			foreach (var month in Children)
				month.ClearDays();

			// Empties the child list only after every month has been emptied by the loop above.
			Children.Clear();

			// Runs last, after the node's own collections are empty, and passes this node to
			// ReplayManager so it can drop the camera it keeps in memory.
			ReplayManager.RemoveCameraFromMemory(this);
		}

		/// <summary>
		/// Creates the list on first read and keeps it, so callers never get null. Entries added
		/// through this property stay in the same list for later reads.
		/// </summary>
		public List<string> FrameLog
		{
			get { return frameLog ?? (frameLog = new List<string>()); }
		}
	}
}
