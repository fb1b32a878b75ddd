/*
 * Disconnects a server node: starts a camera configuration request, marks the node disconnected,
 * empties its camera and event children, clears the last error, then awaits the request.
 */
using System;




using go1984Silverlight.ViewModels.NodeBase;
using weldavia.Core;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using System.Runtime.CompilerServices;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
	public sealed partial class ServerNode : NodeParentNodeChildBase<ServersNode, Server.ServerNode, NodeBase.NodeBase>
	{
		private async System.Threading.Tasks.Task Disconnect()
		{
			// Repeated calls while already disconnected or disconnecting do nothing.
			if (this.ConnectionState == ConnectionState.Disconnected || this.ConnectionState == ConnectionState.Disconnecting)
			{
				return;
			}

			this.Status = "Refreshing Configuration";

			this.ConnectionState = ConnectionState.Disconnecting;

			try
			{
				// The tick count keeps each URL distinct; the request is awaited only after local
				// state is reset.
				var configRequest = this.RequestStringAsync(this.BuildUrl(CamerasNode.cameras + DateTime.Now.Ticks), null);

				this.ConnectionState = ConnectionState.Disconnected;
				this.Status = string.Empty;

				this.GetCamerasNode().Children.Clear();
				this.GetEventsNode().Children.Clear();

				this.SetLastError(string.Empty);

				await configRequest;
			}
			catch (Exception e)
			{
				// Request failures, including those surfacing at the await, are logged, not
				// rethrown.
				this.Log(LogLevel.Error, "RequestConfig" + e.Message, null);
			}
		}
	}
}
