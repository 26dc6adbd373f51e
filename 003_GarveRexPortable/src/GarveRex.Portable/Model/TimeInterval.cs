/*
 * An interval that ends after a set duration: Interval compares the seconds since its start (Done)
 * with the duration in seconds (Size), e.g. 90 s, and ignores distance.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class TimeInterval : Interval
    {
        private readonly TimeSpan _duration;

        public TimeInterval(TimeSpan duration, IntervalIntesity intensity) : base(intensity)
        {
            _duration = duration;
        }

        public override double Size
        {
            get { return _duration.TotalSeconds; }
        }

        protected override double Done(double time, double distance)
        {
            return time;
        }
    }
}
