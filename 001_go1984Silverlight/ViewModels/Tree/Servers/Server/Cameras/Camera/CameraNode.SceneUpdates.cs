/*
 * Polls the server for this camera's scene records and adds them to the tree, repeating every ten
 * seconds until the node is exiting. It also holds small helper classes for decoding a pinned JPEG
 * buffer into the node's full bitmap. UpdateEventsAsync asks for the records that follow the first
 * scene's stamp, reads them as binary records and then schedules itself again. JpegDecodeContext
 * bundles the source buffer, the image size, the settings and a shared flag that is cleared once
 * decoding returns.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading.Tasks;
using weldavia.Core;
using weldavia.SL.Core;
using weldavia.SL.HPC71;
using go1984Silverlight.Dialogs;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day.Scene;
using go1984Silverlight.ViewModels.Tree.Views.View.ViewControls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    /// <summary>
    /// the node class for the Tree.Server.Camera
    /// </summary>
    public sealed partial class CameraNode : NodeParentNodeChildBase<CamerasNode, CameraNode, MonthNode>
    {
        private async void UpdateEventsAsync()
        {
            try
            {
                if (GetIsExiting())
                {
                    return;
                }

                // When there is no first scene, stampString stays null, so the request carries
                // only the quoted camera text.
                string stampString = null;
                if (GetFirstScene() != null)
                {
                    stampString = GetFirstScene().StampString;
                }

                Log(LogLevel.Detail, "C.AddNodeAsync.014:" + stampString, null);

                using (var stream = await RequestStreamAsync(
                    Server.BuildUrlForParameters(
                        "'"
                            + Text
                            + "'"
                            + stampString, null, null)))
                {
                    var count = 0;
                    using (var binaryReader = new BinaryReader(stream))
                    {
                        var past = true;
                        // Each record is 20 bytes: two OLE Automation doubles for the start and
                        // end, then an Int32 event count. Records are read until the stream is
                        // exhausted.
                        while (stream.Length > stream.Position)
                        {
                            var from = DateTime.FromOADate(binaryReader.ReadDouble());
                            var to = DateTime.FromOADate(binaryReader.ReadDouble());
                            var eventCount = binaryReader.ReadInt32();
                            var scene = InsertScene(from, to, eventCount, past);
                            AddToTree(scene);
                            // Only the first record of each response is inserted with past set to
                            // true.
                            past = false;
                            ++count;
                        }
                    }

                    Log(LogLevel.Detail, "Loaded Scene x " + count, null);
                }
            }
            catch (Exception)
            {
                // A failed request or a failed parse is only logged, and polling still continues.
                Log(LogLevel.Error, "Loading Scene failed x ", null);
            }

            await TaskEx.Delay(10000);
            if (GetIsExiting())
            {
                return;
            }

            // This call is not awaited. Each round starts the next one, so the chain ends only
            // when GetIsExiting returns true.
            UpdateEventsAsync();
        }

        private sealed class FlagHolder
        {
            public bool IsActive;
        }

        private sealed class PinnedBuffer
        {
            public byte[] Buffer;
            public GCHandle Handle;
        }

        private sealed class JpegDecodeContext
        {
            public PinnedBuffer PinnedBuffer;
            public FlagHolder Flag;
            public int Width;
            public int Height;
            public JSS JpegSettings;
            public int Precision;
            public CameraNode Node;

            public void DecodeJpeg()
            {
                // This is the row stride in bytes: pixel count divided by height gives the width,
                // and each BGRA pixel takes 4 bytes. For example, 307200 / 480 * 4 = 2560.
                var buffersize = Node.FullBitmap.Pixels.Length / Height * 4;
                // The pixel array is pinned so the native decoder can write into it. It is freed
                // in finally even if decoding throws.
                var targetHandle = GCHandle.Alloc(Node.FullBitmap.Pixels, GCHandleType.Pinned);
                try
                {
                    HPC.JpegDecode(PinnedBuffer.Handle.AddrOfPinnedObject(), PinnedBuffer.Buffer.Length, targetHandle.AddrOfPinnedObject(), buffersize, Width, Height, 3, JCOLOR.JC_BGRA, JpegSettings, Precision, 0);
                    // The flag is cleared only when JpegDecode returns without an exception.
                    Flag.IsActive = false;
                }
                finally
                {
                    targetHandle.Free();
                }
            }
        }
    }
}
