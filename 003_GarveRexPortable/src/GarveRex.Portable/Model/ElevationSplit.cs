/*
 * Plain data holder pairing a start and length with an elevation value.
 */
namespace GarveRex.Portable.Model
{
    public class ElevationSplit
    {
        public double Start { get; set; }
        public double Length { get; set; }
        public double Elevation { get; set; }
    }
}
