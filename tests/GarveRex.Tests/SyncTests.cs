/*
 * Runs the app's sync services in the test process against the backend. Each Phone.SignIn signs a
 * user in, on a new phone unless given a data folder saved from StandIn.Device.DataFolder. Several
 * sign-ins in one test therefore act as several phones of one user, and passing the saved folder
 * returns to an earlier phone. Runs move through the synced table with PushChanges and
 * PullChanges, and their coordinates through CoordinateService and IAzureStorageService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using Xunit;

namespace GarveRex.Tests
{
    // Sync as the app joins it (AzureMobileClientService, its SyncHandler, AzureStorageService) against the backend
    // replacement and Azurite.
    [Collection("Phone")]
    public class SyncTests(Backend backend)
    {
        /// <summary>
        /// Resolved on each use, so after every sign-in the service of the current phone is taken.
        /// </summary>
        static IAzureMobileClientService Azure => Mvx.Resolve<IAzureMobileClientService>();

        /// <summary>
        /// A new CoordinateService on each use, built on the current phone's services.
        /// </summary>
        static CoordinateService Coordinates => new CoordinateService(Azure, Mvx.Resolve<IMvxFileStore>(), Mvx.Resolve<IMvxFileStoreAsync>());

        static async Task SaveRunWithCoordinates(Run run)
        {
            await Azure.InsertSyncedTableAsync(run);
            // Two points whose latitudes 48.1 and 48.2 are checked after the download.
            var track = new List<Coordinate> { new Coordinate { Order = 0, Latitude = 48.1, Longitude = 11.5 }, new Coordinate { Order = 1, Latitude = 48.2, Longitude = 11.5 } };
            await Coordinates.SaveCoordinates(run.Id, Globals.RUNS_FOLDER_NAME, track);
        }

        [Fact]
        public async Task ARunReachesTheUsersOtherPhoneWithItsCoordinatesAndItsDeletionFollows()
        {
            var user = await Phone.SignIn(backend.Url);
            var firstPhone = StandIn.Device.DataFolder;
            var run = new Run { Length = 5000, Duration = 1500 };
            await SaveRunWithCoordinates(run);
            // Pushed before the next sign-in, or the second phone would find nothing.
            await Azure.PushChanges();

            await Phone.SignIn(backend.Url, user);
            // The second phone lists the run as online before it pulls any rows.
            Assert.Contains(run.Id, Mvx.Resolve<IAzureStorageService>().OnlineRunIds);
            await Azure.PullChanges<Run>("runs");
            var pulled = Assert.Single(await Azure.GetSyncedTableListAsync<Run>());
            Assert.Equal((run.Id, 5000.0, 1500), (pulled.Id, pulled.Length, pulled.Duration));
            await Mvx.Resolve<IAzureStorageService>().DownloadRunsAsync(new List<string> { run.Id });
            var coordinates = await Coordinates.LoadCoordinates<Coordinate>(run.Id, Globals.RUNS_FOLDER_NAME);
            Assert.Equal(new[] { 48.1, 48.2 }, coordinates.Select(c => c.Latitude));

            await Azure.DeleteRunFromSyncedTable(pulled);
            await Azure.PushChanges();
            await Phone.SignIn(backend.Url, user, firstPhone);
            // The first phone keeps the run until it pulls the deletion.
            Assert.Single(await Azure.GetSyncedTableListAsync<Run>());
            await Azure.PullChanges<Run>("runs");
            Assert.Empty(await Azure.GetSyncedTableListAsync<Run>());
        }

        [Fact]
        public async Task SignInKeepsTheUsersDataAndAnotherUserEmptiesThePhone()
        {
            var user = await Phone.SignIn(backend.Url);
            var userId = Globals.Settings.AzureUserIdSetting;
            Assert.Equal(Azure.Client.CurrentUser.UserId, userId);
            var run = new Run { Length = 5000 };
            await SaveRunWithCoordinates(run);
            await Azure.PushChanges();
            // Signing in again as the same user keeps the local run.
            Assert.True(await Azure.LoginAsync(user));
            Assert.Single(await Azure.GetSyncedTableListAsync<Run>());

            // A different user gets another id, an empty run table and no online run ids.
            Assert.True(await Azure.LoginAsync(Guid.NewGuid().ToString()));
            Assert.NotEqual(userId, Globals.Settings.AzureUserIdSetting);
            Assert.Empty(await Azure.GetSyncedTableListAsync<Run>());
            Assert.DoesNotContain(run.Id, Mvx.Resolve<IAzureStorageService>().OnlineRunIds);
        }

        // SyncHandler resolves a conflict with the server's row: an insert of an id the server holds, an update made
        // against an older version.
        [Fact]
        public async Task APushThatConflictsGivesWayToTheServersRow()
        {
            var user = await Phone.SignIn(backend.Url);
            var firstPhone = StandIn.Device.DataFolder;
            var run = new Run { Length = 5000 };
            await Azure.InsertSyncedTableAsync(run);
            await Azure.PushChanges();

            await Phone.SignIn(backend.Url, user);
            // An insert of an id the server already holds; after the push the local row shows the
            // server's 5000, not 9000.
            await Azure.InsertSyncedTableAsync(new Run { Id = run.Id, Length = 9000 });
            await Azure.PushChanges();
            var second = await Azure.GetSyncedSingleItemtAsync<Run>(run.Id);
            Assert.Equal(5000, second.Length);
            second.Length = 7000;
            // An update against the current version goes through, so the server now holds 7000.
            await Azure.UpdateSyncedTableAsync(second);
            await Azure.PushChanges();

            await Phone.SignIn(backend.Url, user, firstPhone);
            var first = await Azure.GetSyncedSingleItemtAsync<Run>(run.Id);
            // The first phone still has the version it pushed, so this update conflicts, and the
            // server's 7000 is kept instead of 6000.
            first.Length = 6000;
            await Azure.UpdateSyncedTableAsync(first);
            await Azure.PushChanges();
            Assert.Equal(7000, (await Azure.GetSyncedSingleItemtAsync<Run>(run.Id)).Length);
        }

        // A run's coordinates are uploaded again when an update of its row is pushed only if the run is marked for
        // re-upload (as the elevation fix marks it); the upload takes the mark away.
        [Fact]
        public async Task ChangedCoordinatesAreUploadedAgainOnlyForARunMarkedForReupload()
        {
            var user = await Phone.SignIn(backend.Url);
            var phone = StandIn.Device.DataFolder;
            var run = new Run { Length = 5000 };
            await SaveRunWithCoordinates(run);
            await Azure.PushChanges();

            var changed = new List<Coordinate> { new Coordinate { Order = 0, Latitude = 48.1, Longitude = 11.5, Altitude = 520 } };
            // The local coordinates shrink to one point with an altitude of 520.
            await Coordinates.SaveCoordinates(run.Id, Globals.RUNS_FOLDER_NAME, changed);
            await Azure.UpdateSyncedTableAsync(await Azure.GetSyncedSingleItemtAsync<Run>(run.Id));
            await Azure.PushChanges();
            // Without the mark, the row's update uploads nothing, and another phone still
            // downloads the two old points.
            Assert.Equal(2, (await CoordinatesOnAnotherPhone(user, run.Id)).Count);

            // CoordinatesOnAnotherPhone left the test on a new phone, so the saved folder brings
            // it back.
            await Phone.SignIn(backend.Url, user, phone);
            Globals.Settings.RunIdsForReupload = new List<string> { run.Id };
            await Azure.UpdateSyncedTableAsync(await Azure.GetSyncedSingleItemtAsync<Run>(run.Id));
            await Azure.PushChanges();
            // The push uploaded the marked run's coordinates and removed its id from the list.
            Assert.Empty(Globals.Settings.RunIdsForReupload);
            Assert.Equal((double?)520, (await CoordinatesOnAnotherPhone(user, run.Id)).Single().Altitude);
        }

        // the run's coordinates as a fresh phone of the user downloads them
        async Task<List<Coordinate>> CoordinatesOnAnotherPhone(string user, string runId)
        {
            await Phone.SignIn(backend.Url, user);
            await Mvx.Resolve<IAzureStorageService>().DownloadRunsAsync(new List<string> { runId });
            return await Coordinates.LoadCoordinates<Coordinate>(runId, Globals.RUNS_FOLDER_NAME);
        }
    }
}
