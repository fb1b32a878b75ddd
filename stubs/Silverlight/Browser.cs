// Stand-in for Silverlight 5's System.Windows.Browser, System.Windows.Navigation and
// System.Net.Browser, and for the SL5 async targeting pack's TaskEx and AsyncCompatLibExtensions:
// what the project calls of them.
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace System.Windows.Browser
{
    /// <summary>Stand-in: there is no browser; it tells what runs the program instead.</summary>
    public class BrowserInformation
    {
        internal BrowserInformation() { }

        public string Name => "SilverlightHost";
        public string Platform => Environment.OSVersion.Platform.ToString();
        public string ProductName => "SilverlightHost";
        public string ProductVersion => Environment.Version.ToString();
        public Version BrowserVersion => Environment.Version;
        public bool CookiesEnabled => false;
        public string UserAgent => "SilverlightHost/" + Environment.Version;
    }

    public static class HtmlPage
    {
        /// <summary>In the browser there is a page; out of browser there is none.</summary>
        public static bool IsEnabled => Application.Current != null && !Application.Current.IsRunningOutOfBrowser;

        public static BrowserInformation BrowserInformation { get; } = new BrowserInformation();
    }
}

namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);

    public sealed class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; private set; }
        public Uri Uri { get; private set; }
    }
}

namespace System.Net.Browser
{
    /// <summary>Silverlight's client HTTP stack: here .NET's HttpWebRequest.</summary>
    public static class WebRequestCreator
    {
        public static IWebRequestCreate ClientHttp { get; } = new ClientHttpCreator();

        private sealed class ClientHttpCreator : IWebRequestCreate
        {
            /// <summary>As in Silverlight, the response is read whole before it is handed on
            /// (AllowReadStreamBuffering), so its stream can seek and knows its length.</summary>
            public WebRequest Create(Uri uri)
            {
                HttpWebRequest request = WebRequest.CreateHttp(uri);
                request.AllowReadStreamBuffering = true;
                return request;
            }
        }
    }
}

namespace System.Windows
{
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }
}

namespace System.Threading.Tasks
{
    /// <summary>The SL5 async targeting pack's TaskEx.</summary>
    public static class TaskEx
    {
        public static Task Delay(int millisecondsDelay) => Task.Delay(millisecondsDelay);
    }
}

namespace System.IO
{
    /// <summary>The SL5 async targeting pack's stream extensions.</summary>
    public static class AsyncCompatLibExtensions
    {
        public static Task CopyToAsync(this Stream source, Stream destination) => source.CopyToAsync(destination);
    }
}
