using System;
using System.Collections.Generic;
using System.Linq;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services;
using Xunit;

namespace GarveRex.Tests
{
    public class TrackRecognitionTests
    {
        const double Lat0 = 47.37, Lon0 = 8.54;
        /// <summary>
        /// π(3(a + b) − √((3a + b)(a + 3b))) = π(960 − 635.0) ≈ 1021.1 m.
        /// </summary>
        const double Perimeter = 1021.1; // of the 200 m x 120 m ellipse

        // A run of `turns` times around an ellipse (semi-axes a east, b north, in meters) centred at Lat0/Lon0,
        // a fix every `step` meters from the angle `startDeg`, counter-clockwise (dir 1) or clockwise (-1), with GPS noise
        static Run Loop(double a, double b, double startDeg, double turns, double step, int dir = 1, double noise = 0, int seed = 1)
        {
            var rnd = new Random(seed);
            var centre = new Coordinate { Latitude = Lat0, Longitude = Lon0 };
            var coordinates = new List<Coordinate>();
            double t = startDeg * Math.PI / 180, end = t + dir * turns * 2 * Math.PI;
            // This condition holds for both directions until the angle passes end.
            for (int i = 0; dir * (end - t) > 0; i++)
            {
                // Gaussian noise (Box–Muller). 1 − NextDouble is never 0, so the logarithm stays
                // finite.
                double nx = noise * Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble());
                double ny = noise * Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble());
                var c = Coordinate.AddXYToCoordinate(a * Math.Cos(t) + nx, b * Math.Sin(t) + ny, centre);
                c.Order = i;
                c.Delta = i == 0 ? 0 : 2;
                coordinates.Add(c);
                // Dividing by the ellipse's arc-length rate √(a²sin²t + b²cos²t) keeps fixes about
                // step meters apart along the curve.
                t += dir * step / Math.Sqrt(Math.Pow(a * Math.Sin(t), 2) + Math.Pow(b * Math.Cos(t), 2));
            }
            return new Run(new DateTime(2016, 5, 1, 8, 0, 0, DateTimeKind.Utc)) { Coordinates = coordinates };
        }

        [Fact]
        public void TheSameLoopRunAgainIsItsTrackAndADifferentRouteIsNot()
        {
            var service = new TrackService();
            // 2.3 turns with fixes 6 m apart.
            var track = service.IdentifyTrack(Loop(200, 120, 0, 2.3, 6), new List<Track>());
            track.GenerateTrackCoordinates();

            Assert.True(track.Islap);
            // The track's centre lies within 1 m of the ellipse's.
            Assert.True(Coordinate.ApproximateD(track.CentreLatitude, track.CentreLongitude, Lat0, Lon0) < 1);

            var tracks = new List<Track> { track };
            // A different start, step, noise and seed still match, and so does the clockwise run.
            Assert.Same(track, service.IdentifyTrack(Loop(200, 120, 100, 2.2, 7, 1, 1.5, 7), tracks));
            Assert.Same(track, service.IdentifyTrack(Loop(200, 120, 250, 2.2, 7, -1, 1.5, 3), tracks));
            // as long, on the same centre, but turned a quarter
            Assert.NotSame(track, service.IdentifyTrack(Loop(120, 200, 100, 2.2, 7, 1, 1.5, 7), tracks));
        }

        [Fact]
        public void TwiceAroundALoopGivesTwoLapsOfItsLengthAndItsDirection()
        {
            var run = Loop(200, 120, 30, 2.3, 6);
            // 2.3 turns hold two whole laps.
            Assert.Equal(2, run.Laps.Count);
            Assert.All(run.Laps, lap => Assert.InRange(lap.Length, Perimeter - 5, Perimeter + 5));
            // The second lap starts where the first ends.
            Assert.Equal(run.Laps[0].Start + run.Laps[0].Length, run.Laps[1].Start, 3);
            Assert.Equal(1, run.Orientation);
            Assert.Equal(-1, Loop(200, 120, 30, 2.3, 6, -1).Orientation);
            // 0.01 turns is about 10 m, so 6 m steps give only two fixes.
            Assert.Equal(0, Loop(200, 120, 30, 0.01, 6).Orientation); // two fixes: no direction
        }

        [Fact]
        public void ARayMeetsASparseSegmentWhereTheSegmentsLineIs()
        {
            // a kite with corners 100 m east, 200 m north, 100 m west, 200 m south of its centre
            var polars = new[] { new Point(100, 0), new Point(0, 200), new Point(-100, 0), new Point(0, -200), new Point(100, 0) }
                .Select(p => new PolarCoordinate(new CartesianCoordiate(p))).ToList();
            // 30 degrees.
            var alpha = Math.PI / 6;

            var hit = Track.RadialIntersections(alpha, polars).Single().Single();

            // Segment 0, from the east corner to the north corner, spans 0 to 90 degrees. The hit
            // lies about 1 / (0.866 / 100 + 0.5 / 200) ≈ 89.6 m out.
            Assert.Equal(0, hit.Key);
            // x / 100 + y / 200 = 1 along the ray at 30 degrees
            Assert.Equal(1 / (Math.Cos(alpha) / 100 + Math.Sin(alpha) / 200), hit.Value, 6);
        }
    }
}
