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
    }
}
