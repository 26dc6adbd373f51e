/*
 * Pairs an average heart-rate value with its date.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class StatsAverageHr
    {
        public double AverageHr { get; set; }
        public DateTime Date { get; set; }
    }
}
