/*
 * Drives the app on the simulated phone through one scripted session that logs two runs by hand
 * and then tries a third without a distance. It then checks the text of the screens captured along
 * the way. Screens() runs the script once and caches the captured screens in a static field, so
 * both tests read the same session against the shared backend.
 */
using System;
using Xunit;

namespace GarveRex.Tests
{
    // J12 on the phone: runs logged by hand from the main screen reach the diary and the stats; an entry without a
    // distance is refused with an alert.
    [Collection("Phone")]
    public class LogRunJobTests(Backend backend)
    {
        /// <summary>
        /// The cache is static because xUnit creates a new instance of the class for each test, and
        /// the lock lets only one caller run the script.
        /// </summary>
        static readonly object Lock = new object();
        static string[] _screens;

        // A metric user logs 5 km in 25 minutes on 10 May 2016 at 7:30, then 10 km in 50 minutes today, then saves an
        // entry without a distance: the diary, the first run's details, the stats after each run, the alert, the stats.
        string[] Screens()
        {
            lock (Lock)
            {
                // Screens come in the order of the script's "screen" commands: 0 the diary page, 1
                // the detail of its run, 2 the stats page, 3 the stats after the second run, 4 the
                // alert for the run without a distance, and 5 the stats once the alert is
                // dismissed.
                return _screens ??= DeviceRun.Screens(DeviceRun.Run(string.Join("\n",
                    DeviceRun.SignIn("Lou", true),
                                        "tap fab_menu",
                    "tap fab_menu_log",
                    "tap log_run_date",
                    "type datePicker 2016-05-10",
                    "dialog OK",
                    "tap log_run_time",
                    "type timePicker 7:30",
                    "dialog OK",
                    "type log_run_distance 5",
                    "type log_run_duration 25:00",
                    "tap log_run_save",
                    "page pager 1",
                    "screen",
                    "tap diary_runs 1",
                    "screen",
                    "back",
                    "page pager 2",
                    "screen",
                    "tap fab_menu",
                    "tap fab_menu_log",
                    "type log_run_distance 10",
                    "type log_run_duration 50:00",
                    "tap log_run_save",
                    "screen",
                    "tap fab_menu",
                    "tap fab_menu_log",
                    "type log_run_duration 25:00",
                    "tap log_run_save",
                    "screen",
                    "dialog ok",
                    "back",
                    "screen"), DeviceRun.NewFolder(), backend.Url));
            }
        }

        [Fact]
        public void LoggedRunsShowInTheDiaryUnderTheirDateAndAddUpInTheStats()
        {
            var screens = Screens();
            // The diary holds two items: the month header at index 0 and the 5 km run at index 1,
            // which "tap diary_runs 1" opens.
            Assert.Contains("2 items", DeviceRun.View(screens[0], "diary_runs"));
            Assert.Contains("[0] \"2016 May\"", screens[0]);
            Assert.Contains("\"5 km\" | \"25m 0s\"", screens[0]);
            // The save is also logged as an analytics event.
            Assert.Contains("log Insights: event Untracked_Run_Saved", screens[0]);
            Assert.StartsWith("activity DiaryView", screens[1]);
            Assert.EndsWith("\"Tue, 05/10/2016 • 07:30\"", DeviceRun.View(screens[1], "diary_run_detail_start"));

            // After the first run the stats show 1 run and 5 km; after the second they show 2
            // runs, 15 km, and 75 minutes from adding the 25 and 50 minute durations.
            Assert.EndsWith("\"1\"", DeviceRun.View(screens[2], "stats_total_runs"));
            Assert.EndsWith("\"5 km\"", DeviceRun.View(screens[2], "stats_total_distance"));
            Assert.StartsWith("activity MainView", screens[3]);
            Assert.EndsWith("\"2\"", DeviceRun.View(screens[3], "stats_total_runs"));
            Assert.EndsWith("\"15 km\"", DeviceRun.View(screens[3], "stats_total_distance"));
            Assert.EndsWith("\"1hr 15m 0s\"", DeviceRun.View(screens[3], "stats_total_time"));
        }

        [Fact]
        public void SavingWithoutADistanceShowsTheAlertAndSavesNothing()
        {
            var screens = Screens();
            // The refused save stays on the log view and logs no save event, and the stats
            // afterwards still count two runs.
            Assert.StartsWith("activity LogRunView", screens[4]);
            Assert.Contains("message \"Please enter the distance of your run.\"", screens[4]);
            Assert.DoesNotContain("Untracked_Run_Saved", screens[4]);
            Assert.EndsWith("\"2\"", DeviceRun.View(screens[5], "stats_total_runs"));
        }
    }
}
