/*
 * A sealed event-node control whose constructor loads its XAML markup from a relative component
 * path into itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event
{
 public sealed class EventDetail : EventNodeControl
 {
  private bool _contentLoaded;
  public EventDetail()
  {
   this.InitializeComponent();
  }

  public void InitializeComponent()
  {
   if (this._contentLoaded)
   {
    return;
   }
   this._contentLoaded = true;
   Application.LoadComponent(this, new Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Events/Event/EventDetail.xaml", UriKind.Relative));
  }
 }
}
