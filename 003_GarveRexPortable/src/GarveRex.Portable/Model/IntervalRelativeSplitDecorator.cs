/*
 * Turns a run interval into a relative split. The constructor builds a heart-rate split from a
 * measured distance and the interval's duration, then maps the interval pace to an intensity. It
 * records whether the interval is bounded by distance or by time, and scores the actual pace
 * against the intensity's pace. The score is 1 at or under the suggested pace plus a small
 * tolerance, and falls toward 0 as the split gets slower.
 */
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.Model
{
    public class IntervalRelativeSplitDecorator:RelativeSplitDecorator
    {

        // Data.
        public IntervalIntesity Intensity { get; set; }
        public double Score { get; set; }

        public double TargetPace { get; set; } // in min/m

        // Identity.
        public bool IsRest { get; set; }
        public bool IsTime { get; set; }
        public bool IsDistance { get; set; }
        public double IntervalTime { get; set; }
        public double IntervalDistance { get; set; }

        public IntervalRelativeSplitDecorator(ISplit bSplit) : base(bSplit) {
        }

        /// <summary>
        /// The wrapped split's Length is the given distance and its Time is the interval duration,
        /// so its Pace is duration divided by distance.
        /// </summary>
        public IntervalRelativeSplitDecorator(RunInterval interval, double distance, double heartrate)
            : base(new HeartRateSplit(GarveRex.Portable.Model.Split.SplitForLengthAndTime(distance, interval.Duration)))
        {
            Intensity = IntervalIntesity.PaceToIntensity(interval.Pace);
            // A rest is an interval whose mapped intensity is the minimum.
            IsRest = Intensity.IsMin;
         
            IsDistance = interval.Distance.HasValue;
            IsTime = interval.Time.HasValue;

            // Runs after the base constructor has set Split, because the score reads the wrapped
            // split's pace.
            Score = findScore(Intensity.IntensityAsPace, this.Split.Pace);

            // TargetPace keeps the interval's raw pace, while Score compares against the
            // intensity's pace.
            TargetPace = interval.Pace;
            if (IsDistance)
                IntervalDistance = interval.Distance.Value;
            if (IsTime)
                IntervalTime = interval.Time.Value;

            // Goes through the base decorator, so the value lands on the wrapped HeartRateSplit.
            this.AverageHR = heartrate;
        }


        /// <summary>
        /// Example: suggested 5.0 with actual 5.5 gives 5.01 / 5.5 ≈ 0.91, while an actual of 5.005
        /// is below 5.01 and scores 1.
        /// </summary>
        private double findScore(double suggestedPace, double actualPace) {

            double toleranceMinutes = 0.01;
            
            if (actualPace <( suggestedPace + toleranceMinutes))
                return 1;
            else if (actualPace ==0) 
                return 0;
            else
                return (suggestedPace + toleranceMinutes) / actualPace; // this will be 0-1
        }


    }
}
