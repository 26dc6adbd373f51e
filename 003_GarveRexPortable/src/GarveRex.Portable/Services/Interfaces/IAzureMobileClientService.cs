/*
 * Declares the contract for the app's Azure mobile backend: generic reads, inserts, updates and
 * deletes on synced tables, explicit push and pull of changes, login and logout with an access
 * token, and weather, elevation and GPX export calls that return data or a success flag.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Microsoft.WindowsAzure.MobileServices;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Azure mobile client services interface sits above the SQL lite data accss to interact with the azure mobile client to sync to our Azure backend. 
    /// </summary>
    public interface IAzureMobileClientService
    {
        MobileServiceClient Client { get; }
        Task InitializeSyncContext();
		Task PurgeLocalData();
		/// <summary>
		/// Only this method and PullChanges constrain T to BaseEntity; the other generic table
		/// methods accept any T.
		/// </summary>
		Task<T> GetSyncedSingleItemtAsync<T>(string id) where T : BaseEntity;
        /// <summary>
        /// The filter is an Expression rather than a compiled delegate, so it can be handed to a
        /// query provider as a tree; the overload below takes no filter.
        /// </summary>
        Task<List<T>> GetSyncedTableListAsync<T>(Expression<System.Func<T, bool>> predicate);
        Task<List<T>> GetSyncedTableListAsync<T>();
	    Task InsertSyncedTableAsync<T>(T item);
        Task InsertAllSyncedTableAsync<T>(System.Collections.Generic.IEnumerable<T> items);
        Task UpdateSyncedTableAsync<T>(T item);
        Task DeleteFromSyncedTable<T>(T item);
        Task DeleteAllFromSyncedTable<T>(System.Collections.Generic.IEnumerable<T> items);
        /// <summary>
        /// Runs get their own delete method, while every other type goes through the generic delete
        /// calls.
        /// </summary>
        Task DeleteRunFromSyncedTable(Run run);
        Task PushChanges();
        Task PullChanges<T>(string queryId) where T : BaseEntity;
        Task<bool> LoginAsync(string accessToken);
        Task LogoutAsync();
        Task<WeatherDataResponse> GetWeatherDataAsync(double latitude, double longitude);
        Task<ElevationDataResponse> GetElevationDataAsync(List<LatitudeLongitude> locations);
        /// <summary>
        /// Both exports identify runs by string id and report success as a bool.
        /// </summary>
        Task<bool> ExportSingleGpxAsync(string runId);
        Task<bool> ExportGpxAsync(List<string> runIds);
    }
}
