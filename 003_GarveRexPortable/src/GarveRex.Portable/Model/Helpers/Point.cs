namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// A point in the plane; for locations x is meters east and y meters north of a reference
    /// </summary>
    public class Point
    {
        /// <summary>
        /// X and Y have private setters, so a Point never changes after construction.
        /// </summary>
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }

        public double Y { get; private set; }
    }
}
