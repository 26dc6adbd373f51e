/*
 * Checks the settings in two ways. A scripted device session, signed in on the shared backend,
 * logs a 10 km run, edits the profile and the GPX email, visits help, feedback and rating, and
 * opens a run's quick help and quick settings; its captured screens are read back by position. The
 * other facts call Globals.Settings, the view models and MathStatic directly after Phone.Start.
 * Every fact is in the Phone collection because settings and IoC registrations are shared.
 */
using System;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using Xunit;

namespace GarveRex.Tests
{
    // J22-J24, J27: the settings screens, quick settings, help, feedback and rating on the phone, and the settings' rules.
    [Collection("Phone")]
    public class SettingsJobTests(Backend backend)
    {
        [Fact]
        public void SettingsChangeUnitsCaloriesZonesAndEmailTheMenuOpensHelpFeedbackAndRatingAndARunItsQuickHelpAndSettings()
        {
            // The asserts read the result in the order of the script's screen lines: 0 is the
            // stats, 1 and 2 are the settings after each email entry, 3 is the stats again, 4 is
            // the other pager page, 5 is help, 6 is the main view after feedback and rating, 7 is
            // quick help, 8 is quick settings, and 9 is the run after three fixes 0.00003 degrees
            // (about 3.3 m) apart.
            var screens = DeviceRun.Screens(DeviceRun.Run($@"{DeviceRun.SignIn("sam", true)}
tap fab_menu
tap fab_menu_log
type log_run_distance 10
type log_run_duration 0:50:00
tap log_run_save
page pager 2
screen
menu settings
tap UnitSetting
dialog imperial
tap WeightSetting
type edit 200
dialog OK
tap HeightSetting
type edit 6' 2""
dialog OK
tap AgeSetting
type NumberPicker 50
dialog OK
tap RestingHeartRateSetting
type NumberPicker 50
dialog OK
tap MaxHeartRateSetting
type NumberPicker 190
dialog OK
tap EmailGPXSetting
type edit runner@example
dialog OK
screen
tap EmailGPXSetting
type edit runner@example.com
dialog OK
screen
menu home
screen
page pager 1
screen
menu help
screen
menu home
menu send feedback
menu rate GarveRex
screen
back
tap fab_menu
tap fab_menu
tap button_help_standard
screen
menu home
tap fab_quicksettings_standard
check start / stop / pause off
screen
menu home
gps 48.1 11.5 500 5 3
wait 1
gps 48.10003 11.5 500 5 3
wait 1
gps 48.10006 11.5 500 5 3
tap button_startstop_standard
screen", null, backend.Url));

            var stats = screens[0];
            Assert.Contains("\"10 km\"", DeviceRun.View(stats, "stats_total_distance"));
            var settings = screens[1];
            Assert.Contains("- 200 lbs", DeviceRun.View(settings, "WeightSetting"));
            Assert.Contains("- 6' 2\"", DeviceRun.View(settings, "HeightSetting"));
            Assert.Contains("- 50 yrs", DeviceRun.View(settings, "AgeSetting"));
            // The asserted bounds match 50 bpm resting plus fractions of the 140 bpm reserve up to
            // 190: 0.5 and 0.6 give 120-134, and 0.9 and 1.0 give 176-190.
            Assert.Contains("- 120-134 bpm", DeviceRun.View(settings, "RecoveryZoneSetting"));
            Assert.Contains("- 176-190 bpm", DeviceRun.View(settings, "SpeedZoneSetting"));
            // The first address, without a domain ending, was not kept: the setting still shows
            // its prompt, and only the corrected entry appears on the next screen.
            Assert.Contains("- Tap to enter email", DeviceRun.View(settings, "EmailGPXSetting"));
            Assert.Contains("- runner@example.com", DeviceRun.View(screens[2], "EmailGPXSetting"));
            // back on the stats, every distance in miles; the profile counts in the calories: a heavier, taller, older runner
            foreach (var id in new[] { "stats_total_distance", "stats_average_distance", "stats_furthest_run" })
                Assert.EndsWith("\"6.21 mi\"", DeviceRun.View(screens[3], id));
            // It is the same logged run, so the calorie totals can differ only through the weight,
            // height and age set in between.
            Assert.NotEqual(DeviceRun.View(stats, "stats_total_calories"), DeviceRun.View(screens[3], "stats_total_calories"));
            // The other pager page shows the run in miles as well: 10 km / 1.609344 is 6.2137,
            // shown as 6.21.
            Assert.Contains("| \"6.21 mi\" |", screens[4]);
            Assert.StartsWith("activity HelpView", screens[5]);
            Assert.StartsWith("activity MainView", screens[6]);
            Assert.Contains("log Intent: android.intent.action.SENDTO mailto:support@example.com", screens[6]);
            Assert.Contains("title \"Enjoying GarveRex?\"", screens[6]);
            // from a run: the standard run's quick help, and quick settings whose voice choice the run then follows
            Assert.DoesNotContain("gone", DeviceRun.View(screens[7], "quick_help_standard"));
            Assert.EndsWith("gone", DeviceRun.View(screens[7], "quick_help_interval"));
            Assert.StartsWith("activity QuickSettingsStandardView", screens[8]);
            // This is the run after the fixes and the start/stop tap. It shows the paused text and
            // a spoken start, but no spoken pause once the quick setting is switched off.
            Assert.StartsWith("activity StandardRunview", screens[9]);
            Assert.Contains("pausedTextView", screens[9]);
            Assert.Contains("log Speech: Starting", screens[9]);
            Assert.DoesNotContain("Speech: Paused", screens[9]);
        }

        [Fact]
        public void TheMaximumHeartRateFollowsSexAndAgeUntilItIsSet()
        {
            // Phone.Start gives a fresh data folder, so the maximum heart rate starts unset and is
            // derived from age and sex.
            Phone.Start();
            var settings = Globals.Settings;
            settings.AgeSetting = 40;
            Assert.Equal(181, settings.MaxHeartRateSetting);
            settings.SexSetting = 1;
            Assert.Equal(171, settings.MaxHeartRateSetting);

            settings.MaxHeartRateSetting = 195;
            settings.AgeSetting = 60;
            Assert.Equal(195, settings.MaxHeartRateSetting);
        }

        // the details dialog takes the country's units (here metric) until units are saved, then keeps those
        [Fact]
        public void TheDetailsDialogKeepsTheSavedUnits()
        {
            Phone.Start();
            // This is registered before any view model is built; the fake answers each call with
            // null or a zero value.
            Mvx.RegisterSingleton(Fake.Of<IUtilityService>());
            Assert.True(new UserDetailsViewModel().IsMetric);
            new UserDetailsViewModel { IsImperial = true }.SaveUserDetails();
            Assert.True(new UserDetailsViewModel().IsImperial);
        }

        [Fact]
        public void HeightsTurnIntoFeetAndInchesAndBack()
        {
            int feet, inches;
            MathStatic.HeightToFeetInches(178, out feet, out inches);
            Assert.Equal((5, 10), (feet, inches));
            // within half an inch of the next foot it counts as that foot
            MathStatic.HeightToFeetInches(182, out feet, out inches);
            // 182 / 2.54 = 71.65 in, which is 0.35 in short of 72, giving (6, 0).
            Assert.Equal((6, 0), (feet, inches));

            Phone.Start();
            // 5 ft 10 in is 70 in, and 70 × 2.54 = 177.8 cm, which is stored as 178.
            new SettingsViewModel().updateHeightInImperial(5, 10);
            Assert.Equal(178, Globals.Settings.HeightSetting);
        }
    }
}
