/*
 * Binds the generic node control to EventsNode and adds a static check that reports elevated
 * permissions only for matching keys.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using go1984Silverlight.ViewModels.NodeBase;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events
{
	public class EventsNodeControl : NodeControl<EventsNode>
	{
		#region Constructors

		public EventsNodeControl() : base()
		{
			
		}
		#endregion

		[System.Security.SecuritySafeCritical]
		internal static bool IsServiceAvailable(int key1, char key2)
		{
			// Reads HasElevatedPermissions only when key1 XOR the char's code equals 66; any other
			// pair returns false.
			return (key1 ^ key2) == 66 ? Application.Current.HasElevatedPermissions : false;
		}
	}
}
