/*
 * User control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace go1984Silverlight.UserControls
{
    public sealed partial class LogControl : UserControl
    {
        public LogControl()
        {
            InitializeComponent();
        }
    }
}
