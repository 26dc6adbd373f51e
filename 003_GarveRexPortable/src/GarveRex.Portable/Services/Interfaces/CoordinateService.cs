/*
 * Saves lists of coordinates as JSON files in local folders, loads them back, and fills in
 * altitudes for a run. ProcessAltitudesForRun takes samples from the run's computed coordinates at
 * a spacing that depends on the run's length. It requests elevations for those samples from the
 * Azure service and writes them back. It then interpolates altitudes for the coordinates in
 * between. Finally it saves the whole list under the run id in "TRRuns", queues the id in the
 * reupload settings, and updates the synced table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Plugins.File;
using Newtonsoft.Json;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.Services.Interfaces
{
    public class CoordinateService : ICoordinateService
    {
        private readonly IAzureMobileClientService _azureService;
        private readonly IMvxFileStore _fileStore;
        private readonly IMvxFileStoreAsync _fileStoreAsync;

        public CoordinateService(IAzureMobileClientService azureService, IMvxFileStore fileStore, IMvxFileStoreAsync fileStoreAsync)
        {
            _azureService = azureService;
            _fileStore = fileStore;
            _fileStoreAsync = fileStoreAsync;
        }
        
        public async Task SaveCoordinates<T>(string fileName, string folderName, List<T> coordinates)
        {
            // Accepting a List<Coordinate> or List<TrackCoordinate> as parameter
            if (!(coordinates is List<Coordinate>) && !(coordinates is List<TrackCoordinate>))
            {
                throw new ArgumentException("Coordinates must be of type List<Coordinate> or List<TrackCoordinate>");
            }

            var serializedCoordinates = JsonConvert.SerializeObject(coordinates);

            // The folder has to exist before the write, so it is created here if needed.
            _fileStore.EnsureFolderExists(folderName);

            var filePath = _fileStore.PathCombine(folderName, fileName);

            await _fileStoreAsync.WriteFileAsync(filePath, serializedCoordinates);
        }

        public async Task<List<T>> LoadCoordinates<T>(string fileName, string folderName)
        {
            _fileStore.EnsureFolderExists(folderName);

            var filePath = _fileStore.PathCombine(folderName, fileName);

            // A missing file gives null, not an empty list, so callers must check for null.
            if (!_fileStore.Exists(filePath))
            {
                return null;
            }

            var result = await _fileStoreAsync.TryReadTextFileAsync(filePath);

            return JsonConvert.DeserializeObject<List<T>>(result.Result);
        }

        /// <summary>
        /// Returns false, with nothing saved, if the elevation service gives back no data.
        /// </summary>
        public async Task<bool> ProcessAltitudesForRun(Run run)
        {
            bool isSuccessful = false;

            var coordinatesForElevation = new List<Coordinate>();

            var coordinates = run.ComputedCoordinates;
            var pointSpacing = ElevationDataPointSpacing(run);
            double actDist = 0.0;

            for (int i = 0; i < coordinates.Count; i++)
            {
                var coordinate = coordinates[i];
                actDist += coordinate.DistanceDelta;

                // The distance is accumulated from the DistanceDelta values. Once it passes the
                // spacing, this coordinate is taken as a sample and only the remainder is carried
                // forward.
                if (actDist > pointSpacing)
                {
                    // The division is integer division. For example, with spacing 50 and actDist
                    // 123.4, this gives 123/50 = 2, so 100 is subtracted and 23.4 is kept.
                    actDist -= pointSpacing*((int) actDist/pointSpacing);
                    coordinatesForElevation.Add(coordinate);
                }
            }

            // The first and last coordinates are added if they are not already samples, so the
            // sampled points cover the whole run.
            if (coordinates.Count > 0 && coordinatesForElevation.All(t => t != coordinates[0]))
            {
                coordinatesForElevation.Add(coordinates[0]);
            }
            var lastIndex = coordinates.Count - 1;
            if (coordinates.Count > 0 && coordinatesForElevation.All(t => t != coordinates[lastIndex]))
            {
                coordinatesForElevation.Add(coordinates[lastIndex]);
            }

            // The first coordinate was appended at the end of the list, so sorting by Order puts
            // the samples back into route sequence before the request.
            coordinatesForElevation =
                coordinatesForElevation.OrderBy(c => c.Order).ToList();

            var latLongPoints =
                coordinatesForElevation
                    .Select(c => new LatitudeLongitude(c.Latitude, c.Longitude))
                    .ToList();

            var elevationDataResponse = await _azureService.GetElevationDataAsync(latLongPoints);

            if (elevationDataResponse == null || elevationDataResponse.elevations.Count < 1)
            {
                return isSuccessful;
            }

            var elevationIndex = 0;
            int indexLastProcessedCoordinate = -1;
            for (; elevationIndex < coordinatesForElevation.Count; elevationIndex++)
            {
                // Elevations are matched to samples by position, so the response has to list them
                // in the same order as latLongPoints.
                coordinatesForElevation[elevationIndex].Altitude = elevationDataResponse.elevations[elevationIndex];
                var idx = coordinates.IndexOf(coordinatesForElevation[elevationIndex]);
                // This step moves past the previous sample, which already has its altitude. The
                // inner loop then interpolates every coordinate up to, but not including, this
                // sample, between the previous sample and this one.
                indexLastProcessedCoordinate++;

                for (; indexLastProcessedCoordinate < idx; indexLastProcessedCoordinate++)
                {
                    InterpolateElevation(coordinatesForElevation[elevationIndex - 1], coordinatesForElevation[elevationIndex], coordinates[indexLastProcessedCoordinate]);
                }
            }

            await SaveCoordinates(run.Id, "TRRuns", coordinates);
            // If there is no reupload list yet, a new one is started.
            var runIdsForReupload = Globals.Settings.RunIdsForReupload ?? new List<string>();
            runIdsForReupload.Add(run.Id);
            Globals.Settings.RunIdsForReupload = runIdsForReupload;

            await _azureService.UpdateSyncedTableAsync(run);

            isSuccessful = true;

            return isSuccessful;
        }

        /// <summary>
        /// Sets c3's altitude to the height, at c3's horizontal offset from c1, of a plane that
        /// contains the c1–c2 segment and the horizontal normal of that segment. The value of vec1
        /// ^ vec2 is used as the normal of that plane.
        /// </summary>
        private static void InterpolateElevation(Coordinate c1, Coordinate c2, Coordinate c3)
        {
            var vecRunSection = new Vector(Coordinate.PointFromCoordinateAndReference(c1, c2));
            var x1 = vecRunSection.X;
            var y1 = vecRunSection.Y;
            var z1 = c2.Altitude - c1.Altitude;
            var vec1 = new Vector3d(x1, y1, z1.Value);
            var vec2 = new Vector3d(vecRunSection.Normal().X, vecRunSection.Normal().Y, 0);
            var normal = vec1 ^ vec2;
            var vecPoint = new Vector(Coordinate.PointFromCoordinateAndReference(c1, c3));

            // Solving normal·(p − c1) = 0 for z gives the height of the plane at c3. When normal.Z
            // is zero, that solution cannot be used, and the average of c1 and c2 is used instead.
            if (normal.Z != 0)
            {
                c3.Altitude = c1.Altitude.Value - (normal.X * vecPoint.X + normal.Y * vecPoint.Y)/normal.Z;
                return;
            }
            c3.Altitude = (c1.Altitude + c2.Altitude)/2;
        }

        /// <summary>
        /// Lengths below 2500 use a spacing of 50. Lengths from 2500 to 4999 use Length/50, for
        /// example 3000 gives 60. Longer runs use 100.
        /// </summary>
        private int ElevationDataPointSpacing(Run run)
        {
            if (run.Length < 2500)
            {
                return 50;
            }
            if (run.Length < 5000)
            {
                return ((int)run.Length / 50);
            }
            return 100;
        }
    } 
}
