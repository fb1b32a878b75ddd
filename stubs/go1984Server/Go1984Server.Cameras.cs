// Stand-in for a go1984 server's own requests, after the login: server info, camera list, the
// live multiplexed stream, PTZ / frame rate / zoom mode / preset commands, event on/off, the
// recorded scenes (lists, scene info, scene frames, AVI export) and a camera's current image.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace go1984Server
{
    public sealed partial class Go1984Server
    {
        private const string JpegType = "image/jpeg";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The body of the last live stream request (the client's &lt;Live&gt; document).</summary>
        public XDocument LastLiveRequest { get; private set; }

        /// <summary>How many live stream answers were sent.</summary>
        public int LiveAnswerCount { get; private set; }

        /// <summary>
        /// The server info lines (ServerNode.TryParseServerInfo / ApplyLicenseDetails split them
        /// at "\r\n"): 0-3 the version's digits, 6 LicenseID, 12 Edition; the others describe the
        /// stand-in and are not read by the client.
        /// </summary>
        public string ServerInfo()
        {
            var digits = (Options.Version ?? "0.0.0.0").Split('.');
            var lines = new string[13];
            for (int i = 0; i < 4; i++)
                lines[i] = i < digits.Length ? digits[i] : "0";
            lines[4] = "go1984 server stand-in";
            lines[5] = Options.BuildStamp;
            lines[6] = Options.LicenseId;
            lock (sync)
            {
                lines[7] = Cameras.Count.ToString(Inv);
                lines[8] = Cameras.Count(c => c.Active).ToString(Inv);
            }
            lines[9] = Options.Username;
            lines[10] = StartTime.ToString("yyyy-MM-dd HH:mm:ss", Inv);
            lines[11] = "127.0.0.1";
            lines[12] = Options.Edition;
            return string.Join("\r\n", lines);
        }

        /// <summary>
        /// The camera list (ServerNode.LoadCamerasAsync and ReadCameraAttributes): a root element
        /// whose children each describe one camera.
        /// </summary>
        public XElement CameraListXml()
        {
            var root = new XElement("Cameras");
            lock (sync)
            {
                foreach (var c in Cameras)
                {
                    var e = new XElement("Camera",
                        new XAttribute("cameraId", c.Id),
                        new XAttribute("name", c.Name),
                        new XAttribute("ip", c.Ptz ? "1" : "0"),
                        new XAttribute("active", c.Active ? "1" : "0"),
                        new XAttribute("error", c.Error ? "1" : "0"),
                        new XAttribute("reserve", c.Reserve.ToString(Inv)),
                        new XAttribute("domain", c.Domain ? "1" : "0"));
                    if (c.Ptz)
                    {
                        foreach (var name in StandInCamera.CapabilityNames)
                            e.Add(new XAttribute(name, c.Capabilities[name] ? "true" : "false"));
                        for (int i = 0; i < 16; i++)
                            e.Add(new XAttribute("preset" + (i + 1).ToString(Inv), c.Presets[i] ?? string.Empty));
                    }
                    root.Add(e);
                }
            }
            return root;
        }

        /// <summary>BuildRequestUrl("/scene.aspx?s=...") after login.</summary>
        private Answer SceneAspx(List<KeyValuePair<string, string>> pairs)
        {
            switch (Get(pairs, "s"))
            {
                case "info": // ServerNode.ConnectAsync: "/scene.aspx?s=info&t=" + ticks
                    return Answer.Text("info", ServerInfo());
                case "cameras": // ServerNode.LoadCamerasAsync
                    return Answer.Text("cameras", CameraListXml().ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");
                case "live": // CameraNode.RefreshScenesAsync: "/scene.aspx?s=live&cam=" + Text -> the scene list
                    return SceneList(Get(pairs, "cam"));
                case "image": // Scene.RequestImage: cam, quality, date, time, picnumber -> a scene frame
                    return SceneFrame(pairs);
                case "preset": // CameraNode.ReplayFromAsync: cam, preset
                    return Preset(pairs);
                case "login":
                    return Answer.Status("login", 400, "Already logged in");
                default:
                    return Answer.Status("unknown", 404, "Unknown request");
            }
        }

        /// <summary>
        /// The live stream (ServerNode.StartRequestAsync / ReadChildListAsync): the client POSTs
        /// &lt;Live Version&gt;&lt;Cameras&gt;&lt;Camera id itimestamp rtimestamp quality tilemode active/&gt;...
        /// &lt;/Cameras&gt;&lt;Events/&gt;&lt;/Live&gt; and reads, until the answer ends, chunks of
        /// [Int32 length][UTF-8 XML]: a document &lt;Events&gt;&lt;Event name active="1|0"/&gt;...&lt;/Events&gt;,
        /// or a document &lt;Camera id itimestamp rtimestamp stimestamp/&gt; followed by
        /// [Int32 length][JPEG] (length 0: no frame). Each answer holds the events, then one
        /// chunk for each requested camera the server has; a frame for the active ones without
        /// error. It is held for Options.LiveIntervalMilliseconds (the frame pace).
        /// </summary>
        private async Task<Answer> LiveAsync(HttpListenerRequest request)
        {
            var body = await ReadBodyAsync(request).ConfigureAwait(false);
            XDocument live;
            try
            {
                live = XDocument.Parse(Encoding.UTF8.GetString(body));
            }
            catch (Exception e)
            {
                return Answer.Status("live", 400, "Live request not readable: " + e.Message);
            }
            LastLiveRequest = live;
            if (Options.LiveIntervalMilliseconds > 0)
                await Task.Delay(Options.LiveIntervalMilliseconds).ConfigureAwait(false);

            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            XElement events;
            lock (sync)
                events = Events.Count == 0 ? null : new XElement("Events",
                    Events.Select(e => new XElement("Event", new XAttribute("name", e.Name), new XAttribute("active", e.On ? "1" : "0"))));
            if (events != null)
                WriteChunk(writer, Encoding.UTF8.GetBytes(events.ToString(SaveOptions.DisableFormatting)));

            var requested = live.Root?.Element("Cameras")?.Elements("Camera") ?? Enumerable.Empty<XElement>();
            foreach (var element in requested)
            {
                string id = (string)element.Attribute("id");
                StandInCamera camera;
                lock (sync)
                    camera = Cameras.FirstOrDefault(c => c.Id == id);
                if (camera == null)
                    continue;
                int quality = ParseQuality((string)element.Attribute("quality"));
                var now = Clock();
                byte[] frame = null;
                lock (sync)
                {
                    if (camera.Active && !camera.Error)
                    {
                        camera.LastImage = now;
                        if (camera.Motion)
                            camera.LastMotion = now;
                    }
                }
                if (camera.Active && !camera.Error)
                    frame = FrameMaker.Make(camera, now, Options.FrameWidth, Options.FrameHeight, quality);
                var head = new XElement("Camera",
                    new XAttribute("id", camera.Id),
                    new XAttribute("itimestamp", camera.LastImage.ToString("yyyy-MM-dd HH:mm:ss", Inv)),
                    new XAttribute("rtimestamp", camera.LastMotion.ToString("yyyyMMdd HH:mm:ss", Inv)),
                    new XAttribute("stimestamp", now.ToString("yyyy-MM-dd HH:mm:ss", Inv)));
                WriteChunk(writer, Encoding.UTF8.GetBytes(head.ToString(SaveOptions.DisableFormatting)));
                WriteChunk(writer, frame ?? Array.Empty<byte>());
            }
            writer.Flush();
            lock (sync)
                LiveAnswerCount++;
            return Answer.Bytes("live", output.ToArray(), "application/octet-stream");
        }

        private static void WriteChunk(BinaryWriter writer, byte[] data)
        {
            writer.Write(data.Length); // Int32, little-endian, as BinaryReader.ReadInt32 reads it
            writer.Write(data);
        }

        private static int ParseQuality(string text)
        {
            double value;
            if (!double.TryParse(text, NumberStyles.Float, Inv, out value))
                return 75;
            return (int)Math.Min(100, Math.Max(1, Math.Round(value)));
        }

        /// <summary>
        /// BuildUrl("&amp;RequestType=CommandSet&amp;CameraId=" + Text + ...): PTZ direction
        /// (CameraNode.MovePtzAsync, &amp;PTZ=Up|Down|Left|Right|ZoomIn|ZoomOut|UpRight|UpLeft|DownRight|DownLeft|Stop),
        /// frame rate (RefreshAsync(double), &amp;FPS=), zoom mode (ReloadAsync, &amp;Mode=), pan/tilt/zoom
        /// (RefreshAsync(int,int,int,int), &amp;P &amp;T &amp;Z &amp;N) and stream settings (UpdateAsync,
        /// &amp;Z &amp;N &amp;W &amp;H &amp;I &amp;M). Recorded; the answer "OK" is only logged by the client.
        /// </summary>
        private Answer CommandSet(List<KeyValuePair<string, string>> pairs, string raw)
        {
            string cameraName = Get(pairs, "CameraId");
            var camera = FindCamera(cameraName);
            if (camera == null)
                return Answer.Status("command", 404, "Unknown camera " + cameraName);
            var values = pairs.Where(kv => kv.Key != "RequestType" && kv.Key != "CameraId")
                .GroupBy(kv => kv.Key).ToDictionary(g => g.Key, g => g.Last().Value);
            string kind;
            if (values.ContainsKey("PTZ"))
                kind = "PTZ";
            else if (values.ContainsKey("FPS"))
                kind = "FPS";
            else if (values.ContainsKey("Mode"))
                kind = "Mode";
            else if (values.ContainsKey("W"))
                kind = "Update";
            else if (values.ContainsKey("P"))
                kind = "Move";
            else
                kind = "CommandSet";
            int number;
            lock (sync)
            {
                if (kind == "FPS" && int.TryParse(values["FPS"], NumberStyles.Integer, Inv, out number))
                    camera.Fps = number;
                if (kind == "Mode" && int.TryParse(values["Mode"], NumberStyles.Integer, Inv, out number))
                    camera.Mode = number;
            }
            Record(new RecordedCommand(kind, cameraName, values, raw));
            return Answer.Text("command-" + kind, "OK");
        }

        /// <summary>CameraNode.ReplayFromAsync: "/scene.aspx?s=preset&amp;cam=" + Text + "&amp;preset=" + N.</summary>
        private Answer Preset(List<KeyValuePair<string, string>> pairs)
        {
            string cameraName = Get(pairs, "cam");
            var camera = FindCamera(cameraName);
            if (camera == null)
                return Answer.Status("preset", 404, "Unknown camera " + cameraName);
            string preset = Get(pairs, "preset") ?? string.Empty;
            int number;
            if (int.TryParse(preset, NumberStyles.Integer, Inv, out number))
                lock (sync)
                    camera.Preset = number;
            Record(new RecordedCommand("Preset", cameraName, new Dictionary<string, string> { { "preset", preset } }, "s=preset&cam=" + cameraName + "&preset=" + preset));
            return Answer.Text("preset", "OK");
        }

        /// <summary>
        /// EventNode.SendEventAsync: BuildUrl("VC,cm:GetBaseRow,...,st:," + name + ",1,3," + (on ? ",1" : ",2") + ",...").
        /// The event is switched (the next live answer shows it) and the command recorded.
        /// </summary>
        private Answer EventCommand(string text)
        {
            var tokens = text.Split(',');
            int st = Array.IndexOf(tokens, "st:");
            if (st < 0 || st + 5 >= tokens.Length)
                return Answer.Status("event", 400, "Event command not readable");
            string name = tokens[st + 1];
            string value = tokens[st + 5];
            bool on = value == "1";
            if (value != "1" && value != "2")
                return Answer.Status("event", 400, "Event value not readable: " + value);
            StandInEvent ev;
            lock (sync)
            {
                ev = Events.FirstOrDefault(e => e.Name == name);
                if (ev != null)
                    ev.On = on;
            }
            if (ev == null)
                return Answer.Status("event", 404, "Unknown event " + name);
            Record(new RecordedCommand("Event", null, new Dictionary<string, string> { { "name", name }, { "on", on ? "1" : "0" } }, text));
            return Answer.Text("event", "OK");
        }

        /// <summary>
        /// CameraNode.LoadImageAsync: BuildRequestUrl("camera=" + Text) -> the camera's current
        /// JPEG; empty when the camera is inactive or has an error (the client then keeps none).
        /// </summary>
        private Answer CurrentImage(string cameraName)
        {
            var camera = FindCamera(cameraName);
            if (camera == null)
                return Answer.Status("camera-image", 404, "Unknown camera " + cameraName);
            if (!camera.Active || camera.Error)
                return Answer.Bytes("camera-image", Array.Empty<byte>(), JpegType);
            return Answer.Bytes("camera-image", FrameMaker.Make(camera, Clock(), Options.FrameWidth, Options.FrameHeight), JpegType);
        }

        /// <summary>
        /// CameraNode.RefreshScenesAsync ("/scene.aspx?s=live&amp;cam=" + Text): the camera's scenes,
        /// newest first (the first is the client's current one), as records of
        /// [double start (OLE date)][double end (OLE date)][Int32 image count].
        /// </summary>
        private Answer SceneList(string cameraName)
        {
            var camera = FindCamera(cameraName);
            if (camera == null)
                return Answer.Status("scene-list", 404, "Unknown camera " + cameraName);
            List<StandInScene> scenes;
            lock (sync)
                scenes = camera.Scenes.OrderByDescending(s => s.Start).ToList();
            return Answer.Bytes("scene-list", SceneRecords(scenes), "application/octet-stream");
        }

        /// <summary>
        /// CameraNode.UpdateEventsAsync (every 10 s): BuildUrl("'" + Text + "'" + newest scene's
        /// start "dd.MM.yyyy HH:mm:ss") -> the scenes that started later, oldest first (the client
        /// inserts each at the front), in the records of <see cref="SceneList"/>.
        /// </summary>
        private Answer SceneUpdate(string text)
        {
            int close = text.IndexOf('\'', 1);
            if (close < 0)
                return Answer.Status("scene-update", 400, "Camera name not closed");
            string cameraName = text.Substring(1, close - 1);
            string stampText = text.Substring(close + 1).Trim();
            var camera = FindCamera(cameraName);
            if (camera == null)
                return Answer.Status("scene-update", 404, "Unknown camera " + cameraName);
            DateTime stamp = DateTime.MinValue;
            if (stampText.Length > 0 && !DateTime.TryParseExact(stampText, "dd.MM.yyyy HH:mm:ss", Inv, DateTimeStyles.None, out stamp))
                return Answer.Status("scene-update", 400, "Stamp not readable: " + stampText);
            List<StandInScene> scenes;
            lock (sync)
                scenes = camera.Scenes.Where(s => s.Start > stamp).OrderBy(s => s.Start).ToList();
            return Answer.Bytes("scene-update", SceneRecords(scenes), "application/octet-stream");
        }

        private static byte[] SceneRecords(IEnumerable<StandInScene> scenes)
        {
            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            foreach (var s in scenes)
            {
                writer.Write(s.Start.ToOADate());
                writer.Write(s.End.ToOADate());
                writer.Write(s.ImageCount);
            }
            writer.Flush();
            return output.ToArray();
        }

        /// <summary>
        /// Scene.StartRequestForInfos: BuildRequestUrl("SceneCmd=80&amp;CamID=" + Text +
        /// "&amp;SceneDate=dd.MM.yyyy&amp;SceneTime=HH:mm:ss") -> lines "Key=Value" (ImageCount,
        /// Duration in seconds, HighlightedPosition, PlaybackPosition, CurrentPosition) and a last
        /// line of the frames' millisecond offsets, each from the one before, separated by ",".
        /// HighlightedPosition is the frames' width: Scene.UpdateBitmap compares it with the
        /// shown bitmap's PixelWidth.
        /// </summary>
        private Answer SceneInfo(List<KeyValuePair<string, string>> pairs)
        {
            if (Get(pairs, "SceneCmd") != "80")
                return Answer.Status("scene-info", 400, "Unknown SceneCmd");
            StandInCamera camera;
            var scene = FindScene(Get(pairs, "CamID"), Get(pairs, "SceneDate"), Get(pairs, "SceneTime"), out camera);
            if (scene == null)
                return Answer.Status("scene-info", 404, "No such scene");
            var offsets = Enumerable.Range(0, scene.ImageCount).Select(i => i == 0 ? "0" : scene.IntervalMilliseconds.ToString(Inv));
            var text = new StringBuilder();
            text.Append("ImageCount=").Append(scene.ImageCount.ToString(Inv)).Append("\r\n");
            text.Append("Duration=").Append(((int)Math.Ceiling((scene.End - scene.Start).TotalSeconds)).ToString(Inv)).Append("\r\n");
            text.Append("HighlightedPosition=").Append(Options.FrameWidth.ToString(Inv)).Append("\r\n");
            text.Append("PlaybackPosition=0\r\n");
            text.Append("CurrentPosition=0\r\n");
            text.Append(string.Join(",", offsets));
            return Answer.Text("scene-info", text.ToString());
        }

        /// <summary>
        /// Scene.RequestImage: "/scene.aspx?s=image&amp;cam=" + Text + "&amp;quality=" + q + "&amp;date=dd.MM.yyyy"
        /// + "&amp;time=HH:mm:ss&amp;picnumber=" + n -> the JPEG of frame n of the scene that starts then.
        /// </summary>
        private Answer SceneFrame(List<KeyValuePair<string, string>> pairs)
        {
            StandInCamera camera;
            var scene = FindScene(Get(pairs, "cam"), Get(pairs, "date"), Get(pairs, "time"), out camera);
            if (scene == null)
                return Answer.Status("scene-image", 404, "No such scene");
            int position;
            if (!int.TryParse(Get(pairs, "picnumber"), NumberStyles.Integer, Inv, out position) || position < 0 || position >= scene.ImageCount)
                return Answer.Status("scene-image", 404, "No such frame");
            var jpeg = FrameMaker.Make(camera, scene.FrameTime(position), Options.FrameWidth, Options.FrameHeight, ParseQuality(Get(pairs, "quality")));
            return Answer.Bytes("scene-image", jpeg, JpegType);
        }

        /// <summary>
        /// SceneNode.GetAvi: BuildUrl("/scene.aspx?s=requestavi&amp;cam=" + Text + "&amp;file=" + Scene.SceneFile),
        /// the file "dd.MM.yyyy HH-mm-ss _ dd.MM.yyyy_HH-mm-ss.avi" -> the scene as a Motion-JPEG AVI.
        /// </summary>
        private Answer Avi(List<KeyValuePair<string, string>> pairs)
        {
            string cameraName = Get(pairs, "cam");
            var camera = FindCamera(cameraName);
            string file = Get(pairs, "file") ?? string.Empty;
            DateTime start;
            if (camera == null || file.Length < 19
                || !DateTime.TryParseExact(file.Substring(0, 19), "dd.MM.yyyy HH-mm-ss", Inv, DateTimeStyles.None, out start))
                return Answer.Status("avi", 404, "No such scene");
            StandInScene scene;
            lock (sync)
                scene = camera.Scenes.FirstOrDefault(s => s.Start == start);
            if (scene == null)
                return Answer.Status("avi", 404, "No such scene");
            var frames = Enumerable.Range(0, scene.ImageCount)
                .Select(i => FrameMaker.Make(camera, scene.FrameTime(i), Options.FrameWidth, Options.FrameHeight)).ToList();
            return Answer.Bytes("avi", AviWriter.Write(frames, Options.FrameWidth, Options.FrameHeight, scene.IntervalMilliseconds * 1000), "video/avi");
        }

        private StandInScene FindScene(string cameraName, string date, string time, out StandInCamera camera)
        {
            camera = FindCamera(cameraName);
            DateTime start;
            if (camera == null || date == null || time == null
                || !DateTime.TryParseExact(date + " " + time, "dd.MM.yyyy HH:mm:ss", Inv, DateTimeStyles.None, out start))
                return null;
            lock (sync)
                return camera.Scenes.FirstOrDefault(s => s.Start == start);
        }
    }
}
