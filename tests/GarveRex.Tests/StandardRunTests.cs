/*
 * Runs one long scripted device session against the shared backend and lets both facts assert on
 * its captured screens. The session covers a standard run started by fast fixes, kept going in the
 * background, paused and saved; a start refused without location; and battery-saver runs, one
 * paused on a low battery and saved, one discarded. The session is built once and cached, so each
 * fact checks its own indexes of the same screens array, and the order in which the facts run does
 * not matter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace GarveRex.Tests
{
    // J4-J6 on the phone: a standard run that starts itself from the fixes, goes on in the background and is saved;
    // a start refused without location; a run discarded after choosing the battery saver, which the next runs show: one
    // on a low battery, paused and saved, one discarded.
    [Collection("Phone")]
    public class StandardRunTests(Backend backend)
    {
        /// <summary>
        /// These are static because xUnit builds a new class instance for each fact. Under the
        /// lock, ??= lets the first caller run the session, and every later caller gets the cached
        /// screens.
        /// </summary>
        static readonly object SessionLock = new object();
        static string[] _screens;

        // fixes half a second apart, 3.5 m further north each
        static IEnumerable<string> Fixes(int from, int count)
        {
            // Each step is 0.0000315 degrees, about 3.5 m of latitude, every 0.5 s, so about 7
            // m/s. Seven decimals and the invariant culture keep a dot as the decimal separator on
            // any locale.
            return Enumerable.Range(from, count).Select(i => "gps " + (48 + i * 0.0000315).ToString("0.0000000", CultureInfo.InvariantCulture) + " 11 500 5 3\nwait 0.5");
        }

        string[] Session()
        {
            lock (SessionLock)
            {
                // Screens by position: 0 finding location, 1 after seven fixes, 2 after home, five
                // more fixes and resume, 3 paused, 4 the saved run's details, 5 the diary, 6
                // location denied, 7 battery saver chosen from the pause settings, 8 after the
                // discard, 9 the battery saver view, 10 paused after 64 fixes (32 s) at 20 %
                // battery, 11 after the save, 12 after the second battery-saver run is discarded.
                return _screens ??= DeviceRun.Screens(DeviceRun.Run(string.Join("\n", new[] {
                        DeviceRun.SignIn("Ann"),
                                                "tap fab_menu",
                        "tap fab_menu",
                        "screen" }
                    .Concat(Fixes(0, 7)).Concat(new[] { "screen", "home" })
                    .Concat(Fixes(7, 5)).Concat(new[] { "resume", "wait 0.5", "screen", "back", "screen", "tap pause_save", "screen", "back", "page pager 1", "screen",
                        "deny Location", "tap fab_menu", "tap fab_menu", "screen", "dialog OK", "grant Location",
                        "tap fab_menu", "tap fab_menu", "tap button_startstop_standard" })
                    .Concat(Fixes(0, 2)).Concat(new[] { "back", "tap pause_settings", "tap NewRunLayoutSetting", "dialog battery saver", "screen", "back",
                        "tap pause_discard", "page pager 1", "screen", "tap fab_menu", "tap fab_menu", "screen", "battery 20" })
                    .Concat(Fixes(0, 64)).Concat(new[] { "back", "screen", "tap battery_saver_save", "screen", "back", "tap fab_menu", "tap fab_menu" })
                    .Concat(Fixes(0, 7)).Concat(new[] { "back", "tap battery_saver_discard", "page pager 1", "screen" })), DeviceRun.NewFolder(), backend.Url));
            }
        }

        // the path's points on a map, the seconds of a time
        static int Number(string screen, string id)
        {
            // Takes the digits just before ' points' or before 's"' in the view's text; for
            // example, '12 points' gives 12.
            return int.Parse(Regex.Match(DeviceRun.View(screen, id), "(\\d+)( points|s\")").Groups[1].Value);
        }

        [Fact]
        public void TheFixesStartTheRunWhichRecordsInTheBackgroundAndIsSavedToTheDiary()
        {
            var screens = Session();
            var finding = screens[0];
            Assert.StartsWith("activity StandardRunview", finding);
            Assert.EndsWith("\"FIND MY LOCATION\"", DeviceRun.View(finding, "text_progress_standard"));
            Assert.EndsWith("\"NONE\"", DeviceRun.View(finding, "text_gps_standard"));

            var running = screens[1];
            Assert.Contains("log Speech: Starting", running);
            Assert.DoesNotContain("FIND MY LOCATION", running);
            Assert.EndsWith("\"0.01 mi\"", DeviceRun.View(running, "text_distance_standard"));
            Assert.DoesNotContain("\"--\"", DeviceRun.View(running, "text_pace_standard"));
            Assert.EndsWith("\"GOOD\"", DeviceRun.View(running, "text_gps_standard"));
            // Fixes 0 to 6 end at 48 + 6 × 0.0000315 = 48.000189.
            Assert.Contains("markerYou at 48.000189,11", DeviceRun.View(running, "map_run_w_ver"));

            // home, five more fixes, back to the run: they are on the path, the run went on
            var back = screens[2];
            Assert.Contains("log Notification: GarveRex: GarveRex is tracking your run.", back);
            Assert.Equal(Number(running, "map_run_w_ver") + 5, Number(back, "map_run_w_ver"));
            // Fix 11 lies at 48.0003465, shown as 48.000347; each of the five fixes received in
            // the background adds one path point.
            Assert.Contains("markerYou at 48.000347,11", DeviceRun.View(back, "map_run_w_ver"));
            Assert.True(Number(back, "text_time_standard") > Number(running, "text_time_standard"));
            Assert.EndsWith("\"0.02 mi\"", DeviceRun.View(back, "text_distance_standard"));

            var paused = screens[3];
            Assert.Contains("log Speech: Paused", paused);
            Assert.EndsWith("\"stop & save\"", DeviceRun.View(paused, "pause_save"));
            Assert.EndsWith("\"settings\"", DeviceRun.View(paused, "pause_settings"));
            Assert.EndsWith("\"help\"", DeviceRun.View(paused, "pause_help"));

            var details = screens[4];
            Assert.StartsWith("activity DiaryView", details);
            Assert.EndsWith("\"0.02 mi\"", DeviceRun.View(details, "diary_run_detail_distance"));
            var duration = DeviceRun.View(details, "diary_run_detail_duration");
            Assert.Contains("End at 48.000347,11", DeviceRun.View(details, "map"));

            var diary = screens[5];
            Assert.Contains("2 items", DeviceRun.View(diary, "diary_runs"));
            // The diary row must repeat the details' distance and the quoted duration value, cut
            // from its first quote so that the view's prefix is dropped.
            Assert.Contains("| \"0.02 mi\" | " + duration.Substring(duration.IndexOf('"')), diary);
        }

        // the pause menu's settings choose the battery saver for the next runs
        [Fact]
        public void WithoutLocationNoRunStartsADiscardedRunLeavesNoTraceAndTheNextOnesSaveBattery()
        {
            var screens = Session();
            var denied = screens[6];
            Assert.StartsWith("activity MainView", denied);
            Assert.Contains("message \"To start a run, GarveRex requires access to your Location.\"", denied);

            Assert.StartsWith("activity QuickSettingsStandardView", screens[7]);
            Assert.Contains("log Speech: Started", screens[7]);
            Assert.Contains("NewRunLayoutSetting ListPreference \"run screen\" [battery saver]", screens[7]);

            var discarded = screens[8];
            Assert.Contains("Run_Discarded", discarded);
            // The count is still two items, so the discarded run was not added to the diary.
            Assert.Contains("2 items", DeviceRun.View(discarded, "diary_runs"));

            var batterySaver = screens[9];
            Assert.StartsWith("activity BatterySaverView", batterySaver);
            Assert.EndsWith("\"FIND MY LOCATION\"", DeviceRun.View(batterySaver, "battery_saver_progress"));
            // Before any fix, the battery saver view keeps stop & save hidden.
            Assert.Contains("\"stop & save\" gone", DeviceRun.View(batterySaver, "battery_saver_save"));

            // half a minute on 20 % battery, then paused: the warning spoken, stop & save and discard shown
            var paused = screens[10];
            Assert.Contains("log Speech: Your battery is running low.", paused);
            Assert.EndsWith("\"stop & save\"", DeviceRun.View(paused, "battery_saver_save"));
            Assert.EndsWith("\"discard\"", DeviceRun.View(paused, "battery_saver_discard"));
            Assert.StartsWith("activity DiaryView", screens[11]);
            // The battery-saver run saved after the low-battery pause makes three; the later
            // discarded run adds none.
            Assert.Contains("3 items", DeviceRun.View(screens[12], "diary_runs"));
        }
    }
}
