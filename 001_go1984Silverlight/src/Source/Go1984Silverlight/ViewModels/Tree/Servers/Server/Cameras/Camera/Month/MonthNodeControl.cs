using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.UserControls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month
    {
    public class MonthNodeControl : NodeControl<MonthNode>
        {
        internal DoubleAnimation FadeAnimation;
        internal ThumbControl Thumb;
        
        public MonthNodeControl()
            {
            }

        internal struct MonthNodeCommands
            {
            internal NodeDelegateCommand Command;
            }
        }
    }
