/*
 * Bindable row that pairs a caption with a value. The caption lives in a field, while the value is
 * stored in a LogControl.StateHolder. Both setters raise PropertyChanged only when the new string
 * differs from the current one.
 */
using weldavia.Core;
using go1984Silverlight.UserControls;

namespace go1984Silverlight.ViewModels.Tree
{
    public sealed class InfoRow : NotifiableObject
    {
        private string _caption;
        public string Caption
        {
            get { return _caption; }
            set
            {
                if (value == Caption) return;
                _caption = value;
                NotifyPropertyChanged("Caption");
            }
        }

        public string Value
        {
            get { return _value.Value; }
            set
            {
                if (value == Value) return;
                _value.Value = value;
                NotifyPropertyChanged("Value");
            }
        }

        private LogControl.StateHolder _value = new LogControl.StateHolder();

        public InfoRow()
        {
        }
    }
}
