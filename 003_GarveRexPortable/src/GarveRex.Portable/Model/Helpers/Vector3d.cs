/*
 * Immutable three-dimensional vector whose ^ operator gives the cross product. For example, (1, 0,
 * 0) ^ (0, 1, 0) yields (0, 0, 1).
 */
namespace GarveRex.Portable.Model.Helpers
{
    public class Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Z { get; private set; }

        /// <summary>
        /// Cross product
        /// </summary>
        public static Vector3d operator ^(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
    }
}
