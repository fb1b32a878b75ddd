using System;

namespace go1984Silverlight.ViewModels.Tree.Servers
{
    public sealed partial class ServersNode
    {
        internal static string DecodeString(int id, Type key1, int key2)
        {
            return weldavia.SL.Core.Internal.StringTable.Lookup("ServersNode.DecodeString", id ^ key2);
        }
    }
}
