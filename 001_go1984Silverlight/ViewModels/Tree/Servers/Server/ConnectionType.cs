namespace go1984Silverlight.ViewModels.Tree.Servers.Server
{
    /// <summary>
    /// The kind of server behind a connection: the cameras of an R12000 are refreshed one by one
    /// when the live stream does not play.
    /// </summary>
    public enum ConnectionType
    {
        Default = 0,
        R12000
    }
}
