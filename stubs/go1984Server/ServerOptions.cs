// Stand-in for the settings of a go1984 server and of its gateway (port, login, version,
// licence, edition, the gateway's build stamp and stored configuration): what a real
// installation would be configured with, here taken from environment variables or arguments.
using System;
using System.Globalization;
using System.IO;

namespace go1984Server
{
    /// <summary>What the server stand-in is configured with. Every value has a default.</summary>
    public sealed class ServerOptions
    {
        /// <summary>The TCP port on 127.0.0.1; 0 takes a free one (see <see cref="Go1984Server.Port"/>).</summary>
        public int Port { get; set; }

        /// <summary>The one login the gateway and the server accept (sent Base64 in X-WBCLOUD-USERNAME).</summary>
        public string Username { get; set; } = "admin";

        /// <summary>Its password (sent Base64 in X-WBCLOUD-PASSWORD).</summary>
        public string Password { get; set; } = "go1984";

        /// <summary>
        /// The server's version, four single digits "a.b.c.d": the first four lines of the server
        /// info. The client refuses one below 3.7.2.3 or below its own version (3.8.3.7).
        /// </summary>
        public string Version { get; set; } = "3.8.3.7";

        /// <summary>Line 6 of the server info (ServerNode.LicenseID).</summary>
        public string LicenseId { get; set; } = "GO1984-STANDIN-0001";

        /// <summary>Line 12 of the server info (ServerNode.Edition); "Professional" and "Enterprise" allow replay.</summary>
        public string Edition { get; set; } = "Professional";

        /// <summary>The gateway's /versionno.txt: the build stamp the update check compares with its own.</summary>
        public string BuildStamp { get; set; } = "3.8.3.7";

        /// <summary>
        /// The configuration the gateway serves before any is posted. Null or empty: an empty
        /// answer, on which the client adds the gateway's own host and port as its one server.
        /// </summary>
        public string InitialSettings { get; set; }

        /// <summary>When set, the server answers its login with 406 (it accepts no more connections).</summary>
        public bool RefuseLogins { get; set; }

        /// <summary>How long the server holds each answer of the live stream (the frame pace), in milliseconds.</summary>
        public int LiveIntervalMilliseconds { get; set; } = 200;

        /// <summary>Size of the JPEG frames.</summary>
        public int FrameWidth { get; set; } = 320;

        public int FrameHeight { get; set; } = 240;

        /// <summary>
        /// The settings from the environment, then from the command line (which wins):
        /// GO1984_SERVER_PORT (or --port N, or a bare number), GO1984_SERVER_USER (--user),
        /// GO1984_SERVER_PASSWORD (--password), GO1984_SERVER_VERSION (--version),
        /// GO1984_SERVER_LICENSE (--license), GO1984_SERVER_EDITION (--edition),
        /// GO1984_SERVER_BUILDSTAMP (--buildstamp), GO1984_SERVER_SETTINGS (--settings, a file
        /// whose text is the initial configuration), GO1984_SERVER_REFUSE=1 (--refuse),
        /// GO1984_SERVER_LIVE_INTERVAL_MS (--live-interval).
        /// </summary>
        public static ServerOptions FromEnvironment(string[] args = null)
        {
            var o = new ServerOptions();
            o.Apply("port", Environment.GetEnvironmentVariable("GO1984_SERVER_PORT"));
            o.Apply("user", Environment.GetEnvironmentVariable("GO1984_SERVER_USER"));
            o.Apply("password", Environment.GetEnvironmentVariable("GO1984_SERVER_PASSWORD"));
            o.Apply("version", Environment.GetEnvironmentVariable("GO1984_SERVER_VERSION"));
            o.Apply("license", Environment.GetEnvironmentVariable("GO1984_SERVER_LICENSE"));
            o.Apply("edition", Environment.GetEnvironmentVariable("GO1984_SERVER_EDITION"));
            o.Apply("buildstamp", Environment.GetEnvironmentVariable("GO1984_SERVER_BUILDSTAMP"));
            o.Apply("settings", Environment.GetEnvironmentVariable("GO1984_SERVER_SETTINGS"));
            o.Apply("refuse", Environment.GetEnvironmentVariable("GO1984_SERVER_REFUSE"));
            o.Apply("live-interval", Environment.GetEnvironmentVariable("GO1984_SERVER_LIVE_INTERVAL_MS"));
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string a = args[i];
                    if (a.StartsWith("--", StringComparison.Ordinal))
                    {
                        string name = a.Substring(2);
                        string value = null;
                        int eq = name.IndexOf('=');
                        if (eq >= 0)
                        {
                            value = name.Substring(eq + 1);
                            name = name.Substring(0, eq);
                        }
                        else if (name == "refuse")
                        {
                            value = "1";
                        }
                        else if (i + 1 < args.Length)
                        {
                            value = args[++i];
                        }
                        if (!o.Apply(name, value))
                            throw new ArgumentException("Unknown option: " + a);
                    }
                    else
                    {
                        o.Apply("port", a);
                    }
                }
            }
            return o;
        }

        private bool Apply(string name, string value)
        {
            if (value == null)
                return true;
            switch (name)
            {
                case "port": Port = int.Parse(value, CultureInfo.InvariantCulture); return true;
                case "user": Username = value; return true;
                case "password": Password = value; return true;
                case "version": Version = value; return true;
                case "license": LicenseId = value; return true;
                case "edition": Edition = value; return true;
                case "buildstamp": BuildStamp = value; return true;
                case "settings": InitialSettings = value.Length == 0 ? null : File.ReadAllText(value); return true;
                case "refuse": RefuseLogins = value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase); return true;
                case "live-interval": LiveIntervalMilliseconds = int.Parse(value, CultureInfo.InvariantCulture); return true;
                default: return false;
            }
        }
    }
}
