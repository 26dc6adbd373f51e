using System;

namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// A location on the local plane of a track around its origin:
    /// Theta in radians counter-clockwise from east, in (-pi, pi]; R in meters
    /// </summary>
    public class PolarCoordinate
    {
        public PolarCoordinate(double theta, double r)
        {
            Theta = theta;
            R = r;
        }

        /// <summary>
        /// Atan2 takes y first. The origin gives theta 0 and r 0.
        /// </summary>
        public PolarCoordinate(CartesianCoordiate c) : this(Math.Atan2(c.Y, c.X), Math.Sqrt(c.X * c.X + c.Y * c.Y))
        {
        }

        public double Theta { get; private set; }

        public double R { get; private set; }
    }
}
