/*
 * A scene node control for the tree whose static helpers each do one small step: hook a handler to
 * the per-frame rendering event, read a control's position or edit mode, read a version string or
 * a command's image, or take a maximum or an absolute value. The helpers share no state, and only
 * in GetAdornablePosition do the extra arguments change the result.
 */
using System;
using go1984Silverlight.ViewModels.NodeBase;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene
{
    public class SceneNodeControl : NodeControl<SceneNode>
    {
        internal bool isActive;

        public SceneNodeControl() { }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static void AttachRendering<T0>(System.EventHandler e, short h, short w)
        {
            // Once attached, e runs on every rendered frame until it is removed from the event.
            System.Windows.Media.CompositionTarget.Rendering += e;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static double GetAdornablePosition<T0>(T0 e, char h, char w) where T0 : weldavia.SL.Controls.AdornableControl
        {
            // The two chars pick the property by their XOR: 'A' (65) ^ 'R' (82) = 19, so the case
            // is 0 and Left is returned.
            switch ((h ^ w) - 19)
            {
                case 0:
                    return e.Left;
                case 1:
                    return e.Top;
                default:
                    // Any other XOR result returns this fixed value instead of a position.
                    return 0.2325828505387983;
            }
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static bool GetEditMode<T0>(T0 e, int h, int w) where T0 : weldavia.SL.Controls.AdornableContainer
        {
            return e.EditMode;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static double GetLargerValue(double e, double h, short w, short x)
        {
            return Math.Max(e, h);
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static string GetVersion<T0>(T0 e, short h, char w) where T0 : weldavia.SL.Core.Global
        {
            return e.Version;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static double GetAbsoluteValue(double e, short h, short w)
        {
            return Math.Abs(e);
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static int GetMillisecond(ref DateTime e, short h, short w)
        {
            return e.Millisecond;
        }

        [System.Security.SecuritySafeCriticalAttribute]
        internal static System.Windows.Media.Imaging.BitmapImage GetImageSource<T0>(T0 e, short h, char w)
            where T0 : weldavia.SL.Core.DelegateCommand
        {
            // The as cast gives null when Image is not a BitmapImage, so callers get null rather
            // than an exception.
            return e.Image as System.Windows.Media.Imaging.BitmapImage;
        }
    }
}
