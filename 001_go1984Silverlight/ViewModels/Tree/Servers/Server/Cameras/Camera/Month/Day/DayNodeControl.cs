/*
 * Declares the view control for day nodes, adding nothing beyond its generic NodeControl base.
 */
using System.Windows;
using System.Windows.Controls;
using go1984Silverlight.ViewModels.NodeBase;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month.Day
{
    public class DayNodeControl : NodeControl<DayNode>
    {
        public DayNodeControl()
        {

        }
    }
}
