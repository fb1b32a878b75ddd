using System;
using System.Windows;
using System.Windows.Input;
namespace weldavia.SL.Core
{
	public sealed partial class DoubleClickManager
	{
		private const double ClickDistance = 4.0;

		private void Element_MouseMove (object sender, System.Windows.Input.MouseEventArgs e)
		{
			MousePosition = e.GetPosition (Element);
		}

		private void Element_MouseLeftButtonUp (object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			System.Windows.Point position = e.GetPosition (Element);
			if (position.DistanceTo (MouseDownPosition) > ClickDistance)
			{
				return;
			}
			if (System.DateTime.Now - LastClickTime <= clickInterval && position.DistanceTo (LastClickPosition) <= ClickDistance)
			{
				if (Timer != null)
				{
					Timer.Stop ();
				}
				LastClickTime = System.DateTime.Now.AddMinutes (-1);
				if (doDoubleClick != null)
				{
					doDoubleClick (Element, position, e);
				}
				return;
			}
			LastClickTime = System.DateTime.Now;
			LastClickPosition = position;
			LastMouseButtonEventArgs = e;
			if (Timer != null)
			{
				Timer.Stop ();
				Timer.Start ();
			}
		}

		private void Timer_Tick (object sender, System.EventArgs e)
		{
			Timer.Stop ();
			doOneClick (Element, LastClickPosition, LastMouseButtonEventArgs);
		}
	}
}
