/*
 * A control whose constructor loads its markup once, guarded by IsLoaded, from a relative URI that
 * NodeDelegateCommand.DecodeString produces. Alongside it are static helpers for stream seeking,
 * storyboard targeting, Math.Min, Substring and the browser name, plus three field-only holder
 * classes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Windows.Shapes;
using go1984Silverlight.ViewModels.Tree.Views.View;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.NodeBase;
using System.Windows.Browser;
using System.Windows.Controls.Theming;
using go1984Silverlight.UserControls;
using go1984Silverlight.ViewModels.Tree;
using go1984Silverlight.ViewModels.Tree.Servers;
namespace go1984Silverlight.ViewModels.Tree.Views
{
 public sealed class ViewsDetail : ViewsNodeControl
 {
  public ViewsDetail()
  {
  InitializeComponent();
  }

  /// <summary>
  /// IsLoaded is set before loading, so a repeated call returns at once and the markup is never
  /// loaded twice.
  /// </summary>
  public void InitializeComponent()
  {
   if (IsLoaded)
    return;
   IsLoaded = true;
   SceneDetail.LoadComponent<Uri, object>(this, new Uri(NodeDelegateCommand.DecodeString(4, null, null, 1542340173), UriKind.Relative), 593, 563);
  }

  internal static long SeekStream<T0>(T0 stream, long offset, SeekOrigin origin, char check1, short check2) where T0 : Stream
  {
   // Returns the new position; with SeekOrigin.Current or End the offset is relative, not
   // absolute.
   return stream.Seek(offset, origin);
  }

  internal static void ApplyTargetProperty<T0, T1>(T1 timeline, T0 path, int check1, int check2) where T0 : PropertyPath where T1 : Timeline
  {
   Storyboard.SetTargetProperty(timeline, path);
  }

  internal static int GetMinimum(int first, int second, int check1, char check2)
  {
   return Math.Min(first, second);
  }

  internal static string GetSubstring<T0>(T0 text, int startIndex, int length, int check1, short check2) where T0 : class
  {
   // A non-string argument throws InvalidCastException; Substring throws when startIndex plus
   // length passes the end, e.g. length 5 from index 3 of eight characters works, from index 4 it
   // throws.
   return ((string)(object)text).Substring(startIndex, length);
  }

  internal static string GetBrowserName<T0>(T0 browser, char check1, int check2) where T0 : BrowserInformation
  {
   return browser.Name;
  }

  internal sealed class IndexHolder
  {
   internal int Index;

   internal IndexHolder()
   {
   }
  }

  internal sealed class NodeHolder
  {
   internal NodeBase.NodeBase Node;
   internal int Depth;

   internal NodeHolder()
   {
   }
  }

  internal sealed class PathPair
  {
   internal System.Windows.Shapes.Path FirstPath;
   internal System.Windows.Shapes.Path SecondPath;

   internal PathPair()
   {
   }
  }
 }
}
