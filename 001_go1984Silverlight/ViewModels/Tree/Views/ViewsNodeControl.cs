/*
 * Defines the tree-node control for the views branch, derived from NodeControl<ViewsNode>, with
 * static helpers that return the shared Global instance, look up a localized resource string and
 * read a processor count. A nested CameraNodeState class groups per-camera data: capability flags,
 * preset names, commands, timestamps, a thumbnail and scene lists. A nested StreamAwaitState
 * struct pairs a pending stream awaiter with an arbitrary state object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media.Animation;
using go1984Silverlight.ViewModels;
using go1984Silverlight.ViewModels.NodeBase;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using System.Windows.Shapes;
using go1984Silverlight.UserControls;
using Shape = System.Windows.Shapes.Shape;
using weldavia.SL.HPC71;
namespace go1984Silverlight.ViewModels.Tree.Views
{
 public class ViewsNodeControl : NodeControl<ViewsNode>
 {
  internal bool IsLoaded;

  public ViewsNodeControl()
  {
  }

  internal static Global GetGlobalInstance(char check1, char check2)
  {
   return Global.Instance;
  }

  /// <summary>
  /// The name is cast to string through object, so a T1 that is not a string throws
  /// InvalidCastException. ResourceManager.GetString throws on a null name and returns null when no
  /// resource matches.
  /// </summary>
  internal static string GetLocalizedString<T0, T1, T2>(T2 resources, T1 name, T0 culture, char check1, short check2) where T0 : CultureInfo where T1 : class where T2 : ResourceManager
  {
   return resources.GetString((string)(object)name, culture);
  }

  /// <summary>
  /// Reads the count from the instance passed in rather than from Global.Instance, so a null
  /// argument throws NullReferenceException.
  /// </summary>
  internal static int GetProcessorCount<T0>(T0 global, short check1, char check2) where T0 : Global
  {
   return global.ProcessorCount;
  }

  /// <summary>
  /// Plain field container with no logic of its own; every field keeps its default until set from
  /// outside this class.
  /// </summary>
  internal sealed class CameraNodeState
  {
   internal bool ReplayAvailable;
   internal ZoomAnimator Animator;
   internal RemanentProperty<int> RecordingThumbWidth;
   internal WriteableBitmap Thumbnail;
   internal List<go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene.Scene> Scenes;
   internal bool IsPtz;
   internal bool CanManualFocus;
   internal bool CanZoom;
   internal bool CanStepMove;
   internal bool CanAutoFocus;
   internal bool CanAreaZoom;
   internal string Preset4;
   internal string Preset5;
   internal string Preset12;
   internal string Preset13;
   internal bool Error;
   internal bool IsIP;
   internal double MotionOpacity;
   internal string ServerTimeString;
   internal bool IsStreaming;
   internal DateTime MotionDateTime;
   internal string LiveImageTimeString;
   internal DateTime LiveImageDateTime;
   internal DateTime LastUpdated;
   internal RemanentProperty<Stretch> StretchMode;
   internal RemanentProperty<bool> PresetsPinned;
   internal RemanentProperty<bool> PtzPinned;
   internal NodeDelegateCommand StretchUniformCommand;
   internal NodeDelegateCommand StretchUniformToFillCommand;
   internal DelegateCommand SaveImageCommand;
   internal NodeDelegateCommand PtzUpCommand;
   internal NodeDelegateCommand PtzLeftDownCommand;
   internal NodeDelegateCommand PtzDownCommand;
   internal NodeDelegateCommand PtzHomeCommand;
   internal NodeDelegateCommand ZoomInCommand;
   internal int SceneAccessCount;
   internal NodeDelegateCommand Preset2Command;
   internal NodeDelegateCommand Preset7Command;
   internal DelegateCommand Preset10Command;
   internal DelegateCommand Preset11Command;
   internal NodeDelegateCommand Preset13Command;
   internal NodeDelegateCommand Preset15Command;
   internal ObservableCollection<MenuItem> ContextMenuItems;
   internal bool ScenesLoaded;
   internal int FrameCount;

   internal CameraNodeState()
   {
   }
  }

  /// <summary>
  /// Auto layout lets the runtime reorder fields, so this struct cannot be marshalled to unmanaged
  /// code.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  internal struct StreamAwaitState
  {
   /// <summary>
   /// Awaiter of a Task&lt;Stream&gt;; its GetResult yields the stream, or rethrows the task's
   /// exception.
   /// </summary>
   internal TaskAwaiter<Stream> StreamAwaiter;
   internal object State;
  }
 }
}
