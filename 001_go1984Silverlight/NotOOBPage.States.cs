namespace go1984Silverlight
{
    public sealed partial class NotOOBPage
    {
        internal sealed class ComponentState
        {
            internal bool isReady;
        }
    }
}
