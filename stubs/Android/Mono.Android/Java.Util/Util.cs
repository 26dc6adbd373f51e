// Stand-in for java.util's Date and UUID.
using System;

namespace Java.Util
{
    public class Date : Lang.Object
    {
        public Date(long milliseconds)
        {
            Time = milliseconds;
        }

        public long Time { get; }
    }

    public class UUID : Lang.Object
    {
        readonly Guid _guid;

        public UUID(Guid guid)
        {
            _guid = guid;
        }

        // The first 8 bytes of the UUID as Java orders them (big-endian).
        public long MostSignificantBits => Convert.ToInt64(_guid.ToString("N").Substring(0, 16), 16);

        public override string ToString() => _guid.ToString();
    }
}
