using weldavia.SL.Core;

namespace go1984Silverlight.Dialogs
{
    public sealed partial class InputBoxDialog
    {
        internal sealed class NodeHistoryState
        {
            internal bool NavigatingBackward;
            internal bool NavigatingForward;
            internal ViewModels.NodeBase.NodeBase Node;
            internal DelegateCommand BackwardCommand;
            internal DelegateCommand ForwardCommand;
        }
    }
}
