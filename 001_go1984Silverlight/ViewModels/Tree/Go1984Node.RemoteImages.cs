/*
 * Fetches a list of image names from the server at Source, and holds the node's remote image cache
 * and its HPC-active check property. RemoteImageDir builds a request and hands it to
 * GoWebClient.GetStream, passing the caller's callback along as state. The download returns to
 * OnImageDirStreamReceived, which splits the response into names and calls that callback.
 * AddRemoteImageNames has the callback's signature and refills RemoteImageNames.
 */
using System.IO.IsolatedStorage;
using System.Net;
using System.Text;
using System.Collections.Generic;
using go1984Silverlight.Dialogs;
using System.Windows;
using System.Windows.Media.Imaging;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using System;
using System.Collections.ObjectModel;
using System.IO;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
using System.Linq;
using weldavia.SL.Controls;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using Pairs;

namespace go1984Silverlight.ViewModels.Tree {
  public sealed partial class Go1984Node : NodeWithChildren<Go1984Node, NodeBase.NodeBase> {
    public sealed class ExitEventArgs : EventArgs {
      public ExitEventArgs() {
      }
    }
    public void RemoteImageDir(Action<Exception, string[]> imageDirReceived) {
      // Appending DateTime.Now.Ticks makes every request URL different.
      var requested = Uri.EscapeUriString(string.Concat(Source, CamerasNodeControl.DecryptString(3710045, null, 7), DateTime.Now.Ticks));
      WebHeaderCollection headers = new WebHeaderCollection();
      var encodedUsername = Convert.ToBase64String(Encoding.UTF8.GetBytes(Username));
      // Base64 of an empty string is empty, so an empty Username adds no header.
      if (!string.IsNullOrEmpty(encodedUsername)) {
        headers[CameraSelectorUserControl.DecodeString(3, 5L, 2147295412)] = encodedUsername;
      }
      var encodedPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(Password));
      if (!string.IsNullOrEmpty(encodedPassword)) {
        headers[ServerNodeControl.DecodeString(4, 5, 30, 1706829094)] = encodedPassword;
      }
      // The caller's callback is passed through as state and arrives as the imageDirReceived
      // argument of OnImageDirStreamReceived.
      weldavia.SL.Core.GoWebClient.GetStream<Action<Exception, string[]>>(requested, OnImageDirStreamReceived, imageDirReceived, true, headers);
    }
    /// <summary>
    /// If the callback is null, nothing is read. If the stream is null, the callback gets a null
    /// array along with ex.
    /// </summary>
    private void OnImageDirStreamReceived(IAsyncResult asyncResult, Stream stream, WebHeaderCollection headers, Action<Exception, string[]> imageDirReceived, Exception ex) {
      if (imageDirReceived != null) {
        string[] result = null;
        if (stream != null) {
          // Empty entries are dropped, so "a", separator, separator, "b" gives ["a","b"].
          result = new StreamReader(stream).ReadToEnd().Split(new string[] { ServerNodeControl.DecodeString(5, 4, 27, 1706829069) }, StringSplitOptions.RemoveEmptyEntries);
        }
        imageDirReceived(ex, result);
      }
    }
    private void AddRemoteImageNames(Exception ex, string[] imageNames) {
      // Clearing first keeps repeated calls from stacking up names. The list always starts with
      // one fixed entry.
      RemoteImageNames.Clear();
      RemoteImageNames.Add(ServerNodeControl.DecodeString(2, 12, 3, 1706829580));
      foreach (var imageName in imageNames) {
        RemoteImageNames.Add(imageName);
      }
    }
    public ObservableCollection<string> RemoteImageNames {
      get {
        // Created on first access. Later reads return the same collection.
        remoteImageNames = (remoteImageNames ?? new ObservableCollection<string>());
        return remoteImageNames;
      }
    }
    public Dictionary<string, BitmapImage> RemoteImages {
      // Lazily created and stored on commands.ImageCache, so every reader shares one dictionary.
      get { return (commands.ImageCache = (commands.ImageCache ?? new Dictionary<string, BitmapImage>())); }
    }
    public static DependencyProperty UnhandledExceptionTextProperty = DependencyProperty.Register(LocalizedStrings.ResolveString(5, 1437369652, null), typeof(object), typeof(Go1984Node), new PropertyMetadata(null));
    public CheckProperty HPCActiveCheckProperty {
      get {
        // Built once and kept on commands. Reading HPCActive also triggers this creation.
        if (commands.HPCActive == null) {
          commands.HPCActive = new CheckProperty(this, CameraSelectorUserControl.DecodeString(0, 8L, 2147296487), true, go1984Silverlight.ViewModels.Tree.ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '7', 1385596956, 0), LocalizedStrings.ResolveString(7, 1437369625, null), true, 0, false, null, null);
        }
        return commands.HPCActive;
      }
    }
    public bool HPCActive {
      get { return HPCActiveCheckProperty.Value; }
      set { HPCActiveCheckProperty.Value = value; }
    }
    private static bool IsCameraNode(NodeBase.NodeBase node) {
      return node is CameraNode;
    }
    private static Twin<NodeBase.NodeBase, CameraNode> ToCameraNodePair(NodeBase.NodeBase node) {
      // Right is null when node is not a CameraNode.
      return new Twin<NodeBase.NodeBase, CameraNode>(node, node as CameraNode);
    }
    private static CameraNode GetCameraNode(Twin<NodeBase.NodeBase, CameraNode> pair) {
      return pair.Right;
    }
  }
}
