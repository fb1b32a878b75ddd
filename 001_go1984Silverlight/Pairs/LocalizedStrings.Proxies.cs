using System.Security;

namespace Pairs
{
    partial class LocalizedStrings
    {
        [SecuritySafeCritical]
        internal static bool AreEqual<T0, T1>(T0 first, T1 second, char key1, int key2)
        {
            return (key1 ^ key2) == 45 ? (first as string) == (second as string) : false;
        }
    }
}
