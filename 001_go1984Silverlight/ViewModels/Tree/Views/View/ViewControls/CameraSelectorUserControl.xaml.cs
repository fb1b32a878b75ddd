using System.Windows.Controls;

namespace go1984Silverlight.ViewModels.Tree.Views.View.ViewControls
{
    public sealed partial class CameraSelectorUserControl : UserControl
    {
        public CameraSelectorUserControl()
        {
            InitializeComponent();
        }

        internal static string DecodeString(int key1, long key2, int id)
        {
            return weldavia.SL.Core.Internal.StringTable.Lookup("CameraSelectorUserControl.DecodeString", id ^ key1);
        }
    }
}
