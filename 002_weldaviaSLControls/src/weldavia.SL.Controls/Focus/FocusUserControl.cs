using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using weldavia.Core;

namespace weldavia.SL.Controls
{
    public class FocusUserControl : UserControl, IDialogBoxFocus
    {
        protected FocusUserControl()
        {
            FocusElements = new LinkedList<Control>();
        }

        protected LinkedList<Control> FocusElements { get; private set; }
        
        public virtual bool FocusInit()
        {
            return true;
        }

        public bool FocusNext()
        {
            var fe = FocusManager.GetFocusedElement();
            var c = fe as Control;
            if (c == null)
                return false;
            var n = FocusElements.Find(c);
            if (n == null)
                return false;
            var nn = n.Next;
            if (nn == null)
                return false;
            var e = nn.Value;

            Extensions.BeforeFocus(e);

            if (!e.Focus())
                return false;

            Extensions.AfterFocus(e);
            return true;
        }

        public bool FocusPrevious()
        {
            var fe = FocusManager.GetFocusedElement();
            var c = fe as Control;
            if (c == null)
                return false;
            var n = FocusElements.Find(c);
            if(n == null)
                return false;
            var nS = n.Previous;
            if(nS == null)
                return false;
            var e = nS.Value;

            Extensions.BeforeFocus(e);

            if (!e.Focus())
                return false;

            Extensions.AfterFocus(e);
            return true;
        }
    }
}
