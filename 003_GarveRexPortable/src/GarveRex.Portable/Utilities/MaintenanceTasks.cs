/*
 * Recomputes a run's derived data: it links default gear, replaces the run's records and track
 * record, matches the run to a track or creates one, and fills in duration, heart-rate and step
 * totals before saving the run. Track coordinates are stored as JSON files in a TrackCoords
 * folder. They are written when a new track is created and read back for every known track before
 * matching. Services come from the Mvx container, and Globals.addedRun is notified at the end, or
 * early for short runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using Newtonsoft.Json;
using System.Threading.Tasks;

using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Portable.Utilities
{
    public static class MaintenanceTasks
    {
        public static async Task generateAuxilliaryRunData(Run run, bool filter = true, bool fireAddedRun = true)
        {
            IAzureMobileClientService amcs = Mvx.Resolve<IAzureMobileClientService>();
            ITrackService trs = Mvx.Resolve<ITrackService>();

            var defaultGears = await amcs.GetSyncedTableListAsync<Gear>(g => g.IsDefault);
            var gear2run = await amcs.GetSyncedTableListAsync<Gear2Run>();

            foreach (Gear g in defaultGears)
            {
                // Skips gear already linked to this run, so calling the method again adds no
                // duplicate links.
                if (!gear2run.Any(g2r => g2r.GearId == g.Id && g2r.RunId == run.Id))
                {
                    Gear2Run g2r = new Gear2Run() { RunId = run.Id, GearId = g.Id };
                    await amcs.InsertSyncedTableAsync(g2r);
                }
            }

            // Runs with fewer than six computed coordinates keep only the gear links. Because the
            // deletion comes later, their existing records and track record are left in place, and
            // the run itself is not updated.
            if (run.ComputedCoordinates.Count < 6)
            {
                if (fireAddedRun)
                    Globals.addedRun(run, null, null);
                return;
            }

            var oldRecords = await amcs.GetSyncedTableListAsync<Record>(r => r.RunId == run.Id);
            var oldTrackRecords = await amcs.GetSyncedTableListAsync<TrackRecord>(tr => tr.RunId == run.Id);

            // Old rows are removed before regenerating, so repeated calls replace records instead
            // of adding to them.
            await amcs.DeleteAllFromSyncedTable<Record>(oldRecords);
            await amcs.DeleteAllFromSyncedTable<TrackRecord>(oldTrackRecords);

            if (filter)
                run.FilterCoordinates(3);

            var allTracks = await amcs.GetSyncedTableListAsync<Track>();

            foreach (var t in allTracks)
            {
                // LoadTrackCoordinates returns null when a track has no coordinate file, so
                // IdentifyTrack can receive tracks with null coordinates.
                t.TrackCoordinates = await LoadTrackCoordinates(t.Id);
            }

            Track track = trs.IdentifyTrack(run, allTracks);
            // A track that is not in the loaded list is treated as new and is named, inserted and
            // given a coordinate file.
            if (!allTracks.Contains(track))
            {
                if (string.IsNullOrEmpty(run.Trackname))
                {
                    track.Name = Track.defaultTrackname(track, allTracks);
                } else
                {
                    List<string> tracknames = allTracks.Select(t => t.Name).ToList();
                    // Appends hyphens until the name is unique. For example, if "Park" and "Park-"
                    // both exist, the run becomes "Park--". This also changes run.Trackname
                    // itself.
                    while (tracknames != null && tracknames.Contains(run.Trackname))
                        run.Trackname += "-";
                    track.Name = run.Trackname;
                }
                await amcs.InsertSyncedTableAsync(track);
                // Coordinates are generated after the insert and are saved under track.Id, which
                // is the same key that LoadTrackCoordinates reads on later calls.
                track.GenerateTrackCoordinates();
                await SaveTrackCoordinates(track.Id, track.TrackCoordinates);
            }

            run.TrackId = track.Id;
            run.Trackname = track.Name;

            List<Record> records = null;
            TrackRecord trackrecord = null;

            if (run.AreRecordsReliable  && run.ComputedCoordinates.Count >= 2)
            {
                records = Record.RecordsForRun(run);
                if (records.Count > 0)
                {
                    await amcs.InsertAllSyncedTableAsync(records);
                }

                trackrecord = TrackRecord.RecordForRun(run, track);
                if (trackrecord != null)
                {
                    await amcs.InsertSyncedTableAsync(trackrecord);
                }
            } else
            {
                // Unreliable runs get no records or track record at all and are flagged so that
                // they stay out of records.
                run.ExcludeRecords = true;
            }

            // Duration is the rounded sum of the coordinate deltas, for example 1.4 + 2.3 = 3.7,
            // which gives 4.
            run.Duration = (int)Math.Round(run.ComputedCoordinates.Sum(c => c.Delta));

            if (run.ComputedCoordinates.Any(c => c.HasHRMReading))
            {
                // Averages only the coordinates that have a reading. Math.Round rounds halves to
                // even, so readings of 140 and 151 average to 145.5 and give 146.
                run.AverageHeartrate = (int)Math.Round(run.ComputedCoordinates.Where(c => c.HasHRMReading).Average(c => c.Heartrate));
                run.ComputeMaxHeartRate();
            }

            if (run.ComputedCoordinates.Any(c => c.HasStepReading))
            {
                run.StepCount = run.ComputedCoordinates.Where(c => c.HasStepReading).Sum(c => c.StepDelta);
            }

            // Saves the run only after the track, duration and sensor totals have been assigned.
            await amcs.UpdateSyncedTableAsync(run);

            if (fireAddedRun)
                Globals.addedRun(run, records, trackrecord);
        }

        private static async Task SaveTrackCoordinates(string trackId, List<TrackCoordinate> coordinates)
        {
            var serialized = JsonConvert.SerializeObject(coordinates);
            var fileStore = Mvx.Resolve<IMvxFileStore>();
            var asyncFileStore = Mvx.Resolve<IMvxFileStoreAsync>();
            fileStore.EnsureFolderExists("TrackCoords");
            var filePath = fileStore.PathCombine("TrackCoords", trackId);
            await asyncFileStore.WriteFileAsync(filePath, serialized);
        }

        private static async Task<List<TrackCoordinate>> LoadTrackCoordinates(string trackId)
        {
            var fileStore = Mvx.Resolve<IMvxFileStore>();
            var asyncFileStore = Mvx.Resolve<IMvxFileStoreAsync>();
            fileStore.EnsureFolderExists("TrackCoords");
            var filePath = fileStore.PathCombine("TrackCoords", trackId);
            // A missing file yields null rather than an empty list.
            if (!(fileStore.Exists(filePath))) return null;
            var serialized = await asyncFileStore.TryReadTextFileAsync(filePath);
            return JsonConvert.DeserializeObject<List<TrackCoordinate>>(serialized.Result);
        }

    }
}
