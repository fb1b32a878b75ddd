/*
 * Keeps an ordered list of controls that subclasses fill, and moves keyboard focus to the
 * neighbour of the focused control in that list. FocusNext and FocusPrevious run
 * Extensions.BeforeFocus before asking the control to take focus, and Extensions.AfterFocus only
 * after it accepts. A static helper maps two keys to a system colour.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using weldavia.Core;

namespace weldavia.SL.Controls
{
    public class FocusUserControl : UserControl, IDialogBoxFocus
    {
        /// <summary>
        /// The list starts empty, so both navigation methods return false until a subclass adds
        /// controls in navigation order.
        /// </summary>
        protected FocusUserControl()
        {
            FocusElements = new LinkedList<Control>();
        }

        /// <summary>
        /// Find matches by Equals and returns the first node, so a control listed twice navigates
        /// from its first occurrence.
        /// </summary>
        protected LinkedList<Control> FocusElements { get; private set; }
        
        /// <summary>
        /// The default does nothing and reports success; subclasses can override it to set initial
        /// focus.
        /// </summary>
        public virtual bool FocusInit()
        {
            return true;
        }

        /// <summary>
        /// Returns false if focus is outside a listed Control, or if it is on the last element,
        /// because navigation does not wrap.
        /// </summary>
        public bool FocusNext()
        {
            var c = FocusManager.GetFocusedElement() as Control;
            if (c == null)
                return false;
            var n = FocusElements.Find(c);
            if (n == null)
                return false;
            var next = n.Next;
            if (next == null)
                return false;
            var e = next.Value;

            // BeforeFocus runs even when Focus then refuses.
            Extensions.BeforeFocus(e);

            if (!e.Focus())
                return false;

            Extensions.AfterFocus(e);
            return true;
        }

        /// <summary>
        /// Same lookup as FocusNext; at the first element it returns false.
        /// </summary>
        public bool FocusPrevious()
        {
            var c = FocusManager.GetFocusedElement() as Control;
            if (c == null)
                return false;
            var n = FocusElements.Find(c);
            if(n == null)
                return false;
            var previous = n.Previous;
            if(previous == null)
                return false;
            var e = previous.Value;

            Extensions.BeforeFocus(e);

            if (!e.Focus())
                return false;

            Extensions.AfterFocus(e);
            return true;
        }
    

        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Media.Color GetSystemColor(char key1, int key2)
        {
            // The two keys are XORed and 80 is subtracted. For example, 83 gives index 3 and
            // returns ControlDarkColor, while an index with no case returns the default colour.
            switch ((key1 ^ key2) - 80)
            {
                case 0: return System.Windows.SystemColors.ActiveBorderColor;
                case 1: return System.Windows.SystemColors.ActiveCaptionTextColor;
                case 2: return System.Windows.SystemColors.DesktopColor;
                case 3: return System.Windows.SystemColors.ControlDarkColor;
                case 4: return System.Windows.SystemColors.ControlLightColor;
                case 5: return System.Windows.SystemColors.ControlTextColor;
                case 6: return System.Windows.SystemColors.InactiveBorderColor;
                case 7: return System.Windows.SystemColors.InactiveCaptionColor;
                case 8: return System.Windows.SystemColors.InfoTextColor;
                case 9: return System.Windows.SystemColors.MenuColor;
                case 11: return System.Windows.SystemColors.MenuTextColor;
                case 12: return System.Windows.SystemColors.ScrollBarColor;
                case 13: return System.Windows.SystemColors.WindowColor;
                default: return default(System.Windows.Media.Color);
            }
        }
}
}
