using System;
using System.Threading;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Model
{
    public class PopulateElevationData
    {
        public event EventHandler<ElevationDataEventArgs> FinishedEvent;
        public event EventHandler StartedEvent;

        private SemaphoreSlim _ss = new SemaphoreSlim(1);
        
        public async void Populate(Run run)
        {
        }

        /// <summary>
        /// Interpolates track between first two coordinates and changes third coordinate accordingly.
        /// </summary>
        private static void InterpolateElevation(Coordinate c1, Coordinate c2, Coordinate c3)
        {
            // The horizontal offset from c1 to c2 gives the X and Y parts of the track direction.
            Vector v1_2 = new Vector(Coordinate.PointFromCoordinateAndReference(c1, c2));
            double v1_2_x = v1_2.X;
            double v1_2_y = v1_2.Y;
            // A null altitude on c1 or c2 makes .Value throw here.
            double v1_2_z = (c2.Altitude - c1.Altitude).Value;
            Vector3d directionVector = new Vector3d(v1_2_x, v1_2_y, v1_2_z);
            // This horizontal vector is perpendicular to the track, so the plane follows the
            // track's slope and is level across it.
            Vector3d normalVector = new Vector3d(v1_2.Normal().X, v1_2.Normal().Y, 0);
            Vector3d planeNormal = directionVector ^ normalVector; //The cross product is the normal-vector of my plane
            Vector v1_c3 = new Vector(Coordinate.PointFromCoordinateAndReference(c1, c3));
            // A zero Z component means the plane is vertical and cannot be solved for height, so
            // the mean altitude is used instead.
            if (planeNormal.Z != 0)
            {
                // This solves the plane equation n·(p − c1) = 0 for height, using c3's horizontal
                // offset from c1.
                c3.Altitude = c1.Altitude.Value - (planeNormal.X * v1_c3.X + planeNormal.Y * v1_c3.Y) / planeNormal.Z;

            }
            else
            {
                c3.Altitude = (c1.Altitude + c2.Altitude) / 2;
            }
        }
        /// <summary>
        /// How spread apart should elevation data points be for a run?
        /// </summary>
        private static int ElevationDataPointSpacing(Run run)
        {
            // Lengths under 2500 give 50. Lengths from 2500 to 4999 give Length / 50, so 3000
            // gives 60. Longer runs give 100. The two bands meet, since 2500 / 50 = 50 and 5000 /
            // 50 = 100.
            if (run.Length < 2500)
                return 50;
            if (run.Length < 5000)
                return (int)run.Length / 50;
            return 100;
        }
    }
}
