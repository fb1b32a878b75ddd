namespace go1984Silverlight
{
    public sealed partial class NotOOBPage
    {
        internal sealed class StateFlags
        {
            internal bool isReady;
        }
    }
}
