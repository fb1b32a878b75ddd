namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class Go1984Node
    {
        internal sealed class ConnectServerStateMachine
        {
        }

        internal sealed class DownloadImageStateMachine
        {
        }
    }
}

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode
    {
        internal sealed class RefreshTimerState
        {
        }
    }
}

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    public sealed partial class CameraNode
    {
        internal sealed class CameraPollStateMachine
        {
        }
    }
}

namespace go1984Silverlight.UserControls
{
    public sealed partial class DayControl
    {
        internal sealed class DayFilter
        {
        }
    }
}

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    internal sealed class Match<TFirst, TSecond>
    {
    }
}
