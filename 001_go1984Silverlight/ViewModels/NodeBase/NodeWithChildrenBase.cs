/*
 * Abstract base for view-model nodes with children: subclasses supply the descendant sequences,
 * and a descendant change raises a "Version" property notification; a static helper sets a global
 * overlay grid when two keys match.
 */
using System;
using System.Collections.Generic;

namespace go1984Silverlight.ViewModels.NodeBase
{
    public abstract class NodeWithChildrenBase : NodeBase
    {
        public abstract IEnumerable<NodeBase> Descendants { get; }

        public abstract IEnumerable<NodeBase> DescendantsAndSelf { get; }

        protected internal virtual void DescendantChanged()
        {
            NotifyPropertyChanged("Version");
        }

        [System.Security.SecuritySafeCritical]
        internal static void SetOverlayGrid<T0, T1>(T1 global, T0 grid, int key1, int key2) where T0 : System.Windows.Controls.Grid where T1 : weldavia.SL.Core.Global
        {
            // OverlayGrid is assigned only when key1 XOR key2 equals 108, for example 100 and 8;
            // otherwise the call leaves it unchanged.
            if ((key1 ^ key2) == 108)
            {
                global.OverlayGrid = grid;
            }
        }
    }
}
