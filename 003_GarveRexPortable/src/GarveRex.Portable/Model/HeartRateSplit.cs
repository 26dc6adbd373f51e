/*
 * Extends a split with heart-rate data: callers add readings into HRSum and HRMeasurements, then
 * call TryComputeAverageHR to derive AverageHR. The copy constructor carries over a plain split's
 * position and time.
 */
namespace GarveRex.Portable.Model
{
    public class HeartRateSplit : Split
    {
        #region MUTABLE ATTRIBUTES

        public double AverageHR { get; set; }
        public double HRSum { get; set; }
        public double HRMeasurements { get; set; }

        /// <summary>
        /// Leaves AverageHR unchanged when nothing was counted, which avoids dividing by zero; for
        /// example, a sum of 450 over 3 measurements gives 150.
        /// </summary>
        public void TryComputeAverageHR()
        {
            if (HRMeasurements > 0)
            {
                AverageHR = HRSum / HRMeasurements;
            }
        }
        #endregion    </MUTABLE ATTRIBUTES>


        #region constructors

        public HeartRateSplit()
        {             
        }

        /// <summary>
        /// Copies only Start, Length and Time; IsLap keeps its default.
        /// </summary>
        public HeartRateSplit(Split s) {
            this.Start = s.Start;
            this.Length = s.Length;
            this.Time = s.Time;
        }

        #endregion
    }
}
