/*
 * Sends camera control requests for this node to its server and logs each one. Each method logs
 * its inputs, then joins them with this node's Text and decoded text fragments into a request
 * path. It builds a URL through Server, awaits RequestStringAsync and logs the response text, or
 * logs an error if anything in its try block throws. The methods share no state beyond Text,
 * Server and the logger, so they can be called in any order. Being async void, they return to the
 * caller at the first await, so callers cannot await completion or see failures.
 */
using System;
using System.Windows.Media.Animation;
using weldavia.Core;
using weldavia.SL.Core;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;
using Pairs;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
  public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode>
  {
    /// <summary>
    /// The command goes into the request path unchanged, so any formatting it needs is up to the
    /// caller; the response text is only logged.
    /// </summary>
    internal async void ReplayFromAsync(string command)
    {
      Log(LogLevel.Information, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '{', 1385596620, 5) + command, null);

      try
      {
        // Unlike the other two methods, this one builds its URL with BuildRequestUrl rather than
        // BuildUrl.
        var url = Server.BuildRequestUrl(ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'B', 1385596638, 7) + Text + ServersNode.DecodeString(2002152482, typeof(Go1984Node.ConnectServerStateMachine), 3) + command);
        var result = await RequestStringAsync(url, null);

        // Raised only after the response arrives, so a failed request raises no event; an
        // exception thrown by a handler lands in the catch below and is logged as a failed
        // command.
        RaisePtzCommandSent(new PtzCommandSentEventArgs());

        Log(LogLevel.Information, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'ª', 1385596618, 3) + command + LocalizedStrings.ResolveString(2, 1437370011, null) + result, null);
      }
      catch (Exception)
      {
        // The caught exception is dropped: only the command and a fixed suffix reach the log.
        Log(LogLevel.Error, ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'Ò', 1385596618, 3) + command + ServerNodeControl.DecodeString(2, 13, 4, 1706829805), null);
      }
    }

    /// <summary>
    /// The four integers go into the path in the order pan, tilt, zoom, preset, with no range
    /// checks; this method raises no PtzCommandSent event.
    /// </summary>
    public async void ClickPtAsync(int pan, int tilt, int zoom, int preset)
    {
      Log(LogLevel.Information, string.Concat(new object[]
      {
        PlayManager.DecodeString(7, 464566953, 12L), pan,
        NotOOBPage.DecodeString(1578374904, 11L, 7), tilt,
        NotOOBPage.DecodeString(1578374903, 8L, 8), zoom,
        NotOOBPage.DecodeString(1578374906, 11L, 5), preset
      }), null);

      try
      {
        // string.Concat over an object array appends each int as its ToString text between the
        // decoded separators.
        var url = Server.BuildUrl(string.Concat(new object[]
        {
          NodeDelegateCommand.DecodeString(3, null, null, 1542339094), Text,
          ServerNode.DecodeString(7, 622503915, 3), pan,
          ServersNode.DecodeString(2002152939, typeof(PinnedBuffer), 3), tilt,
          CameraSelectorUserControl.DecodeString(0, 7L, 2147296894), zoom,
          NotOOBPage.DecodeString(1578374217, 4L, 5), preset
        }));
        var cameraInfo = await RequestStringAsync(url, null);

        Log(LogLevel.Information, string.Concat(new object[]
        {
          PlayManager.DecodeString(1, 464566959, 15L), pan,
          NotOOBPage.DecodeString(1578374906, 1L, 5), tilt,
          NotOOBPage.DecodeString(1578374903, 6L, 8), zoom,
          NotOOBPage.DecodeString(1578374910, 12L, 1), preset,
          LocalizedStrings.ResolveString(1, 1437370008, null), cameraInfo
        }), null);
      }
      catch (Exception)
      {
        Log(LogLevel.Error, string.Concat(new object[]
        {
          PlayManager.DecodeString(4, 464566954, 2L), pan,
          NotOOBPage.DecodeString(1578374907, 3L, 4), tilt,
          NotOOBPage.DecodeString(1578374908, 5L, 3), zoom,
          NotOOBPage.DecodeString(1578374909, 12L, 2), preset,
          NodeDelegateCommand.DecodeString(7, null, null, 1542339077)
        }), null);
      }
    }

    public async void AreaZoomAsync(int channel, int stream, int width, int height, int bitrate, int framerate)
    {
      // Bitrate and framerate reach the log and request only through these sums. For example,
      // width 640 with bitrate 128 gives index 768, and height 480 with framerate 25 gives mode
      // 505.
      var index = width + bitrate;
      var mode = height + framerate;

      Log(LogLevel.Information, string.Concat(new object[]
      {
        CamerasNodeControl.DecryptString(3709463, null, 8), channel,
        CameraSelectorUserControl.DecodeString(8, 5L, 2147295377), stream,
        CameraSelectorUserControl.DecodeString(8, 8L, 2147296892), width,
        ServerNode.DecodeString(15, 622503919, 1), height,
        LocalizedStrings.ResolveString(8, 1437369390, null), index,
        PlayManager.DecodeString(1, 464566944, 9L), mode
      }), null);

      try
      {
        // Six values go into the path in this order: channel, stream, width, height, index and
        // mode.
        var url = Server.BuildUrl(string.Concat(new object[]
        {
          CamerasNodeControl.DecryptString(3709484, null, 5), Text,
          CameraSelectorUserControl.DecodeString(8, 1L, 2147296886), channel,
          NotOOBPage.DecodeString(1578374212, 6L, 8), stream,
          PlayManager.DecodeString(5, 464566941, 14L), width,
          ServerNode.DecodeString(0, 622503904, 7), height,
          PlayManager.DecodeString(4, 464566931, 4L), index,
          LocalizedStrings.ResolveString(1, 1437369400, null), mode
        }));
        var detail = await RequestStringAsync(url, null);

        Log(LogLevel.Information, string.Concat(new object[]
        {
          CamerasNodeControl.DecryptString(3709463, null, 8), channel,
          CameraSelectorUserControl.DecodeString(0, 1L, 2147295385), stream,
          CameraSelectorUserControl.DecodeString(5, 2L, 2147296881), width,
          ServerNode.DecodeString(8, 622503913, 7), height,
          LocalizedStrings.ResolveString(6, 1437369376, null), index,
          PlayManager.DecodeString(5, 464566948, 0L), mode,
          LocalizedStrings.ResolveString(7, 1437370014, null), detail
        }), null);
      }
      catch (Exception)
      {
        // The error log repeats the same six values with a fixed suffix; the exception is not
        // recorded.
        Log(LogLevel.Error, string.Concat(new object[]
        {
          CamerasNodeControl.DecryptString(3709470, null, 1), channel,
          CameraSelectorUserControl.DecodeString(8, 7L, 2147295377), stream,
          CameraSelectorUserControl.DecodeString(7, 13L, 2147296883), width,
          ServerNode.DecodeString(5, 622503915, 5), height,
          LocalizedStrings.ResolveString(1, 1437369383, null), index,
          PlayManager.DecodeString(4, 464566949, 0L), mode,
          ServerNodeControl.DecodeString(7, 11, 10, 1706829800)
        }), null);
      }
    }
  }
}
