// Stand-in for what a go1984 server holds: its cameras (names, flags, PTZ capabilities, preset
// names), their recorded scenes, its events (on/off), and a log of the commands clients send it
// (PTZ, presets, frame rate, zoom mode, events) that a test can read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace go1984Server
{
    /// <summary>One camera of the server, as the camera list (/scene.aspx?s=cameras) describes it.</summary>
    public sealed class StandInCamera
    {
        public StandInCamera(string id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>Attribute cameraId; the live stream's Camera@id.</summary>
        public string Id { get; }

        /// <summary>Attribute name. The client puts this (its node's Text) into every camera URL.</summary>
        public string Name { get; set; }

        /// <summary>Attribute active ("1"/"0"). Only active cameras without error deliver frames.</summary>
        public bool Active { get; set; } = true;

        /// <summary>Attribute error ("1"/"0").</summary>
        public bool Error { get; set; }

        /// <summary>Attribute reserve (an int, the client's WebIndex).</summary>
        public int Reserve { get; set; }

        /// <summary>Attribute domain ("1": an IP camera; the client's IsIP).</summary>
        public bool Domain { get; set; }

        /// <summary>Attribute ip ("1"): the client takes the camera as PTZ and reads the capability flags and presets.</summary>
        public bool Ptz { get; set; }

        /// <summary>The capability flags (canPan ... canAreaZoom), sent as "true"/"false" when <see cref="Ptz"/>.</summary>
        public Dictionary<string, bool> Capabilities { get; } = CapabilityNames.ToDictionary(n => n, n => false);

        /// <summary>The names of presets 1..16 (attributes preset1 ... preset16), "" when unused.</summary>
        public string[] Presets { get; } = Enumerable.Repeat(string.Empty, 16).ToArray();

        /// <summary>Colour of the frames (R, G, B), so that cameras look different.</summary>
        public byte[] Color { get; set; } = { 40, 90, 160 };

        /// <summary>While set, each live frame counts as motion (rtimestamp = the frame's time).</summary>
        public bool Motion { get; set; }

        /// <summary>The time of the last motion (rtimestamp).</summary>
        public DateTime LastMotion { get; set; }

        /// <summary>The time of the last live frame sent (itimestamp).</summary>
        public DateTime LastImage { get; set; }

        /// <summary>Last frame rate level set (&amp;FPS=), null before any.</summary>
        public int? Fps { get; set; }

        /// <summary>Last zoom mode set (&amp;Mode=), null before any.</summary>
        public int? Mode { get; set; }

        /// <summary>Last preset moved to (s=preset), null before any.</summary>
        public int? Preset { get; set; }

        /// <summary>The recorded scenes, oldest first.</summary>
        public List<StandInScene> Scenes { get; } = new List<StandInScene>();

        public static readonly string[] CapabilityNames =
        {
            "canManualFocus", "canManualIris", "canPan", "canTilt", "canZoom", "canSliderZoom", "canPreset",
            "canStepMove", "canDiagonalMove", "canStop", "canDisplayFocusValue", "canDisplayIrisValue",
            "canAutoFocus", "canClickPT", "canAreaZoom",
        };
    }

    /// <summary>One recorded scene: its start, its frames at fixed offsets, its end.</summary>
    public sealed class StandInScene
    {
        public StandInScene(DateTime start, int imageCount, int intervalMilliseconds)
        {
            // The client names a scene by its start to the second (dd.MM.yyyy HH:mm:ss).
            Start = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, start.Second, start.Kind);
            ImageCount = Math.Max(1, imageCount);
            IntervalMilliseconds = Math.Max(1, intervalMilliseconds);
        }

        public DateTime Start { get; }
        public int ImageCount { get; }
        public int IntervalMilliseconds { get; }

        public DateTime End
        {
            get { return Start.AddMilliseconds((double)(ImageCount - 1) * IntervalMilliseconds); }
        }

        /// <summary>Time of frame <paramref name="position"/> (0-based).</summary>
        public DateTime FrameTime(int position)
        {
            return Start.AddMilliseconds((double)position * IntervalMilliseconds);
        }
    }

    /// <summary>One event of the server (EventNode): its name and whether it is on.</summary>
    public sealed class StandInEvent
    {
        public StandInEvent(string name, bool on)
        {
            Name = name;
            On = on;
        }

        public string Name { get; }
        public bool On { get; set; }
    }

    /// <summary>
    /// One command a client sent: Kind is "PTZ" (direction in Values["PTZ"]), "Move" (P, T, Z, N),
    /// "FPS", "Mode", "Update" (Z, N, W, H, I, M), "CommandSet" (other keys), "Preset"
    /// (Values["preset"]), "Event" (Camera null, Values["name"], Values["on"] "1"/"0"),
    /// "Logout".
    /// </summary>
    public sealed class RecordedCommand
    {
        public RecordedCommand(string kind, string camera, IDictionary<string, string> values, string raw)
        {
            Time = DateTime.Now;
            Kind = kind;
            Camera = camera;
            Values = new Dictionary<string, string>(values ?? new Dictionary<string, string>(), StringComparer.Ordinal);
            Raw = raw;
        }

        public DateTime Time { get; }
        public string Kind { get; }

        /// <summary>The camera's name as the URL gave it (the client sends its node's Text).</summary>
        public string Camera { get; }

        public IReadOnlyDictionary<string, string> Values { get; }

        /// <summary>The request's decoded path and query.</summary>
        public string Raw { get; }

        public override string ToString()
        {
            return Kind + " " + Camera + " " + string.Join("&", Values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    /// <summary>One request the stand-in answered (for tests and the console log).</summary>
    public sealed class RequestRecord
    {
        public RequestRecord(string method, string url, int status, string route)
        {
            Method = method;
            Url = url;
            Status = status;
            Route = route;
        }

        public string Method { get; }

        /// <summary>The path and query as sent (still escaped).</summary>
        public string Url { get; }

        public int Status { get; }

        /// <summary>What the stand-in took it for ("login", "info", "cameras", "live", ...).</summary>
        public string Route { get; }

        public override string ToString()
        {
            return Method + " " + Url + " -> " + Status + " (" + Route + ")";
        }
    }

    /// <summary>The cameras, scenes and events the stand-in starts with.</summary>
    public static class DefaultSetup
    {
        /// <summary>
        /// Four cameras: 1 "Entrance" (plain, motion), 2 "Yard PTZ" (PTZ, IP, presets), 3 "Garage"
        /// (error flag), 4 "Storage" (inactive); scenes on the last three days; events "Alarm"
        /// (off) and "Motion detection" (on).
        /// </summary>
        public static void Fill(List<StandInCamera> cameras, List<StandInEvent> events, DateTime now)
        {
            var entrance = new StandInCamera("1", "Entrance") { Reserve = 0, Motion = true, Color = new byte[] { 40, 90, 160 } };
            var yard = new StandInCamera("2", "Yard PTZ") { Reserve = 1, Ptz = true, Domain = true, Color = new byte[] { 50, 140, 60 } };
            foreach (var name in new[] { "canPan", "canTilt", "canZoom", "canSliderZoom", "canPreset", "canStepMove", "canDiagonalMove", "canStop", "canClickPT", "canAreaZoom" })
                yard.Capabilities[name] = true;
            yard.Presets[0] = "Gate";
            yard.Presets[1] = "Parking";
            yard.Presets[2] = "Door";
            yard.Presets[3] = "Fence";
            var garage = new StandInCamera("3", "Garage") { Reserve = 2, Error = true, Color = new byte[] { 150, 60, 40 } };
            var storage = new StandInCamera("4", "Storage") { Reserve = 3, Active = false, Color = new byte[] { 120, 120, 40 } };
            cameras.AddRange(new[] { entrance, yard, garage, storage });

            int index = 0;
            foreach (var camera in cameras)
            {
                camera.LastMotion = now.AddMinutes(-1);
                camera.LastImage = now.AddSeconds(-1);
                for (int day = 2; day >= 0; day--)
                {
                    foreach (int hour in new[] { 1, 7, 13, 19 })
                    {
                        var start = now.Date.AddDays(-day).AddHours(hour).AddMinutes(3 * index + 1).AddSeconds(7 * index);
                        var scene = new StandInScene(start, 8 + (hour + 3 * day + index) % 12, 500);
                        if (scene.End < now)
                            camera.Scenes.Add(scene);
                    }
                }
                index++;
            }

            events.Add(new StandInEvent("Alarm", false));
            events.Add(new StandInEvent("Motion detection", true));
        }
    }
}
