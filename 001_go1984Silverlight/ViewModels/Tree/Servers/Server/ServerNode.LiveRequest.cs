/*
 * Configures an HTTP request as a UTF-8 plain-text POST with a custom header, then returns its
 * request stream for the caller to write the body.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;

using go1984Silverlight.ViewModels.NodeBase;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode: NodeParentNodeChildBase<ServersNode, ServerNode, NodeBase.NodeBase>
    {				
        private async Task<Stream> OpenStreamAsync(HttpWebRequest req)
        {
            req.Headers["HEADER_NAME"] = "HEADER_VALUE";

            req.Method = "POST";

            req.ContentType = "text/plain; charset=UTF-8";

            // The settings above must come before this call, because HttpWebRequest rejects
            // changes once the request stream is open.
            return await req.GetRequestStreamAsync();
        }
    }
}
