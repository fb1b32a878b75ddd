/*
 * Wraps a delegate command so it carries the tree node it belongs to and a flag for showing it
 * when that node is disabled. The constructor hands the execute logic, can-execute test, header
 * and gesture text to the base command, then queues the app model's public-commands-changed
 * callback on the node's dispatcher. FullText joins the node's full text and this command's text
 * with a slash.
 */
using System;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.NodeBase
{
    /// <summary>
    /// Delegate commands for a node of the tree
    /// </summary>
    public sealed class NodeDelegateCommand : DelegateCommand
    {
        private NodeBase node;
        private bool isPublic;
        /// <summary>
        /// Bound Node<see cref="NodeBase"/>
        /// </summary>
        public NodeBase Node
        {
            get { return node; }
            private set { node = value; }
        }

        public bool IsPublic
        {
            get { return isPublic; }
            private set { isPublic = value; }
        }

        public NodeDelegateCommand(NodeBase node, bool showWhenDisabledNode, Action<object> execute, Func<object, bool> canExecute, string header, string inputGestureText = null)
            : base(execute, canExecute, header, inputGestureText)
        {
            Node = node;
            IsPublic = showWhenDisabledNode;
            // The callback is queued to run later only when both the model and its callback exist;
            // the node must then be non-null because its Dispatcher is read.
            if (App.Model != null && App.Model.PublicDelegateCommandsChanged != null) Node.Dispatcher.BeginInvoke(App.Model.PublicDelegateCommandsChanged);
        }

        public string FullText
        {
            get
            {
                return Node.FullText + "/" + go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event.EventNode.GetCommandText<DelegateCommand>(this, 670, 691);
            }
        }

        internal static string DecodeString(int key, object a, object b, int id)
        {
            // The table index is id XORed with key, so id 5 with key 3 looks up entry 6.
            return weldavia.SL.Core.Internal.StringTable.Lookup("NodeDelegateCommand.DecodeString", id ^ key);
        }

        [System.Security.SecuritySafeCritical]
        internal static void ShredInto<T0, T1>(Shredder shredder, T1 item, int key1, int key2) where T1 : IShredable
        {
            // The item is removed only when the two keys XOR to 31, for example 16 and 15.
            if ((key1 ^ key2) == 31)
            {
                shredder.RemoveFromShredder(item);
            }
        }
    }
}
