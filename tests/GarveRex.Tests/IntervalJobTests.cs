/*
 * Covers interval trainings three ways. A scripted device run creates, edits, runs and deletes an
 * own training and checks its diary entry. A second test reads preset intensity levels from
 * IntervalTrainingSelectionViewModel before and after records are stored. A third has
 * RunDetailViewModel score a stored run from its coordinate file and RunInterval rows. In the
 * device test, the screens array holds one dump per "screen" line in script order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using Newtonsoft.Json;
using Xunit;

namespace GarveRex.Tests
{
    // J10-J11 on the phone: an own interval training created, edited, run to a diary entry and deleted; the presets'
    // intensities and the diary's interval scores.
    [Collection("Phone")]
    public class IntervalJobTests(Backend backend)
    {
        /// <summary>
        /// Resolved from the Mvx container on every access.
        /// </summary>
        static IAzureMobileClientService Azure => Mvx.Resolve<IAzureMobileClientService>();

        // "Hills": 5 s, 0.04 mi at level 9 and 4 s (longer than the gaps between the fixes), a 9 s interval chosen and removed. The run waits 10 s for the first interval and 5 s between intervals;
        // the fixes, 8.9 m apart, begin in the first interval, which leaves no row as no run time comes before it.
        [Fact]
        public void AnOwnTrainingIsSavedEditedRunToTheDiaryAndDeleted()
        {
            // Emits one fix per second for each i from `from` up to but not including `to`, each
            // 0.00008° of latitude (about 8.9 m) north of the last.
            string Fixes(int from, int to) => string.Join("\n", Enumerable.Range(from, to - from).Select(i => $"gps {48.1 + i * 0.00008:0.00000} 11.5 500 5 3\nwait 1"));
            // Three segments are added to the one the form starts with. Intervals 1, 2, 3 and 0
            // get 9 s, 0.04 mi at level 9, 4 s and 5 s, then interval 1 is removed, leaving 5 s,
            // 0.04 mi and 4 s. The fixes come in batches of 7, 3, 16 and 1, each but the last
            // followed by a screen. Those dumps catch the distance interval starting, its
            // remaining distance falling, and the training's end.
            var screens = DeviceRun.Screens(DeviceRun.Run(string.Join("\n",
                DeviceRun.SignIn("Ivy"),
                                "tap fab_menu",
                "tap fab_menu_intervals",
                "screen",
                "tap interval_add",
                "menu action_save",
                "screen",
                "dialog OK",
                "type interval_title Hills",
                "tap interval_add_segment",
                "tap interval_add_segment",
                "tap interval_add_segment",
                "tap intervalsLayout 1",
                "tap intervalTimeButton",
                "type timeDurationPicker 0:00:09",
                "dialog OK",
                "tap intervalsLayout 2",
                "tap intervalDistanceButton",
                "type EditText 0.04",
                "dialog ok",
                "slide slider 9",
                "tap intervalsLayout 3",
                "tap intervalTimeButton",
                "type timeDurationPicker 0:00:04",
                "dialog OK",
                "tap intervalsLayout 0",
                "tap intervalTimeButton",
                "type timeDurationPicker 0:00:05",
                "dialog OK",
                "tap intervalsLayout 1",
                "tap interval_setup_remove_button",
                "menu action_save",
                "screen",
                "longtap interval_trainings 7",
                "menu edit",
                "screen",
                "tap intervalsLayout 1",
                "screen",
                "type interval_title Hill Sprints",
                "menu action_save",
                "screen",
                "tap interval_trainings 7",
                "screen",
                "wait 9",
                "screen",
                Fixes(0, 7),
                "screen",
                Fixes(7, 10),
                "screen",
                Fixes(10, 26),
                "screen",
                Fixes(26, 27),
                "tap interval_startstop",
                "tap pause_save",
                "screen",
                "back",
                "tap fab_menu",
                "tap fab_menu_intervals",
                "longtap interval_trainings 7",
                "menu delete",
                "screen",
                "dialog DELETE",
                "screen"), DeviceRun.NewFolder(), backend.Url));

            // Six items before the own training is added, and again after it is deleted.
            Assert.Contains("6 items", DeviceRun.View(screens[0], "interval_trainings"));
            Assert.Contains("[1] \"\" unchecked | \"Marathon Speedwork Boost\" | \"approximately 57 minutes\"", screens[0]);
            Assert.Contains("[5] \"\" unchecked | \"Bacon run choo choo\"", screens[0]);
            // Saving with no title is refused with this message.
            Assert.Contains("message \"Please enter an interval training name.\"", screens[1]);
            Assert.Contains("[7] \"\" unchecked | \"Hills\"", screens[2]);
            Assert.Contains("log Toast: Training successfully saved.", screens[2]);
            // the draft holds the saved intervals: the last one selected, then the distance one
            Assert.StartsWith("activity IntervalSetupView", screens[3]);
            Assert.Contains("\"Hills\"", DeviceRun.View(screens[3], "interval_title"));
            Assert.EndsWith("\"4 secs\"", DeviceRun.View(screens[3], "intervalTimeButton"));
            Assert.EndsWith("\"0.04 mi\"", DeviceRun.View(screens[4], "intervalDistanceButton"));
            Assert.EndsWith("9/25", DeviceRun.View(screens[4], "slider"));
            Assert.Contains("[7] \"\" unchecked | \"Hill Sprints\"", screens[5]);
            Assert.Contains("log Toast: Training successfully updated.", screens[5]);

            // the start delay, the first interval counting down, then the distance interval announced and advanced by the fixes
            Assert.Contains("\"Hill Sprints\"", DeviceRun.View(screens[6], "interval_name"));
            Assert.EndsWith("\"5s\"", DeviceRun.View(screens[6], "interval_time_remaining"));
            Assert.Contains("log Speech: Get ready, Hill Sprints interval training starts in a few seconds. First interval: Now run for 5 seconds", screens[6]);
            // After wait 9 the 5 s interval is counting down; the exact second is left open
            // between 1 and 4.
            Assert.Matches("\"[1-4]s\"$", DeviceRun.View(screens[7], "interval_time_remaining"));
            // Takes the text inside the view's first pair of quotes and parses the part before the
            // first space, in invariant culture.
            double Remaining(string screen) => double.Parse(DeviceRun.View(screen, "interval_distance_remaining").Split('"')[1].Split(' ')[0], CultureInfo.InvariantCulture);
            Assert.Contains("log Speech: Now run for 200 feet", screens[8]);
            // The three fixes between the two screens must lower the remaining distance by at
            // least 0.01 of the shown unit.
            Assert.InRange(Remaining(screens[9]), 0, Remaining(screens[8]) - 0.01);
            Assert.DoesNotContain("gone", DeviceRun.View(screens[8], "interval_distance_remaining") + DeviceRun.View(screens[9], "interval_distance_remaining"));
            Assert.Contains("log Speech: Now run for 4 seconds", screens[10]);
            Assert.Contains("log Speech: interval training ended. well done, truly great achievement.", screens[10]);

            // the diary entry: the distance and the last time interval with their scores
            var diary = screens[11];
            Assert.StartsWith("activity DiaryView", diary);
            Assert.Contains("\"Today, I did the Hill Sprints interval training and scored 100 %.\"", diary);
            Assert.DoesNotContain("gone", DeviceRun.View(diary, "diaryview_run_detail_bottom_training_table"));
            Assert.Equal(2, diary.Split('\n').Count(line => line.StartsWith("diaryview_run_detail_bottom_training_table_interval_score TextView \"100 %\"")));

            Assert.Contains("message \"Are you sure you want to permanently delete your Hill Sprints interval training?\"", screens[12]);
            Assert.Contains("6 items", DeviceRun.View(screens[13], "interval_trainings"));
        }

        // The presets' intensities follow the runner's best record normalised by McMillan's table (without records, 5000 m
        // at 0.36 s/m); the easy start of the marathon speedwork is level 10 when the 100 km pace is rest or high.
        [Fact]
        public async Task PresetIntensitiesFollowTheBestRecordNormalisedByMcMillan()
        {
            Phone.Start();
            Mvx.RegisterSingleton(Fake.Of<IScreenService>());
            // Builds a new selection view model on each call, so records stored since the last
            // call are read again. Each preset id maps to the levels of its interval bars, in
            // order.
            async Task<Dictionary<string, int[]>> Levels()
            {
                var selection = new IntervalTrainingSelectionViewModel(Azure, Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>());
                await selection.LoadIntervalTrainerData();
                return selection.IntervalItems[0].ToDictionary(s => s.Identifier, s => s.IntervalBar.Select(i => i.Intensity.Level).ToArray());
            }

            var levels = await Levels();
            // Only the first three bars are compared. The third stays 8, 6 and 8 in every case, so
            // not every bar follows the records.
            Assert.Equal(new[] { 6, 14, 8 }, levels[IntervalTrainingsession.MARATHON_SPEED_BOOST].Take(3));
            Assert.Equal(new[] { 0, 12, 6 }, levels[IntervalTrainingsession.WALK_RUN_BEGINNER].Take(3));
            Assert.Equal(new[] { 1, 11, 8 }, levels[IntervalTrainingsession.WEIGHT_BUSTER].Take(3));

            // 10 km in 2700 s beats a mile in 420 s once normalised
            await Azure.InsertSyncedTableAsync(new GarveRex.Portable.Model.Record { Distance = 1609, Time = 420 });
            await Azure.InsertSyncedTableAsync(new GarveRex.Portable.Model.Record { Distance = 10000, Time = 2800 });
            // Of the two 10 km records the faster, 2700 s, is the one that counts. It lifts the
            // second bars from 14, 12 and 11 to 23, 20 and 19.
            await Azure.InsertSyncedTableAsync(new GarveRex.Portable.Model.Record { Distance = 10000, Time = 2700 });
            levels = await Levels();
            Assert.Equal(new[] { 11, 23, 8 }, levels[IntervalTrainingsession.MARATHON_SPEED_BOOST].Take(3));
            Assert.Equal(new[] { 0, 20, 6 }, levels[IntervalTrainingsession.WALK_RUN_BEGINNER].Take(3));
            Assert.Equal(new[] { 1, 19, 8 }, levels[IntervalTrainingsession.WEIGHT_BUSTER].Take(3));

            // A 5000 m in 800 s pushes the second bar to the maximum level and the easy start to
            // 10.
            await Azure.InsertSyncedTableAsync(new GarveRex.Portable.Model.Record { Distance = 5000, Time = 800 });
            levels = await Levels();
            Assert.Equal(new[] { 10, IntervalIntesity.MaxIntensityLevel, 8 }, levels[IntervalTrainingsession.MARATHON_SPEED_BOOST].Take(3));
        }

        // Each interval of a run scores its target pace (plus 0.01 s/m) over the pace run, at most 1; the run's score
        // weighs them 1 (low), 2 (mid), 3 (high) and leaves out rests and intervals the run does not hold.
        [Fact]
        public async Task TheDiaryScoresEachIntervalAgainstItsTargetAndWeighsThemByIntensity()
        {
            Phone.Start();
            var run = new Run { Type = RunType.Interval, IntervalTrainingSessionName = "Test" };
            await Azure.InsertSyncedTableAsync(run);
            // 120 s at 0.36 s/m
            var coordinates = Enumerable.Range(0, 31).Select(i => new Coordinate { Order = i, Latitude = 48 + i * 0.0001, Longitude = 11, Delta = i == 0 ? 0 : 4 }).ToList();
            Mvx.Resolve<IMvxFileStore>().EnsureFolderExists("TRRuns");
            // The 31 coordinates, 0.0001° of latitude apart (about 11.1 m) and 4 s apart, make 30
            // legs of about 333.6 m. They are stored as the run's coordinate file: JSON under
            // TRRuns, named by the run id.
            await Mvx.Resolve<IMvxFileStoreAsync>().WriteFileAsync("TRRuns/" + run.Id, JsonConvert.SerializeObject(coordinates));
            // Time intervals get Time equal to their duration; distance intervals get Distance and
            // a null Time. Pace comes from the level's IntensityAsPace.
            RunInterval Interval(int level, double end, double duration, double? distance = null) =>
                new RunInterval { RunId = run.Id, Pace = new IntervalIntesity(level).IntensityAsPace, End = end, Duration = duration, Time = distance == null ? duration : null, Distance = distance };
            // The level 0 interval from 0 to 20 s is the rest. The last interval ends at 200 s,
            // past the 120 s run, and gets no row.
            await Azure.InsertAllSyncedTableAsync(new List<RunInterval>
            {
                Interval(0, 20, 20),
                Interval(4, 40, 20),
                Interval(16, 76, 36, 100),
                Interval(20, 116, 40),
                Interval(20, 200, 20)
            });

            var details = new RunDetailViewModel(Azure, Mvx.Resolve<IMvxFileStore>(), Mvx.Resolve<IMvxFileStoreAsync>(), Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>(), null);
            await details.loadRun(run.Id);
            await details.setupDiary();

            var rows = details.IntervalAnalysis.Single();
            // Four rows for five intervals: the interval that ends past the run is dropped.
            Assert.Equal(new[] { true, false, false, false }, rows.Select(r => r.IsRest));
            // The level 4 interval's score is capped at 1.
            Assert.Equal(1, rows[1].Score);
            // Level 16's target plus 0.01 s/m is 0.31 s/m here; against the run's 0.36 s/m that
            // scores about 0.861.
            Assert.Equal(0.31 / 0.36, rows[2].Score, 3);
            // Level 20's pace is 3.6 / 14 s/m, so (0.2571 + 0.01) / 0.36 ≈ 0.742.
            Assert.Equal((3.6 / 14 + 0.01) / 0.36, rows[3].Score, 3);
            // The rest row is left out, and the weights 1, 2 and 3 sum to 6: (1 + 2 × 0.861 + 3 ×
            // 0.742) / 6 ≈ 0.825.
            Assert.Equal((1 + 2 * rows[2].Score + 3 * rows[3].Score) / 6, details.IntervalScore, 6);
        }
    }
}
