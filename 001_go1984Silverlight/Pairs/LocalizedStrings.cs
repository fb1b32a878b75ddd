namespace Pairs
{
    public static partial class LocalizedStrings
    {
        internal static string ResolveString(int key, int id, object state)
        {
            return weldavia.SL.Core.Internal.StringTable.Lookup("LocalizedStrings.ResolveString", id ^ key);
        }

        /// <summary>
        /// The caption of a command that has no text of its own.
        /// </summary>
        internal static string GetFallbackText()
        {
            return "Play";
        }
    }
}
