using System;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using Xunit;

namespace GarveRex.Tests
{
    // J19 and J7: the gear tab on the phone (shoes, the heart-rate monitor found by the Bluetooth scan), and the rules of
    // saving gear.
    [Collection("Phone")]
    public class GearJobTests(Backend backend)
    {
        // The gear tab, then (the phone started again) a run with the monitor: its details show the heart rate and the
        // default gear, of which the monitor is taken off; the default shoes count its length.
        [Fact]
        public void GearIsAddedEditedDeletedSharedAndPairedAndARunAddsToTheDefaultShoes()
        {
            // The second run uses the same folder, so it starts the phone again with the gear the
            // first one saved.
            var folder = DeviceRun.NewFolder();
            // Screens: 0 the two shoes, 1 the edit form, 2 the delete question, 3 after the share,
            // 4 and 5 the two scans, 6 and 7 with Bluetooth off.
            var screens = DeviceRun.Screens(DeviceRun.Run($@"{DeviceRun.SignIn("gil", true)}
page pager 3
tap gear_add
tap gear_type_shoes
type gear_name Trail
type gear_mileage 100
tap save
tap gear_add
tap gear_type_shoes
type gear_name Road
type gear_mileage 50
check gear_default on
tap save
screen
tap GearListView 0
tap gear_menu_edit
screen
type gear_mileage 120.5
check gear_default on
dialog save
tap GearListView 1
tap gear_menu_delete
screen
dialog delete
tap GearListView 0
tap gear_menu_share
screen
tap gear_add
tap gear_type_hrm
wait 16
screen
check gear_default on
tap save
tap gear_add
tap gear_type_hrm
wait 16
screen
dialog ok
bluetooth off
tap gear_add
tap gear_type_hrm
screen
dialog yes
screen", folder, backend.Url));

            Assert.Contains("[0] \"Trail\" | \"mileage: 100 km\"", screens[0]);
            // Only Road was saved with the default checked.
            Assert.Contains("[1] \"Road\" | \"default\" | \"mileage: 50 km\"", screens[0]);
            Assert.Contains("title \"edit gear\"", screens[1]);
            // The form shows the stored 100 before 120.5 is typed over it.
            Assert.Contains("\"100\"", DeviceRun.View(screens[1], "gear_mileage"));
            Assert.Contains("message \"Would you like to delete Road?\"", screens[2]);
            Assert.Contains("1 items", DeviceRun.View(screens[3], "GearListView"));
            // Trail was checked as default when edited, and Road is deleted, so Trail is the one
            // default shoe left.
            Assert.Contains("[0] \"Trail\" | \"default\" | \"mileage: 120.5 km\"", screens[3]);
            Assert.Contains("log Intent: android.intent.action.SEND text/plain android.intent.extra.TEXT=I ran a total of 120.5 km with my Trail.", screens[3]);
            // the scan finds the phone's monitor and fills in its name
            Assert.EndsWith("\"HRM Strap\"", DeviceRun.View(screens[4], "gear_name"));
            // The second scan finds the same monitor and is refused; the first, saved as default,
            // sits under Trail with 0 km.
            Assert.Contains("message \"The heart rate monitor you are trying to pair has already been added.\"", screens[5]);
            Assert.Contains("[1] \"HRM Strap\" | \"default\" | \"mileage: 0 km\"", screens[5]);
            Assert.Contains("message \"In order to use a heart rate monitor, you need to enable Bluetooth. Would you like to do that now?\"", screens[6]);
            Assert.Contains("log Intent: android.settings.BLUETOOTH_SETTINGS", screens[7]);

            // 15 fixes 1 s and 3.3 m apart, each after a heart rate of 140, 141 ... 154
            var run = string.Concat(Enumerable.Range(0, 15).Select(i => FormattableString.Invariant($"hr {140 + i}\ngps {48 + i * 0.00003:0.00000} 11 500 5 3.3 0\nwait 1\n")));
            // Screens: 0 the saved run's details, 1 after the gear is updated, 2 the gear tab.
            screens = DeviceRun.Screens(DeviceRun.Run($@"tap fab_menu
tap fab_menu
wait 16
tap button_startstop_standard
{run}tap button_startstop_standard
tap pause_save
screen
menu diary_view_menu_update_gear
tap diary_select_gear_list 0
screen
dialog OK
menu home
page pager 3
screen", folder, backend.Url));

            Assert.StartsWith("activity DiaryView", screens[0]);
            Assert.EndsWith("\"0.04 km\"", DeviceRun.View(screens[0], "diary_run_detail_distance"));
            // 147 is the mean of 140 ... 154.
            Assert.EndsWith("\"147 bpm\"", DeviceRun.View(screens[0], "diary_run_detail_heart_rate_value"));
            Assert.Contains(" into the run at 150 bpm.\"", screens[0]);
            // Both the monitor and Trail were saved as default, so the run gets both.
            Assert.Contains("\"My gear was HRM Strap and Trail.\"", screens[0]);
            // the monitor taken off the run: unchecked, and gone from the bullets
            Assert.Contains("[0] \"HRM Strap\" unchecked\n    [1] \"Trail\" checked", screens[1]);
            Assert.Contains("\"My gear was Trail.\"", screens[1]);
            // The run's length is added to the 120.5 km entered.
            Assert.Contains("\"Trail\" | \"default\" | \"mileage: 120.54 km\"", screens[2]);
        }

        // A scan that pairs no monitor (Bluetooth turned off during it) leaves the next one to open the monitor's form.
        [Fact]
        public void AfterAScanThatPairedNothingTheNextOneOpensTheMonitor()
        {
            // Only one screen is taken, hence Single.
            var screen = DeviceRun.Screens(DeviceRun.Run($@"{DeviceRun.SignIn("ivo")}
page pager 3
tap gear_add
tap gear_type_hrm
bluetooth off
wait 16
bluetooth on
tap gear_add
tap gear_type_hrm
wait 16
screen", DeviceRun.NewFolder(), backend.Url)).Single();

            // The add button is hidden, so the monitor's form is open.
            Assert.EndsWith("gone", DeviceRun.View(screen, "gear_add"));
            Assert.EndsWith("\"HRM Strap\"", DeviceRun.View(screen, "gear_name"));
        }

        // The monitor's 0x2A37 notifications carry the rate in 8 bits, or in 16 bits when the flags' first bit is set
        // (the phone sends rates above 255 so); a run shows what the app reads from them.
        [Fact]
        public void TheRunReadsHeartRatesOf8And16Bits()
        {
            var screens = DeviceRun.Screens(DeviceRun.Run($@"{DeviceRun.SignIn("hal")}
page pager 3
tap gear_add
tap gear_type_hrm
wait 16
tap save
tap fab_menu
tap fab_menu
wait 16
hr 72
screen
hr 300
screen", DeviceRun.NewFolder(), backend.Url));

            Assert.EndsWith("\"72\"", DeviceRun.View(screens[0], "text_currenthr_standard"));
            // 300 does not fit in 8 bits, so this reading came through the 16-bit format.
            Assert.EndsWith("\"300\"", DeviceRun.View(screens[1], "text_currenthr_standard"));
        }

        // The mileage is entered in the unit setting and kept in metres; a correction moves the base mileage by the
        // difference to what the gear shows, runs included.
        [Fact]
        public async Task MileageIsEnteredInKilometresOrMilesAndCorrectsTheBaseMileage()
        {
            Phone.Start();
            var azure = Mvx.Resolve<IAzureMobileClientService>();
            var gear = NewGearViewModel();
            // 0 is kilometres and 1 (below) miles, as the values asserted show.
            Globals.Settings.UnitSetting = 0;
            gear.GearName = "Trail";
            gear.GearIsShoe = true;
            gear.GearMileage = 100;
            // null saves new gear; passing a gear edits it, and Single below shows no second one
            // was made.
            await gear.InsertOrUpdateGear(null);
            var run = new Run { Length = 5000 };
            await azure.InsertSyncedTableAsync(run);
            // GearItems holds the gear just saved, which gives its id.
            await azure.InsertSyncedTableAsync(new Gear2Run { GearId = gear.GearItems[0].Id, RunId = run.Id });

            Globals.Settings.UnitSetting = 1;
            var trail = (await Gear.GetCalculatedGearItems()).Single();
            // The base mileage is the 100 km entered, in metres, without the linked 5000 m run.
            Assert.Equal(100000, trail.BaseMileage);
            gear.SetGearDialogDataAccordingToGear(trail);
            // (100000 + 5000) / 1609.344 = 65.24 mi, shown as 65.2.
            Assert.Equal(65.2, gear.GearMileage);
            gear.GearMileage = 70;
            await gear.InsertOrUpdateGear(trail);

            trail = (await Gear.GetCalculatedGearItems()).Single();
            // 70 mi is 112654.08 m; the base takes that less the run's 5000 m, 107654.08 m.
            Assert.Equal(70 * 1609.344, trail.Mileage, 6);
            Assert.Equal(70 * 1609.344 - 5000, trail.BaseMileage, 6);
            Assert.Equal(GearType.SHOES, trail.Type);
        }

        // A monitor saved as default takes the default from the other monitors (not from shoes), and the setting names it.
        [Fact]
        public async Task TheDefaultMonitorIsTheLastOneSavedAsDefault()
        {
            Phone.Start();
            var azure = Mvx.Resolve<IAzureMobileClientService>();
            var gear = NewGearViewModel();
            // Shoes saved as default first, to show that a monitor's default leaves them
            // untouched.
            await AddDefault(gear, "Road", null);
            await AddDefault(gear, "Belt", "C4:7C:8D:6A:2F:01");
            Assert.Equal("C4:7C:8D:6A:2F:01", Globals.Settings.DefaultHeartRateMonitorSetting);
            await AddDefault(gear, "Strap", "00:11:22:33:44:55");

            var saved = await azure.GetSyncedTableListAsync<Gear>();
            // Belt lost its default to Strap; Road kept its own.
            Assert.Equal(new[] { "Road", "Strap" }, saved.Where(g => g.IsDefault).Select(g => g.Name).OrderBy(n => n));
            Assert.Equal("00:11:22:33:44:55", Globals.Settings.DefaultHeartRateMonitorSetting);

            // editing the default monitor keeps it the default
            gear.SetGearDialogDataAccordingToGear(gear.GearItems.Single(g => g.Name == "Strap"));
            // The form shows Strap as the default monitor, so saving it unchanged keeps it so.
            Assert.True(gear.GearIsDefaultHeartRateMonitor);
            await gear.InsertOrUpdateGear(gear.GearForEditing);
            Assert.True((await azure.GetSyncedTableListAsync<Gear>(g => g.Name == "Strap")).Single().IsDefault);
            Assert.Equal("00:11:22:33:44:55", Globals.Settings.DefaultHeartRateMonitorSetting);
        }

        static GearViewModel NewGearViewModel()
        {
            return new GearViewModel(Mvx.Resolve<IAzureMobileClientService>(), Mvx.Resolve<IHRMService>(), Fake.Of<IAnalyticsLogger>());
        }

        // shoes, or a monitor with that address, saved as default gear
        static async Task AddDefault(GearViewModel gear, string name, string monitor)
        {
            // Clears what the last call left in the form, so a monitor's address never carries
            // over to shoes.
            gear.ResetGearDialogData();
            gear.GearName = name;
            // Exactly one of the two types is set.
            gear.GearIsShoe = monitor == null;
            gear.GearIsHeartRateMonitor = monitor != null;
            gear.HrmDeviceId = monitor;
            gear.GearDefault = true;
            await gear.InsertOrUpdateGear(null);
        }
    }
}
