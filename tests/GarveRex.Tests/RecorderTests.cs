using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using Xunit;

namespace GarveRex.Tests
{
    // The rules of the recorder and of the standard run's view model over it, fed location fixes a fraction of a
    // second apart (the recorder times them as they arrive).
    [Collection("Phone")]
    public class RecorderTests
    {
        /// <summary>
        /// Raises one location fix on the fake geolocator. A speed of 0 is a fix without GPS speed,
        /// so pace comes from the fixes alone, and 5 m accuracy is inside the 10 m that rates as
        /// good.
        /// </summary>
        static void Fix(double latitude, double longitude = 11, double speed = 0, double accuracy = 5)
        {
            // The recorder times fixes as they arrive, so this sleep is what puts 0.2 s between
            // them. Every speed and pace below is worked from it.
            Thread.Sleep(200);
            Phone.Geolocator.Raise("PositionChanged", new PositionEventArgs(new Position(latitude, longitude) { Speed = speed, Accuracy = accuracy }));
        }

        [Fact]
        public async Task DistanceAddsUpThePossibleFixesAndPaceBlendsGpsSpeedWithThem()
        {
            Phone.Start();
            var recorder = new RunRecorder(null);
            await recorder.StartRun();
            const double step = 0.00001; // 1.11 m north, every 0.2 s
            for (int i = 0; i <= 4; i++)
                Fix(48 + i * step);

            // Five fixes make four steps, because the first fix only sets the start.
            Assert.Equal(4 * 1.112, recorder.RunDistance, 1);
            // 0.2 s over 1.112 m is about 0.18 s/m. The upper bound leaves room for sleeps that
            // run long.
            Assert.InRange(recorder.Pace, 0.17, 0.3); // seconds a metre from the fixes alone

            // 11 m in 0.2 s is faster than a runner: no distance; the next fix counts from there
            Fix(48 + 14 * step);
            // Ten steps in one go is 11.1 m in 0.2 s, about 56 m/s.
            Assert.Equal(4 * 1.112, recorder.RunDistance, 1);
            Fix(48 + 15 * step);
            // This counts one step from the rejected fix, not eleven from the last counted one.
            Assert.Equal(5 * 1.112, recorder.RunDistance, 1);

            // five fixes with a GPS speed of 2 m/s: two thirds of the pace from it, one third from the fixes
            for (int i = 16; i <= 20; i++)
                Fix(48 + i * step, speed: 2);
            // At 2 m/s the GPS pace is 0.5 s/m, so the blend is 2/3 × 0.5 + 1/3 × about 0.18,
            // roughly 0.39 s/m.
            Assert.InRange(recorder.Pace, 0.333 * (2.0 / 2 + 0.17), 0.333 * (2.0 / 2 + 0.3));
            recorder.removeTimersAndListeners();
        }

        [Fact]
        public async Task ReliablePaceIsSecondsAMetreAndWarnsAboveTheMaximalSpeed()
        {
            Phone.Start();
            var recorder = new RunRecorder(null);
            var warned = false;
            recorder.MaximalSpeedWarningEvent += (s, e) => warned = true;
            await recorder.StartRun();
            const double step = 0.000036; // 4 m north, every 0.2 s: faster than a runner
            for (int i = 0; i <= 10; i++)
                Fix(48 + i * step);
            // 0.2 s over 4 m is 0.05 s/m, which is 20 m/s.
            Assert.InRange(recorder.ReliablePace, 0.04, 0.08);
            Assert.True(warned);

            // ten fixes with a GPS speed of 3 m/s: two thirds of the pace from it, one third from the fixes
            for (int i = 11; i <= 20; i++)
                Fix(48 + i * step, speed: 3);
            // At 3 m/s the GPS pace is 1/3 s/m, so the blend is 2/3 × 0.333 + 1/3 × 0.05, about
            // 0.24 s/m.
            Assert.InRange(recorder.ReliablePace, 0.333 * (2.0 / 3 + 0.04), 0.333 * (2.0 / 3 + 0.08));
            recorder.removeTimersAndListeners();
        }

        [Fact]
        public async Task AutoStartWaitsForThreeFixesFasterThanWalkingOnOneHeading()
        {
            Phone.Start();
            // With the walking speed setting given, the run starts only from the fixes; StartRun
            // is never called here.
            var recorder = new RunRecorder(Globals.Settings.WalkingSpeedSetting);
            var started = new TaskCompletionSource<bool>();
            recorder.RunAutoStartedEvent += (s, e) => started.TrySetResult(true);
            // At 48° north a degree of longitude is shorter by cos 48°, about 0.67, hence the
            // larger east step.
            const double north = 0.00001, east = 0.0000148; // 1.1 m either way

            // walking pace: 0.1 m in 0.2 s
            for (int i = 0; i < 4; i++)
                Fix(48 + i * north / 10);
            double latitude = 48 + 3 * north / 10;
            // fast, but turning east
            Fix(latitude += north);
            // 1.1 m in 0.2 s is 5.5 m/s, well above walking, but at right angles to the step
            // before.
            Fix(latitude, 11 + east);
            Assert.False(started.Task.IsCompleted);
            Assert.False(recorder.isTracking);

            // fast and straight on
            Fix(latitude, 11 + 2 * east);
            // The second eastward step keeps the heading. WaitAsync fails after 5 s rather than
            // hanging.
            Assert.True(await started.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.True(recorder.isTracking);
            // The northward step before the turn is not in the distance.
            Assert.Equal(2 * 1.1, recorder.RunDistance, 1); // the two steps of the fixes that started it
            recorder.removeTimersAndListeners();
        }

        // The standard run announces each split of the user's unit (a kilometre here, not the mile) and rates the GPS
        // by the accuracy of its last fix (checked every 5 s): fair beyond 10 m, bad beyond 20 m.
        [Fact]
        public async Task TheRunAnnouncesTheKilometreAndRatesTheGps()
        {
            Phone.Start();
            Globals.Settings.UnitSetting = 0;
            var speech = Fake.Of<ITextToSpeech>();
            var run = new TrackNewRunViewModel(Mvx.Resolve<IAzureMobileClientService>(), Fake.Of<IBackgroundRunRecorder>(), Mvx.Resolve<IHRMService>(),
                speech, Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>());
            // This lifts the speed limit so that fixes 100 m apart every 0.2 s (500 m/s) are
            // counted, not dropped.
            run.Recorder.MaxAllowedSpeed = double.MaxValue;
            run.StartRunCommand.Execute();
            for (int wait = 0; wait < 50 && !run.IsTracking; wait++)
                await Task.Delay(100);

            // Seventeen steps make 1.7 km, so one kilometre split is spoken, not two.
            for (int i = 0; i <= 17; i++)
                Fix(48 + i * 0.0009); // 100 m each
            var spoken = ((Fake)(object)speech).Calls.Where(c => c.Method == "Speak").Select(c => (string)c.Args[0]).ToList();
            Assert.Equal("Started", spoken[0]);
            Assert.Contains(". Distance is 1000 meters, time ", spoken.Single(s => s.StartsWith("Last split time ")));
            // About nine 0.2 s steps make a kilometre, so 1000 m take about 2 s, roughly 0.002
            // s/m.
            Assert.InRange(run.LastSplitPace, 0.0015, 0.004);

            Fix(48 + 18 * 0.0009, accuracy: 15);
            // 15 m is beyond 10 m but not beyond 20 m. Until's 7 s outlasts the 5 s check.
            await Until(() => run.GPSQuality == GPS_QUALITY.FAIR);
            Fix(48 + 19 * 0.0009, accuracy: 25);
            await Until(() => run.GPSQuality == GPS_QUALITY.BAD);
            run.Recorder.removeTimersAndListeners();
            run.Dispose();
        }

        // A run paused, its settings back with auto resume on, then let go while its recorder goes on: the recorder
        // resuming by itself on the next fast fixes no longer speaks for the run.
        [Fact]
        public async Task ARunLetGoNoLongerSpeaksWhenItsRecorderResumes()
        {
            Phone.Start();
            Globals.Settings.AutoResumeEnabledSetting = true;
            Globals.Settings.StartStopPauseResumeVoiceNotificationSetting = true;
            var speech = Fake.Of<ITextToSpeech>();
            var run = new TrackNewRunViewModel(Mvx.Resolve<IAzureMobileClientService>(), Fake.Of<IBackgroundRunRecorder>(), Mvx.Resolve<IHRMService>(),
                speech, Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>());
            run.Recorder.MaxAllowedSpeed = double.MaxValue;
            run.StartRunCommand.Execute();
            await Until(() => run.IsTracking);
            run.PauseRunCommand.Execute();
            // Order matters: the run is paused and its settings reapplied, with auto resume now
            // on, before Dispose lets it go.
            run.SetupAfterSettingsChange();
            run.Dispose();

            // 1.1 m every 0.2 s is fast enough for the recorder to resume on its own.
            for (int i = 0; i <= 4; i++)
                Fix(48 + i * 0.00001);
            await Until(() => !run.Recorder.isPaused);
            Assert.DoesNotContain("Resuming", ((Fake)(object)speech).Calls.Where(c => c.Method == "Speak").Select(c => (string)c.Args[0]));
            run.Recorder.removeTimersAndListeners();
        }

        /// <summary>
        /// Polls every 100 ms for up to 7 s, then asserts, so a condition that is never met fails
        /// the test.
        /// </summary>
        static async Task Until(Func<bool> condition)
        {
            for (int wait = 0; wait < 70 && !condition(); wait++)
                await Task.Delay(100);
            Assert.True(condition());
        }
    }
}
