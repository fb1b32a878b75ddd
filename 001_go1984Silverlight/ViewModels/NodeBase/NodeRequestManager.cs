/*
 * Queues HTTP requests for a node and dispatches them from a 50 ms dispatcher timer, with at most
 * 10 in flight at once. Callers enqueue, reorder or cancel entries in Requests. Each tick moves
 * entries from the front of Requests into ActiveRequests, fetches them through GoWebClient and
 * hands the stream, headers or exception to the request's ResponseAction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using System.Security;
using weldavia.Core;
using weldavia.SL.Core;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using go1984Silverlight.UserControls;

namespace go1984Silverlight.ViewModels.NodeBase
{
    public sealed class NodeRequestManager
    {
        /// <summary>
        /// Pending requests; index 0 is dispatched next.
        /// </summary>
        List<NodeRequest> _Requests;
        /// <summary>
        /// Requests whose fetch has started and not yet finished or failed.
        /// </summary>
        List<NodeRequest> _ActiveRequests;
        NodeBase _Owner;
        DispatcherTimer _Timer;

        
        public NodeBase Owner
        {
            get { return _Owner; }
            set { _Owner = value; }
        }

        public NodeRequestManager(NodeBase owner)
        {
            Owner = owner;
            // The timer keeps ticking, so a new tick can begin its own dispatch loop while earlier
            // ticks are still awaiting responses.
            _Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
            _Timer.Tick += _Timer_Tick;
            _Timer.Start();
        }

        public List<NodeRequest> Requests
        {
            get { return _Requests ?? (_Requests = new List<NodeRequest>()); }
        }
        public List<NodeRequest> ActiveRequests
        {
            get { return _ActiveRequests ?? (_ActiveRequests = new List<NodeRequest>()); }
        }


        /// <summary>
        /// Each loop pass awaits one response before taking the next entry, so several requests run
        /// at once only because several ticks overlap. For example, with 12 queued and slow
        /// responses, ten ticks each start one request, and later ticks stop at the limit of 10
        /// until a fetch finishes.
        /// </summary>
        async void _Timer_Tick(object sender, EventArgs e)
        {
            while (true)
            {
                
                if (Requests.Count == 0) break;
                if (ActiveRequests.Count >= 10) break;

                var _NodeRequest = Requests[0];
                var _Node = _NodeRequest.Node;

                Requests.Remove(_NodeRequest);
                ActiveRequests.Add(_NodeRequest);

                _Node.Log(LogLevel.Information, "NodeRequest is to process:" + _NodeRequest.Path);
                if (_NodeRequest.StartAction != null)
                    _NodeRequest.StartAction(_NodeRequest);

                try
                {
                    var _Response = await GoWebClient.GetResponseAsync(_NodeRequest.Path, _NodeRequest.RequestHeaders, null);
                    
                    var _Stream = _Response.GetResponseStream();
                    _Node.Log(LogLevel.Information, "NodeRequest is proccesed:" + _Stream.Length + "-req:" + _NodeRequest.Path);

                    _Node.RequestSuccess();
                    // A canceled request is still fetched, but its ResponseAction is not called.
                    if (!_NodeRequest.Canceled)
                        _NodeRequest.ResponseAction(_NodeRequest, _Stream, _Response.Headers, null);

                    lock (_NodeRequest.Node.RequestManager.Requests)
                    {
                        _Node.RequestManager.Requests.Remove(_NodeRequest);
                    }
                    // Throws if the request is no longer in ActiveRequests.
                    _Node.RequestManager.RemoveActiveRequest(_NodeRequest);
                }
                catch (Exception exc)
                {
                    _Node.Log(LogLevel.Error, "NodeRequest is failed:" + _NodeRequest.Path + " - " + exc.Message);
                    // On failure the request leaves the active list and is not re-queued, so it is
                    // not retried.
                    ActiveRequests.Remove(_NodeRequest);
                    if (!_NodeRequest.Canceled)
                        _NodeRequest.ResponseAction(_NodeRequest, null, null, exc);
                }
            }
        }

        void RemoveActiveRequest(NodeRequest nodeRequest)
        {
            if (!ActiveRequests.Remove(nodeRequest))
                throw new Exception("Active NodeRequest not found.");
        }


        /// <summary>
        /// Marks each pending request from this source as canceled and returns how many were
        /// marked. The requests stay queued, and requests that are already active are not checked.
        /// </summary>
        public int Cancel(object source)
        {
            int _Count = 0;
            foreach (var _NodeRequest in Requests.Where(i=>i.Source == source ).ToArray())
            {
                _NodeRequest.Cancel();
                _Count ++;
            }
            if (_Count > 0)
            {
                Owner.Log(LogLevel.Information, _Count + " NodeRequests are canceled.");
            }
            return _Count;
        }
        /// <summary>
        /// Like Cancel(source), but only marks requests for which cancelCondition(comparer,
        /// UserData) returns true.
        /// </summary>
        public int Cancel<T>(object source, T comparer, Func<T, object,bool> cancelCondition)
        {
            int _Count = 0;
            foreach (var _NodeRequest in Requests.Where(i => i.Source == source).ToArray())
            {
                if (!cancelCondition(comparer, _NodeRequest.UserData)) continue;
                _NodeRequest.Cancel();
                _Count++;
            }
            if (_Count > 0)
            {
                Owner.Log(LogLevel.Information, _Count + " NodeRequests are canceled.");
            }
            return _Count;
        }
        public bool Remove(NodeRequest nodeRequest)
        {
            return Requests.Remove(nodeRequest);
        }
        public void AddFirst(NodeRequest nodeRequest)
        {
            Requests.Insert(0, nodeRequest);
        }
        /// <summary>
        /// If a request for this path is already active, it is returned unchanged. Otherwise the
        /// first pending request with that path is moved to the front of the queue, so [A, B, C]
        /// becomes [C, A, B] for C's path. Returns null when no request has that path.
        /// </summary>
        public NodeRequest SetPriorityHigh(string path)
        {
            NodeRequest _Request;
            var _ActiveRequest = ActiveRequests.Where(s=>s.Path == path).FirstOrDefault();
            if (_ActiveRequest != null)
                return _ActiveRequest;
            _Request = Requests.Where(s=>s.Path == path).FirstOrDefault();
            if (_Request == null)
            {
                return null;
            }
            else
                Requests.Remove(_Request);
            Requests.Insert(0, _Request);
            return _Request;
        }

        [SecuritySafeCritical]
        internal static string ToBase64(byte[] data, char key1, int key2)
        {
            // Returns null unless key1 XOR key2 equals 68.
            return (key1 ^ key2) == 68 ? Convert.ToBase64String(data) : null;
        }

        internal sealed class PathFilter
        {
        }
    }
}
