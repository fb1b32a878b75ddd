/*
 * Declares the delegate signature for handlers that take a sender and DoubleClickEventArgs.
 */
namespace weldavia.SL.Core
{
    public delegate void DoubleClickHandler(object sender, DoubleClickEventArgs e);
}
