namespace Helpers
{
    /// <summary>
    /// One call site names the string decoder Helpers.LocalizedStrings; it is Pairs.LocalizedStrings.
    /// </summary>
    internal static class LocalizedStrings
    {
        internal static string ResolveString(int key, int id, object state)
        {
            return global::Pairs.LocalizedStrings.ResolveString(key, id, state);
        }
    }
}
