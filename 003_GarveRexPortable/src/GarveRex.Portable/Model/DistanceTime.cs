/*
 * Pairs a distance with a time, each of a type the caller picks, and both are set only in the
 * constructor.
 */
namespace GarveRex.Portable.Model
{
    public class DistanceTime<TDistance, TTime>
    {
        public DistanceTime(TDistance distance, TTime time)
        {
            Distance = distance;
            Time = time;
        }

        public TDistance Distance { get; private set; }
        public TTime Time { get; private set; }
    }
}
