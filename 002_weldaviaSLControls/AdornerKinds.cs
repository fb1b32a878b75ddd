/*
 * Declares two internal enums: AdornerKind names the eight compass handles around an element plus
 * Center, and ArrangeKind names alignment, size-matching and spacing operations.
 */
namespace weldavia.SL.Controls
{
    internal enum AdornerKind
    {
        /// <summary>
        /// Zero is the enum default, so an unset AdornerKind reads as None.
        /// </summary>
        None = 0,
        NorthWest = 1,
        North = 2,
        NorthEast = 3,
        West = 4,
        East = 5,
        SouthWest = 6,
        South = 7,
        SouthEast = 8,
        Center = 9
    }

    internal enum ArrangeKind
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
        CenterHorz = 4,
        CenterVert = 5,
        WidthMax = 6,
        HeightMax = 7,
        WidthMin = 8,
        HeightMin = 9,
        DistanceHorz = 10,
        DistanceVert = 11
    }
}
