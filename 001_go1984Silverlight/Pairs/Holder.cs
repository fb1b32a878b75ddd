using System;
using System.Collections.Generic;
using System.Text;
namespace Pairs {
    sealed class Holder<TOrigin, TTarget> {
        readonly TOrigin origin;
        readonly TTarget target;
        public Holder(TOrigin origin, TTarget target) {
            this.origin = origin;
            this.target = target;
        }
        public TOrigin Origin => origin;
        public TTarget Target => target;
    }
    sealed class Slot<TStart, TEnd> {
        readonly TStart start;
        readonly TEnd end;
        public Slot(TStart start, TEnd end) {
            this.start = start;
            this.end = end;
        }
        public TStart Start => start;
        public TEnd End => end;
    }
}
