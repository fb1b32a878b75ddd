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
        private static Dictionary<string, Color> _allColors;

        static WpfColors()
        {

            _allColors = new Dictionary<string, Color>();
            _allColors.Add(WpfColorsEnum.aliceblue.ToString(), Color.FromArgb(255, 240, 248, 255));
            _allColors.Add(WpfColorsEnum.antiquewhite.ToString(), Color.FromArgb(255, 250, 235, 215));
            _allColors.Add(WpfColorsEnum.aqua.ToString(), Color.FromArgb(255, 0, 255, 255));
            _allColors.Add(WpfColorsEnum.aquamarine.ToString(), Color.FromArgb(255, 127, 255, 212));
            _allColors.Add(WpfColorsEnum.azure.ToString(), Color.FromArgb(255, 240, 255, 255));
            _allColors.Add(WpfColorsEnum.beige.ToString(), Color.FromArgb(255, 245, 245, 220));
            _allColors.Add(WpfColorsEnum.bisque.ToString(), Color.FromArgb(255, 255, 228, 196));
            _allColors.Add(WpfColorsEnum.black.ToString(), Color.FromArgb(255, 0, 0, 0));
            _allColors.Add(WpfColorsEnum.blanchedalmond.ToString(), Color.FromArgb(255, 255, 235, 205));
            _allColors.Add(WpfColorsEnum.blue.ToString(), Color.FromArgb(255, 0, 0, 255));
            _allColors.Add(WpfColorsEnum.blueviolet.ToString(), Color.FromArgb(255, 138, 43, 226));
            _allColors.Add(WpfColorsEnum.burlywood.ToString(), Color.FromArgb(255, 222, 184, 135));
            _allColors.Add(WpfColorsEnum.cadetblue.ToString(), Color.FromArgb(255, 95, 158, 160));
            _allColors.Add(WpfColorsEnum.chartreuse.ToString(), Color.FromArgb(255, 127, 255, 0));
            _allColors.Add(WpfColorsEnum.chocolate.ToString(), Color.FromArgb(255, 210, 105, 30));
            _allColors.Add(WpfColorsEnum.coral.ToString(), Color.FromArgb(255, 255, 127, 80));
            _allColors.Add(WpfColorsEnum.cornflowerblue.ToString(), Color.FromArgb(255, 100, 149, 237));
            _allColors.Add(WpfColorsEnum.cornsilk.ToString(), Color.FromArgb(255, 255, 248, 220));
            _allColors.Add(WpfColorsEnum.crimson.ToString(), Color.FromArgb(255, 220, 20, 60));
            _allColors.Add(WpfColorsEnum.cyan.ToString(), Color.FromArgb(255, 0, 255, 255));
            _allColors.Add(WpfColorsEnum.darkblue.ToString(), Color.FromArgb(255, 0, 0, 139));
            _allColors.Add(WpfColorsEnum.darkcyan.ToString(), Color.FromArgb(255, 0, 139, 139));
            _allColors.Add(WpfColorsEnum.darkgoldenrod.ToString(), Color.FromArgb(255, 184, 134, 11));
            _allColors.Add(WpfColorsEnum.darkgray.ToString(), Color.FromArgb(255, 169, 169, 169));
            _allColors.Add(WpfColorsEnum.darkgreen.ToString(), Color.FromArgb(255, 0, 100, 0));
            _allColors.Add(WpfColorsEnum.darkkhaki.ToString(), Color.FromArgb(255, 189, 183, 107));
            _allColors.Add(WpfColorsEnum.darkmagenta.ToString(), Color.FromArgb(255, 139, 0, 139));
            _allColors.Add(WpfColorsEnum.darkolivegreen.ToString(), Color.FromArgb(255, 85, 107, 47));
            _allColors.Add(WpfColorsEnum.darkorange.ToString(), Color.FromArgb(255, 255, 140, 0));
            _allColors.Add(WpfColorsEnum.darkorchid.ToString(), Color.FromArgb(255, 153, 50, 204));
            _allColors.Add(WpfColorsEnum.darkred.ToString(), Color.FromArgb(255, 139, 0, 0));
            _allColors.Add(WpfColorsEnum.darksalmon.ToString(), Color.FromArgb(255, 233, 150, 122));
            _allColors.Add(WpfColorsEnum.darkseagreen.ToString(), Color.FromArgb(255, 143, 188, 143));
            _allColors.Add(WpfColorsEnum.darkslateblue.ToString(), Color.FromArgb(255, 72, 61, 139));
            _allColors.Add(WpfColorsEnum.darkslategray.ToString(), Color.FromArgb(255, 47, 79, 79));
            _allColors.Add(WpfColorsEnum.darkturquoise.ToString(), Color.FromArgb(255, 0, 206, 209));
            _allColors.Add(WpfColorsEnum.darkviolet.ToString(), Color.FromArgb(255, 148, 0, 211));
            _allColors.Add(WpfColorsEnum.deeppink.ToString(), Color.FromArgb(255, 255, 20, 147));
            _allColors.Add(WpfColorsEnum.deepskyblue.ToString(), Color.FromArgb(255, 0, 191, 255));
            _allColors.Add(WpfColorsEnum.dimgray.ToString(), Color.FromArgb(255, 105, 105, 105));
            _allColors.Add(WpfColorsEnum.dodgerblue.ToString(), Color.FromArgb(255, 30, 144, 255));
            _allColors.Add(WpfColorsEnum.firebrick.ToString(), Color.FromArgb(255, 178, 34, 34));
            _allColors.Add(WpfColorsEnum.floralwhite.ToString(), Color.FromArgb(255, 255, 250, 240));
            _allColors.Add(WpfColorsEnum.forestgreen.ToString(), Color.FromArgb(255, 34, 139, 34));
            _allColors.Add(WpfColorsEnum.fuchsia.ToString(), Color.FromArgb(255, 255, 0, 255));
            _allColors.Add(WpfColorsEnum.gainsboro.ToString(), Color.FromArgb(255, 220, 220, 220));
            _allColors.Add(WpfColorsEnum.ghostwhite.ToString(), Color.FromArgb(255, 248, 248, 255));
            _allColors.Add(WpfColorsEnum.gold.ToString(), Color.FromArgb(255, 255, 215, 0));
            _allColors.Add(WpfColorsEnum.goldenrod.ToString(), Color.FromArgb(255, 218, 165, 32));
            _allColors.Add(WpfColorsEnum.gray.ToString(), Color.FromArgb(255, 128, 128, 128));
            _allColors.Add(WpfColorsEnum.green.ToString(), Color.FromArgb(255, 0, 128, 0));
            _allColors.Add(WpfColorsEnum.greenyellow.ToString(), Color.FromArgb(255, 173, 255, 47));
            _allColors.Add(WpfColorsEnum.honeydew.ToString(), Color.FromArgb(255, 240, 255, 240));
            _allColors.Add(WpfColorsEnum.hotpink.ToString(), Color.FromArgb(255, 255, 105, 180));
            _allColors.Add(WpfColorsEnum.indianred.ToString(), Color.FromArgb(255, 205, 92, 92));
            _allColors.Add(WpfColorsEnum.indigo.ToString(), Color.FromArgb(255, 75, 0, 130));
            _allColors.Add(WpfColorsEnum.ivory.ToString(), Color.FromArgb(255, 255, 255, 240));
            _allColors.Add(WpfColorsEnum.khaki.ToString(), Color.FromArgb(255, 240, 230, 140));
            _allColors.Add(WpfColorsEnum.lavender.ToString(), Color.FromArgb(255, 230, 230, 250));
            _allColors.Add(WpfColorsEnum.lavenderblush.ToString(), Color.FromArgb(255, 255, 240, 245));
            _allColors.Add(WpfColorsEnum.lawngreen.ToString(), Color.FromArgb(255, 124, 252, 0));
            _allColors.Add(WpfColorsEnum.lemonchiffon.ToString(), Color.FromArgb(255, 255, 250, 205));
            _allColors.Add(WpfColorsEnum.lightblue.ToString(), Color.FromArgb(255, 173, 216, 230));
            _allColors.Add(WpfColorsEnum.lightcoral.ToString(), Color.FromArgb(255, 240, 128, 128));
            _allColors.Add(WpfColorsEnum.lightcyan.ToString(), Color.FromArgb(255, 224, 255, 255));
            _allColors.Add(WpfColorsEnum.lightgoldenrodyellow.ToString(), Color.FromArgb(255, 250, 250, 210));
            _allColors.Add(WpfColorsEnum.lightgray.ToString(), Color.FromArgb(255, 211, 211, 211));
            _allColors.Add(WpfColorsEnum.lightgreen.ToString(), Color.FromArgb(255, 144, 238, 144));
            _allColors.Add(WpfColorsEnum.lightpink.ToString(), Color.FromArgb(255, 255, 182, 193));
            _allColors.Add(WpfColorsEnum.lightsalmon.ToString(), Color.FromArgb(255, 255, 160, 122));
            _allColors.Add(WpfColorsEnum.lightseagreen.ToString(), Color.FromArgb(255, 32, 178, 170));
            _allColors.Add(WpfColorsEnum.lightskyblue.ToString(), Color.FromArgb(255, 135, 206, 250));
            _allColors.Add(WpfColorsEnum.lightslategray.ToString(), Color.FromArgb(255, 119, 136, 153));
            _allColors.Add(WpfColorsEnum.lightsteelblue.ToString(), Color.FromArgb(255, 176, 196, 222));
            _allColors.Add(WpfColorsEnum.lightyellow.ToString(), Color.FromArgb(255, 255, 255, 224));
            _allColors.Add(WpfColorsEnum.lime.ToString(), Color.FromArgb(255, 0, 255, 0));
            _allColors.Add(WpfColorsEnum.limegreen.ToString(), Color.FromArgb(255, 50, 205, 50));
            _allColors.Add(WpfColorsEnum.linen.ToString(), Color.FromArgb(255, 250, 240, 230));
            _allColors.Add(WpfColorsEnum.magenta.ToString(), Color.FromArgb(255, 255, 0, 255));
            _allColors.Add(WpfColorsEnum.maroon.ToString(), Color.FromArgb(255, 128, 0, 0));
            _allColors.Add(WpfColorsEnum.mediumaquamarine.ToString(), Color.FromArgb(255, 102, 205, 170));
            _allColors.Add(WpfColorsEnum.mediumblue.ToString(), Color.FromArgb(255, 0, 0, 205));
            _allColors.Add(WpfColorsEnum.mediumorchid.ToString(), Color.FromArgb(255, 186, 85, 211));
            _allColors.Add(WpfColorsEnum.mediumpurple.ToString(), Color.FromArgb(255, 147, 112, 219));
            _allColors.Add(WpfColorsEnum.mediumseagreen.ToString(), Color.FromArgb(255, 60, 179, 113));
            _allColors.Add(WpfColorsEnum.mediumslateblue.ToString(), Color.FromArgb(255, 123, 104, 238));
            _allColors.Add(WpfColorsEnum.mediumspringgreen.ToString(), Color.FromArgb(255, 0, 250, 154));
            _allColors.Add(WpfColorsEnum.mediumturquoise.ToString(), Color.FromArgb(255, 72, 209, 204));
            _allColors.Add(WpfColorsEnum.mediumvioletred.ToString(), Color.FromArgb(255, 199, 21, 133));
            _allColors.Add(WpfColorsEnum.midnightblue.ToString(), Color.FromArgb(255, 25, 25, 112));
            _allColors.Add(WpfColorsEnum.mintcream.ToString(), Color.FromArgb(255, 245, 255, 250));
            _allColors.Add(WpfColorsEnum.mistyrose.ToString(), Color.FromArgb(255, 255, 228, 225));
            _allColors.Add(WpfColorsEnum.moccasin.ToString(), Color.FromArgb(255, 255, 228, 181));
            _allColors.Add(WpfColorsEnum.navajowhite.ToString(), Color.FromArgb(255, 255, 222, 173));
            _allColors.Add(WpfColorsEnum.navy.ToString(), Color.FromArgb(255, 0, 0, 128));
            _allColors.Add(WpfColorsEnum.oldlace.ToString(), Color.FromArgb(255, 253, 245, 230));
            _allColors.Add(WpfColorsEnum.olive.ToString(), Color.FromArgb(255, 128, 128, 0));
            _allColors.Add(WpfColorsEnum.olivedrab.ToString(), Color.FromArgb(255, 107, 142, 35));
            _allColors.Add(WpfColorsEnum.orange.ToString(), Color.FromArgb(255, 255, 165, 0));
            _allColors.Add(WpfColorsEnum.orangered.ToString(), Color.FromArgb(255, 255, 69, 0));
            _allColors.Add(WpfColorsEnum.orchid.ToString(), Color.FromArgb(255, 218, 112, 214));
            _allColors.Add(WpfColorsEnum.palegoldenrod.ToString(), Color.FromArgb(255, 238, 232, 170));
            _allColors.Add(WpfColorsEnum.palegreen.ToString(), Color.FromArgb(255, 152, 251, 152));
            _allColors.Add(WpfColorsEnum.paleturquoise.ToString(), Color.FromArgb(255, 175, 238, 238));
            _allColors.Add(WpfColorsEnum.palevioletred.ToString(), Color.FromArgb(255, 219, 112, 147));
            _allColors.Add(WpfColorsEnum.papayawhip.ToString(), Color.FromArgb(255, 255, 239, 213));
            _allColors.Add(WpfColorsEnum.peachpuff.ToString(), Color.FromArgb(255, 255, 218, 185));
            _allColors.Add(WpfColorsEnum.peru.ToString(), Color.FromArgb(255, 205, 133, 63));
            _allColors.Add(WpfColorsEnum.pink.ToString(), Color.FromArgb(255, 255, 192, 203));
            _allColors.Add(WpfColorsEnum.plum.ToString(), Color.FromArgb(255, 221, 160, 221));
            _allColors.Add(WpfColorsEnum.powderblue.ToString(), Color.FromArgb(255, 176, 224, 230));
            _allColors.Add(WpfColorsEnum.purple.ToString(), Color.FromArgb(255, 128, 0, 128));
            _allColors.Add(WpfColorsEnum.red.ToString(), Color.FromArgb(255, 255, 0, 0));
            _allColors.Add(WpfColorsEnum.rosybrown.ToString(), Color.FromArgb(255, 188, 143, 143));
            _allColors.Add(WpfColorsEnum.royalblue.ToString(), Color.FromArgb(255, 65, 105, 225));
            _allColors.Add(WpfColorsEnum.saddlebrown.ToString(), Color.FromArgb(255, 139, 69, 19));
            _allColors.Add(WpfColorsEnum.salmon.ToString(), Color.FromArgb(255, 250, 128, 114));
            _allColors.Add(WpfColorsEnum.sandybrown.ToString(), Color.FromArgb(255, 244, 164, 96));
            _allColors.Add(WpfColorsEnum.seagreen.ToString(), Color.FromArgb(255, 46, 139, 87));
            _allColors.Add(WpfColorsEnum.seashell.ToString(), Color.FromArgb(255, 255, 245, 238));
            _allColors.Add(WpfColorsEnum.sienna.ToString(), Color.FromArgb(255, 160, 82, 45));
            _allColors.Add(WpfColorsEnum.silver.ToString(), Color.FromArgb(255, 192, 192, 192));
            _allColors.Add(WpfColorsEnum.skyblue.ToString(), Color.FromArgb(255, 135, 206, 235));
            _allColors.Add(WpfColorsEnum.slateblue.ToString(), Color.FromArgb(255, 106, 90, 205));
            _allColors.Add(WpfColorsEnum.slategray.ToString(), Color.FromArgb(255, 112, 128, 144));
            _allColors.Add(WpfColorsEnum.snow.ToString(), Color.FromArgb(255, 255, 250, 250));
            _allColors.Add(WpfColorsEnum.springgreen.ToString(), Color.FromArgb(255, 0, 255, 127));
            _allColors.Add(WpfColorsEnum.steelblue.ToString(), Color.FromArgb(255, 70, 130, 180));
            _allColors.Add(WpfColorsEnum.tan.ToString(), Color.FromArgb(255, 210, 180, 140));
            _allColors.Add(WpfColorsEnum.teal.ToString(), Color.FromArgb(255, 0, 128, 128));
            _allColors.Add(WpfColorsEnum.thistle.ToString(), Color.FromArgb(255, 216, 191, 216));
            _allColors.Add(WpfColorsEnum.tomato.ToString(), Color.FromArgb(255, 255, 99, 71));
            _allColors.Add(WpfColorsEnum.transparent.ToString(), Color.FromArgb(0, 255, 255, 255));
            _allColors.Add(WpfColorsEnum.turquoise.ToString(), Color.FromArgb(255, 64, 224, 208));
            _allColors.Add(WpfColorsEnum.violet.ToString(), Color.FromArgb(255, 238, 130, 238));
            _allColors.Add(WpfColorsEnum.wheat.ToString(), Color.FromArgb(255, 245, 222, 179));
            _allColors.Add(WpfColorsEnum.white.ToString(), Color.FromArgb(255, 255, 255, 255));
            _allColors.Add(WpfColorsEnum.whitesmoke.ToString(), Color.FromArgb(255, 245, 245, 245));
            _allColors.Add(WpfColorsEnum.yellow.ToString(), Color.FromArgb(255, 255, 255, 0));
            _allColors.Add(WpfColorsEnum.yellowgreen.ToString(), Color.FromArgb(255, 154, 205, 50));
        }


        /// <summary>
        /// Gets the color by enum.
        /// </summary>
        /// <param name="value">The enum value.</param>
        /// <returns>A color.</returns>
        public static Color GetColor(this WpfColorsEnum value)
        {
            return _allColors[value.ToString()];
        }


        /// <summary>
        /// Gets the system enum for the given color.
        /// </summary>
        /// <param name="value">The color.</param>
        /// <returns>A system enum.</returns>
        public static WpfColorsEnum GetWpfColorEnum(this Color value)
        {
            foreach (var item in _allColors)
            {
                if (item.Value == value)
                    return (WpfColorsEnum)Enum.Parse(typeof(WpfColorsEnum), item.Key, true);
            }

            throw new ArgumentOutOfRangeException("value");
        }


        /// <summary>
        /// Gets the wpf enum for the given named color.
        /// </summary>
        /// <param name="color">The colors.</param>
        /// <returns>A color represented as WpfColorsEnum.</returns>
        public static WpfColorsEnum GetWpfColorEnum(string color)
        {
            if (color == null)
                throw new ArgumentNullException("color");

            return (WpfColorsEnum)Enum.Parse(typeof(WpfColorsEnum), color, true);
        }
    }
}
