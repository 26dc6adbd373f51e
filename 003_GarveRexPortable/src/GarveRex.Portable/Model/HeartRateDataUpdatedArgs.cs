/*
 * Event data carrying one heart rate measurement, settable after construction.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class HeartRateDataUpdatedArgs : EventArgs
    {
        public HeartRateMeasurement HeartRateMeasurement { get; set; }
    }
}
