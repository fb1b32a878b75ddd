/*
 * Silverlight user control that loads its XAML layout on construction, with a nested class holding
 * a request's timestamp, attempt count and body stream.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace go1984Silverlight.ViewModels.Tree
{
    public partial class Go1984TreeItem : UserControl
    {
        public Go1984TreeItem()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            this.InitializeComponent();
        }

        internal sealed class RequestState
        {
            internal DateTime Timestamp;
            internal int Attempts;
            internal System.IO.Stream Body;

            internal RequestState()
            {
            }
        }
    }
}
