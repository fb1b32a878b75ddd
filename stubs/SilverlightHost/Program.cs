// Stand-in for the Silverlight browser plug-in: loads the application assembly, creates its
// Application subclass, raises Startup and pumps the dispatcher on this thread until the
// application exits (its main window closed). SL_OUT_OF_BROWSER=1 runs it out of browser.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

internal static class Program
{
    private static int Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "go1984Silverlight.dll");
        Assembly assembly = Assembly.LoadFrom(path);
        Type appType = assembly.GetTypes().Single(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
        Deployment.Current.Dispatcher.BeginInvoke(() =>
        {
            var application = (Application)Activator.CreateInstance(appType);
            application.RaiseStartup();
        });
        Deployment.Current.Dispatcher.Run();
        Console.WriteLine("go1984Silverlight exited");
        return 0;
    }
}
