using go1984Silverlight.ViewModels.NodeBase;
using weldavia.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    public sealed partial class ServerNode : NodeParentNodeChildBase<ServersNode,
        ServerNode,
        NodeBase.NodeBase>
    {
        private async Task RequestAsync()
        {
            if (!IsConnected)
            {
                return;
            }

            try
            {
                MultiplexTimer.Stop();

                try
                {
                    await StartRequestAsync();
                }
                finally
                {
                    MultiplexTimer.Start();
                }
            }
            catch (Exception e)
            {
                Log(LogLevel.Error, "ReplayEvents is exited due to exception: " + e.Message, null);
            }
        }

        private async Task StartRequestAsync()
        {
            string url = BuildUrl("REQUEST_PATH");

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            SetDetailsTask(OpenStreamAsync(request));

            List<Task> tasks = new List<Task>();

            while (!Exited)
            {
                HttpWebRequest pendingRequest = (HttpWebRequest)WebRequest.Create(url);

                SetStreamTask(OpenStreamAsync(pendingRequest));

                Stream responseStream = await GetDetailsTask();

                SetPendingChildren(ReadChildListAsync(request, responseStream));

                Stream stream = await GetStreamTask();

                foreach (Task task in tasks)
                {
                    await task;
                }

                tasks = await GetPendingChildren();

                SetPendingChildrenTask(ReadChildListAsync(pendingRequest, stream));

                request = (HttpWebRequest)WebRequest.Create(url);

                SetDetailsTask(OpenStreamAsync(request));

                foreach (Task task in tasks)
                {
                    await task;
                }

                tasks = await GetPendingChildrenTask();
            }
        }
    }
}
