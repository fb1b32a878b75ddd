/*
 * Code-behind for a sealed user control; its constructor only builds the layout from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using weldavia.SL.Controls;

namespace weldavia.SL.Controls
{
    public sealed partial class ZoomControl : UserControl
    {
        public ZoomControl()
        {
            // Named XAML elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
