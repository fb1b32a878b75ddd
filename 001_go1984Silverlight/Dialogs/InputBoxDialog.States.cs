using weldavia.SL.Core;

namespace go1984Silverlight.Dialogs
{
    public sealed partial class InputBoxDialog
    {
        internal sealed class DialogCommandState
        {
            internal bool IsEnabled;
            internal bool IsVisible;
            internal ViewModels.NodeBase.NodeBase Node;
            internal DelegateCommand ConfirmCommand;
            internal DelegateCommand CancelCommand;
        }
    }
}
