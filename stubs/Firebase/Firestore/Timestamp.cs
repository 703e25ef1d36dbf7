// Stand-in for the Firestore SDK's Timestamp: a UTC point in time in seconds and nanoseconds.
using System;

namespace Firebase.Firestore
{
    public struct Timestamp : IComparable<Timestamp>, IEquatable<Timestamp>
    {
        private const long TicksPerSecond = TimeSpan.TicksPerSecond;

        private readonly long _seconds;
        private readonly int _nanoseconds;

        private Timestamp(long seconds, int nanoseconds)
        {
            _seconds = seconds;
            _nanoseconds = nanoseconds;
        }

        public static Timestamp GetCurrentTimestamp()
        {
            return FromDateTimeOffset(DateTimeOffset.UtcNow);
        }

        internal static Timestamp FromDateTime(DateTime dateTime)
        {
            return FromDateTimeOffset(new DateTimeOffset(dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime));
        }

        internal static Timestamp FromDateTimeOffset(DateTimeOffset dateTimeOffset)
        {
            long ticks = dateTimeOffset.UtcTicks - DateTimeOffset.UnixEpoch.UtcTicks;
            long seconds = Math.DivRem(ticks, TicksPerSecond, out long rest);
            if (rest < 0)
            {
                seconds--;
                rest += TicksPerSecond;
            }
            return new Timestamp(seconds, (int)(rest * 100));
        }

        internal long Seconds => _seconds;

        internal DateTime ToDateTime()
        {
            return ToDateTimeOffset().UtcDateTime;
        }

        internal DateTimeOffset ToDateTimeOffset()
        {
            return DateTimeOffset.UnixEpoch.AddTicks(_seconds * TicksPerSecond + _nanoseconds / 100);
        }

        public int CompareTo(Timestamp other)
        {
            int bySeconds = _seconds.CompareTo(other._seconds);
            return bySeconds != 0 ? bySeconds : _nanoseconds.CompareTo(other._nanoseconds);
        }

        public bool Equals(Timestamp other)
        {
            return _seconds == other._seconds && _nanoseconds == other._nanoseconds;
        }

        public override bool Equals(object obj)
        {
            return obj is Timestamp other && Equals(other);
        }

        public override int GetHashCode()
        {
            return _seconds.GetHashCode() * 31 + _nanoseconds;
        }

        public override string ToString()
        {
            return ToDateTimeOffset().ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
