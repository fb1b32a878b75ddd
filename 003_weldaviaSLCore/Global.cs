using System;
using System.Reflection;
using System.Windows.Controls;


namespace weldavia.SL.Core
{
    /// <summary>
	/// Application wide settings and environment information.
	/// </summary>
	public class Global
    {
        private static volatile Global _global;
        private static readonly object _lock = new object();
        private string _version;
        private Grid _overlayGrid;
        private UserControl _mainPage;
        private string _osPlatform;
        private bool _isMac;
        private string _buildStamp;
        private int _processorCount;
        private string _exeName;
        private string _osVersion;
        private bool _isOutOfBrowser;
        private bool _hasElevatedPermissions;

        #region Singleton Constructors
        /// <summary>
        /// Get the singleton instance.
        /// </summary>
        public static Global Instance
        {
            get
            {
                if (_global == null)
                {
                    lock (_lock)
                    {
                        if (_global == null)
                            _global = new Global();
                    }
                }
                return _global;
            }
        }

        private Global()
        {
            _version = string.Empty;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Get/Set the overlay <see cref="System.Windows.Controls.Grid"/>.
        /// </summary>
        public System.Windows.Controls.Grid OverlayGrid
        {
            get { return _overlayGrid; }
            set { _overlayGrid = value; }
        }

        /// <summary>
        /// Get/Set the <see cref="System.Windows.Controls.UserControl"/> that represents the startup
        /// screen for the application.
        /// </summary>
        public System.Windows.Controls.UserControl MainPage
        {
            get => _mainPage;
            set => _mainPage = value;
        }

        /// <summary>
        /// Get/Set the application version.
        /// Reading it before it has been set throws an <see cref="InvalidOperationException"/>.
        /// </summary>
        public string Version
        {
            get
            {
                if (string.IsNullOrEmpty(this._version))
                    throw new InvalidOperationException("Version must be set");
                return _version;
            }
            set => _version = value;
        }

        /// <summary>
        /// Version of the OS that your app is running on.
        /// </summary>
        public string OSVersion
        {
            get
            {
                return _osVersion;
            }
            private set
            {
                _osVersion = value;
            }
        }
        /// <summary>
        /// OS Plateform that your app is running on, like Windows, Unix, Mac, etc.
        /// </summary>
        public string OSPlatform
        {
            get => _osPlatform;
            private set => _osPlatform = value;
        }

        /// <summary>
        /// Returns true if the application is running in OoB.
        /// </summary>
        public bool IsOutOfBrowser
        {
            get { return _isOutOfBrowser; }
            private set
            {
                _isOutOfBrowser = value;
            }
        }
        /// <summary>
        /// Returns true if the application is running on a MAC platform.
        /// </summary>
        public bool IsMac
        {
            get => _isMac;
            private set => _isMac = value;
        }

        public string BuildStamp
        {
            get { return _buildStamp; }
            set { _buildStamp = value; }
        }

        /// <summary>
        /// Get the total number of processors.
        /// </summary>
        public int ProcessorCount
        {
            get { return _processorCount; }
            private set { _processorCount = value; }
        }

        /// <summary>
        /// Returns true if the application has elevated permissions.
        /// </summary>
        public bool HasElevatedPermissions
        {
            get { return _hasElevatedPermissions; }
            private set
            {
                _hasElevatedPermissions = value;
            }
        }

        /// <summary>
        /// Returns the name of the calling assembly.
        /// </summary>
        public string ExeName
        {
            get => _exeName;
            private set => _exeName = value;
        }

        /// <summary>
        /// The encoding of the application's texts and XML.
        /// </summary>
        public static System.Text.Encoding Encoding => System.Text.Encoding.UTF8;
        #endregion

        /// <summary>
        /// Initialize internal values.
        /// </summary>
        public void Init()
        {
            var assemblyName = Assembly.GetCallingAssembly().FullName.Split(',');
            ExeName = assemblyName[0];

            IsOutOfBrowser = System.Windows.Application.Current.IsRunningOutOfBrowser;

            HasElevatedPermissions = System.Windows.Application.Current.HasElevatedPermissions;

            ProcessorCount = Environment.ProcessorCount;

            OSPlatform = Environment.OSVersion.Platform.ToString();

            OSVersion = Environment.OSVersion.Version.ToString();

            IsMac = OSPlatform.Contains("Mac");
        }
    }
}
