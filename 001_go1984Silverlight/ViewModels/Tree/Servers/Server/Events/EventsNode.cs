namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events
{
    using System.Linq;
    using System.Windows;
    using go1984Silverlight.ViewModels.NodeBase;
    using go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event;
    using weldavia.SL.Core;
    
    /// <summary>
    ///     Events node inheriting from the node object
    /// </summary>
    public sealed class EventsNode : NodeParentNodeChildBase<ServerNode, EventsNode, EventNode>
    {
        public EventsNode()
            : base(false, false, false, true, false, false)
        {
            this.Text = NodeTexts.EVENTS;
            this.ImageSource = NodeImages.iEvents;
        }
    
        /// <summary>
        ///     Id for this node control
        /// </summary>
        /// <remarks>
        ///     In order to use this property it needs to be implemented on the node control according to the following pattern:
        ///     <code>
        ///   public override string Id
        ///   {
        ///     get
        ///     {
        ///       return this.EventsNode.Id;
        ///     }
        ///     protected internal set
        ///     {
        ///       if (value == this.Id) return;
        ///       throw new InvalidOperationException(this + "." + StringManager.Get("ID_IS_READ_ONLY", "read only"));
        ///     }
        ///   }
        /// </code>
        /// </remarks>
        public override string Id
        {
            get
            {
                return System.IO.Path.Combine(this.ResolveFolderNode().Id, "Events");
            }
    
            protected internal set
            {
                if (value == this.Id)
                {
                    return;
                }
    
                throw new System.InvalidOperationException("ID_IS_READ_ONLY" + this.GetType());
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static void ResetLogo(weldavia.SL.Controls.LogoControl logo, int key1, char key2)
        {
            if ((key1 ^ key2) == 63)
            {
                logo.Reset();
            }
        }
        [System.Security.SecuritySafeCritical]
        internal static System.DateTime OffsetDateTime(ref System.DateTime time, double days, int key1, char key2)
        {
            return (key1 ^ key2) == 115 ? time.AddDays(days) : default(System.DateTime);
        }
        [System.Security.SecuritySafeCritical]
        internal static void SetBindingSource<T0, T1>(T1 binding, T0 source, char key1, char key2) where T1 : System.Windows.Data.Binding
        {
            if ((key1 ^ key2) == 54)
            {
                binding.Source = source;
            }
        }
    }
}
