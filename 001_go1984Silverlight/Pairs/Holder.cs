using System;
using System.Collections.Generic;
using System.Text;
namespace Pairs {
    sealed class Holder<TOrigin, TTarget> {
        readonly TOrigin origin;
        readonly TTarget target;
        public Holder(TOrigin e, TTarget h) {
            origin = e;
            target = h;
        }
        public TOrigin Origin => origin;
        public TTarget Target => target;
    }
    sealed class Slot<TStart, TEnd> {
        readonly TStart start;
        readonly TEnd end;
        public Slot(TStart e, TEnd h) {
            start = e;
            end = h;
        }
        public TStart Start => start;
        public TEnd End => end;
    }
}
