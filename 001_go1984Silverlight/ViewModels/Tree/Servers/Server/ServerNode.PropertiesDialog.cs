/*
 * Gives the server node two asynchronous actions: awaiting RequestAsync, and showing a server
 * properties dialog until it closes.
 */
using System.Threading.Tasks;
using go1984Silverlight.Properties;
using go1984Silverlight.ViewModels.NodeBase;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode : NodeParentNodeChildBase<ServersNode, ServerNode, NodeBase.NodeBase>
    {
        private async void StartLiveStream()
        {
            await RequestAsync();
        }

        private async Task PropertiesAsync()
        {
            // The dialog receives this node as its parameter, and its title comes from the UI
            // string resources.
            var dlg = new DialogBox<ServerPropertiesDialog>(UiStrings.ServerPropertiesTitle, parameter: this);
            await dlg.ShowAsync();
        }
    }
}
