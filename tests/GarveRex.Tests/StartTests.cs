/*
 * Plays scripted sessions on the phone through DeviceRun.Run against the shared backend, and
 * checks the screens that DeviceRun.Screens cuts from the output. The indexes each test reads
 * follow the order of its script's "screen" commands. FirstStart plays a new user's sign-in once
 * and keeps its screens and data folder in static fields under one lock. NextStart first makes
 * sure that play has happened, then plays a second script in the same folder, so the app starts as
 * a user it already knows. The other tests play their own scripts in fresh folders. FreePort gives
 * a backend address nothing answers on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace GarveRex.Tests
{
    // J1-J3 on the phone: a new user's first start (splash, login, user details, the main screen's tabs and menu), the
    // next start, and how the app's presenter shows what the view models ask for.
    [Collection("Phone")]
    public class StartTests(Backend backend)
    {
        /// <summary>
        /// Guards the lazy plays of both starts, so each script runs at most once however many
        /// tests ask for its screens.
        /// </summary>
        static readonly object FirstStartLock = new object();
        /// <summary>
        /// Null until played; if DeviceRun.Run throws, nothing is stored and the next caller plays
        /// again.
        /// </summary>
        static string[] _firstStart, _nextStart;
        /// <summary>
        /// The data folder of the first start; NextStart replays into it, so it must be set before
        /// NextStart runs.
        /// </summary>
        static string _folder;

        // A new user's first start, played once for the tests of its steps: its screens in order (login, user details,
        // the four tabs after submitting with the age emptied, the settings holding what was saved).
        string[] FirstStart()
        {
            lock (FirstStartLock)
            {
                // Only the first caller plays; later callers get the same array.
                if (_firstStart == null)
                {
                    _folder = DeviceRun.NewFolder();
                    // The random suffix gives each play its own user, so the backend meets Ann as
                    // new. "type user_details_age" with no text empties the age. Screens: 0 login,
                    // 1 details dialog, 2 home tab, 3 to 5 pager pages 1 to 3, 6 settings.
                    _firstStart = DeviceRun.Screens(DeviceRun.Run(string.Join("\n",
                        "screen",
                        "facebook Ann " + Guid.NewGuid().ToString("N"),
                        "tap login_button",
                        "screen",
                        "type user_details_weight 150",
                        "type user_details_age",
                        "dialog SUBMIT",
                        "screen",
                        "page pager 1",
                        "screen",
                        "page pager 2",
                        "screen",
                        "page pager 3",
                        "screen",
                        "menu settings",
                        "screen"), _folder, backend.Url));
                }
                return _firstStart;
            }
        }

        // The next start on the same phone: the home cards' buttons (what's new: more, send feedback; the tip: more, next,
        // prev; the feature card, back, the social card), then the run button.
        string[] NextStart()
        {
            // Sets _folder and plays the first start before the next start replays into the same
            // folder; without it _folder could still be null.
            FirstStart();
            lock (FirstStartLock)
            {
                // Screens: 0 home as it opens, 1 after the what's-new buttons and the tip's more,
                // 2 after NEXT, 3 after PREV, 4 the feature card's view, 5 home again after back,
                // 6 after the social card, 7 after the run button.
                return _nextStart ??= DeviceRun.Screens(DeviceRun.Run(string.Join("\n", "screen", "tap home_feed 1 more", "tap home_feed 1 SEND FEEDBACK",
                    "tap home_feed 3 more", "screen", "tap home_feed 3 NEXT", "screen", "tap home_feed 3 PREV", "screen", "tap home_feed 2 home_feed_left_card",
                    "screen", "back", "screen", "tap home_feed 2 home_feed_right_card", "screen", "tap fab_menu", "tap fab_menu", "screen"), _folder, backend.Url));
            }
        }

        [Fact]
        public void ANewUserStartsAtTheLoginScreen()
        {
            var login = FirstStart()[0];
            Assert.StartsWith("activity LoginView", login);
            Assert.Contains("\"Log in with Facebook\"", DeviceRun.View(login, "login_button"));
        }

        [Fact]
        public void SigningInAsksForWeightHeightAgeAndSex()
        {
            var details = FirstStart()[1];
            Assert.StartsWith("activity MainView", details);
            Assert.Contains("dialog AlertDialog", details);
            Assert.Contains("[SUBMIT] [LATER]", details);
            // the phone's locale (en_US) is imperial: the height in feet and inches
            Assert.Contains("\"165\"", DeviceRun.View(details, "user_details_weight"));
            Assert.Contains("\"5\"", DeviceRun.View(details, "user_details_height_ft"));
            Assert.Contains("\"9\"", DeviceRun.View(details, "user_details_height_in"));
            // In imperial units the centimetre field is hidden.
            Assert.EndsWith("gone", DeviceRun.View(details, "user_details_height_cm"));
            Assert.Contains("\"30\"", DeviceRun.View(details, "user_details_age"));
            Assert.Contains("\"0\"", DeviceRun.View(details, "user_details_sex"));
        }

        [Fact]
        public void SubmittingTheDetailsSavesThemAndLeavesTheMainScreen()
        {
            var screens = FirstStart();
            Assert.StartsWith("activity MainView", screens[2]);
            Assert.DoesNotContain("dialog", screens[2]);
            // The settings screen comes after submitting 150 with the age emptied; the height
            // fields were left as shown.
            var settings = screens[6];
            Assert.Contains("- 150 lbs", DeviceRun.View(settings, "WeightSetting"));
            // the emptied age is no number: the age stays as it was
            Assert.Contains("- 30 yrs", DeviceRun.View(settings, "AgeSetting"));
            Assert.Contains("- 5' 9\"", DeviceRun.View(settings, "HeightSetting"));
        }

        // Choosing metric in the dialog keeps the weight in kilograms and the height in centimetres.
        [Fact]
        public void DetailsGivenInMetricAreSavedInMetric()
        {
            // A fresh folder and its own user, so this play doesn't touch the shared first start;
            // its one "screen" command makes Single the settings screen.
            var settings = DeviceRun.Screens(DeviceRun.Run(string.Join("\n",
                "facebook Dora " + Guid.NewGuid().ToString("N"),
                "tap login_button",
                "check user_details_metric on",
                "type user_details_weight 70",
                "type user_details_height_cm 180",
                "dialog SUBMIT",
                "menu settings",
                "screen"), DeviceRun.NewFolder(), backend.Url)).Single();
            Assert.Contains("[metric]", DeviceRun.View(settings, "UnitSetting"));
            Assert.Contains("- 70 kg", DeviceRun.View(settings, "WeightSetting"));
            Assert.Contains("- 180 cm", DeviceRun.View(settings, "HeightSetting"));
        }

        [Fact]
        public void TheFourTabsShowTheHomeCardsAnEmptyDiaryZeroStatsAndNoGear()
        {
            var screens = FirstStart();
            var home = screens[2];
            Assert.Contains("4 items", DeviceRun.View(home, "home_feed"));
            // The greeting is one of three words, so the pattern allows each of them.
            Assert.Matches("\\[0\\] \"(Hello|Hi|Hey) Ann\" \\| \"Thank you for testing. Enjoy your run today.\"", home);
            Assert.Contains("[1] \"What's new in v1.08b\"", home);
            // The text of card 2 varies, so only its shape is checked.
            Assert.Matches("\\[2\\] \"[^\"]+\" \\| \"[^\"]+\"", home);
            Assert.Contains("[3] \"Did you know?\"", home);

            // The script's pages count from 0 and the pager's label from 1: "page pager 1" shows
            // "page 2/4".
            Assert.Contains("page 2/4", DeviceRun.View(screens[3], "pager"));
            Assert.EndsWith("\"No runs yet.\"", DeviceRun.View(screens[3], "diary_empty"));
            Assert.Contains("0 items", DeviceRun.View(screens[3], "diary_runs"));

            Assert.EndsWith("\"0\"", DeviceRun.View(screens[4], "stats_total_runs"));
            Assert.EndsWith("\"0 mi\"", DeviceRun.View(screens[4], "stats_total_distance"));
            Assert.EndsWith("\"0s\"", DeviceRun.View(screens[4], "stats_total_time"));

            Assert.Contains("0 items", DeviceRun.View(screens[5], "GearListView"));
        }

        [Fact]
        public void TheNextStartGoesStraightToTheMainScreen()
        {
            var again = NextStart()[0];
            Assert.StartsWith("activity MainView", again);
            Assert.DoesNotContain("dialog", again);
        }

        [Fact]
        public void ASignInTheBackendRefusesStaysOnTheLoginScreen()
        {
            // Nothing listens on the free port, so the login request fails and the view stays on
            // the login screen with its error dialog.
            var output = DeviceRun.Run("facebook Ann\ntap login_button\nscreen", DeviceRun.NewFolder(), "http://127.0.0.1:" + FreePort());
            var login = DeviceRun.Screens(output).Single();
            Assert.StartsWith("activity LoginView", login);
            Assert.Contains("title \"Log in failed\"", login);
        }

        // The run button asks for the run view with SelectedView=StandardRunView; two views take its view model.
        [Fact]
        public void TheRunButtonOpensTheStandardRunView()
        {
            // Screen 7 comes after the run button was tapped twice.
            Assert.StartsWith("activity StandardRunview", NextStart()[7]);
        }

        [Fact]
        public void TheHomeCardsButtonsDoWhatTheirCardsSay()
        {
            var screens = NextStart();
            // The one line that starts with two spaces and "[item] "; Single throws if there is
            // none or more than one.
            string Card(string screen, int item) => screen.Split('\n').Single(line => line.StartsWith("  [" + item + "] "));
            Assert.Contains("| \"- Fixed a bug with excluded records", Card(screens[1], 1));
            // Screen 1 comes after SEND FEEDBACK, which logs a mailto intent.
            Assert.Contains("log Intent: android.intent.action.SENDTO mailto:", screens[1]);
            // the tip's text shown, the next tip, and back
            Assert.Matches("^  \\[3\\] \"Did you know\\?\" \\| \"[^\"]+\" \\| \"[^\"]+\" \\| \"more\" \\| \"PREV\" \\| \"NEXT\"$", Card(screens[1], 3));
            // NEXT shows another tip, and PREV brings back the one shown before.
            Assert.NotEqual(Card(screens[1], 3), Card(screens[2], 3));
            Assert.Equal(Card(screens[1], 3), Card(screens[3], 3));

            // Card 2 shows one of these titles on each side. The test reads the title shown and
            // expects its view or intent, so it holds whichever card appears.
            var features = new Dictionary<string, string> { { "Tried out an interval training?", "IntervalSelectionView" }, { "How about a paced run today?", "PacerSetupView" }, { "Forgot phone? Log a run!", "LogRunView" } };
            var social = new Dictionary<string, string> { { "Like us on Facebook", "VIEW https://www.facebook.com/" }, { "Follow us on Twitter", "VIEW https://twitter.com/" },
                { "#garverexapp on Instagram", "VIEW https://www.instagram.com/" }, { "Challenge friends", "SEND text/plain" } };
            // The group takes the first quoted text after "] ", the left card's title on screen 3;
            // screen 4 is the view it opened.
            Assert.StartsWith("activity " + features[Regex.Match(Card(screens[3], 2), "\\] \"([^\"]+)\"").Groups[1].Value], screens[4]);
            Assert.Contains("log Intent: android.intent.action." + social[Regex.Match(Card(screens[5], 2), "\\| \"([^\"]+)\"").Groups[1].Value], screens[6]);
        }

        // A long tap selects a run, delete deletes the selection; the list of runs after it starts a new selection.
        [Fact]
        public void DeletingTheSelectedRunsLeavesTheOthersUnselected()
        {
            // Two 60-point GPX runs; the second starts on 1 June 2016, and the first at the
            // default start, which the diary shows under 2016 May.
            var files = GpxTests.Files(GpxTests.Gpx(60), GpxTests.Gpx(60, start: new DateTime(2016, 6, 1, 8, 0, 0, DateTimeKind.Utc)));
            // Screen 0 comes after the long tap on the June run. Screen 1 comes after deleting it
            // and selecting the remaining run, with the delete dialog open.
            var screens = DeviceRun.Screens(DeviceRun.Run(string.Join("\n",
                DeviceRun.SignIn("Bob"),
                                "open " + files[0],
                "dialog OK",
                "open " + files[1],
                "dialog OK",
                "page pager 1",
                "longtap diary_runs 1",
                "screen",
                "tap diary_delete",
                "dialog DELETE",
                "longtap diary_runs 1",
                "tap diary_delete",
                "screen"), DeviceRun.NewFolder(), backend.Url));

            // Item 0 is the June header and item 1 its run, now checked. Item 2 is the May header,
            // and item 3 the May run, left unchecked.
            Assert.Contains("[0] \"2016 June\"", screens[0]);
            Assert.Contains("[1] \"\" checked", screens[0]);
            Assert.Contains("[3] \"\" unchecked", screens[0]);
            // After the deletion the list holds the May header and run. The new long tap checks
            // that run, and the dialog counts only it, so no selection carried over.
            Assert.Contains("2 items", DeviceRun.View(screens[1], "diary_runs"));
            Assert.Contains("[0] \"2016 May\"", screens[1]);
            Assert.Contains("[1] \"\" checked", screens[1]);
            Assert.Contains("message \"Are you sure you want to permanently delete 1 run(s)?\"", screens[1]);
        }

        // A port nothing listens on.
        internal static int FreePort()
        {
            // Port 0 lets the system choose a free port; once the listener stops, nothing answers
            // on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
