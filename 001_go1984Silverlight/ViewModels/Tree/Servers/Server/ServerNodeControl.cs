/*
 * A NodeControl specialised for ServerNode that carries a refresh flag and a static helper
 * returning strings from a shared lookup table.
 */
namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    using System.Windows;
    using System.Windows.Controls;
    using go1984Silverlight.ViewModels.NodeBase;
    public class ServerNodeControl : NodeControl<ServerNode>
    {
        internal bool IsRefreshing;
        public ServerNodeControl()
        {
        }

        internal static string DecodeString(int key1, int key2, int key3, int id)
        {
            // The lookup index is id XOR key1, so id 5 with key1 3 looks up entry 6.
            return weldavia.SL.Core.Internal.StringTable.Lookup("ServerNodeControl.DecodeString", id ^ key1);
        }
    }
}
