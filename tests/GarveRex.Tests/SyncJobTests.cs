/*
 * One long test plays scripts in two data folders that stand for two phones of one user, carrying
 * each phone's state from play to play. Phone A logs a run, imports one, adds gear and a session,
 * and syncs. Phone B signs in as the same user, finds each item, deletes a run and syncs. Phone A
 * syncs again, loses the deleted run and logs out, and a different user then empties it. Last,
 * phone B, against a port with no listener, fails to sync and is asked before logging out.
 */
using System;
using Xunit;

namespace GarveRex.Tests
{
    // J2 and J25 on two phones of one user: what one logs, imports and adds reaches the other through the diary's sync,
    // a deletion follows, and the sync wants the user signed in and the backend reachable; another user empties the phone.
    [Collection("Phone")]
    public class SyncJobTests(Backend backend)
    {
        [Fact]
        public void RunsGearAndSessionsReachTheOtherPhoneAndADeletionFollows()
        {
            // Both phones sign in with this same line, so they share one user.
            var ann = "facebook Ann " + Guid.NewGuid().ToString("N");
            // Plays a script in a folder against a backend and returns the screens of its "screen"
            // commands.
            string[] Play(string folder, string backend, params string[] script) => DeviceRun.Screens(DeviceRun.Run(string.Join("\n", script), folder, backend));
            string phoneA = DeviceRun.NewFolder(), phoneB = DeviceRun.NewFolder();

            // a[0] is the diary before the sync, and a[1] the diary after it.
            var a = Play(phoneA, backend.Url, ann, "tap login_button", "dialog LATER",
                "tap fab_menu", "tap fab_menu_log", "tap log_run_date", "type datePicker 2016-05-10", "dialog OK",
                "type log_run_distance 5", "type log_run_duration 30:00", "tap log_run_save",
                "open " + GpxTests.Files(GpxTests.Gpx(60))[0], "dialog OK",
                "page pager 3", "tap gear_add", "tap gear_type_shoes", "type gear_name Pegasus", "type gear_mileage 12", "tap save",
                "tap fab_menu", "tap fab_menu_intervals", "tap interval_add", "type interval_title Hills", "menu action_save", "back",
                "page pager 1", "screen", "tap diary_sync", "screen");
            Assert.Contains("log Toast: Sync complete.", a[1]);

            // b[0] diary, b[1] detail of run item 2, b[2] gear tab, b[3] sessions, b[4] the diary
            // after deleting item 2 and syncing.
            var b = Play(phoneB, backend.Url, ann, "tap login_button", "dialog LATER", "page pager 1", "screen",
                "tap diary_runs 2", "screen", "back", "page pager 3", "screen",
                "tap fab_menu", "tap fab_menu_intervals", "screen", "back",
                "page pager 1", "longtap diary_runs 2", "tap diary_delete", "dialog DELETE", "tap diary_sync", "screen");
            Assert.Contains("[1] \"\" unchecked | \"UNNAMED TRACK\" | \"5 mi\" | \"30m 0s\"", b[0]);
            // The imported GPX run arrives as TRACK 1; its map below holds all 60 points, so its
            // coordinates came too.
            Assert.Contains("[2] \"\" unchecked | \"TRACK 1\" | \"0.36 mi\" | \"3m 56s\"", b[0]);
            Assert.Contains("polylines: 60 points", DeviceRun.View(b[1], "map"));
            Assert.Contains("[0] \"Pegasus\" | \"mileage: 12 mi\"", b[2]);
            Assert.Contains("\"Hills\"", b[3]);
            Assert.Contains("log Toast: Sync complete.", b[4]);
            Assert.Contains("2 items", DeviceRun.View(b[4], "diary_runs"));

            // Phone A is still signed in from its first play; a[0] comes after the sync and a[1]
            // after logging out.
            a = Play(phoneA, backend.Url, "page pager 1", "tap diary_sync", "screen", "menu menu_item_logout", "screen");
            Assert.Contains("2 items", DeviceRun.View(a[0], "diary_runs"));
            Assert.DoesNotContain("TRACK 1", a[0]);
            Assert.StartsWith("activity LoginView", a[1]);
            // The logout is logged exactly once.
            Assert.Single(a[1].Split('\n'), line => line.Contains("User_Logged_Out"));

            // logged out, the next start shows the main screen with the login item; another user's login empties it
            a = Play(phoneA, backend.Url, "page pager 1", "tap diary_sync", "screen", "dialog OK",
                "facebook Bob " + Guid.NewGuid().ToString("N"), "menu menu_item_login", "page pager 3", "screen", "page pager 1", "screen");
            // a[0] shows the sync refused while logged out; "dialog OK" closes that message before
            // Bob logs in from the menu.
            Assert.Contains("message \"To use the sync feature, you need to be logged in.\"", a[0]);
            Assert.Contains("menu_item_login \"log in\"", a[0]);
            Assert.Contains("0 items", DeviceRun.View(a[1], "GearListView"));
            Assert.Contains("0 items", DeviceRun.View(a[2], "diary_runs"));

            // the backend unreachable: the sync fails, and logging out asks first
            b = Play(phoneB, "http://127.0.0.1:" + StartTests.FreePort(), "page pager 1", "screen", "tap diary_sync", "screen",
                "menu menu_item_logout", "screen", "dialog logout", "screen");
            // b[1] comes after the failed sync, b[2] is the logout warning it brings, and b[3]
            // follows the confirmation.
            Assert.Contains("log Toast: Sync failed.", b[1]);
            Assert.Contains("message \"Last sync attempt failed, if you logout, data that was not synced might be lost. Are you sure you want to logout?\"", b[2]);
            Assert.StartsWith("activity LoginView", b[3]);
        }
    }
}
