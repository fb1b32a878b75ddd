namespace go1984Silverlight.ViewModels.Tree
{
    partial class ReplayManager
    {
        partial class StartOrEndChangedEventArgs
        {
            internal static string DecodeString(object state, char key1, int id, int key2)
            {
                return weldavia.SL.Core.Internal.StringTable.Lookup("ReplayManager.StartOrEndChangedEventArgs.DecodeString", id ^ key2);
            }
        }
    }
}
