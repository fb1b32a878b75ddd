// Stand-in: Silverlight namespaces that the project only names in using directives.
namespace System.Windows.Ink
{
    internal sealed class InkNamespace { }
}

namespace System.Windows.Documents
{
    internal sealed class DocumentsNamespace { }
}

namespace System.Windows.Automation
{
    internal sealed class AutomationNamespace { }
}

namespace System.Windows.Automation.Peers
{
    internal sealed class PeersNamespace { }
}
