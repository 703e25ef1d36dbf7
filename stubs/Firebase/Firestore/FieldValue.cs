// Stand-in for the Firestore SDK's FieldValue sentinels: delete a field, the store's current time, add to a number, add to an array.
using System.Collections.Generic;

namespace Firebase.Firestore
{
    public sealed class FieldValue
    {
        internal enum Kind
        {
            Delete,
            ServerTimestamp,
            Increment,
            ArrayUnion
        }

        private FieldValue(Kind kind, object operand)
        {
            SentinelKind = kind;
            Operand = operand;
        }

        internal Kind SentinelKind { get; }
        internal object Operand { get; }

        public static FieldValue Delete { get; } = new FieldValue(Kind.Delete, null);
        public static FieldValue ServerTimestamp { get; } = new FieldValue(Kind.ServerTimestamp, null);

        public static FieldValue Increment(long operand)
        {
            return new FieldValue(Kind.Increment, operand);
        }

        public static FieldValue Increment(double operand)
        {
            return new FieldValue(Kind.Increment, operand);
        }

        public static FieldValue ArrayUnion(params object[] values)
        {
            return new FieldValue(Kind.ArrayUnion, new List<object>(values));
        }
    }
}
