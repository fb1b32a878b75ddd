/*
 * Carries the details of one double click: the element, the position and the mouse button event
 * args. All three are set once in the constructor, since every setter is private.
 */
using System;
using System.Windows;
using System.Windows.Input;
namespace weldavia.SL.Core
{
	public sealed class DoubleClickEventArgs : System.EventArgs
	{
		private System.Windows.FrameworkElement frameworkElement;
		private System.Windows.Input.MouseButtonEventArgs mouseButtonEventArgs;
		private System.Windows.Point position;
		public System.Windows.FrameworkElement FrameworkElement
		{
			get
			{
				return frameworkElement;
			}
			private set
			{
				frameworkElement = value;
			}
		}
		public System.Windows.Point Position
		{
			get
			{
				return position;
			}
			private set
			{
				position = value;
			}
		}
		public System.Windows.Input.MouseButtonEventArgs MouseButtonEventArgs
		{
			get
			{
				return mouseButtonEventArgs;
			}
			private set
			{
				mouseButtonEventArgs = value;
			}
		}
		public object OriginalSource
		{
			get
			{
				// Uses the mouse event's OriginalSource when the args and that source are
				// non-null. Otherwise it falls back to FrameworkElement, which may also be null.
				return (MouseButtonEventArgs != null ? MouseButtonEventArgs.OriginalSource : null) ?? FrameworkElement;
			}
		}

		public DoubleClickEventArgs (System.Windows.FrameworkElement frameworkElement, System.Windows.Point position, System.Windows.Input.MouseButtonEventArgs e)
		{
			FrameworkElement = frameworkElement;
			Position = position;
			MouseButtonEventArgs = e;
		}
	}
}
