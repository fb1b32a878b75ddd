/*
 * Disconnected is explicitly 0, so an unset value reads as Disconnected, and Connected is 1.
 */
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public enum ConnectedState { Disconnected = 0, Connected }
}
