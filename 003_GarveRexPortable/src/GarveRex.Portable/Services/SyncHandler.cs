/*
 * Handles each push operation from the offline sync store. Operations on tables outside the six
 * model tables return their local item without reaching the server. For the Run table, an insert,
 * or an update whose id is listed for re-upload, first uploads the run through the storage service
 * and aborts the push if that fails. Server errors go to a handler chosen by the operation kind,
 * which returns a SyncExceptionOutcome that tells the execution loop to retry, abort or complete
 * with a given record. By default DataConflict resolves every conflict in favour of the server.
 */
using Microsoft.WindowsAzure.MobileServices;
using Microsoft.WindowsAzure.MobileServices.Sync;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using Xamarin;

namespace GarveRex.Portable.Services
{
	public class SyncHandler : IMobileServiceSyncHandler
	{
		private readonly IMobileServiceClient _client;
		private readonly IAzureStorageService _azureStorage;

		public SyncHandler(IMobileServiceClient client, IAzureStorageService azureStorage)
		{
			_client = client;
			_azureStorage = azureStorage;
		}

		public async Task<JObject> ExecuteTableOperationAsync(IMobileServiceTableOperation operation)
		{
			// Table names are compared with the names of the sync tables for the six model types,
			// looked up on each call.
			if (operation.Table.TableName != _client.GetSyncTable<Run>().TableName &&
			    operation.Table.TableName != _client.GetSyncTable<IntervalTraining>().TableName &&
			    operation.Table.TableName != _client.GetSyncTable<IntervalTrainingSessionInterval>().TableName &&
			    operation.Table.TableName != _client.GetSyncTable<RunInterval>().TableName &&
			    operation.Table.TableName != _client.GetSyncTable<Gear>().TableName &&
			    operation.Table.TableName != _client.GetSyncTable<Gear2Run>().TableName)
			{
				return operation.Item;
			}

			if (operation.Table.TableName == _client.GetSyncTable<Run>().TableName)
			{
				switch (operation.Kind)
				{
					case MobileServiceTableOperationKind.Insert:

						var runObject = operation.Item.ToObject<Run>();
						string id = runObject.Id;
						try
						{
							// The run's data must upload before its record is pushed; a false
							// result aborts the push.
							bool success = await _azureStorage.UploadRunAsync(id);
							if (!success)
							{
								operation.AbortPush();
							}

							// After an insert uploads the run, its id is removed from the
							// re-upload list, and the list is assigned back to settings so the
							// removal is stored.
							var reuploadids = Globals.Settings.RunIdsForReupload;
							if (reuploadids != null && reuploadids.Contains(runObject.Id))
							{
								reuploadids.Remove(runObject.Id);
								Globals.Settings.RunIdsForReupload = reuploadids;
							}
						}
						catch (Exception ex)
						{
							Globals.FireLogExceptionEvent(ex, null, Insights.Severity.Warning);
							operation.AbortPush();
						}
						break;
					// Updates upload again only runs whose ids are in the re-upload list; other
					// updates go straight to execution.
					case MobileServiceTableOperationKind.Update:
						runObject = operation.Item.ToObject<Run>();
						var runIdsForReupload = Globals.Settings.RunIdsForReupload;
						if (runIdsForReupload != null && runIdsForReupload.Contains(runObject.Id))
						{
							try
							{
								bool success = await _azureStorage.UploadRunAsync(runObject.Id);
								if (!success)
								{
									operation.AbortPush();
									break;
								}
								runIdsForReupload.Remove(runObject.Id);
								Globals.Settings.RunIdsForReupload = runIdsForReupload;
							}
							catch (Exception ex)
							{
								Globals.FireLogExceptionEvent(ex, null, Insights.Severity.Warning);
								operation.AbortPush();
							}
						}
						break;
				}
			}

			JObject result = null;
			// Runs the operation until it succeeds, until an error handler asks to abort, or until
			// a handler supplies a record to complete with.
			while (true)
			{
				try
				{
					result = await operation.ExecuteAsync();
					return result;
				}
				catch (MobileServiceInvalidOperationException conflictError)
				{
					Globals.FireLogExceptionEvent(conflictError, null, Insights.Severity.Warning);

					SyncExceptionOutcome outcome = await ProcessOperationError(operation, conflictError);
					switch (outcome.Action)
					{
						// Leaves only the switch, so the loop runs ExecuteAsync again; for
						// example, an insert conflict resolved with UseClient deletes the server
						// record and then retries.
						case SyncExceptionOutcome.OperationAction.Retry:
							break;
						case SyncExceptionOutcome.OperationAction.Abort:
							operation.AbortPush();
							// Still null here, since ExecuteAsync threw before assigning it.
							return result;
						case SyncExceptionOutcome.OperationAction.Complete:
							return outcome.Result;
					}
				}
			}
		}

		private async Task<SyncExceptionOutcome> ProcessOperationError(IMobileServiceTableOperation operation, MobileServiceInvalidOperationException exception)
		{
			switch (operation.Kind)
			{
				case MobileServiceTableOperationKind.Insert:
					return await InsertHandler(exception, operation);
				case MobileServiceTableOperationKind.Update:
					return await UpdateHandler(exception, operation);
				case MobileServiceTableOperationKind.Delete:
					return await DeleteHandler(exception, operation);
			}

			// Any other operation kind is answered with Retry.
			return SyncExceptionOutcome.Retry;
		}

		private async Task DeleteMobileServiceDataAsync(string tableName, JObject recordToDelete)
		{
			await _client.GetTable(tableName).DeleteAsync(recordToDelete);
		}

		/// <summary>
		/// Virtual so that subclasses can choose a resolution from the client and server records;
		/// the default keeps the server's record.
		/// </summary>
		protected virtual async Task<DataConflictResolution> DataConflict(MobileServiceTableOperationKind operation, JObject clientRecord, JObject serverRecord)
		{
			return await Task.FromResult(DataConflictResolution.UseServer);
		}

		protected async Task<SyncExceptionOutcome> InsertHandler(MobileServiceInvalidOperationException exception, IMobileServiceTableOperation operation)
		{
			// GetType equality matches only the exact conflict type and not its subclasses, and
			// the status must also be 409.
			if (exception.GetType() == typeof(MobileServiceConflictException) &&
					exception.Response.StatusCode == System.Net.HttpStatusCode.Conflict)
			{
				JObject serverRecord = exception.Value;

				var resolution = await DataConflict(operation.Kind, operation.Item, serverRecord);

				switch (resolution)
				{
					case DataConflictResolution.UseClient:
						// Deleting the server's copy lets the retried insert go through without
						// the conflict.
						await DeleteMobileServiceDataAsync(operation.Table.TableName, serverRecord).ConfigureAwait(false);
						return SyncExceptionOutcome.Retry;
					case DataConflictResolution.UseServer:
						// The server record becomes the operation's result in place of the local
						// item.
						return SyncExceptionOutcome.Complete(serverRecord);
					case DataConflictResolution.Abort:
						return SyncExceptionOutcome.Abort;
				}
			}

			return SyncExceptionOutcome.Abort;
		}

		protected async Task<SyncExceptionOutcome> UpdateHandler(MobileServiceInvalidOperationException exception, IMobileServiceTableOperation operation)
		{
			if (exception.GetType() == typeof(MobileServicePreconditionFailedException) &&
					exception.Response.StatusCode == System.Net.HttpStatusCode.PreconditionFailed)
			{
				JObject serverRecord = exception.Value;
				var resolution = await DataConflict(operation.Kind, operation.Item, serverRecord);

				switch (resolution)
				{
					case DataConflictResolution.UseClient:
						// Copying the server's version into the local item lets the retried update
						// pass the version precondition, so the client's values overwrite the
						// server's.
						operation.Item[MobileServiceSystemColumns.Version] = serverRecord[MobileServiceSystemColumns.Version];
						return SyncExceptionOutcome.Retry;
					case DataConflictResolution.UseServer:
						return SyncExceptionOutcome.Complete(serverRecord);
					case DataConflictResolution.Abort:
						return SyncExceptionOutcome.Abort;
				}
			}

			if (exception.GetType() == typeof(MobileServiceInvalidOperationException) &&
				exception.Value == null)
			{
				var status = exception.Response.StatusCode;
			}
			return SyncExceptionOutcome.Abort;
		}

		protected Task<SyncExceptionOutcome> DeleteHandler(MobileServiceInvalidOperationException exception, IMobileServiceTableOperation operation)
		{
			// Every delete error is treated as completed, with no result record.
			return Task.FromResult(SyncExceptionOutcome.Complete(null));
		}

		public Task OnPushCompleteAsync(MobileServicePushCompletionResult result)
		{
			return Task.FromResult(0);
		}

		/// <summary>
		/// The choice DataConflict returns, acted on by the insert and update handlers.
		/// </summary>
		public enum DataConflictResolution
		{
			UseClient,
			UseServer,
			Abort
		}
	}

	/// <summary>
	/// Abort and Retry are shared instances created lazily on first use; Complete builds a new
	/// instance that carries its result record.
	/// </summary>
	public class SyncExceptionOutcome
	{
		public enum OperationAction
		{
			Retry,
			Abort,
			Complete
		}

		private SyncExceptionOutcome(OperationAction action)
		{
			Action = action;
		}

		private SyncExceptionOutcome(OperationAction action, JObject result)
		{
			Action = action;
			Result = result;
		}

		public OperationAction Action { get; private set; }
		public JObject Result { get; private set; }

		private static readonly Lazy<SyncExceptionOutcome> AbortOutcome =
			new Lazy<SyncExceptionOutcome>(() =>
				new SyncExceptionOutcome(SyncExceptionOutcome.OperationAction.Abort));

		public static SyncExceptionOutcome Complete(JObject result)
		{
			return new SyncExceptionOutcome(SyncExceptionOutcome.OperationAction.Complete, result);
		}

		public static SyncExceptionOutcome Abort
		{
			get { return AbortOutcome.Value; }
		}

		private static readonly Lazy<SyncExceptionOutcome> RetryOutcome =
			new Lazy<SyncExceptionOutcome>(() =>
				new SyncExceptionOutcome(SyncExceptionOutcome.OperationAction.Retry));

		public static SyncExceptionOutcome Retry
		{
			get { return RetryOutcome.Value; }
		}
	}
}
