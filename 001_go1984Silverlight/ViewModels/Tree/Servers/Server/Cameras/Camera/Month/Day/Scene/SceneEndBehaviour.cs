/*
 * Choices for what happens when a scene ends. Each member carries a Description text; NextScene
 * and PreviousScene use the shorter "Next" and "Previous".
 */
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using System.ComponentModel;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    public enum SceneEndBehaviour
    {
        [Description("Stop")]
        Stop,
        [Description("Repeat")]
        Repeat,
        [Description("Next")]
        NextScene,
        [Description("Previous")]
        PreviousScene
    }
}
