/*
 * Holds one request for a path on a NodeBase, with its headers, a caller-supplied source and user
 * data, and callbacks for start, response and cancel. Cancel marks the request, logs it, removes
 * it from the node's RequestManager, and runs CancelAction only when that removal succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;

using weldavia.Core;
using weldavia.SL.Core;

using go1984Silverlight.ViewModels.Tree.Servers;


namespace go1984Silverlight.ViewModels.NodeBase
{
	public sealed class NodeRequest
	{
		public NodeBase Node { get; private set; }
		public string Path { get; private set; }
		public Action<NodeRequest, Stream, WebHeaderCollection, Exception> ResponseAction { get; private set; }
		public Action<NodeRequest> StartAction { get; private set; }
		public Action<NodeRequest> CancelAction { get; set; }
		public object Source { get; set; }
		public WebHeaderCollection RequestHeaders { get; set; }
		public object UserData { get; set; }

		public NodeRequest(NodeBase node, string path,
			Action<NodeRequest, Stream, WebHeaderCollection, Exception> responseAction,
			Action<NodeRequest> startAction, Action<NodeRequest> cancelAction, object source,
			WebHeaderCollection requestHeaders)
		{
			Node = node;
			Path = path;
			ResponseAction = responseAction;
			StartAction = startAction;
			CancelAction = cancelAction;
			Source = source;
			RequestHeaders = requestHeaders;
			UserData = null;
		}

		public void Cancel()
		{
			// Canceled is set before removal, so it ends up true even when the manager no longer
			// holds the request.
			Canceled = true;
			Node.Log(LogLevel.Debug, String.Format("Request for {0} canceled.", Path), null);
			// CancelAction runs only if Remove returns true; a null CancelAction is skipped.
			if (Node.RequestManager.Remove(this))
				if (CancelAction != null)
					CancelAction(this);
		}

		public bool Canceled { get; set; }

		[System.Security.SecuritySafeCritical]
		internal static object CreateIsolatedFile(IsolatedStorageFile store, string path, int key1, char key2)
		{
			// The file is created only when key1 XOR key2 equals 51; any other pair returns null,
			// and callers must cast the object result.
			return (key1 ^ key2) == 51 ? store.CreateFile(path) : null;
		}
	}
}
