using System.Collections.Generic;
using System.Threading.Tasks;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Coordinate service interface is used to load and save coordinates from storage and to process altitudes for a run.
    /// </summary>
    public interface ICoordinateService
    {
        /// <summary>
        /// Save and load are keyed by file name plus folder name; the caller chooses the element
        /// type T on each call.
        /// </summary>
        Task SaveCoordinates<T>(string fileName, string folderName, List<T> coordinates);
        Task<List<T>> LoadCoordinates<T>(string fileName, string folderName);
        Task<bool> ProcessAltitudesForRun(Run run);
    }
}
