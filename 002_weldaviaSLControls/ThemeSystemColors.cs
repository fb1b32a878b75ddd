/*
 * Exposes a fixed set of named Windows system colors as static read-only Color properties, so
 * themes and controls can ask for them by name. Each getter forwards to one of two lookup helpers,
 * FocusUserControl.GetSystemColor or AdornableContainer.GetSystemColor, and passes a pair of
 * constant arguments that selects the color. Nothing is cached or stored here, so every read
 * repeats the lookup. The class therefore holds no state and needs no particular order of calls.
 */
using System.Windows;
using System.Windows.Media;

namespace weldavia.SL.Controls
{
    /// <summary>
    /// System colors of Windows.
    /// <see cref="http://msdn.microsoft.com/en-us/library/system.drawing.systemcolors_properties(v=vs.110).aspx"/>
    /// </summary>
    public sealed class ThemeSystemColors
    {
        /// <summary>
        /// Color is a value type, so each getter hands back its own copy. A caller that changes the
        /// returned value does not change what the next read returns.
        /// </summary>
        public static Color ActiveBorderColor
        {
            get { return FocusUserControl.GetSystemColor('Ə', 479); }
        }

        /// <summary>
        /// Getters backed by AdornableContainer pass two integers and apply an explicit cast to
        /// Color on the result. Those backed by FocusUserControl pass a character and an integer
        /// and return the result without a cast.
        /// </summary>
        public static Color ActiveCaptionColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(298, 275); }
        }

        public static Color ActiveCaptionTextColor
        {
            get { return FocusUserControl.GetSystemColor('ͬ', 829); }
        }

        public static Color AppWorkspaceColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(1012, 974); }
        }

        public static Color DesktopColor
        {
            get { return FocusUserControl.GetSystemColor('ά', 1022); }
        }

        public static Color ControlColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(820, 776); }
        }

        public static Color ControlDarkColor
        {
            get { return FocusUserControl.GetSystemColor('\u0098', 203); }
        }

        public static Color ControlDarkDarkColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(962, 1023); }
        }

        public static Color ControlLightColor
        {
            get { return FocusUserControl.GetSystemColor('˼', 680); }
        }

        public static Color ControlLightLightColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(182, 137); }
        }

        public static Color ControlTextColor
        {
            get { return FocusUserControl.GetSystemColor('Ǡ', 437); }
        }

        public static Color GrayTextColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(429, 493); }
        }

        public static Color HighlightColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(682, 747); }
        }

        public static Color HighlightTextColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(572, 638); }
        }

        public static Color InactiveBorderColor
        {
            get { return FocusUserControl.GetSystemColor('È', 158); }
        }

        public static Color InactiveCaptionColor
        {
            get { return FocusUserControl.GetSystemColor('̪', 893); }
        }

        public static Color InactiveCaptionTextColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(435, 496); }
        }

        public static Color InfoColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(952, 1020); }
        }

        public static Color InfoTextColor
        {
            get { return FocusUserControl.GetSystemColor('ɢ', 570); }
        }

        public static Color MenuColor
        {
            get { return FocusUserControl.GetSystemColor('Ű', 297); }
        }

        public static Color MenuTextColor
        {
            get { return FocusUserControl.GetSystemColor('Ŷ', 301); }
        }

        public static Color ScrollBarColor
        {
            get { return FocusUserControl.GetSystemColor('̐', 844); }
        }

        /// <summary>
        /// The pair of arguments, not the property name, decides which color comes back. Changing
        /// either constant changes the color this property reports.
        /// </summary>
        public static Color WindowColor
        {
            get { return FocusUserControl.GetSystemColor('ſ', 290); }
        }

        public static Color WindowFrameColor
        {
            get { return (Color)AdornableContainer.GetSystemColor(1016, 957); }
        }

        public static Color WindowTextColor
        {
            // Adding another system color means adding another getter of the same shape, with its
            // own argument pair for one of the two helpers.
            get { return (Color)AdornableContainer.GetSystemColor(422, 480); }
        }
    }
}
