using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;

using System.Xml.Linq;
using System.Threading.Tasks;
using weldavia.Core;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using System.Windows;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
	public sealed partial class ServerNode : NodeBase.NodeParentNodeChildBase<ServersNode, ServerNode, NodeBase.NodeBase>
	{
		private NodeDelegateCommand editCommand;
		private NodeDelegateCommand disconnectCommand;
		private NodeDelegateCommand removeCommand;
		private ConnectionState connectionState;
		private string status;
		private string lastStatus;

		private RemanentProperty<string> nameValue;
		private RemanentProperty<string> passwordValue;
		private RemanentProperty<string> hostValue;
		private DispatcherTimer refreshTimer;
		private CamerasNode camerasNode;
		private bool isLoading;
		private Task<Stream> detailsTask;
		private Task<Stream> streamTask;
		private Task<List<Task>> childTasks;
		private Task<List<Task>> pendingChildTasks;
		private string lastError;
		private bool dirty;
		private ViewControl.ServerNodeState serverSettings = new ViewControl.ServerNodeState();

		public ServerNode()
			: base(false, false, false, false, false, false)
		{
			ImageSource = "/Resources/Images/Go1984OKSmall.png".ToImageSource();

			NodeRequestManager = new NodeRequestManager(this);

			AddToMenuItems(EditCommand);
			AddToMenuItems(ConnectCommand);
			AddToMenuItems(DisconnectCommand);
			AddToMenuItems(RemoveCommand);

			ConnectionState = ConnectionState.Disconnected;
			Status = "Disconnected";
			{
				var timer = new DispatcherTimer
				{
					Interval = TimeSpan.FromSeconds(3),
				};
				SetPollTimer(timer);
				GetPollTimer().Tick += OnPollTick;
			}
			{
				var timer = new DispatcherTimer
				{
					Interval = TimeSpan.FromSeconds(30),
				};
				SetMonitorTimer(timer);
				GetMonitorTimer().Tick += OnMonitorTick;
			}
			{
				var timer = new DispatcherTimer
				{
					Interval = TimeSpan.FromSeconds(3),
				};
				RefreshTimer = timer;
				RefreshTimer.Tick += RefreshTimerTick;
			}
			{
				var timer = new DispatcherTimer
				{
					Interval = TimeSpan.FromSeconds(1),
				};
				MultiplexTimer = timer;
				MultiplexTimer.Tick += MultiplexTimerTick;
			}
			if (GetCamerasNode() == null)
			{
				var cameras = new CamerasNode();
				cameras.MasterParent = this;
				SetCamerasNode(cameras);
				Children.Add(GetCamerasNode());
			}
			if (GetEventsNode() == null)
			{
				var events = new EventsNode();
				events.MasterParent = this;
				SetEventsNode(events);
			}
			Text = Name;
		}

		protected DispatcherTimer MultiplexTimer
		{
			get { return serverSettings.MultiplexTimer; }
			set { serverSettings.MultiplexTimer = value; }
		}

		protected DispatcherTimer RefreshTimer
		{
			get { return refreshTimer; }
			set { refreshTimer = value; }
		}

		protected internal override void ApplicationExit()
		{
			base.ApplicationExit();

			GetMonitorTimer().Stop();
		}

		private void OnMonitorTick(object sender, EventArgs args)
		{
			GetMonitorTimer().Stop();
			if (ConnectionState != ConnectionState.Connected)
				return;

			Log(LogLevel.Warn, "Fetching cameras while ConnectionState != ConnectionState.Connected");
			GetCamerasNode().Children.Clear();
			GetEventsNode().Children.Clear();
			ConnectionState = ConnectionState.Reconnecting;
		}

		private DispatcherTimer GetMonitorTimer()
		{
			return serverSettings.MonitorTimer;
		}

		private void SetMonitorTimer(DispatcherTimer timer)
		{
			serverSettings.MonitorTimer = timer;
		}

		protected internal override void RequestSuccess()
		{
			base.RequestSuccess();
			StartMonitorTimer();
		}

		public override void LoadFrom(XElement element)
		{
			Pages.Home.ReleaseLock(this, 328, 264);
			base.LoadFrom(element);
		}
		
		internal void StartMonitorTimer()
		{
			if (Exited)
				return;

			if (ConnectionState != ConnectionState.Connected)
				return;

			GetMonitorTimer().Stop();
			GetMonitorTimer().Start();
		}

		private EventsNode GetEventsNode()
		{
			return serverSettings.EventsNode;
		}

		private void SetEventsNode(EventsNode events)
		{
			serverSettings.EventsNode = events;
		}

		internal CamerasNode GetCamerasNode()
		{
			return camerasNode;
		}

		internal void SetCamerasNode(CamerasNode cameras)
		{
			camerasNode = cameras;
		}

		public NodeDelegateCommand EditCommand
		{
			get
			{
				return editCommand ??
					(editCommand =
					new NodeDelegateCommand(this, showWhenDisabledNode:false, execute: EditAsync, canExecute: CanEdit, header: "Edit", inputGestureText: "Enter"));
			}
		}

		private bool CanEdit(object obj)
		{
			return IsDisconnected();
		}

		public NodeDelegateCommand ConnectCommand
		{
			get
			{
				return serverSettings.ConnectCommand ??
					(serverSettings.ConnectCommand =
					new NodeDelegateCommand(this, showWhenDisabledNode: true, execute: OnConnect, canExecute: CanConnect, header: "Connect", inputGestureText: "Alt+N"));
			}
		}

		private bool CanConnect(object arg)
		{
			if (ConnectionState != ConnectionState.Disconnected)
				return false;
			if (Host == null || Host.Length == 0)
				return false;
			return true;
		}

		private void OnConnect(object obj)
		{
			SetConnectedState(ConnectedState.Connected);
		}

		public NodeDelegateCommand DisconnectCommand
		{
			get
			{
				return disconnectCommand ??
					(disconnectCommand =
					new NodeDelegateCommand(this, showWhenDisabledNode: true, execute: OnDisconnect, canExecute: CanDisconnect, header: "Disconnect", inputGestureText: "Ctrl+N"));
			}
		}

		private bool CanDisconnect(object arg)
		{
			return ConnectionState != ConnectionState.Disconnected;
		}

		private void OnDisconnect(object obj)
		{
			SetConnectedState(ConnectedState.Disconnected);
		}

		public NodeDelegateCommand RemoveCommand
		{
			get
			{
				return removeCommand ??
					(removeCommand =
					new NodeDelegateCommand(this, showWhenDisabledNode: false, execute: OnRemove, canExecute: CanRemove, header: "Remove", inputGestureText: "Delete"));
			}
		}

		private bool CanRemove(object arg)
		{
			return IsDisconnected();
		}

		private void OnRemove(object obj)
		{
			var result = MessageBox.Show("Remove \"" + Name + "\"", "Remove?", MessageBoxButton.OKCancel);
			if (result == MessageBoxResult.OK)
			{
				ResolveFolderNode().Delete(this);
			}
		}

		private void OnPollTick(object sender, EventArgs args)
		{
			GetPollTimer().Stop();
			if (GetConnectedState() != ConnectedState.Disconnected)
			{
				StartEventLoop();
			}
		}

		private DispatcherTimer GetPollTimer()
		{
			return serverSettings.PollTimer;
		}

		private void SetPollTimer(DispatcherTimer timer)
		{
			serverSettings.PollTimer = timer;
		}

		public ConnectionState ConnectionState
		{
			get { return connectionState; }
			private set
			{
				if (connectionState != value)
				{
					Log(LogLevel.Debug, connectionState + " => " + value);
					connectionState = value;
				}
				Dispatcher.BeginInvoke(new Action(RaisePropertyChanges));
				if (value == Servers.Server.ConnectionState.Reconnecting)
				{
					Dispatcher.BeginInvoke(new Action(StartTimer));
				}
			}
		}

		public bool IsConnected { get { return ConnectionState == Servers.Server.ConnectionState.Connected; } }
		private bool IsDisconnected() { return ConnectionState == Servers.Server.ConnectionState.Disconnected; }

		public string Status
		{
			get { return status; }
			set
			{
				if (status != value)
				{
					status = value;
					NotifyPropertyChanged("Status");
				}
			}
		}
	}
}
