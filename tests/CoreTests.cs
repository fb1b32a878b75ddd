using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using weldavia.SL.Core;
using Xunit;

namespace go1984Silverlight.Tests
{
    public class CoreTests
    {
        [Fact]
        public void AesRoundTripAndWrongKey()
        {
            string cipher = "user:secret".Encrypt("key-1");
            Assert.NotEqual("user:secret", cipher);
            Assert.Equal("user:secret", cipher.Decrypt("key-1"));
            string wrong = null;
            try
            {
                wrong = cipher.Decrypt("key-2");
            }
            catch (CryptographicException)
            {
            }
            Assert.NotEqual("user:secret", wrong);
            Assert.Throws<ArgumentNullException>(() => "text".Encrypt(""));
        }

        [Fact]
        public void GlobalInitReadsTheApplication()
        {
            new Application();
            Environment.SetEnvironmentVariable("SL_OUT_OF_BROWSER", "1");
            try
            {
                Global.Instance.Init();
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_OUT_OF_BROWSER", null);
            }
            Assert.Equal("go1984Silverlight.Tests", Global.Instance.ExeName);
            Assert.True(Global.Instance.IsOutOfBrowser);
            Assert.True(Global.Instance.HasElevatedPermissions);
            Assert.Equal(Environment.ProcessorCount, Global.Instance.ProcessorCount);
            Assert.False(Global.Instance.IsMac);
        }

        [Fact]
        public void ShredderCountsItemsAddedAndRemoved()
        {
            var changed = new List<string>();
            Shredder.Current.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var first = new Shreddable();
            var second = new Shreddable();
            int before = Shredder.Current.Count;
            Shredder.Current.AddToShredder(first);
            Shredder.Current.AddToShredder(first);
            Shredder.Current.AddToShredder(second);
            Assert.Equal(before + 2, Shredder.Current.Count);
            Shredder.Current.RemoveFromShredder(first);
            Assert.Equal(before + 1, Shredder.Current.Count);
            Assert.Contains("Count", changed);
            Ui.Pump(300);
            Assert.True(Shredder.Current.Megabytes > 0);
            Assert.False(second.Shredded);
            Shredder.Current.RemoveFromShredder(second);
        }

        private sealed class Shreddable : IShredable
        {
            public bool Shredded;
            public void Shred() => Shredded = true;
        }

        [Fact]
        public void DoubleClickIsToldFromTwoSingleClicks()
        {
            var element = new FrameworkElement();
            var doubles = new List<Point>();
            var singles = new List<Point>();
            Ui.Run(() => element.RegisterDoubleClick((e, p, a) => doubles.Add(p), (e, p, a) => singles.Add(p)));
            Action<double> click = x => Ui.Run(() =>
            {
                element.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(x, 5)));
                element.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(x, 5)));
            });

            click(10);
            click(11);
            Ui.Pump(500);
            Assert.Equal(new[] { new Point(11, 5) }, doubles);
            Assert.Empty(singles);

            click(10);
            Ui.Pump(500);
            click(10);
            Ui.Pump(500);
            Assert.Equal(2, singles.Count);
            Assert.Single(doubles);

            Ui.Run(() =>
            {
                element.RaiseMouseLeftButtonDown(new MouseButtonEventArgs(new Point(10, 5)));
                element.RaiseMouseLeftButtonUp(new MouseButtonEventArgs(new Point(40, 5)));
            });
            Ui.Pump(500);
            Assert.Equal(2, singles.Count);
        }

        private enum Quality
        {
            [Description("Low quality")] Low,
            High,
        }

        [Fact]
        public void EnumConvertersBothWays()
        {
            var toInt = new EnumToIntConverter();
            Assert.Equal(1, toInt.Convert(Quality.High, typeof(int), null, null));
            Assert.Equal(Quality.High, toInt.ConvertBack("high", typeof(Quality), null, null));
            var toList = new EnumToIEnumerableConverter();
            var list = (List<object>)toList.Convert(Quality.Low, typeof(object), null, null);
            Assert.Equal(new object[] { "Low quality", Quality.High }, list);
            Assert.Same(list, toList.Convert(Quality.High, typeof(object), null, null));
            Assert.Throws<NotSupportedException>(() => toList.ConvertBack(list, typeof(Quality), null, null));
        }

        [Fact]
        public void MakeUniqueNumbersATakenName()
        {
            Assert.Equal("New View_2", "New View".MakeUnique(new[] { "New View", "New View_1" }));
            Assert.Equal("Cam_3", "Cam2".MakeUnique(new[] { "Cam2" }));
            Assert.Equal("_13", "12".MakeUnique(new[] { "12" }));
        }

        [Fact]
        public void WpfColorsByName()
        {
            WpfColorsEnum aliceBlue = WpfColors.GetWpfColorEnum("aliceblue");
            Assert.Equal(WpfColorsEnum.AliceBlue, aliceBlue);
            Assert.Equal(Color.FromArgb(255, 240, 248, 255), aliceBlue.GetColor());
            Assert.Equal(WpfColorsEnum.YellowGreen, Color.FromArgb(255, 154, 205, 50).GetWpfColorEnum());
            Assert.Throws<ArgumentOutOfRangeException>(() => Color.FromArgb(1, 2, 3, 4).GetWpfColorEnum());
        }

        [Fact]
        public void LocalImagesStoreAndLoadThroughIsolatedStorage()
        {
            byte[] png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAABCAYAAAD0In+KAAAADklEQVR4nGP4z8AAQv8BD/kD/YURmXYAAAAASUVORK5CYII=");
            string name = "Test" + Guid.NewGuid().ToString("N") + ".png";
            Assert.True(LocalImages.Instance.Add(name, png));
            Assert.Contains(name.ToLower(), LocalImages.Instance.ImageNames);
            Assert.Equal(2, LocalImages.Instance.ImageDictionary[name.ToLower()].PixelWidth);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.True(store.FileExists(Path.Combine("Images", name)));

            Environment.SetEnvironmentVariable("SL_MESSAGEBOX_RESULT", "Cancel");
            try
            {
                Assert.False(LocalImages.Instance.Add(name, png));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SL_MESSAGEBOX_RESULT", null);
            }
            Assert.True(LocalImages.Instance.Add(name, png));

            var reloaded = (LocalImages)Activator.CreateInstance(typeof(LocalImages), nonPublic: true);
            Assert.Equal(1, reloaded.ImageDictionary[name.ToLower()].PixelHeight);
        }

        [Fact]
        public void GoWebClientGetStreamAndPost()
        {
            int port;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            var requests = new List<(string Method, string Header, string ContentType, string Extra, string Body)>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task server = Task.Run(async () =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        HttpListenerContext context = await listener.GetContextAsync();
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        lock (requests)
                            requests.Add((context.Request.HttpMethod, context.Request.Headers["unreadable-header-name"], context.Request.ContentType, context.Request.Headers["X-Extra"], body));
                        byte[] answer = Encoding.UTF8.GetBytes("answer " + i);
                        context.Response.OutputStream.Write(answer, 0, answer.Length);
                        context.Response.Close();
                    }
                });
                var headers = new WebHeaderCollection();
                headers["X-Extra"] = "extra";

                string first = null, streamed = null, status = null;
                Ui.Run(async () =>
                {
                    using (WebResponse response = await GoWebClient.GetResponseAsync(url + "a", headers, new MemoryStream(Encoding.UTF8.GetBytes("posted"))))
                        first = response.GetResponseStream().AsString();
                    bool done = false;
                    GoWebClient.GetStream(url + "b", (ar, stream, h, s, error) =>
                    {
                        Assert.Null(error);
                        Assert.True(Deployment.Current.Dispatcher.CheckAccess());
                        streamed = stream.AsString();
                        status = s;
                        done = true;
                    }, "state", true);
                    while (!done)
                        await Task.Delay(10);
                    await GoWebClient.PostAsync(url + "c", "text body", headers);
                });
                Assert.True(Task.WaitAny(server, Task.Delay(5000)) == 0);
                Assert.Equal("answer 0", first);
                Assert.Equal(("answer 1", "state"), (streamed, status));
                Assert.Equal(("POST", "unreadable-header-value", "unreadable-content-type", "extra", "posted"), requests[0]);
                Assert.Equal(("GET", "unreadable-header-value"), (requests[1].Method, requests[1].Header));
                Assert.Equal(("POST", "extra", "text body"), (requests[2].Method, requests[2].Extra, requests[2].Body));
            }
        }
    }
}
