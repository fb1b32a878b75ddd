using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;

using weldavia.Core;
using go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed partial class ReplayManager : NotifiableObject
    {
        private sealed partial class CameraContext
        {
            private static string Identity(string e)
            {
                return e;
            }
        }

        private sealed class StorageJob
        {
            public CameraContext Context;
            public string FileName;

            public void Run()
            {
                using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (isolatedStorageFile.FileExists(FileName))
                    {
                        isolatedStorageFile.DeleteFile(FileName);
                    }
                }
            }
        }

        private sealed class ReplayLoader
        {
            public CameraContext Context;
            public string FileName;

            public MemoryStream LoadReplayStream()
            {
                if (IsolatedStorageFile.IsEnabled)
                {
                    using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (IsolatedStorageFileStream isolatedStorageFileStream = isolatedStorageFile.OpenFile(FileName, FileMode.Open))
                        {
                            MemoryStream memoryStream = new MemoryStream();
                            isolatedStorageFileStream.CopyTo(memoryStream);
                            if (memoryStream.Length > 0L)
                            {
                                memoryStream.Seek(0L, SeekOrigin.Begin);
                            }
                            return memoryStream;
                        }
                    }
                }
                return new MemoryStream();
            }
        }

        public async Task LoadCameraFromCacheAsync(CameraNode cameraNode)
        {
            CameraContext cameraContext = new CameraContext();
            cameraContext.Node = cameraNode;

            if (!ReplayManager.DiskCacheActive)
            {
                return;
            }

            using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    if (!isolatedStorageFile.DirectoryExists("replay-" + cameraContext.Node.Id))
                    {
                        isolatedStorageFile.CreateDirectory("replay-" + cameraContext.Node.Id);
                    }
                }
                catch (Exception)
                {
                }
            }

            string[] fileNames = await Task.Factory.StartNew<string[]>(cameraContext.GetSortedFileNames);

            foreach (string fileName in fileNames)
            {
                if (ReplayManager.Cts.Token.IsCancellationRequested)
                {
                    break;
                }
                try
                {
                    DateTime timeStamp = DateTime.ParseExact(Path.GetFileNameWithoutExtension(fileName), "yyyyMMddHHmmss.fffffff", null);
                    if (timeStamp < DateTime.Now.AddDays(-1d))
                    {
                        try
                        {
                            StorageJob storageJob = new StorageJob();
                            storageJob.Context = cameraContext;
                            storageJob.FileName = "replay-" + cameraContext.Node.Id + "/" + fileName;
                            await Task.Factory.StartNew(new Action(storageJob.Run), ReplayManager.Cts.Token);
                            App.Model.Root.Log(LogLevel.Info, fileName + " removed from cache.", null);
                        }
                        catch (Exception)
                        {
                            App.Model.Root.Log(LogLevel.Info, "Could not remove from cache: " + fileName, null);
                        }
                    }
                    else
                    {
                        ReplayLoader replayLoader = new ReplayLoader();
                        replayLoader.Context = cameraContext;
                        replayLoader.FileName = "replay-" + cameraContext.Node.Id + "/" + fileName;
                        MemoryStream replayStream = await Task.Factory.StartNew<MemoryStream>(replayLoader.LoadReplayStream, ReplayManager.Cts.Token);
                        AddReplayEntry(cameraContext.Node, timeStamp, replayStream);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
