// Stand-in for Silverlight 5's Application, Deployment and MessageBox (System.Windows). The
// browser plug-in's part is played by stubs/SilverlightHost; what the user would answer comes
// from environment variables (README): SL_OUT_OF_BROWSER, SL_ELEVATED, SL_MESSAGEBOX_RESULT.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;

namespace System.Windows
{
    public sealed class Deployment
    {
        private static readonly Deployment current = new Deployment();

        private Deployment()
        {
            Dispatcher = new Dispatcher();
        }

        public static Deployment Current => current;

        public Dispatcher Dispatcher { get; private set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public sealed class StartupEventArgs : EventArgs
    {
        public System.Collections.Generic.IDictionary<string, string> InitParams { get; } = new System.Collections.Generic.Dictionary<string, string>();
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public enum InstallState { NotInstalled, Installing, Installed, InstallFailed }

    /// <summary>
    /// The application. The host (stubs/SilverlightHost, or a test) creates it and calls
    /// RaiseStartup; closing MainWindow raises Exit and ends the dispatcher's Run.
    /// </summary>
    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new Interop.SilverlightHost();
            InstallState = IsRunningOutOfBrowser || Setting("SL_INSTALLED") ? InstallState.Installed : InstallState.NotInstalled;
            MainWindow = new Window { IsMain = true };
        }

        public static Application Current { get; private set; }

        public Interop.SilverlightHost Host { get; private set; }

        public Window MainWindow { get; private set; }

        public InstallState InstallState { get; private set; }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler InstallStateChanged;

        /// <summary>Stand-in only: what the plug-in does once the application is created.</summary>
        public void RaiseStartup() => Startup?.Invoke(this, new StartupEventArgs());

        internal void RaiseExit()
        {
            Exit?.Invoke(this, EventArgs.Empty);
            Deployment.Current.Dispatcher.Shutdown();
        }

        /// <summary>
        /// Stand-in: the user's answer to the install prompt is SL_INSTALL (yes, the default, or
        /// no); the state goes through Installing to Installed, or to InstallFailed.
        /// </summary>
        public bool Install()
        {
            if (InstallState == InstallState.Installed || string.Equals(Environment.GetEnvironmentVariable("SL_INSTALL"), "no", StringComparison.OrdinalIgnoreCase))
                return false;
            SetInstallState(InstallState.Installing);
            Deployment.Current.Dispatcher.BeginInvoke(() => SetInstallState(Setting("SL_INSTALL_FAILS") ? InstallState.InstallFailed : InstallState.Installed));
            return true;
        }

        private void SetInstallState(InstallState state)
        {
            InstallState = state;
            InstallStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsRunningOutOfBrowser => Setting("SL_OUT_OF_BROWSER");

        public bool HasElevatedPermissions => Setting("SL_ELEVATED") || IsRunningOutOfBrowser;

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        private UIElement rootVisual;

        /// <summary>Setting it loads the element tree (Loaded is raised, templates applied).</summary>
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                rootVisual = value;
                (value as FrameworkElement)?.Load();
            }
        }

        /// <summary>Builds the element tree of an embedded .xaml into the component (its root element).</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            System.Reflection.Assembly assembly;
            var root = Markup.XamlLoader.Find(resourceLocator, out assembly);
            if (root == null)
                throw new ArgumentException("No XAML resource " + resourceLocator, nameof(resourceLocator));
            Markup.XamlLoader.LoadComponent(component, root, assembly);
        }

        internal static bool Setting(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }

        internal static bool RaiseUnhandledException(Exception ex)
        {
            var handler = Current?.UnhandledException;
            if (handler == null)
                return false;
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            handler(Current, args);
            return args.Handled;
        }

        /// <summary>
        /// A resource embedded in an assembly: "/Assembly;component/path" or "path" in the
        /// application's own assembly. Null when there is none.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Assembly assembly;
            string path = ResolveResource(uriResource, out assembly);
            if (assembly == null)
                return null;
            string name = assembly.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase));
            if (name == null)
                return null;
            return new StreamResourceInfo(assembly.GetManifestResourceStream(name), ContentTypeOf(name));
        }

        internal static string ResolveResource(Uri uri, out Assembly assembly)
        {
            string text = Uri.UnescapeDataString(uri.OriginalString).Replace('\\', '/');
            while (text.Contains("//") && !text.Contains("://"))
                text = text.Replace("//", "/");
            int component = text.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (component >= 0)
            {
                string assemblyName = text.Substring(0, component).TrimStart('/');
                assembly = FindAssembly(assemblyName);
                return text.Substring(component + ";component/".Length);
            }
            assembly = Current == null ? Assembly.GetEntryAssembly() : Current.GetType().Assembly;
            return text.TrimStart('/');
        }

        private static Assembly FindAssembly(string name)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
                return loaded;
            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (IOException)
            {
                return null;
            }
        }

        private static string ContentTypeOf(string name)
        {
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".xaml": return "application/xaml+xml";
                default: return "application/octet-stream";
            }
        }
    }

    /// <summary>The Windows default system colours.</summary>
    public static class SystemColors
    {
        public static Color ActiveBorderColor => Color.FromArgb(255, 180, 180, 180);
        public static Color ActiveCaptionColor => Color.FromArgb(255, 153, 180, 209);
        public static Color ActiveCaptionTextColor => Color.FromArgb(255, 0, 0, 0);
        public static Color AppWorkspaceColor => Color.FromArgb(255, 171, 171, 171);
        public static Color ControlColor => Color.FromArgb(255, 240, 240, 240);
        public static Color ControlDarkColor => Color.FromArgb(255, 160, 160, 160);
        public static Color ControlDarkDarkColor => Color.FromArgb(255, 105, 105, 105);
        public static Color ControlLightColor => Color.FromArgb(255, 227, 227, 227);
        public static Color ControlLightLightColor => Color.FromArgb(255, 255, 255, 255);
        public static Color ControlTextColor => Color.FromArgb(255, 0, 0, 0);
        public static Color DesktopColor => Color.FromArgb(255, 0, 0, 0);
        public static Color GrayTextColor => Color.FromArgb(255, 109, 109, 109);
        public static Color HighlightColor => Color.FromArgb(255, 0, 120, 215);
        public static Color HighlightTextColor => Color.FromArgb(255, 255, 255, 255);
        public static Color InactiveBorderColor => Color.FromArgb(255, 244, 247, 252);
        public static Color InactiveCaptionColor => Color.FromArgb(255, 191, 205, 219);
        public static Color InactiveCaptionTextColor => Color.FromArgb(255, 0, 0, 0);
        public static Color InfoColor => Color.FromArgb(255, 255, 255, 225);
        public static Color InfoTextColor => Color.FromArgb(255, 0, 0, 0);
        public static Color MenuColor => Color.FromArgb(255, 240, 240, 240);
        public static Color MenuTextColor => Color.FromArgb(255, 0, 0, 0);
        public static Color ScrollBarColor => Color.FromArgb(255, 200, 200, 200);
        public static Color WindowColor => Color.FromArgb(255, 255, 255, 255);
        public static Color WindowFrameColor => Color.FromArgb(255, 100, 100, 100);
        public static Color WindowTextColor => Color.FromArgb(255, 0, 0, 0);
    }

    /// <summary>Stand-in: text kept in this process.</summary>
    public static class Clipboard
    {
        private static string text = string.Empty;

        public static void SetText(string value) => text = value ?? string.Empty;
        public static string GetText() => text;
        public static bool ContainsText() => text.Length > 0;
    }

    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    /// <summary>
    /// Stand-in: nothing is shown. The message is written to the error output and kept in
    /// Shown; the answer is SL_MESSAGEBOX_RESULT (OK or Cancel), OK when unset.
    /// </summary>
    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, string.Empty, MessageBoxButton.OK);

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            lock (Shown)
                Shown.Add(messageBoxText);
            Console.Error.WriteLine("[MessageBox] " + caption + ": " + messageBoxText);
            if (button == MessageBoxButton.OK)
                return MessageBoxResult.OK;
            MessageBoxResult answer;
            return Enum.TryParse(Environment.GetEnvironmentVariable("SL_MESSAGEBOX_RESULT"), true, out answer) ? answer : MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Content Content { get; } = new Content();
        public Settings Settings { get; } = new Settings();
    }

    public sealed class Settings
    {
        public bool EnableAutoZoom { get; set; } = true;
    }

    /// <summary>Stand-in: full screen is a flag; nothing is shown.</summary>
    public sealed class Content
    {
        private bool isFullScreen;

        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                if (isFullScreen == value)
                    return;
                isFullScreen = value;
                FullScreenChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler FullScreenChanged;
    }
}

namespace System.Windows
{
    public enum WindowStyle { SingleBorderWindow, None, BorderlessRoundCornersWindow }

    /// <summary>
    /// Stand-in for an out-of-browser window: its values and content are kept. Closing the main
    /// window ends the application.
    /// </summary>
    public class Window : DependencyObject
    {
        internal bool IsMain;

        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public bool TopMost { get; set; }
        public string Title { get; set; }
        public WindowStyle WindowStyle { get; set; }
        public FrameworkElement Content { get; set; }
        public bool IsVisible { get; private set; }

        public event EventHandler<System.ComponentModel.ClosingEventArgs> Closing;

        public void Show()
        {
            IsVisible = true;
            Content?.Load();
        }

        public void Close()
        {
            var args = new System.ComponentModel.ClosingEventArgs(true);
            Closing?.Invoke(this, args);
            if (args.Cancel)
                return;
            IsVisible = false;
            if (IsMain)
                Application.Current?.RaiseExit();
        }

        public static Window GetWindow(DependencyObject dependencyObject) => Application.Current?.MainWindow;
    }
}

namespace System.ComponentModel
{
    public class ClosingEventArgs : CancelEventArgs
    {
        public ClosingEventArgs(bool isCancelable)
        {
            IsCancelable = isCancelable;
        }

        public bool IsCancelable { get; private set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
            ContentType = contentType;
        }

        public Stream Stream { get; private set; }
        public string ContentType { get; private set; }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool => false;
    }
}
