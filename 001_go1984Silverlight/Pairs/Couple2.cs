/*
 * Holds two values of independent types in read-only fields and gives the pair value semantics.
 * Equals and GetHashCode both use each type's default comparer, so equal instances always produce
 * equal hashes and can serve as dictionary keys or set members.
 */
using System;
using System.Collections.Generic;
using System.Text;
namespace Pairs {
    sealed class Couple2<TFirst, TSecond> {
        readonly TFirst first;
        readonly TSecond second;
        public Couple2(TFirst first, TSecond second) {
            this.first = first;
            this.second = second;
        }
        public TFirst First => first;
        public TSecond Second => second;
        /// <summary>
        /// Writes both components inside one label: first 1 and second "a" give KeyValuePair(1, a),
        /// and a null component adds no text.
        /// </summary>
        public override string ToString() {
            var builder = new StringBuilder();
            builder.Append("KeyValuePair(");
            builder.Append(first);
            builder.Append(", ");
            builder.Append(second);
            builder.Append(")");
            return builder.ToString();
        }
        public override bool Equals(object obj) {
            // The type test fails for null and for any other type, including this class with
            // different type arguments, so all those cases return false.
            if (!(obj is Couple2<TFirst, TSecond>))
                return false;
            return EqualityComparer<TFirst>.Default.Equals(first, (obj as Couple2<TFirst, TSecond>).first) && EqualityComparer<TSecond>.Default.Equals(second, (obj as Couple2<TFirst, TSecond>).second);
        }
        public override int GetHashCode() {
            var hash = -115904285;
            // Multiplying the running hash before adding each component makes the result depend on
            // position, so swapping two values of one type usually changes the hash.
            hash = -1521134295 * hash + EqualityComparer<TFirst>.Default.GetHashCode(first);
            hash = -1521134295 * hash + EqualityComparer<TSecond>.Default.GetHashCode(second);
            return hash;
        }
    }
}
