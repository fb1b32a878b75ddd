namespace weldavia.SL.Controls
{
    public sealed partial class ZoomControl
    {
        /// <summary>
        /// The zoom state of a property control.
        /// </summary>
        internal sealed class ZoomObjectData
        {
            internal AdornableContainer AdornableContainer;
            internal RemanentProperty<double> OpacityRemanentProperty;
            internal bool IsRuntime;
        }
    }
}
