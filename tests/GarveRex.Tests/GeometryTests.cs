using System;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using Xunit;

namespace GarveRex.Tests
{
    public class GeometryTests
    {
        [Fact]
        public void GeographicPlaneAndPolarCoordinatesRoundTrip()
        {
            var origin = new Coordinate { Latitude = 47.37, Longitude = 8.54 };
            var coordinate = Coordinate.AddXYToCoordinate(300, 400, origin);

            var point = new CartesianCoordiate(Coordinate.PointFromCoordinateAndReference(coordinate, origin));
            Assert.Equal(300, point.X, 1);
            Assert.Equal(400, point.Y, 1);

            // east is theta 0, north a quarter turn counter-clockwise
            var polar = new PolarCoordinate(point);
            Assert.Equal(500, polar.R, 1);
            Assert.Equal(Math.Atan2(4, 3), polar.Theta, 3);
            Assert.Equal(Math.PI / 2, new PolarCoordinate(new CartesianCoordiate(new Point(0, 10))).Theta, 9);

            var back = new CartesianCoordiate(polar);
            Assert.Equal(point.X, back.X, 9);
            Assert.Equal(point.Y, back.Y, 9);

            var geographic = Coordinate.AddXYToCoordinate(back.X, back.Y, origin);
            Assert.Equal(coordinate.Latitude, geographic.Latitude, 9);
            Assert.Equal(coordinate.Longitude, geographic.Longitude, 6);
        }
    }
}
