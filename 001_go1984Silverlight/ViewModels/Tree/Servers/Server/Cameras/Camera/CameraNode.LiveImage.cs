/*
 * Turns a received JPEG stream into this camera node's full-size bitmap, and sends pan/tilt/zoom
 * commands to the server. LoadSnapshotAsync first tries its own decode into a reused
 * WriteableBitmap on a background task, but only when a service check passes and the root model's
 * HPCActive flag is set. If that path is skipped or does not finish cleanly, a BitmapImage built
 * from the stream is used instead. MovePtzAsync appends a per-direction suffix to a prefix and the
 * node's Text, requests the resulting server URL, and logs the reply or the failure.
 */
#region Using Directives

using System;
using weldavia.SL.HPC71;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month;
using System.IO;
using System.Windows.Threading;
using weldavia.Core;
using weldavia.SL.Controls;
using System.Windows.Controls.Theming;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using System.Runtime.InteropServices;
using weldavia.SL.Core;

#endregion Using Directives
namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera
{
    public sealed partial class CameraNode
        : NodeParentNodeChildBase<
            CamerasNode,
            CameraNode,
            MonthNode
        >
    {
        #region Reload
        /// <summary>
        /// Returns at once when handed the stream already shown, so delivering one frame twice does
        /// nothing.
        /// </summary>
        internal async Task LoadSnapshotAsync(Stream sourceStream, bool hasPendingFrame)
        {
            if(sourceStream == imageStream)
            {
                return;
            }
            // Stays true unless the background decode completes with correct dimensions, and so
            // selects the BitmapImage fallback further down.
            bool useBitmapImage = true;
            JpegDateTime = go1984Silverlight.Pages.Home.CurrentTimestamp(151, 248);
            if(EventsNodeControl.IsServiceAvailable(893, '̿') && Model.Root.HPCActive)
            {
                var cachedStream = sourceStream;
                // The whole stream is copied into one array and pinned, so header reading and
                // decoding work on a fixed address.
                var buffer = new byte[cachedStream.Length];
                cachedStream.Read(buffer, 0, buffer.Length);
                // Rewinding matters because the fallback path and later readers read this same
                // stream from its start.
                cachedStream.Seek(0, System.IO.SeekOrigin.Begin); // Reset position for what follows
                var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    int width = 0;
                    int height = 0;
                    int depth = 0;
                    JCOLOR colorFormat = default(JCOLOR);
                    JSS jpegSettings = default(JSS);
                    int precision = 0;
                    // Header values come back through ref parameters; width or height left at 0
                    // means no usable header, and decoding is skipped.
                    ServerNode.ReadJpegHeader(handle.AddrOfPinnedObject(), buffer.Length, ref width, ref height, ref depth, ref colorFormat, ref jpegSettings, ref precision, 458, 494);
                    jpegSettings = default(JSS);
                    if(width > 0 && height > 0)
                    {
                        // A new bitmap is allocated only when none exists or the size changed,
                        // e.g. 640x480 frames reuse one bitmap until a 1280x720 frame arrives.
                        if(FullBitmap == null || FullBitmap.PixelWidth != width || FullBitmap.PixelHeight != height)
                        {
                            FullBitmap = new System.Windows.Media.Imaging.WriteableBitmap(width, height);
                        }
                        // Revise image in the background
                        await Task.Factory.StartNew(delegate
                        {
                            // Decoding runs off the UI thread, and the node is handed to it as the
                            // target. The handle is freed only in the finally block after the
                            // await, so the buffer stays pinned for the whole decode.
                            new JpegDecodeContext { PinnedBuffer = new PinnedBuffer { Buffer = buffer, Handle = handle }, Flag = new FlagHolder(), Width = width, Height = height, JpegSettings = jpegSettings, Precision = precision, Node = this }.DecodeJpeg();
                            // Wrong dimensions leave useBitmapImage true, so the frame is drawn
                            // again through BitmapImage.
                            if(AreDimensionsCorrect == false)
                            {
                                return;
                            }
                            useBitmapImage = false;
                        });
                        // When done
                        if(NodeBase.NodeBase.Exited)
                        {
                            // If the application is exiting, the method stops before touching the
                            // bitmap; the finally block still frees the handle.
                            return;
                        }
                        // Invalidate makes the pixels written by the background decode appear on
                        // screen.
                        FullBitmap.Invalidate();
                    }
                }
                finally
                {
                    // Runs on every exit from the try, including exceptions and the early return.
                    handle.Free();
                }
            }
            if(useBitmapImage)
            {
                BitmapImage bitmap;
                bitmap = new BitmapImage();
                // Rewinding after SetSource leaves the stream at its start for later readers.
                bitmap.SetSource(sourceStream);
                sourceStream.Seek(0, System.IO.SeekOrigin.Begin); // Reset position for what follows
                FullBitmap = new WriteableBitmap(bitmap);
            }
            // Remembered for the identity check at the top of the method.
            imageStream = sourceStream;
            if(GetSnapshotStream() != null && GetSnapshotStream().Length > 0)
            {
                // The frame counter grows only when a non-empty snapshot stream is available.
                SetFrameCount(GetFrameCount() + 1);
            }
            // Tell listeners
            NotifyPropertyChanged(PlayManager.DecodeString(2, 464567605, 0L));
            // Only frames the caller flags as pending are cached for replay, stamped with the
            // current local time.
            if(hasPendingFrame && GetSnapshotStream() != null && GetSnapshotStream().Length > 0)
            {
                await ReplayManager.AddCachedImageStreamAsync(this, DateTime.Now, GetSnapshotStream());
            }
        }
        #endregion Reload
        #region PtzCommand
        /// <summary>
        /// Being async void, it gives callers nothing to await; request failures are caught and
        /// logged inside.
        /// </summary>
        async void MovePtzAsync(PtzDirection direction)
        {
            // The command is a decoded prefix, then the node's Text, then one direction-specific
            // suffix from the switch.
            string strCommand = go1984Silverlight.ViewModels.Tree.ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, '¦', 1385596451, 3) + Text;
            switch(direction)
            {
                case PtzDirection.Up:
                    strCommand += PlayManager.DecodeString(6, 464566839, 6L);
                    break;
                case PtzDirection.Down:
                    strCommand += ServersNode.DecodeString(2002152569, typeof(global::Pairs.Twin2<,>), 2);
                    break;
                case PtzDirection.Left:
                    strCommand += global::Pairs.LocalizedStrings.ResolveString(2, 1437370193, null);
                    break;
                case PtzDirection.Right:
                    strCommand += ServerNodeControl.DecodeString(5, 2, 25, 1706829799);
                    break;
                case PtzDirection.ZoomIn:
                    strCommand += go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(3, 15L, 2147295543);
                    break;
                case PtzDirection.ZoomOut:
                    strCommand += NodeDelegateCommand.DecodeString(8, null, null, 1542339557);
                    break;
                case PtzDirection.RightUp:
                    strCommand += CamerasNodeControl.DecryptString(3709668, null, 2);
                    break;
                case PtzDirection.LeftUp:
                    strCommand += NotOOBPage.DecodeString(1578374640, 11L, 0);
                    break;
                case PtzDirection.RightDown:
                    strCommand += ServerNode.DecodeString(0, 622503687, 8);
                    break;
                case PtzDirection.LeftDown:
                    strCommand += go1984Silverlight.ViewModels.Tree.ReplayManager.StartOrEndChangedEventArgs.DecodeString(null, 'Ü', 1385596468, 5);
                    break;
                case PtzDirection.Home:
                    strCommand += PlayManager.DecodeString(7, 464566828, 15L);
                    break;
                default:
                    // An unknown direction throws before any request is sent.
                    throw new ArgumentOutOfRangeException(PlayManager.DecodeString(1, 464566814, 4L));
            }
            try
            {
                Log(LogLevel.Debug, go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(6, 15L, 2147295488) + direction, null);
                // The request is started before PtzCommandSent is raised, so listeners hear of the
                // command without waiting for the reply.
                var requestTask = RequestStringAsync(Server.BuildUrl(strCommand), null);
                RaisePtzCommandSent(new PtzCommandSentEventArgs());
                var payload = await requestTask;
                Log(LogLevel.Debug, go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(5, 6L, 2147295491) + direction + global::Pairs.LocalizedStrings.ResolveString(2, 1437370011, null) + payload, null);
            }
            catch(Exception)
            {
                // Any failure in building the URL or in the request is logged at debug level and
                // not rethrown.
                Log(LogLevel.Debug, go1984Silverlight.ViewModels.Tree.Views.View.ViewControls.CameraSelectorUserControl.DecodeString(2, 10L, 2147295492) + direction + ServerNodeControl.DecodeString(8, 7, 17, 1706829799), null);
            }
        }
        #endregion PtzCommand
    }
}
