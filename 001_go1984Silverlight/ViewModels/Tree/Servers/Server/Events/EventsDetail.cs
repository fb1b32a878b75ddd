/*
 * Loads this events detail view's XAML markup once, at construction, on top of the generic node
 * control for EventsNode.
 */
using System;
using System.Windows;
using weldavia.Core;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO.IsolatedStorage;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Events
{
	public sealed class EventsDetail : EventsNodeControl
	{
		#region Class Variables

		/// <summary>
		/// Set before loading, so later InitializeComponent calls return at once.
		/// </summary>
		private Boolean _contentLoaded = false;

		#endregion

		#region Class Functions

		public EventsDetail() : base()
		{
			this.InitializeComponent();
		}

		public void InitializeComponent()
		{
			if (this._contentLoaded) { return; }
			this._contentLoaded = true;
			Application.LoadComponent(this, new Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/Server/Events/EventsDetail.xaml", UriKind.Relative));
		}
		#endregion
	}
}
