// Stand-in for a go1984 server and its configuration gateway, as one HTTP server on 127.0.0.1
// (System.Net.HttpListener): it answers the requests the go1984 Silverlight client sends, in the
// forms its code parses. This file: start and stop, sessions, credentials, and the routing of
// each request to its answer (Go1984Server.Gateway.cs, Go1984Server.Cameras.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace go1984Server
{
    public sealed partial class Go1984Server : IDisposable
    {
        /// <summary>The credential headers of the client (values: Base64 of the UTF-8 text).</summary>
        public const string UsernameHeader = "X-WBCLOUD-USERNAME";
        public const string PasswordHeader = "X-WBCLOUD-PASSWORD";

        /// <summary>Length of a session id: the client puts "/" + id before each path after login.</summary>
        public const int SessionLength = 16;

        private readonly object sync = new object();
        private readonly List<RecordedCommand> commands = new List<RecordedCommand>();
        private readonly List<RequestRecord> requests = new List<RequestRecord>();
        private readonly HashSet<string> sessions = new HashSet<string>(StringComparer.Ordinal);
        private readonly Dictionary<string, byte[]> images = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        private HttpListener listener;
        private Task loop;

        public Go1984Server(ServerOptions options = null)
        {
            Options = options ?? new ServerOptions();
            StartTime = DateTime.Now;
            Settings = string.IsNullOrEmpty(Options.InitialSettings) ? null : Options.InitialSettings;
            DefaultSetup.Fill(Cameras, Events, StartTime);
        }

        /// <summary>Creates and starts a stand-in.</summary>
        public static Go1984Server StartNew(ServerOptions options = null)
        {
            var server = new Go1984Server(options);
            server.Start();
            return server;
        }

        public ServerOptions Options { get; }

        public DateTime StartTime { get; }

        /// <summary>The port it listens on (the chosen one when Options.Port was 0).</summary>
        public int Port { get; private set; }

        /// <summary>"http://127.0.0.1:port": the gateway address (the client's Source) and the server's host and port.</summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>The server's cameras; change them under <see cref="Sync"/> while it runs.</summary>
        public List<StandInCamera> Cameras { get; } = new List<StandInCamera>();

        /// <summary>The server's events; change them under <see cref="Sync"/> while it runs.</summary>
        public List<StandInEvent> Events { get; } = new List<StandInEvent>();

        /// <summary>The lock the stand-in holds while it reads or changes its state.</summary>
        public object Sync
        {
            get { return sync; }
        }

        /// <summary>Where the time of live frames comes from.</summary>
        public Func<DateTime> Clock { get; set; } = () => DateTime.Now;

        /// <summary>Each answered request is also written here (the console entry prints them).</summary>
        public Action<string> Log { get; set; }

        /// <summary>Raised (on the request's thread) for each recorded command.</summary>
        public event Action<RecordedCommand> CommandReceived;

        /// <summary>The commands received so far (PTZ, presets, frame rate, zoom mode, events, logout).</summary>
        public IReadOnlyList<RecordedCommand> Commands
        {
            get { lock (sync) return commands.ToArray(); }
        }

        /// <summary>The requests answered so far.</summary>
        public IReadOnlyList<RequestRecord> Requests
        {
            get { lock (sync) return requests.ToArray(); }
        }

        /// <summary>The open sessions (the answers of the logins not yet logged out).</summary>
        public IReadOnlyCollection<string> Sessions
        {
            get { lock (sync) return sessions.ToArray(); }
        }

        /// <summary>Ends every session: the next request of a logged-in client gets 401 (its live stream ends).</summary>
        public void EndSessions()
        {
            lock (sync) sessions.Clear();
        }

        public void Start()
        {
            if (listener != null)
                throw new InvalidOperationException("Already started");
            Exception last = null;
            for (int attempt = 0; attempt < 10; attempt++)
            {
                int port = Options.Port != 0 ? Options.Port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException e)
                {
                    last = e;
                    l.Close();
                    if (Options.Port != 0)
                        break;
                    continue;
                }
                listener = l;
                Port = port;
                loop = Task.Run(AcceptLoopAsync);
                return;
            }
            throw new InvalidOperationException("The server stand-in could not listen on 127.0.0.1", last);
        }

        public void Stop()
        {
            var l = listener;
            if (l == null)
                return;
            listener = null;
            try
            {
                l.Stop();
                l.Close();
            }
            catch (ObjectDisposedException)
            {
            }
            try
            {
                loop?.Wait(2000);
            }
            catch (AggregateException)
            {
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private async Task AcceptLoopAsync()
        {
            var l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await l.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => HandleAsync(context));
            }
        }

        /// <summary>One answer: status, content type, body, and what the request was taken for.</summary>
        private sealed class Answer
        {
            public int Code = 200;
            public string ContentType = "text/plain; charset=utf-8";
            public byte[] Body = Array.Empty<byte>();
            public string Route = "?";

            public static Answer Text(string route, string text, string contentType = "text/plain; charset=utf-8")
            {
                return new Answer { Route = route, Body = Encoding.UTF8.GetBytes(text ?? string.Empty), ContentType = contentType };
            }

            public static Answer Bytes(string route, byte[] body, string contentType)
            {
                return new Answer { Route = route, Body = body ?? Array.Empty<byte>(), ContentType = contentType };
            }

            public static Answer Status(string route, int status, string text)
            {
                var a = Text(route, text);
                a.Code = status;
                return a;
            }
        }

        private async Task HandleAsync(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            Answer answer;
            try
            {
                answer = await RouteAsync(request).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                answer = Answer.Status("error", 500, e.GetType().Name + ": " + e.Message);
            }
            lock (sync)
                requests.Add(new RequestRecord(request.HttpMethod, request.RawUrl, answer.Code, answer.Route));
            Log?.Invoke(request.HttpMethod + " " + request.RawUrl + " -> " + answer.Code + " " + answer.Route + " (" + answer.Body.Length + " bytes)");
            try
            {
                response.StatusCode = answer.Code;
                response.ContentType = answer.ContentType;
                response.ContentLength64 = answer.Body.Length;
                await response.OutputStream.WriteAsync(answer.Body, 0, answer.Body.Length).ConfigureAwait(false);
                response.Close();
            }
            catch (Exception)
            {
                try
                {
                    response.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The requests the client's code sends, by the form their URL has:
        /// the gateway's (Source + path, with credential headers) and the server's login without a
        /// session; after login "/" + session + path, where ServerNode.BuildRequestUrl appends its
        /// path directly and ServerNode.BuildUrl appends "/request.aspx?" + its text.
        /// </summary>
        private async Task<Answer> RouteAsync(HttpListenerRequest request)
        {
            string raw = request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = Unescape(q < 0 ? raw : raw.Substring(0, q));
            string query = q < 0 ? null : Unescape(raw.Substring(q + 1));
            string method = request.HttpMethod;

            // The gateway, and the server's login.
            if (Is(path, "/versionno.txt"))
                return Answer.Text("versionno", Options.BuildStamp);
            if (Is(path, "/settings.aspx"))
                return Authorized(request) ? await SettingsAsync(request, Pairs(query)).ConfigureAwait(false) : Unauthorized("settings");
            if (Is(path, "/images.aspx"))
                return Authorized(request) ? ImageList() : Unauthorized("images");
            if (Is(path, "/post.aspx"))
                return Authorized(request) ? await PostImageAsync(request, Pairs(query)).ConfigureAwait(false) : Unauthorized("post");
            if (path.StartsWith("/servers/list/", StringComparison.OrdinalIgnoreCase))
                return Authorized(request) ? DownloadImage(path.Substring("/servers/list/".Length)) : Unauthorized("image-download");
            if (Is(path, "/scene.aspx"))
            {
                var pairs = Pairs(query);
                if (Get(pairs, "s") == "login")
                    return Login(request);
                return Answer.Status("no-session", 401, "Login first");
            }

            // The server after login: "/" + session + ...
            if (path.Length < 1 + SessionLength)
                return Answer.Status("unknown", 404, "Unknown request");
            string session = path.Substring(1, SessionLength);
            bool known;
            lock (sync)
                known = sessions.Contains(session);
            if (!known)
                return Answer.Status("session-unknown", 401, "Session unknown or ended");
            string rest = path.Substring(1 + SessionLength);

            // BuildUrl: "/" + session + "/request.aspx?" + text
            if (Is(rest, "/request.aspx"))
                return await RequestAspxAsync(request, session, query ?? string.Empty).ConfigureAwait(false);
            // BuildRequestUrl("/scene.aspx?s=...")
            if (Is(rest, "/scene.aspx"))
                return SceneAspx(Pairs(query));
            // BuildRequestUrl("camera=" + Text): the camera's current image
            if (rest.StartsWith("camera=", StringComparison.Ordinal))
                return CurrentImage(rest.Substring("camera=".Length));
            // BuildRequestUrl("SceneCmd=80&CamID=..&SceneDate=..&SceneTime=.."): all of it in the path
            if (rest.StartsWith("SceneCmd=", StringComparison.Ordinal))
                return SceneInfo(Pairs(rest));
            return Answer.Status("unknown", 404, "Unknown request");
        }

        /// <summary>What ServerNode.BuildUrl's text after "request.aspx?" asks for.</summary>
        private async Task<Answer> RequestAspxAsync(HttpListenerRequest request, string session, string text)
        {
            // The live stream: POST to BuildUrl("REQUEST_PATH") (the placeholder the shipped code sends).
            if (text == "REQUEST_PATH")
                return await LiveAsync(request).ConfigureAwait(false);
            // A path of its own after "request.aspx?": "/settings.aspx?t=" (Disconnect) or
            // "/scene.aspx?s=requestavi&cam=..&file=.." (SceneNode's AVI export).
            if (text.StartsWith("/", StringComparison.Ordinal))
            {
                int q = text.IndexOf('?');
                string innerPath = q < 0 ? text : text.Substring(0, q);
                var pairs = Pairs(q < 0 ? null : text.Substring(q + 1));
                if (Is(innerPath, "/settings.aspx"))
                    return Logout(session, text);
                if (Is(innerPath, "/scene.aspx") && Get(pairs, "s") == "requestavi")
                    return Avi(pairs);
                return Answer.Status("unknown", 404, "Unknown request");
            }
            // "&RequestType=CommandSet&CameraId=..&PTZ=..|&FPS=..|&Mode=..|&P=..&T=..&Z=..&N=..|&Z=..&N=..&W=..&H=..&I=..&M=.."
            var commandPairs = Pairs(text);
            if (Get(commandPairs, "RequestType") == "CommandSet")
                return CommandSet(commandPairs, text);
            // EventNode.SendEventAsync: "VC,cm:GetBaseRow,...,st:,<event>,1,3,,<1 on|2 off>,..."
            if (text.StartsWith("VC,cm:GetBaseRow", StringComparison.Ordinal))
                return EventCommand(text);
            // CameraNode.UpdateEventsAsync: "'" + camera + "'" + start of its newest scene
            if (text.StartsWith("'", StringComparison.Ordinal))
                return SceneUpdate(text);
            return Answer.Status("unknown", 404, "Unknown request");
        }

        private Answer Login(HttpListenerRequest request)
        {
            if (!Authorized(request))
                return Unauthorized("login");
            if (Options.RefuseLogins)
                return Answer.Status("login-refused", 406, "The server accepts no more connections");
            string session = Convert.ToHexString(RandomNumberGenerator.GetBytes(SessionLength / 2)).ToLowerInvariant();
            lock (sync)
                sessions.Add(session);
            return Answer.Text("login", session);
        }

        private Answer Logout(string session, string text)
        {
            lock (sync)
                sessions.Remove(session);
            Record(new RecordedCommand("Logout", null, null, text));
            return Answer.Text("logout", string.Empty);
        }

        private bool Authorized(HttpListenerRequest request)
        {
            return Decode(request.Headers[UsernameHeader]) == (Options.Username ?? string.Empty)
                && Decode(request.Headers[PasswordHeader]) == (Options.Password ?? string.Empty);
        }

        private static string Decode(string base64)
        {
            if (string.IsNullOrEmpty(base64))
                return string.Empty;
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
            }
            catch (FormatException)
            {
                return "\0invalid";
            }
        }

        private static Answer Unauthorized(string route)
        {
            return Answer.Status(route + "-unauthorized", 401, "Wrong user name or password");
        }

        private void Record(RecordedCommand command)
        {
            lock (sync)
                commands.Add(command);
            CommandReceived?.Invoke(command);
        }

        private static bool Is(string path, string expected)
        {
            return string.Equals(path, expected, StringComparison.OrdinalIgnoreCase);
        }

        private static string Unescape(string text)
        {
            try
            {
                return Uri.UnescapeDataString(text);
            }
            catch (Exception)
            {
                return text;
            }
        }

        /// <summary>"a=1&amp;b=2" (empty pieces skipped) as ordered pairs; a piece without '=' has an empty value.</summary>
        private static List<KeyValuePair<string, string>> Pairs(string text)
        {
            var list = new List<KeyValuePair<string, string>>();
            if (string.IsNullOrEmpty(text))
                return list;
            foreach (var piece in text.Split('&'))
            {
                if (piece.Length == 0)
                    continue;
                int eq = piece.IndexOf('=');
                list.Add(eq < 0
                    ? new KeyValuePair<string, string>(piece, string.Empty)
                    : new KeyValuePair<string, string>(piece.Substring(0, eq), piece.Substring(eq + 1)));
            }
            return list;
        }

        private static string Get(List<KeyValuePair<string, string>> pairs, string key)
        {
            foreach (var kv in pairs)
                if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase))
                    return kv.Value;
            return null;
        }

        private static async Task<byte[]> ReadBodyAsync(HttpListenerRequest request)
        {
            var memory = new MemoryStream();
            await request.InputStream.CopyToAsync(memory).ConfigureAwait(false);
            return memory.ToArray();
        }

        /// <summary>A camera by the name the client's URLs carry (its node's Text), or else by its id.</summary>
        public StandInCamera FindCamera(string nameOrId)
        {
            lock (sync)
            {
                return Cameras.FirstOrDefault(c => c.Name == nameOrId)
                    ?? Cameras.FirstOrDefault(c => c.Id == nameOrId);
            }
        }
    }
}
