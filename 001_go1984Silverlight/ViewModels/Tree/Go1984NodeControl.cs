namespace go1984Silverlight.ViewModels.Tree
{
    using System.Windows;

    using go1984Silverlight.ViewModels.NodeBase;
    

    /// <summary>
    /// Control part of the <see cref="Go1984Node"/> node object
    /// </summary>
    public class Go1984NodeControl : NodeControl<Go1984Node>
    {
        /// <summary>
        /// Indicates if the control has been loaded
        /// </summary>
        internal bool IsInitialized;
    }
}
