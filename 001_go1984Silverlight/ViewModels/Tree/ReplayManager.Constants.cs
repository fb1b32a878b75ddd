namespace go1984Silverlight.ViewModels.Tree
{
    partial class ReplayManager
    {
        partial class StartOrEndChangedEventArgs
        {
            /// <summary>
            /// The name notified when the replay's start or end time changed.
            /// </summary>
            public const string Pn_StartOrEndChanged = "StartOrEndChanged";

            /// <summary>
            /// The plain address prefix that goes through the client HTTP stack (the secure one is ServersNode's).
            /// </summary>
            public static string HttpPrefix
            {
                get { return "http://"; }
            }
        }
    }
}
