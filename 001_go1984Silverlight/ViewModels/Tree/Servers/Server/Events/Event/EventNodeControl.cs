/*
 * Tree node control for an event node, plus a helper that sets a selector's selected item only
 * when two keys pass a check.
 */
using go1984Silverlight.ViewModels.NodeBase;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event
{
 public class EventNodeControl : NodeControl<EventNode>
 {
  internal bool contentLoaded;

  public EventNodeControl()
  {
  }

  [System.Security.SecuritySafeCritical]
  internal static void SelectItem<T0, T1>(T0 selector, T1 item, int key1, char key2) where T0 : System.Windows.Controls.Primitives.Selector
  {
   // The char is XORed as its numeric code, so key1 75 with key2 (char)1 gives 74 and selects; any
   // other result leaves SelectedItem unchanged.
   if ((key1 ^ key2) == 74)
   {
    selector.SelectedItem = item;
   }
  }
 }
}
