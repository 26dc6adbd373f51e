/*
 * Generates GPX text with known geometry and timing and imports it, either through
 * ImportGpxViewModel in process or by opening written files on a scripted device. In-process tests
 * start a fresh phone, wait for the import's closing popup, and load the single stored run with
 * its coordinates. Device tests compare screen dumps and, for export, the plain backend's log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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
    // GPX import and export: the parser's rules as ImportGpxView hands the file's text to ImportGpxViewModel, on a fresh
    // phone; the jobs on the device.
    [Collection("Phone")]
    public class GpxTests(Backend backend)
    {
        // A GPX file: `points` points 10 m apart and 4 s apart around a circle of 80 m radius centred `north` metres
        // north of 47.37/8.54, under <trk> (named `name`) or <rte>; elevation, and the Garmin heart rate `hr(i)` where
        // it is not 0; no time from the point `untimed` on; the first point at `start` (1 May 2016, 8:00 UTC).
        public static string Gpx(int points, string name = null, bool route = false, double north = 0, Func<int, int> hr = null, int untimed = -1, DateTime? start = null)
        {
            var gpx = new StringBuilder("<?xml version=\"1.0\"?><gpx version=\"1.1\" creator=\"test\" xmlns=\"http://www.topografix.com/GPX/1/1\"");
            gpx.Append(" xmlns:gpxtpx=\"http://www.garmin.com/xmlschemas/TrackPointExtension/v1\">");
            // Operator precedence makes the conditional choose either the bare <rte> or the whole
            // <trk>, name and <trkseg> string, so routes never get a name.
            gpx.Append(route ? "<rte>" : "<trk>" + (name == null ? "" : "<name>" + name + "</name>") + "<trkseg>");
            for (var i = 0; i < points; i++)
            {
                // Steps of 10/80 rad on an 80 m radius put the points 10 m apart along the arc, so
                // 150 points run about three laps of the 502 m circle.
                var angle = i * 10 / 80.0;
                // 111320 m per degree of latitude turns metres into degrees; longitude also
                // divides by the cosine of 47.37° so east-west metres stay true there.
                var lat = 47.37 + (north + 80 * Math.Cos(angle)) / 111320;
                var lon = 8.54 + 80 * Math.Sin(angle) / (111320 * Math.Cos(47.37 * Math.PI / 180));
                // Invariant culture keeps the decimal point whatever the machine's culture;
                // elevation swings between 385 and 415 m.
                gpx.AppendFormat(CultureInfo.InvariantCulture, "<{0} lat=\"{1:0.0000000}\" lon=\"{2:0.0000000}\"><ele>{3:0.0}</ele>", route ? "rtept" : "trkpt", lat, lon, 400 + 15 * Math.Sin(angle));
                // untimed -1 times every point and 0 times none; timed points are 4 s apart from
                // start.
                if (untimed < 0 || i < untimed)
                    gpx.AppendFormat("<time>{0:yyyy-MM-ddTHH:mm:ssZ}</time>", (start ?? new DateTime(2016, 5, 1, 8, 0, 0, DateTimeKind.Utc)).AddSeconds(4 * i));
                if (hr != null && hr(i) > 0)
                    gpx.AppendFormat("<extensions><gpxtpx:TrackPointExtension><gpxtpx:hr>{0}</gpxtpx:hr></gpxtpx:TrackPointExtension></extensions>", hr(i));
                gpx.Append(route ? "</rtept>" : "</trkpt>");
            }
            return gpx.Append(route ? "</rte></gpx>" : "</trkseg></trk></gpx>").ToString();
        }

        // The GPX files written to a fresh folder, their paths.
        public static string[] Files(params string[] gpx)
        {
            // A new Guid-named folder under the temp path on each call keeps the files of
            // different tests apart.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "garverex-gpx", Guid.NewGuid().ToString("N"))).FullName;
            var paths = gpx.Select((text, i) => Path.Combine(folder, "run" + i + ".gpx")).ToArray();
            for (var i = 0; i < gpx.Length; i++)
                File.WriteAllText(paths[i], gpx[i]);
            return paths;
        }

        static IAzureMobileClientService Azure => Mvx.Resolve<IAzureMobileClientService>();

        static void FreshPhone()
        {
            Phone.Start();
            // Registers a factory for ITrackService after the phone starts, for the in-process
            // imports to resolve.
            Mvx.RegisterType<ITrackService>(() => new TrackService());
        }

        // The message of the popup the import ends with.
        static async Task<string> Import(string gpx)
        {
            var popup = Fake.Of<IPopupService>();
            // The fake records each call, which is how the end of the import is detected.
            var calls = ((Fake)(object)popup).Calls;
            // ImportGpxFile is not awaited. The loop below polls every 50 ms, up to 600 times (30
            // s), for ShowPopup, and First throws if none came.
            new ImportGpxViewModel(Azure, Mvx.Resolve<IMvxFileStore>(), Mvx.Resolve<IMvxFileStoreAsync>(), popup, Fake.Of<IAnalyticsLogger>()).ImportGpxFile(gpx);
            for (var waited = 0; waited < 600 && !calls.Any(c => c.Method == "ShowPopup"); waited++)
                await Task.Delay(50);
            return (string)calls.First(c => c.Method == "ShowPopup").Args[1];
        }

        static async Task<(Run Run, Coordinate[] Coordinates)> SingleRun()
        {
            // Assert.Single fails unless the import stored exactly one run.
            var run = Assert.Single(await Azure.GetSyncedTableListAsync<Run>());
            var coordinates = await new CoordinateService(Azure, Mvx.Resolve<IMvxFileStore>(), Mvx.Resolve<IMvxFileStoreAsync>()).LoadCoordinates<Coordinate>(run.Id, Globals.RUNS_FOLDER_NAME);
            return (run, coordinates.ToArray());
        }

        [Fact]
        public async Task TheRouteIsImportedBeforeTheTrackAndTheTrackNameNamesTheRunsTrack()
        {
            FreshPhone();
            // Splices the track file's body, everything after its <gpx ...> opening tag, in place
            // of the route file's closing tag. The result is one file with a route 5 km north
            // followed by the named track.
            var gpx = Gpx(120, route: true, north: 5000).Replace("</gpx>", Gpx(120, "Lake loop").Split("<gpx", 2)[1].Split('>', 2)[1]);

            Assert.Equal("Run successfully imported.", await Import(gpx));

            var (run, coordinates) = await SingleRun();
            // The first point's latitude is the route's (5000 + 80 m north), so the route's points
            // are the ones stored.
            Assert.Equal(47.37 + 5080 / 111320.0, coordinates[0].Latitude, 6);
            Assert.Equal(new DateTime(2016, 5, 1, 8, 0, 0, DateTimeKind.Utc), run.StartUTC);
            // 120 timed points 4 s apart: 119 × 4 = 476 s.
            Assert.Equal(476, run.Duration);
            // The name still comes from the track, the only named element.
            Assert.Equal("Lake loop", run.Trackname);
            Assert.Equal("Lake loop", (await Azure.GetSyncedSingleItemtAsync<Track>(run.TrackId)).Name);
        }

        [Fact]
        public async Task HeartRateComesFromTheGarminExtensionAndPointsWithoutItHaveNoReading()
        {
            FreshPhone();

            // No hr for the first ten points; after that 130 + i / 4 with integer division, so
            // point 10 reads 132 and point 119 reads 159.
            Assert.Equal("Run successfully imported.", await Import(Gpx(120, hr: i => i < 10 ? 0 : 130 + i / 4)));

            var (run, coordinates) = await SingleRun();
            Assert.Equal(new[] { 0, 132, 159 }, new[] { coordinates[9].Heartrate, coordinates[10].Heartrate, coordinates[119].Heartrate });
            Assert.Equal(400 + 15 * Math.Sin(1.25), coordinates[10].Altitude.Value, 1);
            // The average skips the first ten points, which carry 0.
            Assert.Equal((int)Math.Round(coordinates.Skip(10).Average(c => c.Heartrate)), run.AverageHeartrate);
            Assert.Equal(158, run.MaxHeartRate);
        }

        [Fact]
        public void AGpxFileOpenedWithTheAppGoesIntoTheDiaryAndTheSameRouteAgainJoinsItsTrack()
        {
            // The third file has no time on any point (untimed 0), and the import refuses it.
            var files = Files(Gpx(150, "Lake loop", hr: i => 140 + i % 40), Gpx(150, "Lake loop", start: new DateTime(2016, 5, 3, 18, 0, 0, DateTimeKind.Utc)), Gpx(150, "No times", untimed: 0));

            var screens = DeviceRun.Screens(DeviceRun.Run($@"{DeviceRun.SignIn("anna")}
open {files[0]}
screen
dialog OK
open {files[1]}
dialog OK
open {files[2]}
screen
dialog OK
page pager 1
screen
tap diary_runs 1
menu diary_view_menu_update_trackname
type track_name_edit Harbour
dialog OK
back
screen
", backend: backend.Url));

            Assert.Contains("message \"Run successfully imported.\"", screens[0]);
            Assert.Contains("message \"GPX import failed. GPX file does not contain aa route or track.\"", screens[1]);
            // each run once, under its track's name
            Assert.Contains("3 items", DeviceRun.View(screens[2], "diary_runs"));
            // 150 points give 149 legs of about 10 m, shown as 0.92 mi, and 149 × 4 s = 9m 56s.
            // Both Lake loop runs are listed.
            Assert.Equal(2, Regex.Matches(screens[2], "\"LAKE LOOP\" \\| \"0.92 mi\" \\| \"9m 56s\"").Count);
            // the track of one is the track of both
            Assert.Equal(2, Regex.Matches(screens[3], "\"HARBOUR\" \\| \"0.92 mi\"").Count);
        }

        [Fact]
        public void ExportFromTheRunsScreenAsksForAnEmailAndThenReachesTheBackend()
        {
            var files = Files(Gpx(150, "Lake loop"));

            var screens = DeviceRun.Screens(DeviceRun.Run($@"{DeviceRun.SignIn("cleo")}
open {files[0]}
dialog OK
page pager 1
tap diary_runs 1
menu diary_view_menu_export
screen
dialog ok
back
menu menu_item_settings
tap EmailGPXSetting
type edit cleo@example.com
dialog OK
back
page pager 1
tap diary_runs 1
menu diary_view_menu_export
screen
", backend: backend.Plain));

            // The first export stops at this message because no email is set. The script then sets
            // one in settings and exports again.
            Assert.Contains("message \"You haven't set an email address. Please go to Settings -> Sync and set your email.\"", screens[0]);
            Assert.Contains("log Toast: GPX export complete.", screens[1]);
            // The backend logs the mail with the run's id in 36-character GUID form.
            Assert.Matches("GpxExport: mail to cleo@example.com: runs [0-9a-f-]{36}\n", backend.PlainLog);
        }
    }
}
