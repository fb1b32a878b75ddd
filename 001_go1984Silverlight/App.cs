using System;
using System.Runtime.CompilerServices;
using System.Windows;
using go1984Silverlight.ViewModels;
using weldavia.SL.Core;

namespace go1984Silverlight
{
    /// <summary>
    /// The application that the Silverlight plug-in creates: out of browser it shows the main
    /// page over the model's tree, in the browser the page that installs it.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            Startup += Application_Startup;
            Exit += Application_Exit;
            UnhandledException += Application_UnhandledException;
        }

        public static Model Model
        {
            get { return Model.Instance; }
        }

        public static MainPage MainPage { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Global.Instance.Init();
            // The model's static constructor runs first and sets a version of its own; the
            // assembly's version then replaces it.
            RuntimeHelpers.RunClassConstructor(typeof(Model).TypeHandle);
            Global.Instance.Version = typeof(App).Assembly.GetName().Version.ToString();
            if (!IsRunningOutOfBrowser)
            {
                RootVisual = new NotOOBPage();
                return;
            }
            MainPage = new MainPage();
            Global.Instance.MainPage = MainPage;
            RootVisual = MainPage;
            InstallStateChanged += Model.CurrentInstallStateChanged;
        }

        private void Application_Exit(object sender, EventArgs e)
        {
            if (MainPage != null)
                Model.ApplicationExit();
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Model.Root == null)
                return;
            Model.Root.Log(LogLevel.Error, "Unhandled exception", e.ExceptionObject);
            e.Handled = true;
        }
    }
}
