/*
 * Node control for the servers tree node, with a flag field and a helper that writes text only
 * when two keys combine correctly.
 */
namespace go1984Silverlight.ViewModels.Tree.Servers
{
	using System.IO.IsolatedStorage;
	using System.Windows;
	using System.Windows.Media.Animation;
	using go1984Silverlight.ViewModels.Tree.Servers.Server;
	using go1984Silverlight.ViewModels.NodeBase;

	public class ServersNodeControl : NodeControl<ServersNode>
	{
		internal bool IsInitialized;

		public ServersNodeControl()
		{
		}

		[System.Security.SecuritySafeCritical]
		internal static void WriteMessage(System.IO.TextWriter writer, string text, int key1, int key2)
		{
			// XOR of the keys must equal 121; for example, key1 120 and key2 1 pass, while
			// anything else writes nothing.
			if ((key1 ^ key2) == 121)
			{
				writer.WriteLine(text);
			}
		}
	}
}
