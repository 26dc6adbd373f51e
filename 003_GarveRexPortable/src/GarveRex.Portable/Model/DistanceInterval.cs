/*
 * An interval that ends after a set distance: Interval compares the metres run since its start
 * (Done) with Distance (Size) and ignores time.
 */
namespace GarveRex.Portable.Model
{
    public class DistanceInterval : Interval
    {
        public DistanceInterval(double distance, IntervalIntesity intensity) : base(intensity)
        {
            Distance = distance;
        }

        // in metres
        public double Distance { get; private set; }

        public override double Size
        {
            get { return Distance; }
        }

        protected override double Done(double time, double distance)
        {
            return distance;
        }
    }
}
