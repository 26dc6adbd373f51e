/*
 * Checks the stats of runs in two ways. One test scripts the phone and reads the stats tab's
 * labels. The others build StatsViewModel and FullStatsViewModel in the test process after
 * Phone.Start, giving them runs in memory or rows inserted through the resolved
 * IAzureMobileClientService. Totals reads seven labels in a fixed order, so each filter's totals
 * compare as one array. The dates of the weekly checks come from today and the culture's first day
 * of the week, so they hold on any day the tests run.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using Xunit;
using Record = GarveRex.Portable.Model.Record;

namespace GarveRex.Tests
{
    // J20-J21: the stats tab and full statistics on the phone, with runs imported and logged on different dates; the
    // rules of their totals and weekly charts.
    [Collection("Phone")]
    public class StatsTests(Backend backend)
    {
        // A metric user (75 kg, 175 cm, 30, male) with a GPX run of 1 May 2016 (1.49 km in 9m 56s, heart rate 150),
        // 10 km in 50 minutes logged on 15 June 2016 and 5 km in 25 minutes logged today.
        [Fact]
        public void TheFiltersCustomRangeAndFullStatsShowTheTotalsRecordsAndWeeksOfTheRuns()
        {
            // 150 points named "Lake loop", with a heart rate of 150 at every point.
            var file = GpxTests.Files(GpxTests.Gpx(150, "Lake loop", hr: i => 150))[0];
            // Screens: 0 the total filter, 1 the week filter, 2 the custom range of June 2016, 3
            // the start moved to 1 July (after the end), 4 full stats, 5 the diary view of record
            // 0.
            var screens = DeviceRun.Screens(DeviceRun.Run(string.Join("\n",
                DeviceRun.SignIn("Sue", true),
                                "open " + file,
                "dialog OK",
                "tap fab_menu",
                "tap fab_menu_log",
                "type log_run_distance 5",
                "type log_run_duration 25:00",
                "tap log_run_save",
                "tap fab_menu",
                "tap fab_menu_log",
                "tap log_run_date",
                "type datePicker 2016-06-15",
                "dialog OK",
                "type log_run_distance 10",
                "type log_run_duration 50:00",
                "tap log_run_save",
                "page pager 2",
                "tap stats_filter_total",
                "screen",
                "tap stats_filter_week",
                "screen",
                "tap stats_filter_custom",
                "tap stats_start_date",
                "type datePicker 2016-06-01",
                "dialog OK",
                "tap stats_end_date",
                "type datePicker 2016-06-30",
                "dialog OK",
                "screen",
                "tap stats_start_date",
                "type datePicker 2016-07-01",
                "dialog OK",
                "screen",
                "tap stats_details",
                "screen",
                "tap full_stats_records 0",
                "screen"), DeviceRun.NewFolder(), backend.Url));

            // calories (75 kg) of the GPX run, the 5 km and the 10 km: 103.7 + 355.6 + 711.1
            Assert.Equal(new[] { "\"3\"", "\"16.48 km\"", "\"1hr 24m 56s\"", "\"1170\"", "\"150\"", "\"10 km\"", "\"711\"" }, Totals(screens[0]));
            // The week filter holds only today's 5 km; that run has no heart rate, so the average
            // is 0.
            Assert.Equal(new[] { "\"1\"", "\"5 km\"", "\"25m 0s\"", "\"355\"", "\"0\"", "\"5 km\"", "\"355\"" }, Totals(screens[1]));
            // A chosen start date shows midnight of that day.
            Assert.EndsWith("\"Wed, 06/01/2016 • 00:00\"", DeviceRun.View(screens[2], "stats_start_date"));
            // June 2016 holds only the 10 km of 15 June.
            Assert.Equal(new[] { "\"1\"", "\"10 km\"", "\"50m 0s\"", "\"711\"", "\"0\"", "\"10 km\"", "\"711\"" }, Totals(screens[2]));
            // an end before the start holds no run
            Assert.Equal(new[] { "\"0\"", "\"0 km\"", "\"0s\"", "\"0\"", "\"0\"", "\"0 km\"", "\"0\"" }, Totals(screens[3]));

            Assert.StartsWith("activity FullStatsView", screens[4]);
            // The 1000 m record comes from the GPX run of 1 May 2016, 08:00.
            Assert.Contains("[0] \"1000m\" | \"6m 41s\" | \"Sun, 05/01/2016 • 08:00\" | \"0s\"", screens[4]);
            // a point a week from the GPX run's to this one
            var weeks = (DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek) - new DateTime(2016, 5, 1)).Days / 7 + 1;
            Assert.Contains("SfChart ColumnSeries " + weeks + " points", screens[4]);
            // Tapping the record opens its run, whose track name shows in capitals.
            Assert.StartsWith("activity DiaryView", screens[5]);
            Assert.EndsWith("\"LAKE LOOP\"", DeviceRun.View(screens[5], "diary_run_detail_trackname"));
        }

        // runs, distance, time, calories, heart rate, furthest run, most calories
        static string[] Totals(string screen)
        {
            // Each view's line is split at "TextView ", and element 1 is the text after it; a view
            // without that word throws.
            return new[] { "stats_total_runs", "stats_total_distance", "stats_total_time", "stats_total_calories", "stats_average_hr", "stats_furthest_run", "stats_most_calories" }
                .Select(id => DeviceRun.View(screen, id).Split(new[] { "TextView " }, StringSplitOptions.None)[1]).ToArray();
        }

        [Fact]
        public void TheTotalsTakeTheFilteredRunsStepsOfRunsThatCountThemAndHeartRatesOfRunsThatHaveOne()
        {
            // Globals.Settings is read by the view model, so the phone is started before it is
            // set.
            Phone.Start();
            Globals.Settings.UnitSetting = 1;
            Globals.Settings.WeightSetting = 165;
            var today = new Run(DateTime.UtcNow) { Length = 5000, Duration = 1500, StepCount = 4000, AverageHeartrate = 150 };
            var intervals = new Run(DateTime.UtcNow) { Length = 3000, Duration = 1000, StepCount = 3000, Type = RunType.Interval };
            var old = new Run(new DateTime(2016, 1, 10, 8, 0, 0, DateTimeKind.Utc)) { Length = 10000, Duration = 3000, AverageHeartrate = 130 };
            // Runs is set directly, so no service is needed and both arguments are null.
            var stats = new StatsViewModel(null, null) { Runs = new[] { today, intervals, old }.ToList() };

            // This month holds today and intervals: 4000 + 3000 steps.
            stats.FilterStatistics("month");
            Assert.Equal(2, stats.TotalRuns);
            Assert.Equal(7000, stats.TotalSteps);
            // 60 * steps / seconds of the runs that are no interval training
            Assert.Equal(160, stats.AverageStrideRate);
            // Only today has a heart rate, so the interval run doesn't pull the average down.
            Assert.Equal(150, stats.AverageHR);
            stats.FilterStatistics("year");
            // This year holds the two runs of today: 5000 + 3000; the run of 2016 falls out.
            Assert.Equal(8000, stats.TotalDistance);

            stats.FilterStatistics("total");
            Assert.Equal(3, stats.TotalRuns);
            // (150 + 130) / 2 = 140; the interval run has no heart rate and is left out.
            Assert.Equal(140, stats.AverageHR);
            // (1500 + 1000 + 3000) / 3 = 1833.33 seconds.
            Assert.Equal(1833.33, stats.AverageTime, 2);
            // the weight of 165 lb in kg, truncated
            Assert.Equal(new[] { today, intervals, old }.Sum(r => r.Calories(74, 175, 30, true)), stats.TotalCalories, 6);
            Assert.Equal(old.Calories(74, 175, 30, true), stats.HighestCaloriesSingleRun, 6);

            // the custom range starts at the first run and ends at the last
            stats.FilterStatisticsCustom("custom");
            Assert.Equal(old.Start, stats.CustomFilterStartDate);
            Assert.Equal(3, stats.TotalRuns);
            // 9 January 2016 is before every run, so nothing is left, and the averages give 0
            // rather than failing on no runs.
            stats.CustomFilterEndDate = new DateTime(2016, 1, 9);
            Assert.Equal(0, stats.TotalRuns);
            Assert.Equal(0, stats.AverageTime);
            Assert.Equal(0, stats.HighestCaloriesSingleRun);
        }

        // before the runs are loaded the totals are those of no run, and the custom range can be chosen
        [Fact]
        public void BeforeTheRunsAreLoadedTheFiltersShowNoRun()
        {
            Phone.Start();
            var stats = new StatsViewModel(null, null);

            stats.FilterStatistics("week");
            Assert.Equal(0, stats.TotalRuns);
            Assert.Equal(0, stats.TotalDistance);
            // With no runs the custom filter still switches on, and its totals stay at 0.
            stats.FilterStatisticsCustom("custom");
            Assert.True(stats.IsFilteredByCustom);
            Assert.Equal(0, stats.TotalRuns);
        }

        [Fact]
        public async Task FullStatsSumsTheRunsOfEachWeekFillsEmptyWeeksAndKeepsTheBestRecordWithItsImprovement()
        {
            Phone.Start();
            var azure = Mvx.Resolve<IAzureMobileClientService>();
            // Midnight of this week's first day in the current culture; the runs below sit whole
            // weeks before it.
            var week = DateTime.Today.StartOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // The first two runs fall in the week 14 days back, none in the week 7 days back, and
            // the last at the start of this week.
            var first = new Run(week.AddDays(-14).AddHours(8).ToUniversalTime()) { Length = 2000, Duration = 600 };
            var second = new Run(week.AddDays(-13).AddHours(8).ToUniversalTime()) { Length = 3000, Duration = 900 };
            var last = new Run(week.ToUniversalTime()) { Length = 4000, Duration = 1200 };
            await azure.InsertAllSyncedTableAsync(new[] { first, second, last });
            // Records of 1000 m for each run: 300 s, then 290 s, and an excluded 280 s.
            await azure.InsertSyncedTableAsync(new Record { RunId = first.Id, Distance = 1000, Time = 300 });
            await azure.InsertSyncedTableAsync(new Record { RunId = second.Id, Distance = 1000, Time = 290 });
            await azure.InsertSyncedTableAsync(new Record { RunId = last.Id, Distance = 1000, Time = 280, IsExcluded = true });
            var fullStats = new FullStatsViewModel(azure);

            await fullStats.SetupRunsAndRecords();

            // The week 7 days back has no run and is still filled in.
            Assert.Equal(new[] { week.AddDays(-14), week.AddDays(-7), week }, fullStats.DistancesPerWeekData.Select(w => w.Date));
            // 2000 + 3000 = 5000 in the first week, 0 in the empty one, and 4000 in this week.
            Assert.Equal(new[] { 5000.0, 0, 4000 }, fullStats.DistancesPerWeekData.Select(w => w.WeeklyDistance));
            // (600 + 900) / 60 = 25 minutes, and 1200 / 60 = 20.
            Assert.Equal(new[] { 25.0, 0, 20 }, fullStats.MinutesTrainedData.Select(m => m.Minutes));
            // 6250 is 1.25 times the largest week's 5000.
            Assert.Equal(6250, fullStats.MaxWeeklyDistanceForView);
            var record = Assert.Single(fullStats.Records);
            // The excluded 280 s isn't kept; the best is 290 s, improved from 300 s by 10.
            Assert.Equal((290.0, 10.0, second.Id), (record.Time, record.Improvement, record.RunId));
        }

        // Heart rates of runs in two weeks back to back, two months ago, and their weeks on to this one at 0; a track run
        // once clockwise and twice the other way round: its best lap each way, the second with its improvement.
        [Fact]
        public async Task FullStatsFillsTheHeartRateWeeksAndKeepsTheLapRecordOfEachDirection()
        {
            Phone.Start();
            var azure = Mvx.Resolve<IAzureMobileClientService>();
            var week = DateTime.Today.StartOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // The first run falls 63 days back and the next two in the week after it; the third
            // has no heart rate.
            var runs = new[] { new Run(week.AddDays(-63).AddHours(8).ToUniversalTime()) { Length = 2000, Duration = 600, AverageHeartrate = 140 },
                new Run(week.AddDays(-56).AddHours(8).ToUniversalTime()) { Length = 2000, Duration = 590, AverageHeartrate = 150 },
                new Run(week.AddDays(-55).AddHours(8).ToUniversalTime()) { Length = 2000, Duration = 580 } };
            await azure.InsertAllSyncedTableAsync(runs);
            var track = new Track { Name = "Park" };
            await azure.InsertSyncedTableAsync(track);
            // Laps of the Park track: 100 s one way, then 98 s and 95 s the other way.
            await azure.InsertSyncedTableAsync(new TrackRecord { RunId = runs[0].Id, TrackId = track.Id, Orientation = -1, Time = 100 });
            await azure.InsertSyncedTableAsync(new TrackRecord { RunId = runs[1].Id, TrackId = track.Id, Orientation = 1, Time = 98 });
            await azure.InsertSyncedTableAsync(new TrackRecord { RunId = runs[2].Id, TrackId = track.Id, Orientation = 1, Time = 95 });
            var fullStats = new FullStatsViewModel(azure);

            await fullStats.SetupRunsAndRecords();

            // From 63 days back to this week, in steps of 7 days: 9 weeks back plus this one gives
            // 10 points.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => week.AddDays(7 * i - 63)), fullStats.AverageHrData.Select(h => h.Date));
            // The second week averages to 150, not 75, so the run without a heart rate is left
            // out; later weeks are filled with 0.
            Assert.Equal(new[] { 140.0, 150 }.Concat(Enumerable.Repeat(0.0, 8)), fullStats.AverageHrData.Select(h => h.AverageHr));
            // The 100 s lap is the only one its way, so its improvement is 0. The other way keeps
            // 95 s, improved from 98 s by 3.
            Assert.Equal(new[] { (-1, 100.0, 0.0, runs[0].Id), (1, 95, 3, runs[2].Id) },
                fullStats.TrackRecords.Select(r => (r.Orientation, r.Time, r.Improvement, r.RunId)));
        }
    }
}
