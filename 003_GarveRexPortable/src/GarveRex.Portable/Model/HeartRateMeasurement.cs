/*
 * A single heart rate value paired with its timestamp, both settable.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class HeartRateMeasurement
    {
        public int HeartRateValue { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
