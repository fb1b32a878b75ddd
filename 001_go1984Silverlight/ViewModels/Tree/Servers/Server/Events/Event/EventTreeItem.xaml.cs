/*
 * Silverlight event tree item control whose constructor loads its XAML markup from the assembly
 * resource.
 */
namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events.Event
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    
    public sealed class EventTreeItem : EventNodeControl
    {
        public EventTreeItem()
        {
            // Required to initialize variables
            this.InitializeComponent();
        }
    
        /// <summary>
        /// The contentLoaded flag makes repeated calls return early, so the markup is loaded only
        /// once.
        /// </summary>
        public void InitializeComponent()
        {
            if (this.contentLoaded) return;
            this.contentLoaded = true;
            Application.LoadComponent(this, new Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Events/Event/EventTreeItem.xaml", UriKind.Relative));
        }
    }
}
