using System;
using System.IO;
using System.Net;
using System.Security;
using System.Windows;
using System.Windows.Media.Imaging;

namespace weldavia.SL.Core
{
    public static partial class GoWebClient
    {
        private static void Service_GettingResponse<TStatus>(IAsyncResult asyncResult)
        {
            var state = (InlineFollowOnAsyncState<TStatus>)asyncResult.AsyncState;
            Stream stream = null;
            WebHeaderCollection headers = null;
            Exception error = null;
            try
            {
                WebResponse response = state.WebRequest.EndGetResponse(asyncResult);
                stream = response.GetResponseStream();
                headers = response.Headers;
            }
            catch (Exception ex)
            {
                error = ex;
            }
            if (state.dispatch)
                Deployment.Current.Dispatcher.BeginInvoke(() => state.doResponse(asyncResult, stream, headers, state.status, error));
            else
                state.doResponse(asyncResult, stream, headers, state.status, error);
        }

        [SecuritySafeCritical]
        internal static void SetSource<T0, T1>(T0 image, T1 stream, char key1, int key2) where T0 : BitmapSource where T1 : Stream
        {
            if ((key1 ^ key2) == 20)
            {
                image.SetSource(stream);
            }
        }
    }
}
