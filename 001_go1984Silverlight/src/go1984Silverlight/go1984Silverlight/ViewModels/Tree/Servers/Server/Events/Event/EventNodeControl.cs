using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event.Thumbnails;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event.Thumbnails.Thumbnail;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event
{
 public class EventNodeControl : NodeControl<EventNode>
 {
  internal bool isActive;

  public EventNodeControl()
  {
  }
 }
}
