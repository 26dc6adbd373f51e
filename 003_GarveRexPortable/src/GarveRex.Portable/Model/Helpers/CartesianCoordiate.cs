/*
 * Immutable point on a track's local plane, built from a Point or from polar form. Subtracting two
 * points gives the Vector from the second to the first, whose Norm is their distance. Adding a
 * Vector gives a new point.
 */
using System;

namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// A location on the local plane of a track: meters east (X) and north (Y) of its origin
    /// </summary>
    public class CartesianCoordiate
    {
        private CartesianCoordiate(double x, double y)
        {
            X = x;
            Y = y;
        }

        public CartesianCoordiate(Point p) : this(p.X, p.Y)
        {
        }

        /// <summary>
        /// Polar to Cartesian: Theta 0 and R 5 give (5, 0), and Theta pi/2 gives about (0, 5).
        /// </summary>
        public CartesianCoordiate(PolarCoordinate p) : this(p.R * Math.Cos(p.Theta), p.R * Math.Sin(p.Theta))
        {
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public static double Distance(CartesianCoordiate a, CartesianCoordiate b)
        {
            return (a - b).Norm;
        }

        public static Vector operator -(CartesianCoordiate a, CartesianCoordiate b)
        {
            return new Vector(a.X - b.X, a.Y - b.Y);
        }

        public static CartesianCoordiate operator +(CartesianCoordiate a, Vector b)
        {
            return new CartesianCoordiate(a.X + b.X, a.Y + b.Y);
        }
    }
}
