/*
 * Sends HTTP requests that carry a fixed extra header plus any headers the caller passes, either
 * as awaitable tasks or through the Begin/callback pattern. GetResponseAsync sends a GET, or a
 * POST when it is given a body stream. PostAsync and PostDataAsync upload a string or a byte array
 * through WebClient. GetStream starts a request and carries the caller's callback and state to the
 * response handler in an InlineFollowOnAsyncState object. Caller headers are copied after the
 * fixed one, so a caller header with the same name replaces it.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace weldavia.SL.Core
{
    public static partial class GoWebClient
    {
        public static async Task<WebResponse> GetResponseAsync(string sPath, WebHeaderCollection requestHeaders = null, Stream postStream = null)
        {
            var oUri = new Uri(sPath);
            var WebRequest = (HttpWebRequest)System.Net.WebRequest.Create(oUri);
            WebRequest.Headers["unreadable-header-name"] = "unreadable-header-value";
            if (requestHeaders != null)
                foreach (string sHeader in requestHeaders.AllKeys)
                    WebRequest.Headers[sHeader] = requestHeaders[sHeader];

            // With no body stream the method is never set, so the request goes out as the default
            // GET.
            if (postStream != null)
            {
                WebRequest.Method = "POST";
                WebRequest.ContentType = "unreadable-content-type";
                // The body must be fully copied and its stream closed before the response is
                // requested on the last line.
                Stream requestStream = await WebRequest.GetRequestStreamAsync();
                try
                {
                    await postStream.CopyToAsync(requestStream);
                    await requestStream.FlushAsync();
                }
                finally
                {
                    // Closing in finally releases the request stream even when the copy throws,
                    // and the exception still reaches the caller.
                    requestStream.Close();
                }
            }
            return await WebRequest.GetResponseAsync();
        }

        /// <summary>
        /// Helper method to allow inline Data Loading.
        /// </summary>
        /// <typeparam name="TStatus">anything you want to pass between async call boundaries</typeparam>
        public static IAsyncResult GetStream<TStatus>(string sPath, Action<IAsyncResult, Stream, WebHeaderCollection, TStatus, Exception> doResponse, TStatus status, bool dispatch = false, WebHeaderCollection requestHeaders = null)
        {
            System.Uri oUri = new System.Uri(sPath);
            HttpWebRequest WebRequest = (HttpWebRequest)System.Net.WebRequest.Create(oUri);
            WebRequest.Headers["unreadable-header-name"] = "unreadable-header-value";
            if (requestHeaders != null)
                foreach (string sHeader in requestHeaders.AllKeys)
                    WebRequest.Headers[sHeader] = requestHeaders[sHeader];
            // BeginGetResponse carries only one state object, so the request, callback, caller
            // status and dispatch flag are packed together here.
            var oStatus = new InlineFollowOnAsyncState<TStatus>
            {
                WebRequest = WebRequest,
                doResponse = doResponse,
                status = status,
                dispatch = dispatch
            };
            // Returns at once, and Service_GettingResponse receives oStatus as its async state
            // when the response arrives.
            return oStatus.WebRequest.BeginGetResponse(Service_GettingResponse<TStatus>, oStatus);
        }

        public static async Task PostAsync(string sUri, string data, WebHeaderCollection requestHeaders = null)
        {
            var oUri = new Uri(sUri);
            using (var client = new WebClient())
            {
                client.Headers["unreadable-header-name"] = "unreadable-header-value";
                if (requestHeaders != null)
                    foreach (string sHeader in requestHeaders.AllKeys)
                        client.Headers[sHeader] = requestHeaders[sHeader];
                // UploadStringTaskAsync sends the string as the body with POST by default, and the
                // returned response text is discarded.
                await client.UploadStringTaskAsync(oUri, data);
            }
        }

        public static async Task PostDataAsync(string sUri, byte[] data, WebHeaderCollection requestHeaders = null)
        {
            var oUri = new Uri(sUri);
            using (var client = new WebClient())
            {
                client.Headers["unreadable-header-name"] = "unreadable-header-value";
                if (requestHeaders != null)
                    foreach (string sHeader in requestHeaders.AllKeys)
                        client.Headers[sHeader] = requestHeaders[sHeader];
                var stream = await client.OpenWriteTaskAsync(oUri, "POST");
                try
                {
                    // Writes the whole array in one call, and closing the stream below completes
                    // the upload.
                    await stream.WriteAsync(data, 0, data.Length);
                }
                finally
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Holds one GetStream call's data between the begin call and the response handler.
        /// </summary>
        private sealed class InlineFollowOnAsyncState<TStatus>
        {
            internal bool dispatch;

            internal HttpWebRequest WebRequest { get; set; }

            internal Action<IAsyncResult, Stream, WebHeaderCollection, TStatus, Exception> doResponse { get; set; }

            internal TStatus status { get; set; }
        }
    }
}
