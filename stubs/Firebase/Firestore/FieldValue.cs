// Stand-in for the Firestore SDK's FieldValue sentinels: delete a field, add to a number.

namespace Firebase.Firestore
{
    public sealed class FieldValue
    {
        internal enum Kind
        {
            Delete,
            Increment
        }

        private FieldValue(Kind kind, object operand)
        {
            SentinelKind = kind;
            Operand = operand;
        }

        internal Kind SentinelKind { get; }
        internal object Operand { get; }

        public static FieldValue Delete { get; } = new FieldValue(Kind.Delete, null);

        public static FieldValue Increment(long operand)
        {
            return new FieldValue(Kind.Increment, operand);
        }

        public static FieldValue Increment(double operand)
        {
            return new FieldValue(Kind.Increment, operand);
        }
    }
}
