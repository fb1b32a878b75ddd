/*
 * Part of ReplayManager that keeps replay data in the application's isolated storage whenever
 * DiskCacheActive is set. LogOff removes every camera's replays from memory, then runs
 * CheckIsolatedStorage on a background task and shows a download message if that returns false.
 * ProcessEntryAsync writes one entry's stream to a per-camera file, skipping entries when the disk
 * cache is off or free space is short.
 */
using System;
using System.Linq;
using weldavia.Core;
using weldavia.SL.HPC71;
using weldavia.SL.Core;
using System.IO;
using go1984Silverlight.ViewModels.Tree.Servers.Server;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Events;
using System.IO.IsolatedStorage;
using go1984Silverlight.ViewModels.NodeBase;
using System.Windows;
using System.Windows.Controls;
using go1984Silverlight.UserControls;
using go1984Silverlight.Dialogs;
using System.Threading.Tasks;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class ReplayManager : NotifiableObject
    {
        #region declare variables

        public delegate void StartOrEndChangedHandler(object sender, StartOrEndChangedEventArgs e);

        internal sealed class NodeHolder
        {
            internal NodeBase.NodeBase Node;
        }
        #endregion

        #region Callback and methods

        public async void LogOff()
        {
            if (DiskCacheActive)
            {
                // The pairs are copied into an array first, so the loop walks a fixed snapshot
                // even if removal changes the source collection.
                var keypair = GetReplaysByCamera().ToArray();
                for (int cnt = 0; cnt < keypair.Length; cnt++)
                {
                    var item = keypair[cnt];

                    RemoveCameraFromMemory(item.Key);
                }

                var completed = await Task.Factory.StartNew<bool>(CheckIsolatedStorage);

                if (!completed)
                {
                    await App.Model.ShowMessageBoxAsync(DownloadMessages.Texts["OnGoingDownload"], DownloadMessages.Texts["DownloadCaption"], null);
                }
            }
        }

        /// <summary>
        /// Calls AddReplayEntry directly, so the returned task completes once that call returns.
        /// </summary>
        public async Task AddReplayEntryAsync(CameraNode camera, DateTime timeStamp, Stream stream)
        {
            AddReplayEntry(camera, timeStamp, stream);
        }
        #endregion

        #region helper methods

        private async Task ProcessEntryAsync(ReplayEntry entry)
        {
            if (entry == null) return;
            if (!DiskCacheActive) return;

            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    var cameraNode = entry.CameraNode;
                    var fileName = NodeDelegateCommand.DecodeString(0, null, null, 1542339711) + cameraNode.Id
                        + entry.TimeStamp.ToString(PlayManager.DecodeString(2, 464567811, 14L))
                        + ServerNodeControl.DecodeString(7, 8, 28, 1706829161);

                    // The camera's directory is created before the space check, so it can exist
                    // even when no file is written.
                    if (!storage.DirectoryExists(NodeDelegateCommand.DecodeString(2, null, null, 1542339709) + cameraNode.Id))
                        storage.CreateDirectory(NodeDelegateCommand.DecodeString(1, null, null, 1542339710) + cameraNode.Id);

                    // Free space must cover the stream length plus a 1024-byte margin; a
                    // 50,000-byte stream needs at least 51,024 bytes free.
                    if (storage.AvailableFreeSpace < entry.Stream.Length + 1024) return;

                    using (var fileStream = storage.CreateFile(fileName))
                    {
                        // Rewinding copies the whole stream even if it was read earlier; an empty
                        // stream still yields an empty file.
                        entry.Stream.Seek(0, SeekOrigin.Begin);

                        if (entry.Stream.Length > 0)
                        {
                            await entry.Stream.CopyToAsync(fileStream);
                        }

                        await fileStream.FlushAsync();
                    }
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion
    }
}
