/*
 * Keeps a back and forward history of tree nodes as two stacks around a current node, with the
 * current node, both navigating flags and both commands held in a shared
 * InputBoxDialog.NodeHistoryState. A tree selection pushes the old current node onto the backward
 * stack and clears the forward stack, unless a back or forward step is running. A back or forward
 * step pops a node and calls its LoadData; only on success does the old current node go onto the
 * opposite stack. Browser navigation is turned into these steps by comparing the target with the
 * top of each stack.
 */
using System;
using System.Collections.Generic;
using go1984Silverlight.Dialogs;
using weldavia.Core;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.NodeBase
{
    public sealed class NodeHistory : NotifiableObject
    {
        private NodeHistory()
        {
            _nodeHistoryState = new InputBoxDialog.NodeHistoryState();
            Backward = new Stack<NodeBase>();
            Forward = new Stack<NodeBase>();
        }

        private static readonly object SyncRoot = new object();
        private static volatile NodeHistory _instance;

        public static NodeHistory Instance
        {
            get
            {
                // The second null check inside the lock stops two threads that both saw null from
                // each creating an instance.
                if (_instance == null) lock (SyncRoot) if (_instance == null) _instance = new NodeHistory();
                return _instance;
            }
        }

        private Stack<NodeBase> Backward { get; set; }
        private Stack<NodeBase> Forward { get; set; }

        private bool NavigatingBackward
        {
            get { return _nodeHistoryState.NavigatingBackward; }
            set { _nodeHistoryState.NavigatingBackward = value; }
        }

        private bool NavigatingForward
        {
            get { return _nodeHistoryState.NavigatingForward; }
            set { _nodeHistoryState.NavigatingForward = value; }
        }

        private NodeBase CurrentNode
        {
            get { return _nodeHistoryState.Node; }
            set { _nodeHistoryState.Node = value; }
        }

        public void TreeNodeSelected(NodeBase node)
        {
            try
            {
                if (node == null) return;
                // Reselecting the current node leaves both stacks untouched.
                if (node == CurrentNode) return;
                // While GoBackward or GoForward runs, its flag is set, so a selection only moves
                // the current node and leaves the stacks as that step arranges them.
                if (!NavigatingBackward && !NavigatingForward)
                {
                    if (CurrentNode != null)
                        Backward.Push(CurrentNode);
                    // A fresh selection drops all forward history.
                    Forward.Clear();
                }
                CurrentNode = node;
            }
            finally
            {
                BackwardCommand.CanExecute(null);
                ForwardCommand.CanExecute(null);
            }
        }

        private bool BackwardEnabled { get { return Backward.Count > 0; } }

        private bool ForwardEnabled { get { return Forward.Count > 0; } }

        // called by manual back button click
        public void GoBackward()
        {
            NavigatingBackward = true;
            try
            {
                if (BackwardEnabled)
                {
                    // The current node is captured before the pop because it is the node that goes
                    // onto the forward stack.
                    var tmpCurrentNode = CurrentNode;
                    var node = Backward.Pop();
                    // If LoadData returns false, the popped node is lost and the forward stack
                    // stays as it was. Example: with Backward [A], current B and Forward empty, A
                    // is popped, loads, and B is pushed, giving Forward [B].
                    if (node.LoadData())
                    {
                        if (ForwardEnabled)
                        {
                            // This check keeps the same node from being pushed twice in a row.
                            if (Forward.Peek() != tmpCurrentNode)
                                Forward.Push(tmpCurrentNode);
                        }
                        else
                            Forward.Push(tmpCurrentNode);
                    }
                }
            }
            finally
            {
                BackwardCommand.CanExecute(null);
                ForwardCommand.CanExecute(null);
                // The flag is cleared only after the stacks and commands are updated.
                NavigatingBackward = false;
            }
        }

        public bool IsBackwardType(Type type)
        {
            // This check keeps Peek from running on an empty stack, where it would throw.
            if (!BackwardEnabled) return false;
            return type.IsInstanceOfType(Backward.Peek());
        }

        private void GoForward()
        {
            NavigatingForward = true;
            try
            {
                if (ForwardEnabled)
                {
                    var tmpCurrentNode = CurrentNode;
                    var node = Forward.Pop();
                    if (node.LoadData())
                    {
                        if (BackwardEnabled)
                        {
                            if (Backward.Peek() != tmpCurrentNode)
                                Backward.Push(tmpCurrentNode);
                        }
                        else
                            Backward.Push(tmpCurrentNode);
                    }
                }
            }
            finally
            {
                BackwardCommand.CanExecute(null);
                ForwardCommand.CanExecute(null);
                NavigatingForward = false;
            }
        }

        public DelegateCommand BackwardCommand
        {
            // The command is created once and kept in the shared state; its can-execute check
            // reads the backward stack count live.
            get { return _nodeHistoryState.BackwardCommand ?? (_nodeHistoryState.BackwardCommand = new DelegateCommand(n => GoBackward(), n => BackwardEnabled)); }
        }

        public DelegateCommand ForwardCommand
        {
            get { return _nodeHistoryState.ForwardCommand ?? (_nodeHistoryState.ForwardCommand = new DelegateCommand(n => GoForward(), (n) => ForwardEnabled)); }
        }

        private InputBoxDialog.NodeHistoryState _nodeHistoryState;

        // called from browser
        public void BrowserNavigatedTo(NodeBase node)
        {
            // If the browser target is on top of the backward stack, it is treated as a back step.
            // If neither stack top matches, the node is only loaded, and any history change comes
            // from a later selection.
            if (BackwardEnabled && Backward.Peek() == node)
            {
                // back triggerd by brwoser back button
                GoBackward();
            }
            else if (ForwardEnabled && Forward.Peek() == node)
            {
                // forward triggered by browser forward button
                GoForward();
            }
            else
                // browser navigated to new url
                node.LoadData();
        }
    }
}
