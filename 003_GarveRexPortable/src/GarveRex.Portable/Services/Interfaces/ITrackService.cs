using System.Collections.Generic;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Track service interface which identifies a track from the run against a list of tracks
    /// </summary>
    public interface ITrackService
    {
        /// <summary>
        /// Candidate tracks come from the caller on every call rather than from this interface.
        /// </summary>
        Track IdentifyTrack(Run run, List<Track> tracks);
    }
}
