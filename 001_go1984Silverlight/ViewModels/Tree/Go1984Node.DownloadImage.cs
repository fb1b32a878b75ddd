/*
 * Downloads an image for the given address from the node's source server, sending the
 * Base64-encoded user name and password in custom headers and returning the response body as a
 * stream.
 */
using System;
using System.Net;
using System.Text;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.IO;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.Tree.Views;
using go1984Silverlight.Pages;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase.NodeBase>
    {
        public delegate void ExitHandler(object sender, ExitEventArgs e);
        public async Task<Stream> DownloadImageAsync(string address)
        {
            // The appended millisecond timestamp gives each call a distinct URL.
            string url = this.Source + "/servers/list/" + address + ".srslt" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string uri = Uri.EscapeUriString(url);

            WebHeaderCollection headers = new WebHeaderCollection();
            // A null Username makes GetBytes throw. An empty one encodes to an empty string, so
            // the check below skips the header.
            string encodedUser = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.Username));

            if (!string.IsNullOrEmpty(encodedUser))
                headers["X-WBCLOUD-USERNAME"] = encodedUser;

            string encodedPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.Password));

            if (!string.IsNullOrEmpty(encodedPassword))
                headers["X-WBCLOUD-PASSWORD"] = encodedPassword;

            var response = await GoWebClient.GetResponseAsync(uri, headers, null);

            // The stream is returned unread, and disposing it is left to the caller.
            return response.GetResponseStream();
        }
    }
}
