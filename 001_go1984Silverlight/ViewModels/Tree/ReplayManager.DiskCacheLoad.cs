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
            public string PageName;

            public MemoryStream LoadReplayStream()
            {
                if (IsolatedStorageFile.IsEnabled)
                {
                    using (IsolatedStorageFile isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (IsolatedStorageFileStream isolatedStorageFileStream = isolatedStorageFile.OpenFile(PageName, FileMode.Open))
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

        public async Task Start(CameraNode cameraNode)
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

            string[] cameraNames = await Task.Factory.StartNew<string[]>(cameraContext.GetSortedFileNames);

            foreach (string cameraName in cameraNames)
            {
                if (ReplayManager.Cts.Token.IsCancellationRequested)
                {
                    break;
                }
                try
                {
                    DateTime day = DateTime.ParseExact(Path.GetFileNameWithoutExtension(cameraName), "yyyyMMddHHmmss.fffffff", null);
                    if (day < DateTime.Now.AddDays(-1d))
                    {
                        try
                        {
                            StorageJob storageJob = new StorageJob();
                            storageJob.Context = cameraContext;
                            storageJob.FileName = "replay-" + cameraContext.Node.Id + "/" + cameraName;
                            await Task.Factory.StartNew(new Action(storageJob.Run), ReplayManager.Cts.Token);
                            App.Model.Root.Log(LogLevel.Info, cameraName + " removed from cache.", null);
                        }
                        catch (Exception)
                        {
                            App.Model.Root.Log(LogLevel.Info, "Could not remove from cache: " + cameraName, null);
                        }
                    }
                    else
                    {
                        ReplayLoader replayLoader = new ReplayLoader();
                        replayLoader.Context = cameraContext;
                        replayLoader.PageName = "replay-" + cameraContext.Node.Id + "/" + cameraName;
                        MemoryStream replayStream = await Task.Factory.StartNew<MemoryStream>(replayLoader.LoadReplayStream, ReplayManager.Cts.Token);
                        AddReplayEntry(cameraContext.Node, day, replayStream);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
