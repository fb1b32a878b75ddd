// Stand-in for a go1984 server installation: the console entry that starts the server stand-in
// as a process (see ServerOptions for its settings) and runs it until Ctrl+C or SIGTERM.
using System;
using System.Threading;

namespace go1984Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerOptions options;
            try
            {
                options = ServerOptions.FromEnvironment(args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("usage: go1984Server [--port N] [--user U] [--password P] [--version a.b.c.d] [--license L] [--edition E] [--buildstamp S] [--settings FILE] [--refuse] [--live-interval MS]");
                return 2;
            }
            using (var server = new Go1984Server(options))
            {
                server.Log = line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
                server.Start();
                Console.WriteLine("go1984 server stand-in on " + server.BaseUrl + " (user '" + options.Username + "'); Ctrl+C ends it");
                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    done.Set();
                };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
                done.Wait();
            }
            return 0;
        }
    }
}
