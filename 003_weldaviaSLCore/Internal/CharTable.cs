/*
 * Holds one static character array that is shared across the assembly; it stays null until
 * something assigns it.
 */
namespace weldavia.SL.Core.Internal
{
    class CharTable
    {
        internal static char[] Chars;
    }
}
