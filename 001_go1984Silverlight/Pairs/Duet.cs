using System;
using System.Collections.Generic;
using System.Text;
namespace Pairs
{
    sealed class Duet<TFirst, TSecond>
    {
        readonly TFirst first;
        readonly TSecond second;
        public Duet(TFirst e, TSecond h)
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
            if (!(e is Duet<TFirst, TSecond>))
                return false;
            return EqualityComparer<TFirst>.Default.Equals(first, (e as Duet<TFirst, TSecond>).first) && EqualityComparer<TSecond>.Default.Equals(second, (e as Duet<TFirst, TSecond>).second);
        }
        public override int GetHashCode()
        {
            var e = -2030274265;
            e = -1521134295 * e + EqualityComparer<TFirst>.Default.GetHashCode(first);
            e = -1521134295 * e + EqualityComparer<TSecond>.Default.GetHashCode(second);
            return e;
        }
    }
}
