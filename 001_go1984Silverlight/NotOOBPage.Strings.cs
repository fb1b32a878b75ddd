namespace go1984Silverlight
{
    partial class NotOOBPage
    {
        internal static string DecodeString(int id, long key1, int key2)
        {
            return weldavia.SL.Core.Internal.StringTable.Lookup("NotOOBPage.DecodeString", id ^ key2);
        }
    }
}
