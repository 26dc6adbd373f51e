/*
 * Keeps local run files and their blobs in step. InitializeAsync lists the blob names into
 * OnlineRunIds. UploadRunAsync writes one local file to its blob and records the id.
 * DownloadRunsAsync refreshes that list and fetches wanted runs that are online but not yet on the
 * device. The container client is built anew from the SAS token on each use; with no token there
 * is no container, so UploadRunAsync returns false, InitializeAsync leaves OnlineRunIds empty and
 * DownloadRunsAsync does nothing. Only UploadRunAsync lets exceptions reach its caller; the other
 * two log and swallow them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using MvvmCross.Plugins.File;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.Services
{
	// The coordinates of each run (the file TRRuns/{id}) kept as the blob {id} in the signed-in user's container,
	// reached through the SAS that SASTokenService fetches.
	public class AzureStorageService : IAzureStorageService
	{
		readonly IMvxFileStore _fileStore;
		readonly IMvxFileStoreAsync _fileStoreAsync;

		public AzureStorageService(IMvxFileStore fileStore, IMvxFileStoreAsync fileStoreAsync)
		{
			_fileStore = fileStore;
			_fileStoreAsync = fileStoreAsync;
			// Starts empty so that Contains and Add in UploadRunAsync work even before
			// InitializeAsync has run.
			OnlineRunIds = new List<string>();
		}

		public List<string> OnlineRunIds { get; private set; }

		public async Task InitializeAsync()
		{
			try
			{
				// a new sign-in takes a SAS for its own user's container
				Globals.Settings.SASTokenSetting = string.Empty;
				var container = await GetContainerAsync();
				OnlineRunIds = container == null ? new List<string>() : await ListRunIdsAsync(container);
			}
			catch (Exception exception)
			{
				Globals.FireLogExceptionEvent(exception);
			}
		}

		public async Task<bool> UploadRunAsync(string id)
		{
			var file = await _fileStoreAsync.TryReadTextFileAsync(_fileStore.PathCombine(Globals.RUNS_FOLDER_NAME, id));
			if (file.Result == null)
			{
				// a run logged by hand has no coordinates
				return true;
			}

			var container = await GetContainerAsync();
			if (container == null)
			{
				return false;
			}

			// The true argument overwrites an existing blob, so uploading a run again replaces its
			// coordinates.
			await container.GetBlobClient(id).UploadAsync(BinaryData.FromString(file.Result), true);
			// The check keeps OnlineRunIds free of duplicates when the same run is uploaded twice.
			if (!OnlineRunIds.Contains(id))
			{
				OnlineRunIds.Add(id);
			}
			return true;
		}

		public async Task DownloadRunsAsync(List<string> offlineRunIds)
		{
			try
			{
				var container = await GetContainerAsync();
				if (container == null)
				{
					return;
				}

				OnlineRunIds = await ListRunIdsAsync(container);
				_fileStore.EnsureFolderExists(Globals.RUNS_FOLDER_NAME);
				// Only ids that are both wanted and online are fetched, and each only when its
				// file is missing locally: offline {a, b} and online {b, c} fetch just b.
				foreach (var id in offlineRunIds.Intersect(OnlineRunIds))
				{
					var path = _fileStore.PathCombine(Globals.RUNS_FOLDER_NAME, id);
					if (!_fileStore.Exists(path))
					{
						var blob = await container.GetBlobClient(id).DownloadContentAsync();
						await _fileStoreAsync.WriteFileAsync(path, blob.Value.Content.ToString());
					}
				}
			}
			catch (Exception exception)
			{
				Globals.FireLogExceptionEvent(exception);
			}
		}

		static async Task<BlobContainerClient> GetContainerAsync()
		{
			var token = await SASTokenService.GetTokenAsync();
			// The token is used as the whole container address, and an empty one gives null, which
			// every caller checks.
			return string.IsNullOrEmpty(token) ? null : new BlobContainerClient(new Uri(token));
		}

		static async Task<List<string>> ListRunIdsAsync(BlobContainerClient container)
		{
			var ids = new List<string>();
			// Pages through every blob in the container, and the blob names are the run ids.
			await foreach (var blob in container.GetBlobsAsync())
			{
				ids.Add(blob.Name);
			}
			return ids;
		}
	}
}
