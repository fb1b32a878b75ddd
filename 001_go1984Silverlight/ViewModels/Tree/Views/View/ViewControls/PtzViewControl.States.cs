namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    public partial class PtzViewControl
    {
        internal sealed class ModelAndViewNode
        {
            internal Model CurrentModel;
            internal ViewNode CurrentViewNode;
        }
    }
}
