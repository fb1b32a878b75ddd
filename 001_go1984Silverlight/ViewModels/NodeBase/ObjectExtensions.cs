namespace go1984Silverlight.ViewModels.NodeBase
{
    internal static class ObjectExtensions
    {
        /// <summary>
        /// True when the value is set (a node has a parent, and so siblings).
        /// </summary>
        internal static bool IsNotNull(this object value)
        {
            return value != null;
        }
    }
}
