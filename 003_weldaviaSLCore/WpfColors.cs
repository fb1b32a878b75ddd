/*
 * Maps each WpfColorsEnum member to a fixed ARGB Color and back again. A static constructor fills
 * one private dictionary, keyed by each member's name string, once before any method runs, and
 * every lookup method reads from it afterwards. Forward lookups (enum to Color, enum to
 * SolidColorBrush) index the dictionary by name. The reverse lookup scans the stored values for an
 * exact Color match and parses the stored name back into the enum. A separate string helper parses
 * a color name case-insensitively into the enum without touching the dictionary at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
namespace weldavia.SL.Core
{
    /// <summary>
    /// Extension methods for the wpf color type.
    /// </summary>
    /// <remarks>
    /// This class takes its names (or should) from http://www.w3.org/TR/2003/WD-SVG11-20030114/types.html#ColorKeywords.
    /// </remarks>
    public static class WpfColors
    {
        /// <summary>
        /// Keys are enum names produced by ToString, not the enum values themselves, so a lookup
        /// for a member succeeds only if that exact name was added in the static constructor. The
        /// dictionary is written only during type initialization and only read afterwards, so every
        /// caller sees the same complete table.
        /// </summary>
        private static Dictionary<string, Color> _allColors;

        /// <summary>
        /// The runtime runs this once, before the first use of any member of the class. If any Add
        /// below throws, the class fails to initialize and every later call into it throws
        /// TypeInitializationException instead of returning a color.
        /// </summary>
        static WpfColors()
        {

            // Uses the default case-sensitive string comparer; this works because both the keys
            // here and the lookups in GetColor come from the same enum ToString, so casing always
            // agrees.
            _allColors = new Dictionary<string, Color>();
            // Color.FromArgb takes alpha first, then red, green and blue, each in 0–255; alpha 255
            // makes the color fully opaque. Add throws on a duplicate key, so each enum name may
            // appear only once in this list, and a new enum member needs its own line here before
            // GetColor can resolve it.
            _allColors.Add(WpfColorsEnum.AliceBlue.ToString(), Color.FromArgb(255, 240, 248, 255));
            _allColors.Add(WpfColorsEnum.AntiqueWhite.ToString(), Color.FromArgb(255, 250, 235, 215));
            _allColors.Add(WpfColorsEnum.Aqua.ToString(), Color.FromArgb(255, 0, 255, 255));
            _allColors.Add(WpfColorsEnum.Aquamarine.ToString(), Color.FromArgb(255, 127, 255, 212));
            _allColors.Add(WpfColorsEnum.Azure.ToString(), Color.FromArgb(255, 240, 255, 255));
            _allColors.Add(WpfColorsEnum.Beige.ToString(), Color.FromArgb(255, 245, 245, 220));
            _allColors.Add(WpfColorsEnum.Bisque.ToString(), Color.FromArgb(255, 255, 228, 196));
            _allColors.Add(WpfColorsEnum.Black.ToString(), Color.FromArgb(255, 0, 0, 0));
            _allColors.Add(WpfColorsEnum.BlanchedAlmond.ToString(), Color.FromArgb(255, 255, 235, 205));
            _allColors.Add(WpfColorsEnum.Blue.ToString(), Color.FromArgb(255, 0, 0, 255));
            _allColors.Add(WpfColorsEnum.BlueViolet.ToString(), Color.FromArgb(255, 138, 43, 226));
            _allColors.Add(WpfColorsEnum.BurlyWood.ToString(), Color.FromArgb(255, 222, 184, 135));
            _allColors.Add(WpfColorsEnum.CadetBlue.ToString(), Color.FromArgb(255, 95, 158, 160));
            _allColors.Add(WpfColorsEnum.Chartreuse.ToString(), Color.FromArgb(255, 127, 255, 0));
            _allColors.Add(WpfColorsEnum.Chocolate.ToString(), Color.FromArgb(255, 210, 105, 30));
            _allColors.Add(WpfColorsEnum.Coral.ToString(), Color.FromArgb(255, 255, 127, 80));
            _allColors.Add(WpfColorsEnum.CornflowerBlue.ToString(), Color.FromArgb(255, 100, 149, 237));
            _allColors.Add(WpfColorsEnum.Cornsilk.ToString(), Color.FromArgb(255, 255, 248, 220));
            _allColors.Add(WpfColorsEnum.Crimson.ToString(), Color.FromArgb(255, 220, 20, 60));
            // Cyan has the same channel values as Aqua above, so the reverse lookup by Color can
            // return either name for this color, depending on which of the two the dictionary
            // enumerates first.
            _allColors.Add(WpfColorsEnum.Cyan.ToString(), Color.FromArgb(255, 0, 255, 255));
            _allColors.Add(WpfColorsEnum.DarkBlue.ToString(), Color.FromArgb(255, 0, 0, 139));
            _allColors.Add(WpfColorsEnum.DarkCyan.ToString(), Color.FromArgb(255, 0, 139, 139));
            _allColors.Add(WpfColorsEnum.DarkGoldenrod.ToString(), Color.FromArgb(255, 184, 134, 11));
            _allColors.Add(WpfColorsEnum.DarkGray.ToString(), Color.FromArgb(255, 169, 169, 169));
            _allColors.Add(WpfColorsEnum.DarkGreen.ToString(), Color.FromArgb(255, 0, 100, 0));
            _allColors.Add(WpfColorsEnum.DarkKhaki.ToString(), Color.FromArgb(255, 189, 183, 107));
            _allColors.Add(WpfColorsEnum.DarkMagenta.ToString(), Color.FromArgb(255, 139, 0, 139));
            _allColors.Add(WpfColorsEnum.DarkOliveGreen.ToString(), Color.FromArgb(255, 85, 107, 47));
            _allColors.Add(WpfColorsEnum.DarkOrange.ToString(), Color.FromArgb(255, 255, 140, 0));
            _allColors.Add(WpfColorsEnum.DarkOrchid.ToString(), Color.FromArgb(255, 153, 50, 204));
            _allColors.Add(WpfColorsEnum.DarkRed.ToString(), Color.FromArgb(255, 139, 0, 0));
            _allColors.Add(WpfColorsEnum.DarkSalmon.ToString(), Color.FromArgb(255, 233, 150, 122));
            _allColors.Add(WpfColorsEnum.DarkSeaGreen.ToString(), Color.FromArgb(255, 143, 188, 143));
            _allColors.Add(WpfColorsEnum.DarkSlateBlue.ToString(), Color.FromArgb(255, 72, 61, 139));
            _allColors.Add(WpfColorsEnum.DarkSlateGray.ToString(), Color.FromArgb(255, 47, 79, 79));
            _allColors.Add(WpfColorsEnum.DarkTurquoise.ToString(), Color.FromArgb(255, 0, 206, 209));
            _allColors.Add(WpfColorsEnum.DarkViolet.ToString(), Color.FromArgb(255, 148, 0, 211));
            _allColors.Add(WpfColorsEnum.DeepPink.ToString(), Color.FromArgb(255, 255, 20, 147));
            _allColors.Add(WpfColorsEnum.DeepSkyBlue.ToString(), Color.FromArgb(255, 0, 191, 255));
            _allColors.Add(WpfColorsEnum.DimGray.ToString(), Color.FromArgb(255, 105, 105, 105));
            _allColors.Add(WpfColorsEnum.DodgerBlue.ToString(), Color.FromArgb(255, 30, 144, 255));
            _allColors.Add(WpfColorsEnum.Firebrick.ToString(), Color.FromArgb(255, 178, 34, 34));
            _allColors.Add(WpfColorsEnum.FloralWhite.ToString(), Color.FromArgb(255, 255, 250, 240));
            _allColors.Add(WpfColorsEnum.ForestGreen.ToString(), Color.FromArgb(255, 34, 139, 34));
            _allColors.Add(WpfColorsEnum.Fuchsia.ToString(), Color.FromArgb(255, 255, 0, 255));
            _allColors.Add(WpfColorsEnum.Gainsboro.ToString(), Color.FromArgb(255, 220, 220, 220));
            _allColors.Add(WpfColorsEnum.GhostWhite.ToString(), Color.FromArgb(255, 248, 248, 255));
            _allColors.Add(WpfColorsEnum.Gold.ToString(), Color.FromArgb(255, 255, 215, 0));
            _allColors.Add(WpfColorsEnum.Goldenrod.ToString(), Color.FromArgb(255, 218, 165, 32));
            _allColors.Add(WpfColorsEnum.Gray.ToString(), Color.FromArgb(255, 128, 128, 128));
            _allColors.Add(WpfColorsEnum.Green.ToString(), Color.FromArgb(255, 0, 128, 0));
            _allColors.Add(WpfColorsEnum.GreenYellow.ToString(), Color.FromArgb(255, 173, 255, 47));
            _allColors.Add(WpfColorsEnum.Honeydew.ToString(), Color.FromArgb(255, 240, 255, 240));
            _allColors.Add(WpfColorsEnum.HotPink.ToString(), Color.FromArgb(255, 255, 105, 180));
            _allColors.Add(WpfColorsEnum.IndianRed.ToString(), Color.FromArgb(255, 205, 92, 92));
            _allColors.Add(WpfColorsEnum.Indigo.ToString(), Color.FromArgb(255, 75, 0, 130));
            _allColors.Add(WpfColorsEnum.Ivory.ToString(), Color.FromArgb(255, 255, 255, 240));
            _allColors.Add(WpfColorsEnum.Khaki.ToString(), Color.FromArgb(255, 240, 230, 140));
            _allColors.Add(WpfColorsEnum.Lavender.ToString(), Color.FromArgb(255, 230, 230, 250));
            _allColors.Add(WpfColorsEnum.LavenderBlush.ToString(), Color.FromArgb(255, 255, 240, 245));
            _allColors.Add(WpfColorsEnum.LawnGreen.ToString(), Color.FromArgb(255, 124, 252, 0));
            _allColors.Add(WpfColorsEnum.LemonChiffon.ToString(), Color.FromArgb(255, 255, 250, 205));
            _allColors.Add(WpfColorsEnum.LightBlue.ToString(), Color.FromArgb(255, 173, 216, 230));
            _allColors.Add(WpfColorsEnum.LightCoral.ToString(), Color.FromArgb(255, 240, 128, 128));
            _allColors.Add(WpfColorsEnum.LightCyan.ToString(), Color.FromArgb(255, 224, 255, 255));
            _allColors.Add(WpfColorsEnum.LightGoldenrodYellow.ToString(), Color.FromArgb(255, 250, 250, 210));
            _allColors.Add(WpfColorsEnum.LightGray.ToString(), Color.FromArgb(255, 211, 211, 211));
            _allColors.Add(WpfColorsEnum.LightGreen.ToString(), Color.FromArgb(255, 144, 238, 144));
            _allColors.Add(WpfColorsEnum.LightPink.ToString(), Color.FromArgb(255, 255, 182, 193));
            _allColors.Add(WpfColorsEnum.LightSalmon.ToString(), Color.FromArgb(255, 255, 160, 122));
            _allColors.Add(WpfColorsEnum.LightSeaGreen.ToString(), Color.FromArgb(255, 32, 178, 170));
            _allColors.Add(WpfColorsEnum.LightSkyBlue.ToString(), Color.FromArgb(255, 135, 206, 250));
            _allColors.Add(WpfColorsEnum.LightSlateGray.ToString(), Color.FromArgb(255, 119, 136, 153));
            _allColors.Add(WpfColorsEnum.LightSteelBlue.ToString(), Color.FromArgb(255, 176, 196, 222));
            _allColors.Add(WpfColorsEnum.LightYellow.ToString(), Color.FromArgb(255, 255, 255, 224));
            _allColors.Add(WpfColorsEnum.Lime.ToString(), Color.FromArgb(255, 0, 255, 0));
            _allColors.Add(WpfColorsEnum.LimeGreen.ToString(), Color.FromArgb(255, 50, 205, 50));
            _allColors.Add(WpfColorsEnum.Linen.ToString(), Color.FromArgb(255, 250, 240, 230));
            // Magenta repeats Fuchsia's channel values (255, 0, 255), so GetWpfColorEnum(Color)
            // faces the same choice between two names as Aqua and Cyan.
            _allColors.Add(WpfColorsEnum.Magenta.ToString(), Color.FromArgb(255, 255, 0, 255));
            _allColors.Add(WpfColorsEnum.Maroon.ToString(), Color.FromArgb(255, 128, 0, 0));
            _allColors.Add(WpfColorsEnum.MediumAquamarine.ToString(), Color.FromArgb(255, 102, 205, 170));
            _allColors.Add(WpfColorsEnum.MediumBlue.ToString(), Color.FromArgb(255, 0, 0, 205));
            _allColors.Add(WpfColorsEnum.MediumOrchid.ToString(), Color.FromArgb(255, 186, 85, 211));
            _allColors.Add(WpfColorsEnum.MediumPurple.ToString(), Color.FromArgb(255, 147, 112, 219));
            _allColors.Add(WpfColorsEnum.MediumSeaGreen.ToString(), Color.FromArgb(255, 60, 179, 113));
            _allColors.Add(WpfColorsEnum.MediumSlateBlue.ToString(), Color.FromArgb(255, 123, 104, 238));
            _allColors.Add(WpfColorsEnum.MediumSpringGreen.ToString(), Color.FromArgb(255, 0, 250, 154));
            _allColors.Add(WpfColorsEnum.MediumTurquoise.ToString(), Color.FromArgb(255, 72, 209, 204));
            _allColors.Add(WpfColorsEnum.MediumVioletRed.ToString(), Color.FromArgb(255, 199, 21, 133));
            _allColors.Add(WpfColorsEnum.MidnightBlue.ToString(), Color.FromArgb(255, 25, 25, 112));
            _allColors.Add(WpfColorsEnum.MintCream.ToString(), Color.FromArgb(255, 245, 255, 250));
            _allColors.Add(WpfColorsEnum.MistyRose.ToString(), Color.FromArgb(255, 255, 228, 225));
            _allColors.Add(WpfColorsEnum.Moccasin.ToString(), Color.FromArgb(255, 255, 228, 181));
            _allColors.Add(WpfColorsEnum.NavajoWhite.ToString(), Color.FromArgb(255, 255, 222, 173));
            _allColors.Add(WpfColorsEnum.Navy.ToString(), Color.FromArgb(255, 0, 0, 128));
            _allColors.Add(WpfColorsEnum.OldLace.ToString(), Color.FromArgb(255, 253, 245, 230));
            _allColors.Add(WpfColorsEnum.Olive.ToString(), Color.FromArgb(255, 128, 128, 0));
            _allColors.Add(WpfColorsEnum.OliveDrab.ToString(), Color.FromArgb(255, 107, 142, 35));
            _allColors.Add(WpfColorsEnum.Orange.ToString(), Color.FromArgb(255, 255, 165, 0));
            _allColors.Add(WpfColorsEnum.OrangeRed.ToString(), Color.FromArgb(255, 255, 69, 0));
            _allColors.Add(WpfColorsEnum.Orchid.ToString(), Color.FromArgb(255, 218, 112, 214));
            _allColors.Add(WpfColorsEnum.PaleGoldenrod.ToString(), Color.FromArgb(255, 238, 232, 170));
            _allColors.Add(WpfColorsEnum.PaleGreen.ToString(), Color.FromArgb(255, 152, 251, 152));
            _allColors.Add(WpfColorsEnum.PaleTurquoise.ToString(), Color.FromArgb(255, 175, 238, 238));
            _allColors.Add(WpfColorsEnum.PaleVioletRed.ToString(), Color.FromArgb(255, 219, 112, 147));
            _allColors.Add(WpfColorsEnum.PapayaWhip.ToString(), Color.FromArgb(255, 255, 239, 213));
            _allColors.Add(WpfColorsEnum.PeachPuff.ToString(), Color.FromArgb(255, 255, 218, 185));
            _allColors.Add(WpfColorsEnum.Peru.ToString(), Color.FromArgb(255, 205, 133, 63));
            _allColors.Add(WpfColorsEnum.Pink.ToString(), Color.FromArgb(255, 255, 192, 203));
            _allColors.Add(WpfColorsEnum.Plum.ToString(), Color.FromArgb(255, 221, 160, 221));
            _allColors.Add(WpfColorsEnum.PowderBlue.ToString(), Color.FromArgb(255, 176, 224, 230));
            _allColors.Add(WpfColorsEnum.Purple.ToString(), Color.FromArgb(255, 128, 0, 128));
            _allColors.Add(WpfColorsEnum.Red.ToString(), Color.FromArgb(255, 255, 0, 0));
            _allColors.Add(WpfColorsEnum.RosyBrown.ToString(), Color.FromArgb(255, 188, 143, 143));
            _allColors.Add(WpfColorsEnum.RoyalBlue.ToString(), Color.FromArgb(255, 65, 105, 225));
            _allColors.Add(WpfColorsEnum.SaddleBrown.ToString(), Color.FromArgb(255, 139, 69, 19));
            _allColors.Add(WpfColorsEnum.Salmon.ToString(), Color.FromArgb(255, 250, 128, 114));
            _allColors.Add(WpfColorsEnum.SandyBrown.ToString(), Color.FromArgb(255, 244, 164, 96));
            _allColors.Add(WpfColorsEnum.SeaGreen.ToString(), Color.FromArgb(255, 46, 139, 87));
            _allColors.Add(WpfColorsEnum.SeaShell.ToString(), Color.FromArgb(255, 255, 245, 238));
            _allColors.Add(WpfColorsEnum.Sienna.ToString(), Color.FromArgb(255, 160, 82, 45));
            _allColors.Add(WpfColorsEnum.Silver.ToString(), Color.FromArgb(255, 192, 192, 192));
            _allColors.Add(WpfColorsEnum.SkyBlue.ToString(), Color.FromArgb(255, 135, 206, 235));
            _allColors.Add(WpfColorsEnum.SlateBlue.ToString(), Color.FromArgb(255, 106, 90, 205));
            _allColors.Add(WpfColorsEnum.SlateGray.ToString(), Color.FromArgb(255, 112, 128, 144));
            _allColors.Add(WpfColorsEnum.Snow.ToString(), Color.FromArgb(255, 255, 250, 250));
            _allColors.Add(WpfColorsEnum.SpringGreen.ToString(), Color.FromArgb(255, 0, 255, 127));
            _allColors.Add(WpfColorsEnum.SteelBlue.ToString(), Color.FromArgb(255, 70, 130, 180));
            _allColors.Add(WpfColorsEnum.Tan.ToString(), Color.FromArgb(255, 210, 180, 140));
            _allColors.Add(WpfColorsEnum.Teal.ToString(), Color.FromArgb(255, 0, 128, 128));
            _allColors.Add(WpfColorsEnum.Thistle.ToString(), Color.FromArgb(255, 216, 191, 216));
            _allColors.Add(WpfColorsEnum.Tomato.ToString(), Color.FromArgb(255, 255, 99, 71));
            // Transparent is the only entry with alpha 0, and its red, green and blue channels are
            // 255. A Color.FromArgb(0, 0, 0, 0) therefore does not equal this entry, and the
            // reverse lookup throws for it.
            _allColors.Add(WpfColorsEnum.Transparent.ToString(), Color.FromArgb(0, 255, 255, 255));
            _allColors.Add(WpfColorsEnum.Turquoise.ToString(), Color.FromArgb(255, 64, 224, 208));
            _allColors.Add(WpfColorsEnum.Violet.ToString(), Color.FromArgb(255, 238, 130, 238));
            _allColors.Add(WpfColorsEnum.Wheat.ToString(), Color.FromArgb(255, 245, 222, 179));
            _allColors.Add(WpfColorsEnum.White.ToString(), Color.FromArgb(255, 255, 255, 255));
            _allColors.Add(WpfColorsEnum.WhiteSmoke.ToString(), Color.FromArgb(255, 245, 245, 245));
            _allColors.Add(WpfColorsEnum.Yellow.ToString(), Color.FromArgb(255, 255, 255, 0));
            _allColors.Add(WpfColorsEnum.YellowGreen.ToString(), Color.FromArgb(255, 154, 205, 50));
        }


        /// <summary>
        /// Gets the color by enum.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>A color.</returns>
        public static Color GetColor(this WpfColorsEnum value)
        {
            // value.ToString() yields the member name, so WpfColorsEnum.Coral becomes "Coral" and
            // returns the Color built from (255, 255, 127, 80). A value cast from an integer that
            // matches no member turns into a digit string such as "999", which has no entry, so
            // the indexer throws KeyNotFoundException.
            return _allColors[value.ToString()];
        }


        /// <summary>
        /// Gets a solid brush of the color by enum.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>A brush.</returns>
        public static SolidColorBrush ToSolidColorBrush(this WpfColorsEnum value)
        {
            // Creates a new brush on each call, so one caller can change or freeze its brush
            // without affecting brushes handed to others. Any exception from GetColor, such as
            // KeyNotFoundException for an unlisted value, passes through unchanged before the
            // brush is built.
            return new SolidColorBrush(value.GetColor());
        }


        /// <summary>
        /// Gets the system enum for the given color.
        /// </summary>
        /// <param name="value">The color.</param>
        /// <returns>A system enum.</returns>
        public static WpfColorsEnum GetWpfColorEnum(this Color value)
        {
            // A linear scan over all entries, since the dictionary is indexed only by name and has
            // no index by color. The cost grows with the size of the table, and the first matching
            // entry ends the search.
            foreach (var item in _allColors)
            {
                // The == test compares channel values, so a color that differs in any one channel,
                // alpha included, finds no entry; for example, FromArgb(254, 255, 0, 0) does not
                // match Red. Where two names share a value, the one enumerated first is returned.
                // The key came from ToString of a defined member, so parsing it back gives that
                // member, and the ignoreCase flag does not change the result here.
                if (item.Value == value)
                    return (WpfColorsEnum)Enum.Parse(typeof(WpfColorsEnum), item.Key, true);
            }

            // Reached only when no entry equals the given color. The exception carries only the
            // parameter name, not the color that failed to match, so callers that need the value
            // must log it themselves.
            throw new ArgumentOutOfRangeException("value");
        }


        /// <summary>
        /// Gets the wpf enum for the given named color.
        /// </summary>
        /// <param name="color">The colors.</param>
        /// <returns>A color represented as WpfColorsEnum.</returns>
        public static WpfColorsEnum GetWpfColorEnum(string color)
        {
            // The null check comes before parsing so the caller gets ArgumentNullException naming
            // the "color" parameter rather than an exception raised from inside Enum.Parse.
            if (color == null)
                throw new ArgumentNullException("color");

            // Matching ignores case, so "aliceblue" and "ALICEBLUE" both give AliceBlue.
            // Enum.Parse also accepts a numeric string and returns that number as the enum even
            // when no member has it, while an empty string or a name that matches no member throws
            // ArgumentException. This method does not consult the dictionary, so a parsed value
            // still needs an entry there for GetColor or ToSolidColorBrush to succeed.
            return (WpfColorsEnum)Enum.Parse(typeof(WpfColorsEnum), color, true);
        }
    }
}
