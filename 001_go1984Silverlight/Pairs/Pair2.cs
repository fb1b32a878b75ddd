/*
 * Three immutable two-value holders (Pair2, Couple, Twin) that behave the same way. Each takes
 * both values in its constructor, keeps them in readonly fields and exposes them through read-only
 * properties. Equals gives value equality. GetHashCode folds the two component hashes into a
 * per-class seed, so equal instances hash alike and can serve as dictionary keys or set members.
 * ToString renders the pair as "[first, second]".
 */
using System.Collections.Generic;
using System.Text;

namespace Pairs
{
    internal sealed class Pair2<TFirst, TSecond>
    {
        /// <summary>
        /// Readonly and set only in the constructor, so an instance never switches to other values
        /// after it is built.
        /// </summary>
        private readonly TFirst first;
        private readonly TSecond second;


        public Pair2(TFirst first, TSecond second)
        {
            this.first = first;
            this.second = second;
        }

        public TFirst First
        {
            get { return first; }
        }

        public TSecond Second
        {
            get { return second; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // Append(object) writes nothing for null, so a null first with second "x" prints "[,
            // x]". Pair2<int, string>(1, "a") prints "[1, a]".
            builder.Append("["); builder.Append(first); builder.Append(", "); builder.Append(second); builder.Append("]");
            return builder.ToString();
        }

        public override bool Equals(object obj)
        {
            // The type test is false for null and for other classes, so a Couple with the same two
            // values never equals a Pair2.
            if (!(obj is Pair2<TFirst, TSecond>))
                return false;
            // Default comparers use each type's own Equals and treat two null components as equal,
            // so (null, 3) equals (null, 3).
            return
                EqualityComparer<TFirst>.Default.Equals(first, ((Pair2<TFirst, TSecond>) obj).first) &&
                EqualityComparer<TSecond>.Default.Equals(second, ((Pair2<TFirst, TSecond>) obj).second);
        }

        public override int GetHashCode()
        {
            // Each component hash is multiplied in after the previous result, so the order
            // matters: (a, b) and (b, a) usually hash differently. A null component contributes 0.
            var hash = 1478470382;
            hash = -1521134295*hash + EqualityComparer<TFirst>.Default.GetHashCode(first);
            hash = -1521134295*hash + EqualityComparer<TSecond>.Default.GetHashCode(second);
            return hash;
        }
    }

    internal sealed class Couple<TLeft, TRight>
    {
        private readonly TLeft left;
        private readonly TRight right;


        public Couple(TLeft left, TRight right)
        {
            this.left = left;
            this.right = right;
        }

        public TLeft Left
        {
            get { return left; }
        }

        public TRight Right
        {
            get { return right; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("["); builder.Append(left); builder.Append(", "); builder.Append(right); builder.Append("]");
            return builder.ToString();
        }

        public override bool Equals(object obj)
        {
            // Equal only to another Couple with the same type arguments, never to a Pair2 or Twin.
            if (!(obj is Couple<TLeft, TRight>))
                return false;
            return
                EqualityComparer<TLeft>.Default.Equals(left, ((Couple<TLeft, TRight>) obj).left) &&
                EqualityComparer<TRight>.Default.Equals(right, ((Couple<TLeft, TRight>) obj).right);
        }

        public override int GetHashCode()
        {
            // The seed differs from Pair2's, while the combining step is the same.
            var hash = -1345094701;
            hash = -1521134295*hash + EqualityComparer<TLeft>.Default.GetHashCode(left);
            hash = -1521134295*hash + EqualityComparer<TRight>.Default.GetHashCode(right);
            return hash;
        }
    }

    internal sealed class Twin<TLeft, TRight>
    {
        private readonly TLeft left;
        private readonly TRight right;


        public Twin(TLeft left, TRight right)
        {
            this.left = left;
            this.right = right;
        }

        public TLeft Left
        {
            get { return left; }
        }

        public TRight Right
        {
            get { return right; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("["); builder.Append(left); builder.Append(", "); builder.Append(right); builder.Append("]");
            return builder.ToString();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Twin<TLeft, TRight>))
                return false;
            return
                EqualityComparer<TLeft>.Default.Equals(left, ((Twin<TLeft, TRight>) obj).left) &&
                EqualityComparer<TRight>.Default.Equals(right, ((Twin<TLeft, TRight>) obj).right);
        }

        public override int GetHashCode()
        {
            // The same multiply-add scheme as the other two classes, started from this class's own
            // seed.
            var hash = 2047094693;
            hash = -1521134295*hash + EqualityComparer<TLeft>.Default.GetHashCode(left);
            hash = -1521134295*hash + EqualityComparer<TRight>.Default.GetHashCode(right);
            return hash;
        }
    }
}
