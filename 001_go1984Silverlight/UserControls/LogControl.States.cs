namespace go1984Silverlight.UserControls
{
    public sealed partial class LogControl
    {
        internal sealed class StateHolder
        {
            internal string Value;
        }
    }
}
