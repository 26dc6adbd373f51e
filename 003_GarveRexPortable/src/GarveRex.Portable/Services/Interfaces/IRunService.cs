using System.Collections.Generic;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Run service interface implementations on iOS and Android handle deleted runs and their coordinates.
    /// </summary>
    public interface IRunService
    {
        void DeleteRun(Run run);
	    /// <summary>
	    /// The overloads by id take integer ids, while the Azure export and storage interfaces use
	    /// string run ids.
	    /// </summary>
	    void DeleteRuns(IEnumerable<int> deletedRunIds);
        void DeleteRunCoordinates(Run run);
	    void DeleteRunCoordinates(IEnumerable<int> deletedRunIds);
    }
}
