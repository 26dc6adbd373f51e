using System;

namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// A vector in the plane, in meters when it joins locations
    /// </summary>
    public class Vector
    {
        public Vector(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Vector(Point p) : this(p.X, p.Y)
        {
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Norm
        {
            get { return Math.Sqrt(X * X + Y * Y); }
        }

        /// <summary>
        /// The unit vector in the same direction
        /// </summary>
        public Vector Direction()
        {
            // A zero vector has Norm 0, so the components come out NaN.
            return (1 / Norm) * this;
        }

        /// <summary>
        /// The unit vector perpendicular to this one, a quarter turn counter-clockwise
        /// </summary>
        public Vector Normal()
        {
            // For example, (1, 0) gives (0, 1), and (0, 2) gives (-1, 0).
            return new Vector(-Y / Norm, X / Norm);
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.X + b.X, a.Y + b.Y);
        }

        /// <summary>
        /// Only scalar-on-the-left is defined: write 2 * v, not v * 2.
        /// </summary>
        public static Vector operator *(double s, Vector v)
        {
            return new Vector(s * v.X, s * v.Y);
        }

        /// <summary>
        /// Dot product
        /// </summary>
        public static double operator *(Vector a, Vector b)
        {
            return a.X * b.X + a.Y * b.Y;
        }
    }
}
