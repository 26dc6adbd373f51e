/*
 * Event data carrying a split and an interval, both set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class CompletedIntervalArgs : EventArgs
    {
        public CompletedIntervalArgs(ISplit split, Interval interval)
        {
            Split = split;
            Interval = interval;
        }

        public ISplit Split { get; private set; }
        public Interval Interval { get; private set; }
    }
}
