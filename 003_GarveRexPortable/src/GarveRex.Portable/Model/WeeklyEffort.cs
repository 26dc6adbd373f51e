using System;

namespace GarveRex.Portable.Model
{
    public class WeeklyEffort
    {
        // metres and seconds run in the week starting at Date
        public double WeeklyDistance { get; set; }
        public double WeeklyTime { get; set; }
        /// <summary>
        /// Start of the week; distance and time both count from here.
        /// </summary>
        public DateTime Date { get; set; }
    }
}
