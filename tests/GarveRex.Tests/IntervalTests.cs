/*
 * Tests interval training from single pieces up to whole runs: the converter between intensity
 * levels and paces, scaling a level, how cutting a coordinate moves later run intervals, a session
 * that hands one recorder from a time interval to a distance interval as simulated fixes arrive,
 * and interval run view models that load a stored training and speak pace coaching into fake
 * text-to-speech. The live tests feed positions through the shared Phone simulation. They read
 * results from events or from recorded fake calls, and they wait with timeouts so that a missing
 * event fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Converter;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using Xunit;

namespace GarveRex.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so these tests never overlap
    /// with others that drive the same simulated phone, service registrations and global settings.
    /// </summary>
    [Collection("Phone")]
    public class IntervalTests
    {
        [Fact]
        public void TheIntensitySliderTurnsEachLevelIntoAPaceAndBack()
        {
            // Index i of paces holds the pace ConvertBack gives for level i, for every level from
            // 0 to the maximum.
            var slider = new PaceToIntensityToLevelConverter();
            var paces = Enumerable.Range(0, IntervalIntesity.MaxIntensityLevel + 1)
                .Select(level => (double)slider.ConvertBack(level, typeof(double), null, CultureInfo.InvariantCulture)).ToList();

            // Each pace converts back to the level it came from.
            for (int level = 0; level < paces.Count; level++)
                Assert.Equal(level, slider.Convert(paces[level], typeof(int), null, CultureInfo.InvariantCulture));
            // Each pace is smaller than the one before it: a higher level means a faster pace.
            Assert.True(paces.Zip(paces.Skip(1), (slower, faster) => faster < slower).All(b => b));
            // A slow pace of 2.0 lands on level 0 and a fast 0.1 on the top level.
            Assert.Equal(0, slider.Convert(2.0, typeof(int), null, CultureInfo.InvariantCulture));
            Assert.Equal(IntervalIntesity.MaxIntensityLevel, slider.Convert(0.1, typeof(int), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void ScalingMovesALevelByTheOffsetOfItsBandWithinTheScale()
        {
            // With the offsets -1 and 5, level 4 moves down one to 3 while level 12 moves up five
            // to 17.
            Assert.Equal(3, new IntervalIntesity(4).ScaledIntensity(-1, 5, 9).Level);
            Assert.Equal(17, new IntervalIntesity(12).ScaledIntensity(-1, 5, 9).Level);
            // The ends stay put: once scaled, 20 is still the maximum and 0 still the minimum.
            Assert.True(new IntervalIntesity(20).ScaledIntensity(-1, 5, 9).IsMax);
            Assert.True(new IntervalIntesity(0).ScaledIntensity(-1, 5, 9).IsMin);
        }

        // two stretches of 10 m every 4 s, the first ending in a 35 m jump that the filter cuts: the interval of the
        // second stretch starts 4 s earlier and keeps its length
        [Fact]
        public void AJumpCutAtAStretchsEndMovesTheLaterIntervalsWithoutShorteningThem()
        {
            var coordinates = new List<Coordinate>();
            double latitude = 48;
            // 63 coordinates, 0 to 62, each normally 0.00009° (about 10 m) north of the last and 4
            // s after it, which is 2.5 m/s.
            for (int i = 0; i <= 62; i++)
            {
                // Step 31 is the 35 m jump in 4 s, about 8.75 m/s. Step 32 jumps about 1.1 km with
                // a Delta of 0, and so begins the second stretch.
                latitude += i == 31 ? 0.000315 : i == 32 ? 0.01 : 0.00009;
                coordinates.Add(new Coordinate { Order = i, Latitude = latitude, Longitude = 11, Delta = i == 0 || i == 32 ? 0 : 4 });
            }
            var first = new RunInterval { End = 60, Duration = 60 };
            var second = new RunInterval { End = 240, Duration = 100 };
            var run = new Run { Type = RunType.Interval, Coordinates = coordinates, RunIntervals = new List<RunInterval> { first, second } };
            // Before filtering, all 63 raw coordinates are counted, the jump included.
            Assert.Equal(63, run.ComputedCoordinates.Count);

            run.FilterCoordinates(3);

            // Only the jump goes: 63 coordinates become 62, and the 1.1 km gap that starts the
            // second stretch stays.
            Assert.Equal(62, run.Coordinates.Count);
            // The first interval ends at 60, before the cut, and is untouched. The second loses
            // the 4 s of the cut step from its end, 240 becoming 236, and keeps its duration of
            // 100.
            Assert.Equal((60.0, 60.0), (first.End, first.Duration));
            Assert.Equal((236.0, 100.0), (second.End, second.Duration));
        }

        [Fact]
        public async Task ASessionRunsATimeIntervalThenADistanceIntervalOnItsRecorder()
        {
            Phone.Start();
            // Any speed is allowed, so no simulated fix is thrown away as too fast.
            var recorder = new RunRecorder(null) { MaxAllowedSpeed = double.MaxValue };
            // The 1 s interval at level 0 is over by the second fix, which hands the recorder to
            // the 30 m interval at level 12.
            var time = new TimeInterval(TimeSpan.FromSeconds(1), new IntervalIntesity(0));
            var distance = new DistanceInterval(30, new IntervalIntesity(12));
            var session = new IntervalTrainingsession(new List<Interval> { time, distance }, recorder);
            var completed = new List<CompletedIntervalArgs>();
            // These complete from the session's events, which may fire on other threads; each is
            // awaited with a 5 s limit.
            var distanceStarted = new TaskCompletionSource<bool>();
            var ended = new TaskCompletionSource<bool>();
            session.CompletedIntervalEvent += (s, e) => completed.Add(e);
            session.StartedIntervalEvent += (s, e) => { if (e.Interval == distance) distanceStarted.TrySetResult(true); };
            session.CompletedEvent += (s, e) => ended.TrySetResult(e.ActuallyCompleted);

            await session.Start();
            Assert.True(recorder.isTracking);
            double latitude = 48.0;
            Phone.Fix(latitude, 11.0);
            // 0.0001° of latitude is 11.1 m at 111120 m per degree, which is the first split's
            // length checked below.
            Phone.Fix(latitude += 0.0001, 11.0); // about 11 m apart
            Assert.InRange(time.Progress(), 0, 1);
            await distanceStarted.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // Exactly one interval, the time interval, has completed when the distance interval
            // starts.
            Assert.Same(time, completed.Single().Interval);
            Assert.Equal(11.1, completed[0].Split.Length, 1);

            int fixes = 0;
            // At most ten fixes of 11.1 m each; the loop stops once the session has reported its
            // end.
            for (; fixes < 10 && !ended.Task.IsCompleted; fixes++)
            {
                Assert.InRange(distance.Progress(), 0, 1);
                Phone.Fix(latitude += 0.0001, 11.0);
            }
            Assert.True(await ended.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            // 30 m takes three fixes of 11.1 m (33.3 m); the range also allows one more fix sent
            // before the end is seen.
            Assert.InRange(fixes, 3, 4); // 30 m from where the interval began
            Assert.Same(distance, completed[1].Interval);
            // The split may overshoot 30 m by part of a fix, hence the upper bound of 45.
            Assert.InRange(completed[1].Split.Length, 30, 45);
            Assert.False(session.Active);
            recorder.removeTimersAndListeners();
        }

        // Two stored sessions whose intervals the store gives back out of order start with their first, 1000 m at level 20
        // (14 km/h) and at level 1 (4.5 km/h): at the first pace check, 16 s in, a runner at 3 m/s is told to speed up in
        // the first and to slow down in the second.
        [Fact]
        public async Task AStoredSessionRunsInItsOrderAndCoachesTowardsThePaceOfItsInterval()
        {
            Phone.Start();
            Mvx.RegisterSingleton(Fake.Of<IScreenService>());
            Globals.Settings.StartStopPauseResumeVoiceNotificationSetting = false;
            // Both trainings go into the one store that the view models later load them from.
            var azure = Mvx.Resolve<IAzureMobileClientService>();
            var runs = new List<(IntervalRunViewModel Run, Fake Speech)>();
            // Level 20 is 14 km/h, about 3.9 m/s, which is faster than the runner's 3 m/s. Level 1
            // is 4.5 km/h, 1.25 m/s, which is slower.
            foreach (var level in new[] { 20, 1 })
            {
                var training = new IntervalTraining { Name = "Level " + level };
                await azure.InsertSyncedTableAsync(training);
                // Order 1 is inserted before order 0, so the 1000 m interval comes first only if
                // loading sorts by Order.
                await azure.InsertSyncedTableAsync(new IntervalTrainingSessionInterval { TrainingSessionId = training.Id, Order = 1, Time = 60, Pace = new IntervalIntesity(0).IntensityAsPace });
                await azure.InsertSyncedTableAsync(new IntervalTrainingSessionInterval { TrainingSessionId = training.Id, Order = 0, Distance = 1000, Pace = new IntervalIntesity(level).IntensityAsPace });
                var speech = Fake.Of<ITextToSpeech>();
                var run = new IntervalRunViewModel(azure, Fake.Of<IBackgroundRunRecorder>(), Mvx.Resolve<IHRMService>(), speech, Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>());
                // no intensity change before the training is loaded
                Assert.False(run.IncreaseIntensity.CanExecute() || run.DecreaseIntensity.CanExecute());
                // Init loads the training by the id the store gave it.
                await run.Init(training.Id);
                Assert.Equal(level, run.Intervals[0].Intensity.Level);
                // The fake speech is kept with its view model so that its Speak calls can be read
                // later.
                runs.Add((run, (Fake)(object)speech));
            }

            var start = DateTime.Now;
            // For 17 s a fix comes every half second. Latitude grows by 3 m/s times the elapsed
            // time over 111120 m per degree, and the reported speed alternates 2.9 and 3.1,
            // averaging 3 m/s. Both view models hear each fix.
            for (int i = 0; (DateTime.Now - start).TotalSeconds < 17; i++)
            {
                Phone.Geolocator.Raise("PositionChanged", new PositionEventArgs(new Position(48 + (DateTime.Now - start).TotalSeconds * 3 / 111120, 11) { Speed = i % 2 == 0 ? 2.9 : 3.1 }));
                await Task.Delay(500);
            }

            // Locks the fake's call list while reading it, since calls may be added from other
            // threads, and requires exactly one speed-up or slow-down phrase.
            string Coaching(Fake speech)
            {
                lock (speech.Calls)
                    return speech.Calls.Where(c => c.Method == "Speak").Select(c => (string)c.Args[0]).Single(s => s.Contains("speed up") || s.Contains("slow down"));
            }
            Assert.StartsWith("speed up", Coaching(runs[0].Speech));
            Assert.StartsWith("slow down", Coaching(runs[1].Speech));
            foreach (var run in runs)
                run.Run.Dispose();
        }

        // A runner at 3 m/s in 1000 m at level 20 is told to speed up at the first pace check, 16 s in, which then watches
        // the fixes for 30 s; still too slow at the checks after that, the count goes on (speed up at the 2nd and 3rd, not
        // at the 4th) instead of starting over.
        [Fact]
        public async Task TooSlowAtEachPaceCheckTheCountGoesOn()
        {
            Phone.Start();
            Mvx.RegisterSingleton(Fake.Of<IScreenService>());
            Globals.Settings.StartStopPauseResumeVoiceNotificationSetting = false;
            var azure = Mvx.Resolve<IAzureMobileClientService>();
            var training = new IntervalTraining { Name = "Fast" };
            await azure.InsertSyncedTableAsync(training);
            await azure.InsertSyncedTableAsync(new IntervalTrainingSessionInterval { TrainingSessionId = training.Id, Order = 0, Distance = 1000, Pace = new IntervalIntesity(20).IntensityAsPace });
            var speech = Fake.Of<ITextToSpeech>();
            var run = new IntervalRunViewModel(azure, Fake.Of<IBackgroundRunRecorder>(), Mvx.Resolve<IHRMService>(), speech, Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>());
            await run.Init(training.Id);

            var start = DateTime.Now;
            // 47 s of the same 3 m/s fixes cover the check at 16 s and the next one at 46 s, 30 s
            // later.
            for (int i = 0; (DateTime.Now - start).TotalSeconds < 47; i++)
            {
                Phone.Geolocator.Raise("PositionChanged", new PositionEventArgs(new Position(48 + (DateTime.Now - start).TotalSeconds * 3 / 111120, 11) { Speed = i % 2 == 0 ? 2.9 : 3.1 }));
                await Task.Delay(500);
            }
            // The third and fourth checks are run directly.
            run.ObservePace();
            run.ObservePace();

            // Three speed-up phrases over four checks.
            lock (((Fake)(object)speech).Calls)
                Assert.Equal(3, ((Fake)(object)speech).Calls.Count(c => c.Method == "Speak" && ((string)c.Args[0]).StartsWith("speed up")));
            run.Dispose();
        }

        [Fact]
        public void CustomTrainingsAreTheGroupFoundByItsKey()
        {
            var preset = new IntervalSessionViewModel(null, null, null) { Identifier = IntervalTrainingsession.PYRAMID };
            var custom = new IntervalSessionViewModel(null, null, null) { Identifier = "mine", IsCustom = true };

            // The custom training is passed first, yet each training still ends up in a group of
            // its own.
            var groups = IntervalTrainingGroup.CreateIntervalGroups(new List<IntervalSessionViewModel> { custom, preset }).ToList();

            // The custom group is found by its key's index, not by its position in the input, and
            // the only other group holds just the preset.
            Assert.Equal(new[] { custom }, groups[IntervalTrainingGroup.GetGroupIndex("MY CUSTOM TRAININGS")]);
            Assert.Equal(new[] { preset }, groups.Single(g => g.Key != "MY CUSTOM TRAININGS"));
        }
    }
}
