namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// A location sent to the ElevationData api
    /// </summary>
    public class LatitudeLongitude
    {
        /// <summary>
        /// Latitude comes first; swapping the arguments names a different place.
        /// </summary>
        public LatitudeLongitude(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
