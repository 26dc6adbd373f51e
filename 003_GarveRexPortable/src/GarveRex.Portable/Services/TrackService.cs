/*
 * Identifies the track a run was on. When the run's lap track has an IntersectionNumberGuess whose
 * absolute value is at least 1 and the run has laps, the track is cut down to the first lap. The
 * code then computes that track's centre from a run coordinate and returns the first stored track
 * within 100 ApproximateD units of that centre that equals it. If none does, it returns the
 * computed track.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.Services
{
	public class TrackService : ITrackService
	{
		private const double DISTANCE_BETWEEN_CENTRES = 100;

		public Track IdentifyTrack(Run run, List<Track> tracks)
		{
			Track track = run.LapTrack;

			int index=0;
			if (Math.Abs(track.IntersectionNumberGuess()) >= 1 && run.Laps.Count > 0)
			{
				// Subtrack sets index through ref, and index then picks the computed coordinate
				// used for the centre below.
				track = track.Subtrack(run.Laps[0].Start, run.Laps[0].Length, ref index);
				track.Islap = true;
			}
			// The second argument is 0 when index is still 0 and 1 otherwise.
			track.LatLongForCentreGivenGeocoordinate(run.ComputedCoordinates[index], index == 0 ? 0 : 1);

			foreach (Track t in tracks.Where(t => Coordinate.ApproximateD(t.CentreLatitude, t.CentreLongitude, track.CentreLatitude, track.CentreLongitude) < DISTANCE_BETWEEN_CENTRES))
			{
				if (track.Equals(t))
				{
					return t;
				}
			}

			return track;
		}
	}
}
