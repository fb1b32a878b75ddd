/*
 * Four states listed from Missing to Received. Missing is the zero value, so it is the default.
 */
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
	public enum PositionState { Missing, Queued, Downloading, Received }
}
