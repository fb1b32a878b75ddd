using System;
using System.Collections.Generic;
using System.Text;
namespace Pairs
{
    sealed class Twin2<TFirst, TSecond>
    {
        readonly TFirst first;
        readonly TSecond second;
        public Twin2(TFirst e, TSecond h)
        {
            first = e;
            second = h;
        }
        public TFirst First => first;
        public TSecond Second => second;
        public override string ToString()
        {
            var e = new StringBuilder();
            e.Append("KeyValuePair(");
            e.Append(first);
            e.Append(", ");
            e.Append(second);
            e.Append(")");
            return e.ToString();
        }
        public override bool Equals(object e)
        {
            if (!(e is Twin2<TFirst, TSecond>))
                return false;
            return EqualityComparer<TFirst>.Default.Equals(first, (e as Twin2<TFirst, TSecond>).first) && EqualityComparer<TSecond>.Default.Equals(second, (e as Twin2<TFirst, TSecond>).second);
        }
        public override int GetHashCode()
        {
            var e = 501229809;
            e = -1521134295 * e + EqualityComparer<TFirst>.Default.GetHashCode(first);
            e = -1521134295 * e + EqualityComparer<TSecond>.Default.GetHashCode(second);
            return e;
        }
    }
}
