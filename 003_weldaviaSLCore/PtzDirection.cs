/*
 * Lists eleven values numbered 0 to 10: Home, eight directions going clockwise from Left, then
 * ZoomIn and ZoomOut.
 */
namespace weldavia.SL.Core
{
    public enum PtzDirection
    {
        Home,
        Left, 
        LeftUp,
        Up,
        RightUp,
        Right,
        RightDown,
        Down,
        LeftDown,
        ZoomIn,
        ZoomOut,
    }
}
