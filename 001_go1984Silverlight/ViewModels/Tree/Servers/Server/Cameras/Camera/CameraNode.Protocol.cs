/*
 * Fetches a camera's current image and its scene list from the server and turns the responses into
 * a bitmap and scene entries. LoadImageAsync decodes the returned stream into ModelBitmap.
 * RefreshScenesAsync reads fixed-size binary records, passes each to AddScene, then calls
 * UpdateEventsAsync. Both log failures instead of throwing.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using go1984Silverlight.Properties;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using weldavia.Core;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
  public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode>
  {
    #region Protocol
    public async System.Threading.Tasks.Task LoadImageAsync()
    {
      using (var stream = await RequestStreamAsync(GetImageUrl(), null, null))
      {
        // A null or empty response leaves ModelBitmap unchanged.
        if (stream == null || stream.Length == 0)
          return;
        try
        {
          BitmapSource bitmapSource = new BitmapImage();
          bitmapSource.SetSource(stream);
          ModelBitmap = new WriteableBitmap(bitmapSource);
        }
        catch (Exception)
        {
          this.Log(LogLevel.Information, Resources.e_unreliableStream);
        }
      }
    }

    public async void RefreshScenesAsync()
    {
      if (GetScenesLoaded())
        return;
      try
      {
        var stream = await RequestStreamAsync(
          Server.BuildRequestUrl(string.Concat(Resources.c_client_camera_getlivestream_json, Text)), null, null);

        using (stream)
        {
          // The flag is set before any record is read, so a read that fails partway leaves the
          // scenes added so far, and later calls return early at the check above.
          SetScenesLoaded(true);
          using (var binaryReader = new BinaryReader(stream))
          {
            var isFirst = true;
            // Each record is 20 bytes: two 8-byte OLE Automation dates and one 4-byte integer. A
            // trailing partial record makes a read throw, which the catch below logs.
            while (stream.Position < stream.Length)
            {
              var start = DateTime.FromOADate(binaryReader.ReadDouble());
              var end = DateTime.FromOADate(binaryReader.ReadDouble());
              var value = binaryReader.ReadInt32();
              // isFirst is true only for the first record of this response.
              AddScene(start, end, value, isFirst);
              isFirst = false;
            }
          }
        }
        UpdateEventsAsync();
      }
      catch (Exception)
      {
        this.Log(LogLevel.Warning, Resources.e_couldNotRetrieveSnapshot);
      }
    }

    public sealed partial class FpsEventArgs : EventArgs
    {
    }

    public sealed class PtzCommandSentEventArgs : EventArgs
    {
      public PtzCommandSentEventArgs()
      {
      }

      internal sealed class GridLayoutState
      {
        internal System.Collections.Generic.KeyValuePair<System.Windows.Controls.Grid, System.Collections.Generic.List<Views.GridRect>> GridEntry;
        internal bool IsReady;
        internal string SelectedResolution;
        internal System.Collections.Generic.Dictionary<string, System.Windows.Size> SizeByName;
      }
    }

    #endregion
  }
}
