namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// A location fix of the geolocator
    /// </summary>
    public class Position
    {
        /// <summary>
        /// Leaves latitude, longitude, accuracy and speed all 0.
        /// </summary>
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Copies all four values. A null argument throws NullReferenceException.
        /// </summary>
        public Position(Position position)
        {
            Latitude = position.Latitude;
            Longitude = position.Longitude;
            Accuracy = position.Accuracy;
            Speed = position.Speed;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// In meters
        /// </summary>
        public double Accuracy { get; set; }

        /// <summary>
        /// In meters per second
        /// </summary>
        public double Speed { get; set; }
    }
}
