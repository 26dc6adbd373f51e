/*
 * Carries one Interval, set when constructed and fixed after, to event handlers.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class StartedIntervalArgs : EventArgs
    {
        public StartedIntervalArgs(Interval interval)
        {
            Interval = interval;
        }

        public Interval Interval { get; private set; }
    }
}
