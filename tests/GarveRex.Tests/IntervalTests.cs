using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Converter;
using GarveRex.Portable.Model;
using GarveRex.Portable.ViewModel;
using Xunit;

namespace GarveRex.Tests
{
    [Collection("Phone")]
    public class IntervalTests
    {
        [Fact]
        public void TheIntensitySliderTurnsEachLevelIntoAPaceAndBack()
        {
            var slider = new PaceToIntensityToLevelConverter();
            var paces = Enumerable.Range(0, IntervalIntesity.MaxIntensityLevel + 1)
                .Select(level => (double)slider.ConvertBack(level, typeof(double), null, CultureInfo.InvariantCulture)).ToList();

            for (int level = 0; level < paces.Count; level++)
                Assert.Equal(level, slider.Convert(paces[level], typeof(int), null, CultureInfo.InvariantCulture));
            Assert.True(paces.Zip(paces.Skip(1), (slower, faster) => faster < slower).All(b => b));
            Assert.Equal(0, slider.Convert(2.0, typeof(int), null, CultureInfo.InvariantCulture));
            Assert.Equal(IntervalIntesity.MaxIntensityLevel, slider.Convert(0.1, typeof(int), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void EachLevelIsInOneBandFromRestToTheTopLevel()
        {
            for (int level = 0; level <= IntervalIntesity.MaxIntensityLevel; level++)
            {
                var i = new IntervalIntesity(level);
                Assert.Equal(1, new[] { i.IsMin, i.IsLow, i.IsMid, i.IsHigh, i.IsMax }.Count(b => b));
            }
            Assert.True(new IntervalIntesity(0).IsMin);
            Assert.True(new IntervalIntesity(1).IsLow && new IntervalIntesity(8).IsLow);
            Assert.True(new IntervalIntesity(9).IsMid && new IntervalIntesity(16).IsMid);
            Assert.True(new IntervalIntesity(17).IsHigh && new IntervalIntesity(IntervalIntesity.MaxIntensityLevel - 1).IsHigh);
            Assert.True(new IntervalIntesity(IntervalIntesity.MaxIntensityLevel).IsMax);
        }

        [Fact]
        public void ScalingMovesALevelByTheOffsetOfItsBandWithinTheScale()
        {
            Assert.Equal(3, new IntervalIntesity(4).ScaledIntensity(-1, 5, 9).Level);
            Assert.Equal(17, new IntervalIntesity(12).ScaledIntensity(-1, 5, 9).Level);
            Assert.True(new IntervalIntesity(20).ScaledIntensity(-1, 5, 9).IsMax);
            Assert.True(new IntervalIntesity(0).ScaledIntensity(-1, 5, 9).IsMin);
        }

        [Fact]
        public async Task ASessionRunsATimeIntervalThenADistanceIntervalOnItsRecorder()
        {
            Phone.Start();
            var recorder = new RunRecorder(null) { MaxAllowedSpeed = double.MaxValue };
            var time = new TimeInterval(TimeSpan.FromSeconds(1), new IntervalIntesity(0));
            var distance = new DistanceInterval(30, new IntervalIntesity(12));
            var session = new IntervalTrainingsession(new List<Interval> { time, distance }, recorder);
            var completed = new List<CompletedIntervalArgs>();
            var distanceStarted = new TaskCompletionSource<bool>();
            var ended = new TaskCompletionSource<bool>();
            session.CompletedIntervalEvent += (s, e) => completed.Add(e);
            session.StartedIntervalEvent += (s, e) => { if (e.Interval == distance) distanceStarted.TrySetResult(true); };
            session.CompletedEvent += (s, e) => ended.TrySetResult(e.ActuallyCompleted);

            await session.Start();
            Assert.True(recorder.isTracking);
            double latitude = 48.0;
            Phone.Fix(latitude, 11.0);
            Phone.Fix(latitude += 0.0001, 11.0); // about 11 m apart
            Assert.InRange(time.Progress(), 0, 1);
            await distanceStarted.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Same(time, completed.Single().Interval);
            Assert.Equal(11.1, completed[0].Split.Length, 1);

            int fixes = 0;
            for (; fixes < 10 && !ended.Task.IsCompleted; fixes++)
            {
                Assert.InRange(distance.Progress(), 0, 1);
                Phone.Fix(latitude += 0.0001, 11.0);
            }
            Assert.True(await ended.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.InRange(fixes, 3, 4); // 30 m from where the interval began
            Assert.Same(distance, completed[1].Interval);
            Assert.InRange(completed[1].Split.Length, 30, 45);
            Assert.False(session.Active);
            recorder.removeTimersAndListeners();
        }

        [Fact]
        public void CustomTrainingsAreTheGroupFoundByItsKey()
        {
            var preset = new IntervalSessionViewModel(null, null, null) { Identifier = IntervalTrainingsession.PYRAMID };
            var custom = new IntervalSessionViewModel(null, null, null) { Identifier = "mine", IsCustom = true };

            var groups = IntervalTrainingGroup.CreateIntervalGroups(new List<IntervalSessionViewModel> { custom, preset }).ToList();

            Assert.Equal(new[] { custom }, groups[IntervalTrainingGroup.GetGroupIndex("MY CUSTOM TRAININGS")]);
            Assert.Equal(new[] { preset }, groups.Single(g => g.Key != "MY CUSTOM TRAININGS"));
        }
    }
}
