using System.Linq;
using System.Threading.Tasks;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using weldavia.SL.Core;

namespace go1984Silverlight.ViewModels.Tree.Servers
{
    /// <summary>
    /// The go1984 servers of the gateway: added, edited and removed by the user.
    /// </summary>
    public sealed partial class ServersNode : NodeParentNodeChildBase<Go1984Node, ServersNode, ServerNode>
    {
        private bool isResetting;

        public ServersNode()
            : base(true, true, false, false, false, false)
        {
            Text = "Servers";
            ImageSource = ImageResources.GetImage("servers_16.png");
        }

        /// <summary>
        /// The secure address prefix that goes through the client HTTP stack too.
        /// </summary>
        public static string HttpsPrefix
        {
            get { return "https://"; }
        }

        /// <summary>
        /// A new server with a name of its own.
        /// </summary>
        protected override Task<ServerNode> AddAsync()
        {
            var names = ChildrenAndFolders.Select(n => n.Text);
            var server = new ServerNode { MasterParent = this, Name = "Server".MakeUnique(names) };
            return Task.FromResult(server);
        }

        /// <summary>
        /// A server the user added gets its properties edited at once.
        /// </summary>
        protected override void AddCommandExecuted(ServerNode newChild)
        {
            newChild.EditCommand.Execute(null);
        }

        /// <summary>
        /// Ends the connections of all servers.
        /// </summary>
        public void Shutdown()
        {
            isResetting = true;
            try
            {
                foreach (var server in Children)
                    server.ApplicationExit();
            }
            finally
            {
                isResetting = false;
            }
        }

        internal bool GetIsResetting()
        {
            return isResetting;
        }
    }
}
