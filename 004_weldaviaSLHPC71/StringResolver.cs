using weldavia.SL.Core;

namespace weldavia.SL.HPC71
{
    /// <summary>
    /// 文字列デコーダ
    /// </summary>
    internal static class StringResolver
    {
        internal static string DecodeString(int id, object state, int key1, int key2)
        {
            return weldavia.SL.Core.Internal.StringTable.Lookup("StringResolver.DecodeString", id ^ key1 ^ key2);
        }

        internal static class GlobalHelpers
        {
            internal static Global GetGlobalInstance()
            {
                return Global.Instance;
            }
        }
    }

    /// <summary>
    /// プラットフォーム判定
    /// </summary>
    internal static class Platform
    {
        internal static bool IsMacPlatform(Global global)
        {
            return global.IsMac;
        }
    }
}
