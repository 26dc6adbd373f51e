/*
 * Wraps an Azure Mobile Apps client whose tables live in a local SQLite sync store, and adds login
 * and custom API calls on top of it. The constructor creates the client and starts
 * InitializeSyncContext without waiting for it. The table methods read and write only that local
 * store. Single-item insert, update and delete set SyncNowSetting so that a later PushChanges can
 * send the changes. Most methods catch failures, log them through Globals.FireLogExceptionEvent,
 * and return null, default or false instead of throwing. LoginAsync erases all local data when a
 * different user signs in.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using GarveRex.Portable.Model;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;
using System.Linq.Expressions;
using Microsoft.WindowsAzure.MobileServices.Sync;
using GarveRex.Portable.Utilities;
using System.Net.Http;
using System.Net;
using GarveRex.Portable.Services.Interfaces;
using Nito.AsyncEx;
using System.Linq;

namespace GarveRex.Portable.Services
{

    public class AzureMobileClientService : IAzureMobileClientService
    {
        public const string APP_URL_ALPHA = "https://garverex-test.example";
        public const string APP_URL = "https://garverex-release.example";

		MobileServiceClient _client;
        public MobileServiceClient Client { get { return _client;} }

		IAzureStorageService _azureStorage;
		/// <summary>
		/// A count of one lets only one caller run InitializeSyncContext at a time, so the store is
		/// never defined and initialized twice at once.
		/// </summary>
		readonly SemaphoreSlim _contextInitializing = new SemaphoreSlim(1);

		public AzureMobileClientService(IAzureStorageService azureStorage)
		{
            _client = new MobileServiceClient(Globals.Settings.BackendUrlSetting, new ExtendedMessageHandler());
            _azureStorage = azureStorage;
            // The constructor does not wait for this task, so table calls made right after
            // construction can run before the store is ready. Code that needs the store can await
            // InitializeSyncContext again; a repeat call does nothing.
            NotifyTaskCompletion.Create(InitializeSyncContext);
		}

		public async Task InitializeSyncContext()
		{
			await _contextInitializing.WaitAsync();

			try {
				if (!_client.SyncContext.IsInitialized) {
					// Every entity type passed to GetSyncTable must be defined here before
					// InitializeAsync. PurgeLocalData clears the same list of tables, so keep the
					// two lists in step.
					var store = new MobileServiceSQLiteStore("localsync.db");
					store.DefineTable<Run>();
					store.DefineTable<Track>();
					store.DefineTable<Gear>();
					store.DefineTable<Gear2Run>();
					store.DefineTable<Record>();
					store.DefineTable<TrackRecord>();
					store.DefineTable<RunInterval>();
					store.DefineTable<IntervalTrainingSessionInterval>();
					store.DefineTable<IntervalTraining>();

					await _client.SyncContext.InitializeAsync(store,
															  new SyncHandler(_client, _azureStorage));
				}

			} catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}

			// Release sits after the catch rather than in a finally block. Every exception from
			// the try is caught, so Release is still reached.
			_contextInitializing.Release();
		}

		public async Task<T> GetSyncedSingleItemtAsync<T>(string id) where T : BaseEntity
		{
			try {
				var list = await _client.GetSyncTable<T>().Where(t => t.Id == id).ToListAsync();
				// Returns the entity whose Id matches, or null when there is no match or the query
				// failed.
				return list.FirstOrDefault();
			} catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}

			return default(T);
		}
       
		/// <summary>
		/// Returns null, not an empty list, when the query fails, so callers must check for null
		/// before using the result.
		/// </summary>
		public async Task<List<T>> GetSyncedTableListAsync<T>(Expression<Func<T, bool>> predicate)
		{
			try {
				return await _client.GetSyncTable<T>().Where(predicate).ToListAsync();
			} catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}

			return null;
		}

		public async Task<List<T>> GetSyncedTableListAsync<T>()
		{
			try {
				return await _client.GetSyncTable<T>().ToListAsync();
			} catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}

			return null;
		}

		public async Task InsertSyncedTableAsync<T>(T item)
		{
			try {
				await _client.GetSyncTable<T>().InsertAsync(item);
				// The flag is set only after the insert succeeds; a failed insert leaves it as it
				// was.
				Globals.Settings.SyncNowSetting = true;
			}
			catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}
		}

		/// <summary>
		/// This bulk insert does not set SyncNowSetting. An exception stops the loop, but items
		/// inserted before it stay in the store.
		/// </summary>
		public async Task InsertAllSyncedTableAsync<T>(IEnumerable<T> items)
		{
			try {
				var table = _client.GetSyncTable<T>();

				foreach (var item in items) {
					await table.InsertAsync(item);
				}
			} catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}
		}

		public async Task UpdateSyncedTableAsync<T>(T item)
		{
			try {
				await _client.GetSyncTable<T>().UpdateAsync(item);
				Globals.Settings.SyncNowSetting = true;
			}
			catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}
		}

		public async Task DeleteFromSyncedTable<T>(T item)
		{
			try
			{
				await _client.GetSyncTable<T>().DeleteAsync(item);
				Globals.Settings.SyncNowSetting = true;
			}
			catch (Exception e)
			{
				Globals.FireLogExceptionEvent(e);
			}
		}

		public async Task DeleteAllFromSyncedTable<T>(IEnumerable<T> items)
		{
			// The sequence is enumerated twice, once by Any and once by foreach. A lazy query
			// passed in is therefore evaluated twice.
			if (!items.Any()) {
				return;
			}

			try {
				var table = _client.GetSyncTable<T>();
				foreach (var item in items) {
					await table.DeleteAsync(item);
				}
			} catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}
		}

		/// <summary>
		/// Deletes the run's Records, TrackRecords, Gear2Run links and RunIntervals before the run
		/// itself. If any of the four lookups returned null, the Where call throws; the error is
		/// logged and the run stays in place.
		/// </summary>
		public async Task DeleteRunFromSyncedTable(Run run)
		{
			try {
                var recs = (await GetSyncedTableListAsync<Record>());
				var trackrecs = (await GetSyncedTableListAsync<TrackRecord>());                
                var g2rList = (await GetSyncedTableListAsync<Gear2Run>());
				var intervals = (await GetSyncedTableListAsync<RunInterval>());

				var recordsToDelete = recs.Where(s => run.Id == s.RunId);
				await DeleteAllFromSyncedTable(recordsToDelete);
				var trackrecordsToDelete = trackrecs.Where(tr => run.Id == tr.RunId);
				await DeleteAllFromSyncedTable(trackrecordsToDelete);
				var gear2runToDelete = g2rList.Where(g2r => g2r.RunId != null && run.Id == g2r.RunId);
				await DeleteAllFromSyncedTable(gear2runToDelete);
				var runintervalsToDelete = intervals.Where(interval => interval.RunId != null && run.Id == interval.RunId);
				await DeleteAllFromSyncedTable(runintervalsToDelete);
				// Deleting the run last, through DeleteFromSyncedTable, also sets SyncNowSetting;
				// the bulk deletes above do not set it.
				await DeleteFromSyncedTable(run);
			}
			catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}
		}


		/// <summary>
		/// Unlike the table methods, this method has no catch, so push failures reach the caller.
		/// </summary>
		public async Task PushChanges()
		{
			await _client.SyncContext.PushAsync();
		}

		public async Task PullChanges<T>(string queryId) where T : BaseEntity
		{
			await _client.PullLatestAsync<T>();
		}

		/// <summary>
		/// Returns true only after the Facebook token login, the storage initialization and the
		/// stored-user check all succeed. A WebException returns false without being logged.
		/// </summary>
		public async Task<bool> LoginAsync(string accessToken)
		{
			bool ret = false;

			try {
				JObject jt = JObject.FromObject(new {
					access_token = accessToken
				});

				await _client.LoginAsync(MobileServiceAuthenticationProvider.Facebook, jt);

				await _azureStorage.InitializeAsync();

                string userIdBefore = Globals.Settings.AzureUserIdSetting;
                // Three cases: the stored id is the default, so the new id is adopted; it equals
                // the current user, so nothing changes; it is user A while B signed in, so local
                // data is purged and B is stored.
                if (userIdBefore == _client.CurrentUser.UserId || userIdBefore == Globals.Settings.AzureUserIdSettingDefault)
                {
                    //Register user id if we have no user logged on or the user has resigned in
                    Globals.Settings.AzureUserIdSetting = _client.CurrentUser.UserId;
                }
                else
                {
                    //we have resigned in with user A after user B
                    await PurgeLocalData();
                    // The id is stored only after the purge. If the purge throws, the old id
                    // remains, so the next login tries the purge again.
                    Globals.Settings.AzureUserIdSetting = _client.CurrentUser.UserId;
                }

                ret = true;
			}
			catch (WebException) {				
				ret = false;
			}
			catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
				ret = false;
			}

			return ret;
		}

		public async Task LogoutAsync()
		{
			await _client.LogoutAsync();
		}

		public async Task PurgeLocalData()
		{
			// Clearing the operations queue first drops local changes that were never pushed, so
			// they cannot be sent under the next user's login.
			await _client.GetSyncTable("__operations").PurgeAsync(true);
			await _client.PurgeLocalTable<Run>();
			await _client.PurgeLocalTable<Track>();
			await _client.PurgeLocalTable<Gear>();
			await _client.PurgeLocalTable<Gear2Run>();
			await _client.PurgeLocalTable<Record>();
			await _client.PurgeLocalTable<TrackRecord>();
			await _client.PurgeLocalTable<RunInterval>();
			await _client.PurgeLocalTable<IntervalTrainingSessionInterval>();
			await _client.PurgeLocalTable<IntervalTraining>();
		}

		public async Task<WeatherDataResponse> GetWeatherDataAsync(double latitude, double longitude)
		{
			WeatherDataRequest request = new WeatherDataRequest { Latitude = latitude, Longitude = longitude };

			int attempts = 0;
			// The pre-increment makes the condition pass for attempts 1 and 2 and fail at 3, so
			// the call is tried at most twice before null is returned.
			while (++attempts <= 2) {
				try {
                    return await _client.InvokeApiAsync<WeatherDataRequest, WeatherDataResponse>("WeatherData", request);
                }
                catch (WebException) {
				}
				catch (MobileServiceInvalidOperationException) {
				}
				catch (Exception e) {
                    // Only unexpected exceptions are logged. Network and service errors are
                    // retried without logging.
                    Globals.FireLogExceptionEvent(e);
                }
			}

			return null;
		}

        public async Task<ElevationDataResponse> GetElevationDataAsync(List<Model.Helpers.LatitudeLongitude> locations)
        {
			// Makes a single attempt, unlike the weather call. Returns null on any failure.
			ElevationDataRequest request = new ElevationDataRequest { locations = locations };

			try {
                return await _client.InvokeApiAsync<ElevationDataRequest, ElevationDataResponse>("ElevationData", request);
            }
            catch (WebException) {
			}
			catch (MobileServiceInvalidOperationException) {
			}
			catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}

			return null;
		}

		public async Task<bool> ExportSingleGpxAsync(string runId)
		{
			// The recipient address comes from settings, not from the caller.
			var emailAddress = Globals.Settings.EmailGPXSetting;

			GpxExportRequest request = new GpxExportRequest();
			request.Email = emailAddress;
			request.Identifiers = new List<string> { runId };

			try {

				await _client.InvokeApiAsync<GpxExportRequest, HttpResponseMessage>("GpxExport", request, CancellationToken.None);

                // True means only that the GpxExport call returned without an exception. The
                // HttpResponseMessage result is not inspected.
                return true;
			}
			catch (WebException) {
			}
			catch (MobileServiceInvalidOperationException) {
			}
			catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}

			return false;
		}

		public async Task<bool> ExportGpxAsync(List<string> runIds)
		{
			var emailAddress = Globals.Settings.EmailGPXSetting;

			GpxExportRequest request = new GpxExportRequest();
			request.Email = emailAddress;
			// The caller's list is used as it is, so every id in it goes into the single export
			// request.
			request.Identifiers = runIds;

			try {
                await _client.InvokeApiAsync<GpxExportRequest, HttpResponseMessage>("GpxExport", request, CancellationToken.None);

                return true;
			}
			catch (WebException) {
			}
			catch (MobileServiceInvalidOperationException) {
			}
			catch (Exception e) {
				Globals.FireLogExceptionEvent(e);
			}

			return false;
		}

	}
}
