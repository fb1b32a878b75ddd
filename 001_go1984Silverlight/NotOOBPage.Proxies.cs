using System.Security;

namespace go1984Silverlight
{
    partial class NotOOBPage
    {
        [SecuritySafeCritical]
        internal static string ConcatStrings(string first, string second, string third, string fourth, char key1, int key2)
        {
            return (key1 ^ key2) == 109 ? string.Concat(first, second, third, fourth) : null;
        }
    }
}
