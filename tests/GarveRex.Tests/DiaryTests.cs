/*
 * Drives the diary through a scripted device and checks two run-detail rules in process. The
 * device test imports three generated GPX files. Each "screen" line in its script adds one text
 * dump to the screens array, so the asserts index the dumps in script order: list, details,
 * full-screen map, refused rename, edited run, after one delete, after the multi-select delete.
 * The elevation test builds a Run from bare coordinates. The rename test works on
 * RunDetailViewModel against the synced tables of a freshly started phone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using Xunit;

namespace GarveRex.Tests
{
    // The diary on the phone, and the rules of its run details (RunDetailViewModel, Run) that RunTests leaves out.
    [Collection("Phone")]
    public class DiaryTests(Backend backend)
    {
        /// <summary>
        /// Resolved from the Mvx container on every access, so it returns whatever service is
        /// registered at that moment.
        /// </summary>
        static IAzureMobileClientService Azure => Mvx.Resolve<IAzureMobileClientService>();

        [Fact]
        public void TheDiaryShowsARunsDetailsAndItsMenuRenamesNotesExcludesAndDeletes()
        {
            DateTime May(int day) => new DateTime(2016, 5, day, 8, 0, 0, DateTimeKind.Utc);
            // Two files share the track name Lake loop and differ in start date (1 and 3 May).
            // Only the first carries heart rates, 140 to 179, and River run lies 5 km further
            // north.
            var files = GpxTests.Files(GpxTests.Gpx(150, "Lake loop", hr: i => 140 + i % 40), GpxTests.Gpx(150, "River run", north: 5000, start: May(5)), GpxTests.Gpx(150, "Lake loop", start: May(3)));

            // After the imports the list holds a month header and three rows, so tap diary_runs 3
            // opens the fourth row. Renaming that run to River run hits the refusal dialog, and
            // Harbour then succeeds. Notes, record exclusion and the gear menu follow, then the
            // run is deleted. The two rows left are long-tapped into one selection and deleted
            // together.
            var screens = DeviceRun.Screens(DeviceRun.Run($@"{DeviceRun.SignIn("dora", true)}
open {files[0]}
dialog OK
open {files[1]}
dialog OK
open {files[2]}
dialog OK
page pager 1
screen
tap diary_runs 3
screen
tap diary_run_detail_full_screen
screen
back
menu diary_view_menu_update_trackname
type track_name_edit River run
dialog OK
screen
dialog OK
type track_name_edit Harbour
dialog OK
menu diary_view_menu_change_title
type notes_edit Windy but fast.
dialog OK
menu diary_view_menu_excluderecords_show
menu diary_view_menu_update_gear
screen
dialog OK
menu diary_view_menu_delete
dialog DELETE
screen
longtap diary_runs 1
longtap diary_runs 2
tap diary_delete
dialog DELETE
screen
", backend: backend.Url));

            // 149 legs of a little under 10 m give 1.48 km, and 149 legs of 4 s give 596 s, shown
            // as 9m 56s.
            Assert.Contains("  [0] \"2016 May\"\n  [1] \"\" unchecked | \"RIVER RUN\" | \"1.48 km\" | \"9m 56s\"\n  [2] \"\" unchecked | \"LAKE LOOP\"", screens[0]);
            var details = screens[1];
            foreach (var bullet in new[] { "Today I went on a freestyle run.", "My average speed was 8.98 km/h.", "My heart rate peaked 0.4 km into the run at 175 bpm.", "I burned 104 kcal during my run, which equals 2.6 bacon slices." })
                Assert.Contains("bullet_text TextView \"" + bullet + "\"", details);
            // The three polylines hold 43 points in all, fewer than the 150 in the file, each in
            // its own colour.
            Assert.Matches("map MapView .*markers: Start at .*, End at .*; polylines: 11 points #ff00d200, 20 points #ffff9600, 12 points #ffff1900", details);
            Assert.Contains("SfChart SplineSeries 29 points", details);
            Assert.Contains("SfChart SplineAreaSeries 29 points", details);
            Assert.Contains("diary_view_elevation_plot_titel TextView \"total climb: 87 m\"", details);
            // the fastest kilometre over the whole run in grey
            Assert.Matches("fastest_distances_map MapView .*; polylines: 1[5-9][0-9] points #ffe3e3e3, 100 points #ffe30613", details);
            Assert.Contains("RadioButton \"1k - 6:41 \" checked", details);
            Assert.Contains("TabLayout [500 m*] [Lap]", details);
            Assert.Contains("split_heart_rate_header TextView \"heart rate\"", details);
            // The first 500 m split takes 3:20, which is 50 legs of 4 s.
            Assert.Contains("  [0] \"1\" | \"3:20\" | \"6:41\" | \"157 bpm\" | \"fastest\"", details);
            Assert.Matches("activity FullScreenMapView .*\n(.*\n)*map MapView .*, 1 km at .*; polylines: 11 points", screens[2]);
            // The refusal comes for River run, the name of the other track, before Harbour is
            // typed.
            Assert.Contains("message \"The track name is already in use. Please enter a different name.\"", screens[3]);
            // renamed, the notes shown, the records excluded, and no gear to choose
            Assert.Contains("diary_run_detail_trackname TextView \"HARBOUR\"", screens[4]);
            Assert.Contains("bullet_text TextView \"Windy but fast.\"", screens[4]);
            Assert.Contains("diary_view_menu_excluderecords_hide \"include in records\"", screens[4]);
            Assert.Contains("You haven’t added any gear yet.", screens[4]);
            // Harbour still heads a row after the renamed run is deleted, because the other Lake
            // loop run shares its track and took the new name with it.
            Assert.Contains("diary_runs MvxRecyclerView 3 items\n  [0] \"2016 May\"\n  [1] \"\" unchecked | \"RIVER RUN\" | \"1.48 km\" | \"9m 56s\"\n  [2] \"\" unchecked | \"HARBOUR\"", screens[5]);
            // Both remaining rows were selected by long taps, so one DELETE empties the list,
            // header included.
            Assert.Contains("diary_runs MvxRecyclerView 0 items", screens[6]);
        }

        [Fact]
        public void ElevationGainCountsClimbsAboveTheNoiseAndNeedsEveryAltitude()
        {
            var altitudes = new double[] { 100, 110, 120, 110, 100, 104, 100, 130 };
            // Each coordinate lies about 111 m north of the one before with a Delta of 30; only
            // Altitude varies in any meaningful way.
            var run = new Run { Coordinates = altitudes.Select((a, i) => new Coordinate { Order = i, Latitude = 48 + i * 0.001, Longitude = 11, Delta = i == 0 ? 0 : 30, Altitude = a }).ToList() };

            // 100 to 120 and 100 to 130; the 4 m bump is noise
            Assert.Equal(50, run.CumulativeElevationGain);
            // One missing altitude makes the whole gain 0, not just the legs around that point.
            run.Coordinates[3].Altitude = null;
            Assert.Equal(0, run.CumulativeElevationGain);
        }

        [Fact]
        public async Task ATrackNameInUseIsRefusedAndANewOneRenamesTheTrackAndAllItsRuns()
        {
            Phone.Start();
            var park = new Track { Name = "Park" };
            var lake = new Track { Name = "Lake" };
            await Azure.InsertSyncedTableAsync(park);
            await Azure.InsertSyncedTableAsync(lake);
            // Two runs on Park, one on Lake and one with no TrackId, so the rename can be checked
            // on sibling runs, an unrelated run and a trackless run.
            var runs = new[] { new Run { TrackId = park.Id, Trackname = "Park" }, new Run { TrackId = park.Id, Trackname = "Park" }, new Run { TrackId = lake.Id, Trackname = "Lake" }, new Run() };
            foreach (var run in runs)
                await Azure.InsertSyncedTableAsync(run);

            var viewModel = new RunDetailViewModel(Azure, Mvx.Resolve<IMvxFileStore>(), Mvx.Resolve<IMvxFileStoreAsync>(), Fake.Of<IPopupService>(), Fake.Of<IAnalyticsLogger>(), null);
            var refused = 0;
            viewModel.UniqueTrackNameErrorEvent += (sender, e) => refused++;
            await viewModel.loadRun(runs[0].Id);
            viewModel.Trackname = "Lake";
            await viewModel.SaveIfUniqueTrackname();
            // Lake is taken, so the error event fires once and Trackname falls back to the loaded
            // run's Park.
            Assert.Equal((1, "Park"), (refused, viewModel.Trackname));

            viewModel.Trackname = "River";
            await viewModel.SaveIfUniqueTrackname();
            // the page's own run keeps the new name when its notes are saved
            viewModel.RunNotesForEditing = "Windy";
            await viewModel.SaveNotes();
            Assert.Equal("River", (await Azure.GetSyncedSingleItemtAsync<Track>(park.Id)).Name);
            // River replaces Park on the track and on both its runs. The Lake run keeps its name
            // and the trackless run stays null.
            Assert.Equal(new[] { "River", "River", "Lake", null }, runs.Select(r => Azure.GetSyncedSingleItemtAsync<Run>(r.Id).Result.Trackname));

            // a run on no track takes the name alone, and nothing fails on the way
            var failures = new List<Exception>();
            EventHandler<XamarinInsightsEventArgs> failed = (sender, e) => failures.Add(e.Exception);
            Globals.LogExceptionEvent += failed;
            await viewModel.loadRun(runs[3].Id);
            viewModel.Trackname = "Hill";
            await viewModel.SaveIfUniqueTrackname();
            // The handler is removed before asserting so the static event does not keep feeding
            // this list during later tests.
            Globals.LogExceptionEvent -= failed;
            Assert.Equal("Hill", (await Azure.GetSyncedSingleItemtAsync<Run>(runs[3].Id)).Trackname);
            Assert.Empty(failures);
        }
    }
}
