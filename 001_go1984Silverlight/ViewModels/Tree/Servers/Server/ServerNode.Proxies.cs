using System.IO;
using System.Security;
using System.Text;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    partial class ServerNode
    {
        [SecuritySafeCritical]
        internal static Stream ToTextStream(string text, int key1, int key2)
        {
            return (key1 ^ key2) == 29 ? new MemoryStream(Encoding.UTF8.GetBytes(text)) : null;
        }
    }
}
