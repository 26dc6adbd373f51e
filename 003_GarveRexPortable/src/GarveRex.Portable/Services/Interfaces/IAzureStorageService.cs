/*
 * Uploads a run by id with a success flag, downloads runs given the offline run ids, and exposes
 * online run ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarveRex.Portable.Services.Interfaces
{
    public interface IAzureStorageService
    {
        List<string> OnlineRunIds { get; }

        Task InitializeAsync();
        Task<bool> UploadRunAsync(string id);
        Task DownloadRunsAsync(List<string> offlineRunIds);
    }
}
