using System;
using System.Linq;
using GarveRex.Portable.Model;
using Xunit;

namespace GarveRex.Tests
{
    public class RunTests
    {
        const double Step = 11.1125; // metres between two fixes 0.0001 degrees of latitude apart

        // 300 fixes as a GPX import adds them: 4 s apart, but 2 s apart from the 100th to the 150th;
        // heart rate 150, then 170 after the fast stretch.
        static Run SyntheticRun()
        {
            var run = new Run();
            for (int i = 0; i <= 300; i++)
            {
                // The first fix has no time before it. Fixes 101 to 150 each come 2 s after the
                // one before.
                float delta = i == 0 ? 0 : (i > 100 && i <= 150 ? 2 : 4);
                run.AddCoordinate(new Coordinate { Order = i, Latitude = 48 + i * 0.0001, Longitude = 11, Delta = delta, Heartrate = i <= 150 ? 150 : 170 });
            }
            return run;
        }

        [Fact]
        public void SplitsAndFastestDistancesFollowThePaceOfTheFixes()
        {
            var run = SyntheticRun();
            var splits = run.Splits(1000);

            // 301 fixes make 300 steps of 11.1125 m, about 3334 m.
            Assert.Equal(300 * Step, run.Length, 0);
            // 100 × 4 + 50 × 2 + 150 × 4 = 1100 s.
            Assert.Equal(1100, run.Duration);
            Assert.Equal(3, splits.Count);
            // The first kilometre lies before the fast stretch: 90 steps at 4 s, about 360 s.
            Assert.Equal(1000 * 4 / Step, splits[0].Time, 0);
            // The second kilometre holds all 50 two-second steps, so it takes 100 s less.
            Assert.Equal(1000 * 4 / Step - 100, splits[1].Time, 0);
            // The fast stretch is 556 m long, so 400 m fit inside it at 2 s per step, about 72 s.
            Assert.Equal(400 * 2 / Step, run.FastestDistance(400).Time, 0);

            var records = GarveRex.Portable.Model.Record.RecordsForRun(run);
            // About 3334 m in all, so there is no record past 3000 m.
            Assert.Equal(new[] { 1000, 1500, 1609, 3000 }, records.Select(r => r.Distance));
            // The fastest kilometre takes in the whole fast stretch. The extra 3 s allow for where
            // its ends are cut.
            Assert.InRange(records[0].Time, 1000 * 4 / Step - 103, 1000 * 4 / Step - 100);
        }

        [Fact]
        public void TimeSegmentsGiveTheirDistanceAndHeartRate()
        {
            var run = SyntheticRun();
            Assert.Equal(1100, run.ComputedCoordinates.Last().TotalTime);
            // Second 400 falls on fix 100 and second 500 on fix 150, which is 50 steps.
            Assert.Equal(50 * Step, run.DistanceForTimeSegment(400, 500), 0);
            Assert.Equal(150, run.HeartrateForTimeSegment(0, 400));
            Assert.Equal(170, run.HeartrateForTimeSegment(900, 1100));
        }

        // 20 fixes 10 m and 4 s apart, eastwards over the 180th meridian at 16.8 S
        [Fact]
        public void ARunOverTheDateLineIsAsLongAsItsSteps()
        {
            var run = new Run();
            for (int i = 0; i < 20; i++)
            {
                // This is 10 m east, in degrees of longitude at 16.8° S. Starting 0.001° (about
                // 107 m) short of the meridian puts the crossing between fixes 10 and 11.
                double longitude = 179.999 + i * 10 / (111320 * Math.Cos(16.8 * Math.PI / 180));
                // Longitudes past 180 wrap round to the western side.
                run.AddCoordinate(new Coordinate { Order = i, Latitude = -16.8, Longitude = longitude > 180 ? longitude - 360 : longitude, Delta = i == 0 ? 0 : 4 });
            }

            // 19 steps of 10 m.
            Assert.InRange(run.Length, 189, 191);
            Assert.InRange(run.ComputedCoordinates.Last().TotalDistance, 189, 191);
            // the last fix before the meridian lies 10 m west of the first one after it
            Assert.InRange(Coordinate.PointFromCoordinateAndReference(run.Coordinates[10], run.Coordinates[11]).X, -11, -9);
        }

        // the fastest stretch ends at a fix that stood still: the 10 m beyond the distance are cut at the moving fix's pace
        [Fact]
        public void TrimmingAtAStandingFixKeepsTheMovingFixsPace()
        {
            var moving = new Coordinate { Delta = 4, DistanceDelta = 10, TotalDistance = 100, TotalTime = 40 };
            var standing = new Coordinate { Delta = 4, DistanceDelta = 0, TotalDistance = 200, TotalTime = 84 };
            // The moving fix's pace is 4 s per 10 m, 0.4 s/m, so the result is 40 s + 10 m × 0.4 =
            // 44 s.
            Assert.Equal(44, Coordinate.TrimUsingLinearInterpolation(100, moving, standing), 3);
        }

        [Fact]
        public void CaloriesAreTheExerciseLessTheRestingNeed()
        {
            Assert.Equal(381.21, Run.Calories(3.0, 1800, 75, 175, 30, true), 2);
            Assert.Equal(384.67, Run.Calories(3.0, 1800, 75, 175, 30, false), 2);
        }
    }
}
