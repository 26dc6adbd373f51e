using System;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// Heart rate zones by the heart rate reserve (Karvonen): a zone's limits are the resting rate plus 50, 60, 70, 80, 90
    /// and 100 % of the difference between maximum and resting rate. Below 50 % counts as recovery, above 100 % as speed.
    /// </summary>
    public class HeartRate
    {
        private readonly int _maxHeartRate;
        private readonly double _restingHeartRate;

        public HeartRate(int maxHeartRate, double restingHeartRate)
        {
            _maxHeartRate = maxHeartRate;
            _restingHeartRate = restingHeartRate;
        }

        private double Limit(int zone)
        {
            return _restingHeartRate + (0.5 + 0.1 * zone) * (_maxHeartRate - _restingHeartRate);
        }

        public HeartRateZone Zone(double heartRate)
        {
            var zone = HeartRateZone.RECOVERY;
            while (zone < HeartRateZone.SPEED && heartRate >= Limit((int)zone + 1))
                zone++;
            return zone;
        }

        public Tuple<int, int> ZoneLimits(HeartRateZone zone)
        {
            return Tuple.Create((int)Math.Round(Limit((int)zone)), (int)Math.Round(Limit((int)zone + 1)));
        }
    }
}
