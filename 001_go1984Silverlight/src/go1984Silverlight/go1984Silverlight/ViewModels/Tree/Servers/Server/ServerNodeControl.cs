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
    }
}
