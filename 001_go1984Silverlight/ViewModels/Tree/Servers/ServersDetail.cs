/*
 * Silverlight detail control for the servers node that loads its XAML layout once on construction.
 */
#region Using

using System;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using weldavia.Core;
using weldavia.SL.Controls;
using weldavia.SL.Core;

using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
#endregion

namespace go1984Silverlight.ViewModels.Tree.Servers
{
	public sealed class ServersDetail : ServersNodeControl
	{
		public ServersDetail()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The IsInitialized flag makes repeat calls skip reloading the XAML into this instance.
		/// </summary>
		public void InitializeComponent()
		{
			if (this.IsInitialized)
			{
				return;
			}

			this.IsInitialized = true;

			Application.LoadComponent(this, new Uri("/go1984Silverlight;component/ViewModels/Tree/Servers/ServersDetail.xaml", UriKind.Relative));	
		}
	}
}
