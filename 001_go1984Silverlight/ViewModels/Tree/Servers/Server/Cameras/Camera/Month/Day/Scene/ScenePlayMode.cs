/*
 * Playback speed choices, each with a Description text. Realtime is the zero value and therefore
 * the default. Every is described as "Every Image".
 */
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using System.ComponentModel;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    public enum ScenePlayMode
    {
        [Description("Realtime")] 
        Realtime,
        [Description("Slow Motion 1/4")] 
        Slow4,
        [Description("Slow Motion 1/2")] 
        Slow2,
        [Description("Fast Forward 2")] 
        Fast2,
        [Description("Fast Forward 4")] 
        Fast4,
        [Description("Every Image")]
        Every,
    }
}
