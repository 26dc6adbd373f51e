namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// The line through P in direction V
    /// </summary>
    public class Line
    {
        /// <summary>
        /// V is used as given; its length is not normalised here.
        /// </summary>
        public Line(Vector v, CartesianCoordiate p)
        {
            V = v;
            P = p;
        }

        public Vector V { get; private set; }

        public CartesianCoordiate P { get; private set; }
    }
}
