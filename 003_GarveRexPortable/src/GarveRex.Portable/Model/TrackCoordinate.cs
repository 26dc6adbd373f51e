namespace GarveRex.Portable.Model
{
    /// <summary>
    /// Where a track crosses the ray from its centre at angle Theta (radians): R meters out, negative where it runs clockwise
    /// </summary>
    public class TrackCoordinate
    {
        /// <summary>
        /// Sign carries the running direction, so take the absolute value for a plain radius.
        /// </summary>
        public double Theta { get; set; }

        public double R { get; set; }

        public string TrackId { get; set; }
    }
}
