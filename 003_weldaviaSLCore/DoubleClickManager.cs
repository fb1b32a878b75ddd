/*
 * Hooks a FrameworkElement's left-button down, left-button up and mouse-move events, and stores a
 * double-click callback and a single-click callback. Click state lives in private fields shared
 * with the event handlers: the last click time, the press, click and mouse positions, and the last
 * button event args. The constructor creates a DispatcherTimer with a 333 ms interval only when a
 * single-click callback is given.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
namespace weldavia.SL.Core
{
	public sealed partial class DoubleClickManager
	{
		/// <summary>
		/// This constant is converted into the clickInterval TimeSpan. That value is used as the
		/// timer's interval.
		/// </summary>
		private const int ClickIntervalMilliseconds = 333;
		/// <summary>
		/// The constructor does not null-check either callback.
		/// </summary>
		private readonly System.Action<System.Windows.FrameworkElement, System.Windows.Point, System.Windows.Input.MouseButtonEventArgs> doDoubleClick;
		private readonly System.Action<System.Windows.FrameworkElement, System.Windows.Point, System.Windows.Input.MouseButtonEventArgs> doOneClick;
		private System.Windows.Threading.DispatcherTimer timer;
		private System.DateTime lastClickTime;
		private System.Windows.Point mouseDownPosition;
		private System.Windows.Point lastClickPosition;
		private System.Windows.Point mousePosition;
		private System.Windows.Input.MouseButtonEventArgs lastMouseButtonEventArgs;
		private System.Windows.FrameworkElement element;
		private System.Windows.Threading.DispatcherTimer Timer
		{
			get
			{
				return timer;
			}

			set
			{
				timer = value;
			}
		}
		private System.Windows.Input.MouseButtonEventArgs LastMouseButtonEventArgs
		{
			get
			{
				return lastMouseButtonEventArgs;
			}

			set
			{
				lastMouseButtonEventArgs = value;
			}
		}
		private System.DateTime LastClickTime
		{
			get
			{
				return lastClickTime;
			}

			set
			{
				lastClickTime = value;
			}
		}
		private System.Windows.FrameworkElement Element
		{
			get
			{
				return element;
			}

			set
			{
				element = value;
			}
		}

		public DoubleClickManager (System.Windows.FrameworkElement frameworkElement, System.Action<System.Windows.FrameworkElement, System.Windows.Point, System.Windows.Input.MouseButtonEventArgs> doDoubleClick, System.Action<System.Windows.FrameworkElement, System.Windows.Point, System.Windows.Input.MouseButtonEventArgs> doOneClick)
		{
			this.doDoubleClick = doDoubleClick;
			this.doOneClick = doOneClick;
			// When doOneClick is null, no timer is created and Timer stays null.
			if (doOneClick != null)
			{
				DispatcherTimer newTimer = new DispatcherTimer();
				newTimer.Interval = clickInterval;
				Timer = newTimer;
				Timer.Tick += Timer_Tick;
			}
			Element = frameworkElement;
			// A null frameworkElement throws here, after the timer has already been created.
			Element.MouseLeftButtonDown += Element_MouseLeftButtonDown;
			Element.MouseLeftButtonUp += Element_MouseLeftButtonUp;
			Element.MouseMove += Element_MouseMove;
			// Starting one minute in the past puts the initial time far outside the 333 ms
			// interval.
			LastClickTime = System.DateTime.Now.AddMinutes(-1);
		}

		private void Element_MouseLeftButtonDown (object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// The press position is taken relative to Element, not the page.
			MouseDownPosition = e.GetPosition (Element);
		}

		private System.Windows.Point MouseDownPosition
		{
			get
			{
				return mouseDownPosition;
			}

			set
			{
				mouseDownPosition = value;
			}
		}
		private System.Windows.Point LastClickPosition
		{
			get
			{
				return lastClickPosition;
			}

			set
			{
				lastClickPosition = value;
			}
		}
		private System.Windows.Point MousePosition
		{
			get
			{
				return mousePosition;
			}

			set
			{
				mousePosition = value;
			}
		}
		/// <summary>
		/// As a static initializer, this runs before any instance constructor, so the constructor
		/// can read it.
		/// </summary>
		private static readonly System.TimeSpan clickInterval = System.TimeSpan.FromMilliseconds (ClickIntervalMilliseconds);
	}
}
