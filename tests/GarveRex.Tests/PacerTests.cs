/*
 * Tests pacer goals in two ways. The first test drives the whole pacer journey through one
 * scripted session on the simulated phone and checks the captured screens and the logged speech.
 * The other tests build pacer view models directly with fake speech and feed them simulated fixes,
 * checking the goal splits, the required pace, the warm-up warning and the pace coaching. Fixes
 * writes script lines that move a latitude held by the caller, and PacerRun and Said create a view
 * model and read back what its fake speech was told.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using Xunit;

namespace GarveRex.Tests
{
    // J8-J9: the splits of a pacer goal, the pace still required on the way and the coaching it gives.
    [Collection("Phone")]
    public class PacerTests(Backend backend)
    {
        // Fixes northwards, one a second and a half, each the given metres on from the last, at that speed (m/s).
        static string Fixes(int count, double metres, double speed, ref double latitude)
        {
            var lines = new List<string>();
            for (int i = 0; i < count; i++)
            {
                // At 111120 m per degree of latitude the metres become degrees; latitude is passed
                // by ref so that each call carries on north from where the last one stopped.
                latitude += metres / 111120;
                // The invariant culture keeps the decimal point whatever the culture of the
                // machine. The reported speed alternates 0.1 below and above the given one, and
                // each fix is followed by a 1.5 s wait.
                lines.Add(FormattableString.Invariant($"gps {latitude:F7} 13.4 30 5 {speed + (i % 2 == 0 ? -0.1 : 0.1)} 0\nwait 1.5"));
            }
            return string.Join("\n", lines);
        }

        // A metric user looks at the splits of 5K in 25:00 with negative splits, then goes for 1000 m in 4:00: starts during
        // the warm-up countdown, 132 m at 3 m/s, 580 m at 7 m/s, surrenders, runs on to 1112 m, opens the help and saves.
        [Fact]
        public void APacerRunCoachesTowardsTheGoalAndItsDetailsTellThatItWasMet()
        {
            double latitude = 52.5;
            // Distances on the way: 22 fixes of 6 m reach 132 m, 42 fixes of 14 m reach 720 m, and
            // 28 more end at 1112 m.
            var output = DeviceRun.Run(string.Join("\n",
                DeviceRun.SignIn("Pia", true),
                                "tap fab_menu",
                "tap fab_menu_pacer",
                "slide pacerSlider 4",
                "tap pacer_goal_time",
                "type timeDurationPicker 0:25:00",
                "dialog OK",
                "check pacer_negative_splits on",
                "menu menu_table",
                "screen",
                "dialog OK",
                "slide pacerSlider 1",
                "tap pacer_start",
                "screen",
                "tap pacer_goal_time",
                "type timeDurationPicker 0:04:00",
                "dialog OK",
                "tap pacer_start",
                "gps 52.5 13.4 30 5 0 0",
                "screen",
                "tap pacer_startstop",
                "screen",
                Fixes(22, 6, 3, ref latitude),
                Fixes(42, 14, 7, ref latitude),
                "screen",
                "tap pacer_surrender",
                "screen",
                "dialog Yes",
                "screen",
                Fixes(28, 14, 7, ref latitude),
                "back",
                "tap pause_help",
                "screen",
                "back",
                "tap pause_save",
                "screen",
                "back",
                "tap fab_menu",
                "tap fab_menu_pacer",
                "screen",
                "menu menu_table",
                "screen"), DeviceRun.NewFolder(), backend.Url, 600);
            // Screens in script order: 0 the 5K splits table, 1 the setup after picking 1000 m, 2
            // the warm-up countdown, 3 after starting, 4 the coaching on the way, 5 the surrender
            // dialog, 6 after surrendering, 7 the help, 8 the diary after saving, 9 the next pacer
            // setup, and 10 its splits table.
            var screens = DeviceRun.Screens(output);

            Assert.Contains("title \"Splits for 5K in 25:00\"", screens[0]);
            Assert.EndsWith("\"KM\"", DeviceRun.View(screens[0], "UnitText"));
            Assert.Contains("5 items", DeviceRun.View(screens[0], "pacer_splits"));
            // The negative splits start slower than 5:00 a kilometre and end faster, the last one
            // reaching 25:00 in total.
            Assert.Contains("[0] \"1\" | \"5:04\" | \"5:04\"", screens[0]);
            Assert.Contains("[4] \"5\" | \"4:56\" | \"25:00\"", screens[0]);

            // another distance clears the goal time: no start without one
            Assert.Contains("error: view 'pacer_start' is disabled", output);
            Assert.EndsWith("\"1000m\"", DeviceRun.View(screens[1], "pacer_distance"));
            Assert.EndsWith("start\" disabled", DeviceRun.View(screens[1], "pacer_start"));

            Assert.StartsWith("activity PacerRunView", screens[2]);
            // Just after the start, the countdown reads between 1m 50s and 1m 59s of the
            // two-minute warm-up.
            Assert.Matches("pacer_countdown TextView \"1m 5\\ds\"\n", screens[2]);
            Assert.EndsWith("gone", DeviceRun.View(screens[3], "pacer_countdown"));
            Assert.Contains("log Speech: Start running. Your target: 1000 meters in 4 minutes.", screens[3]);

            var coaching = screens[4];
            Assert.Contains("log Speech: speed up", coaching);
            Assert.Contains("log Speech: slow down", coaching);
            // Speed up comes first, at the slow start, and slow down comes after the pace rises to
            // 14 m per fix.
            Assert.True(coaching.IndexOf("log Speech: speed up") < coaching.IndexOf("log Speech: slow down"));
            // 400 m to go is the 600 m point, reached in the fast stretch that ends at 720 m. The
            // pattern accepts either ahead or behind.
            Assert.Matches("log Speech: Endspurt: 400 meters to go\\. .+ (ahead  of|behind) target\\. Last Push\\.", coaching);

            Assert.Contains("title \"Surrender?\"", screens[5]);
            Assert.Contains("message \"Do you want to abort your record attempt?\"", screens[5]);
            Assert.EndsWith("surrender\" disabled", DeviceRun.View(screens[6], "pacer_surrender"));
            Assert.Contains("log Speech: You have surrendered. You may continue running.", screens[6]);

            // the pause menu's help is the standard help
            Assert.StartsWith("activity QuickHelpView", screens[7]);
            Assert.DoesNotContain("gone", DeviceRun.View(screens[7], "quick_help_standard"));

            Assert.StartsWith("activity DiaryView", screens[8]);
            // The 1112 m run is logged as 1.1 km.
            Assert.Contains("log Insights: event Run_Saved {Run_Type=Pacer, Run_Distance_km=1.1", screens[8]);
            Assert.Matches("bullet_text TextView \"Today, I paced myself to run 1000m in 4mins and finished in [^\"]+ with an average pace of", screens[8]);

            // the next pacer starts from the last goal and suggests the record that run set, which the goal is slower than
            Assert.EndsWith("\"1000m\"", DeviceRun.View(screens[9], "pacer_distance"));
            Assert.EndsWith("\"4m 0s\"", DeviceRun.View(screens[9], "pacer_goal_time"));
            // The suggested record is read as minutes and seconds; for example, a record of 3m 20s
            // gives 240 − 200 = 40, shown as "0m 40s".
            var record = Regex.Match(DeviceRun.View(screens[9], "pacer_suggested_time"), "\"(\\d)m (\\d+)s\"$");
            Assert.True(record.Success);
            var delta = 240 - int.Parse(record.Groups[1].Value) * 60 - int.Parse(record.Groups[2].Value);
            Assert.EndsWith($"\"{delta / 60}m {delta % 60}s\"", DeviceRun.View(screens[9], "pacer_delta_to_record"));
            Assert.EndsWith("gone", DeviceRun.View(screens[9], "pacer_faster_than_record"));
            // the goal's splits with the time the run took for each
            Assert.Matches("\\[0\\] \"1\" \\| \"4:00\" \\| \"4:00\" \\| \"[23]:[0-5]\\d\"", screens[10]);
        }

        /// <summary>
        /// Builds a pacer view model for a goal of length metres in time seconds. speech is the
        /// same fake seen as a Fake, so that its calls can be read.
        /// </summary>
        static PacerRunViewModel PacerRun(double length, double time, out Fake speech)
        {
            var textToSpeech = Fake.Of<ITextToSpeech>();
            speech = (Fake)(object)textToSpeech;
            return new PacerRunViewModel(Mvx.Resolve<IAzureMobileClientService>(), Fake.Of<IBackgroundRunRecorder>(), Mvx.Resolve<IHRMService>(),
                textToSpeech, Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>(), length, time);
        }

        /// <summary>
        /// Returns every phrase passed to Speak, in order. The call list is locked because it may
        /// grow from other threads.
        /// </summary>
        static string[] Said(Fake speech)
        {
            lock (speech.Calls)
                return speech.Calls.Where(c => c.Method == "Speak").Select(c => (string)c.Args[0]).ToArray();
        }

        [Fact]
        public async Task TheSplitsOfAGoalAddUpToItAndNegativeSplitsRunEachKilometreFaster()
        {
            Phone.Start();
            // With unit setting 0 and slider index 4, the goal has five splits numbered 1 to 5.
            Globals.Settings.UnitSetting = 0;
            var setup = new PacerSetupViewModel(Mvx.Resolve<IAzureMobileClientService>(), Fake.Of<IAnalyticsLogger>(), Fake.Of<IPopupService>());
            setup.Init();
            // Init loads the distances asynchronously, so the test waits up to 5 s before using
            // the slider.
            Assert.True(SpinWait.SpinUntil(() => setup.AvailableDistances != null, 5000));
            setup.GoalSliderIndex = 4;
            setup.GoalTime = TimeSpan.FromMinutes(25);

            // The splits task is awaited before Result is read, and read again after negative
            // splits are turned on, which produces new splits.
            await setup.PacerSplits.Task;
            var even = setup.PacerSplits.Result;
            Assert.Equal(new[] { 1.0, 2, 3, 4, 5 }, even.Select(s => s.Number));
            // Even splits give 1500 s over five splits, 300 s each.
            Assert.All(even, s => Assert.Equal(300, s.Time, 6));
            Assert.Equal(1500, even.Last().Total, 6);

            setup.GoalNegativeSplits = true;
            await setup.PacerSplits.Task;
            var negative = setup.PacerSplits.Result;
            // Negative splits keep the 1500 s total but move time to the start: 303.6 s for the
            // first split down to 296.5 s for the last, each faster than the one before.
            Assert.Equal(1500, negative.Sum(s => s.Time), 6);
            Assert.Equal(1500, negative.Last().Total, 6);
            Assert.Equal(303.6, negative[0].Time, 1);
            Assert.Equal(296.5, negative[4].Time, 1);
            for (int i = 1; i < 5; i++)
                Assert.True(negative[i].Time < negative[i - 1].Time);
        }

        [Fact]
        public void TheRequiredPaceIsTheTimeLeftOverTheDistanceLeftAndNeverBelowZero()
        {
            Phone.Start();
            // 1000 m in 300 s needs 0.3 s per metre before any running. The second goal of 0.001 s
            // is over almost at once.
            var pacer = PacerRun(1000, 300, out _);
            var late = PacerRun(1000, 0.001, out _);
            Assert.Equal(0.3, pacer.RequiredAveragePace, 6);

            foreach (var vm in new[] { pacer, late })
            {
                // Any speed is allowed so that no fix is dropped, and each run gets up to 5 s to
                // start tracking.
                vm.Recorder.MaxAllowedSpeed = double.MaxValue;
                vm.StartRunCommand.Execute();
                Assert.True(SpinWait.SpinUntil(() => vm.IsTracking, 5000));
            }
            // 21 fixes 0.0001° apart give 20 gaps of 11.1 m, about 222 m, which both runs record.
            for (int i = 0; i <= 20; i++)
                Phone.Fix(48 + i * 0.0001, 11.0);

            Assert.InRange(pacer.Recorder.RunDistance, 220, 225);
            Assert.Equal((300 - pacer.Recorder.RunTime) / (1000 - pacer.Recorder.RunDistance), pacer.RequiredAveragePace, 2);
            // Time left over distance left: with little time gone it is about 300 / 778 ≈ 0.386 s
            // per metre.
            Assert.InRange(pacer.RequiredAveragePace, 0.38, 0.39);
            // With its time used up, the late run's required pace is held at 0 rather than going
            // negative.
            Assert.Equal(0, late.RequiredAveragePace);
            pacer.Dispose();
            late.Dispose();
        }

        // The two minutes of warm-up end with one warning ten seconds before the run starts by itself.
        [Fact]
        public async Task TheWarmUpWarnsOnceTenSecondsBeforeTheRunStarts()
        {
            Phone.Start();
            var pacer = PacerRun(1000, 240, out var speech);

            // 116 s is past the warning at 110 s and short of the start at 120 s.
            await Task.Delay(TimeSpan.FromSeconds(116));

            // Exactly one get-ready phrase has been spoken.
            Assert.Equal(new[] { "Get ready, run starts in ten seconds." }, Said(speech).Where(s => s.StartsWith("Get ready")));
            pacer.Dispose();
        }

        // The same run at 6 m/s for 1000 m in 125 s (8 m/s), 300 s (3.3 m/s) and 167 s: at the first pace check,
        // ten seconds in, the first is told to speed up, the second to slow down, the third nothing.
        [Fact]
        public async Task BehindTheGoalItSaysSpeedUpAheadOfItSlowDownOnPaceNothing()
        {
            Phone.Start();
            // Start and stop announcements are off, so the Speak calls counted below come only
            // from coaching.
            Globals.Settings.StartStopPauseResumeVoiceNotificationSetting = false;
            // The goals need 1000 / 125 = 8 m/s, 1000 / 300 ≈ 3.3 m/s and exactly 6 m/s, against a
            // run at 6 m/s.
            var runs = new[] { PacerRun(1000, 125, out var behind), PacerRun(1000, 300, out var ahead), PacerRun(1000, 1000 / 6.0, out var onPace) };
            foreach (var vm in runs)
                vm.StartRunCommand.Execute();
            Assert.True(SpinWait.SpinUntil(() => runs.All(vm => vm.IsTracking), 5000));

            var start = DateTime.Now;
            // Fixes every half second for 11.5 s, past the 10 s check, with the reported speed
            // alternating 5.9 and 6.1.
            for (int i = 0; (DateTime.Now - start).TotalSeconds < 11.5; i++)
            {
                var seconds = (DateTime.Now - start).TotalSeconds;
                Phone.Geolocator.Raise("PositionChanged", new PositionEventArgs(new Position(48 + seconds * 6 / 111120, 11) { Speed = i % 2 == 0 ? 5.9 : 6.1 }));
                await Task.Delay(500);
            }

            // The two runs off pace each say exactly one phrase, and the run on pace says nothing.
            Assert.StartsWith("speed up", Assert.Single(Said(behind)));
            Assert.StartsWith("slow down", Assert.Single(Said(ahead)));
            Assert.Empty(Said(onPace));
            foreach (var vm in runs)
                vm.Dispose();
        }
    }
}
