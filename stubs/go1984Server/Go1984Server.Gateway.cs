// Stand-in for the go1984 gateway that the client logs into (Go1984Node.Source): it serves the
// client's configuration (/settings.aspx), keeps the settings the client posts, lists, takes and
// gives back the images of views (/images.aspx, /post.aspx, /servers/list/), and tells the
// build stamp for the update check (/versionno.txt).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace go1984Server
{
    public sealed partial class Go1984Server
    {
        private string settings;

        /// <summary>
        /// The configuration the next GET /settings.aspx returns: the last one posted, else
        /// Options.InitialSettings. Null: an empty answer.
        /// </summary>
        public string Settings
        {
            get { lock (sync) return settings; }
            set { lock (sync) settings = value; }
        }

        /// <summary>How many times settings were posted.</summary>
        public int SettingsSaveCount { get; private set; }

        /// <summary>The &amp;name= of the last configuration request (null when it had none).</summary>
        public string LastSettingsName { get; private set; }

        /// <summary>The images posted (/post.aspx?key=), by key ("Images/x.png", "Resources/DayViewImages/x.png").</summary>
        public IReadOnlyDictionary<string, byte[]> Images
        {
            get { lock (sync) return new Dictionary<string, byte[]>(images, StringComparer.Ordinal); }
        }

        /// <summary>Adds an image as if it had been posted.</summary>
        public void AddImage(string key, byte[] data)
        {
            lock (sync) images[key] = data;
        }

        /// <summary>
        /// Go1984Node.RefreshAsync: GET Source + "/settings.aspx?t=" + ticks [+ "&amp;name=" + name]
        /// -> the configuration XML (empty when none). Go1984Node.SaveSettingsAsync: POST Source +
        /// "/settings.aspx?save=1&amp;t=" + ticks with the settings XML -> kept for the next GET.
        /// </summary>
        private async Task<Answer> SettingsAsync(HttpListenerRequest request, List<KeyValuePair<string, string>> pairs)
        {
            if (Get(pairs, "save") == "1")
            {
                if (request.HttpMethod != "POST")
                    return Answer.Status("settings-save", 405, "POST the settings");
                string text = Encoding.UTF8.GetString(await ReadBodyAsync(request).ConfigureAwait(false));
                lock (sync)
                {
                    settings = text;
                    SettingsSaveCount++;
                }
                return Answer.Text("settings-save", string.Empty);
            }
            LastSettingsName = Get(pairs, "name");
            string current = Settings;
            return current == null
                ? Answer.Bytes("settings", Array.Empty<byte>(), "text/xml; charset=utf-8")
                : Answer.Text("settings", current, "text/xml; charset=utf-8");
        }

        /// <summary>
        /// Go1984Node.RemoteImageDir: GET Source + "/images.aspx?t=" + ticks -> the names, one a
        /// line ("\r\n"). The names are those of the images posted under "Images/", without that
        /// folder: ImageViewControl downloads a chosen name as "Images/" + name.
        /// </summary>
        private Answer ImageList()
        {
            string[] names;
            lock (sync)
            {
                names = images.Keys.Where(k => k.StartsWith("Images/", StringComparison.Ordinal))
                    .Select(k => k.Substring("Images/".Length)).OrderBy(k => k, StringComparer.Ordinal).ToArray();
            }
            return Answer.Text("images", string.Join("\r\n", names));
        }

        /// <summary>
        /// Go1984Node.UploadImageAsync: POST Source + "/post.aspx?key=" + key + "&amp;t=" + ticks with
        /// the image's bytes (ImageViewControl: "Images/" + name; ViewNode: "Resources/DayViewImages/" + name).
        /// </summary>
        private async Task<Answer> PostImageAsync(HttpListenerRequest request, List<KeyValuePair<string, string>> pairs)
        {
            string key = Get(pairs, "key");
            if (string.IsNullOrEmpty(key))
                return Answer.Status("post", 400, "key missing");
            var data = await ReadBodyAsync(request).ConfigureAwait(false);
            lock (sync)
                images[key] = data;
            return Answer.Text("post", string.Empty);
        }

        private static readonly Regex DownloadName = new Regex(@"^(?<key>.*)\.srslt\d*$", RegexOptions.CultureInvariant);

        /// <summary>
        /// Go1984Node.DownloadImageAsync: GET Source + "/servers/list/" + key + ".srslt" +
        /// yyyyMMddHHmmssfff -> the image posted under that key (404 when none).
        /// </summary>
        private Answer DownloadImage(string rest)
        {
            var m = DownloadName.Match(rest);
            string key = m.Success ? m.Groups["key"].Value : rest;
            byte[] data;
            lock (sync)
                images.TryGetValue(key, out data);
            return data == null
                ? Answer.Status("image-download", 404, "No image " + key)
                : Answer.Bytes("image-download", data, "application/octet-stream");
        }
    }
}
