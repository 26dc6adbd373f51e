using System;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// Intensity level of an interval: level 0 is rest, MaxIntensityLevel an all-out sprint. Each level is half a km/h
    /// faster than the one before (level 0 at 4 km/h); the bands Min (rest), Low, Mid, High and Max (top level) exclude each other.
    /// </summary>
    public class IntervalIntesity
    {
        private const double SPEED_AT_LEVEL_ZERO = 4.0; // km/h
        private const double SPEED_PER_LEVEL = 0.5; // km/h
        private const int LEVELS_PER_BAND = 8;

        public static int MaxIntensityLevel
        {
            get { return 3 * LEVELS_PER_BAND + 1; }
        }

        public IntervalIntesity(int level)
        {
            Level = Math.Max(0, Math.Min(MaxIntensityLevel, level));
        }

        public int Level { get; private set; }

        public bool IsMin { get { return Level == 0; } }
        public bool IsLow { get { return Level > 0 && Level <= LEVELS_PER_BAND; } }
        public bool IsMid { get { return Level > LEVELS_PER_BAND && Level <= 2 * LEVELS_PER_BAND; } }
        public bool IsHigh { get { return Level > 2 * LEVELS_PER_BAND && Level < MaxIntensityLevel; } }
        public bool IsMax { get { return Level == MaxIntensityLevel; } }

        // target pace in s/m
        public double IntensityAsPace
        {
            get { return 3.6 / (SPEED_AT_LEVEL_ZERO + Level * SPEED_PER_LEVEL); }
        }

        // the level whose pace is nearest to the given pace (s/m)
        public static IntervalIntesity PaceToIntensity(double pace)
        {
            double level = (3.6 / pace - SPEED_AT_LEVEL_ZERO) / SPEED_PER_LEVEL;
            return new IntervalIntesity((int)Math.Round(Math.Max(0, Math.Min(MaxIntensityLevel, level))));
        }

        // the level moved by the offset of its own band (min and low, mid, high and max)
        public IntervalIntesity ScaledIntensity(int lowOffset, int midOffset, int highOffset)
        {
            if (IsMin || IsLow)
                return new IntervalIntesity(Level + lowOffset);
            if (IsMid)
                return new IntervalIntesity(Level + midOffset);
            return new IntervalIntesity(Level + highOffset);
        }
    }
}
