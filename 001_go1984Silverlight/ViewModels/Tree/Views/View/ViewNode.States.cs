using System;
using System.Windows;
using weldavia.SL.Controls;

namespace go1984Silverlight.ViewModels.Tree.Views.View
{
    public sealed partial class ViewNode
    {
        /// <summary>
        /// Where the next added control goes: away from the controls already there.
        /// </summary>
        internal sealed class PointHolder
        {
            internal Point AnchorPoint;

            internal bool IsNearAnchor(AdornableControl control)
            {
                return Math.Abs(control.Left - AnchorPoint.X) < 10 && Math.Abs(control.Top - AnchorPoint.Y) < 10;
            }
        }

        internal sealed class ReplayClosure
        {
        }
    }
}
