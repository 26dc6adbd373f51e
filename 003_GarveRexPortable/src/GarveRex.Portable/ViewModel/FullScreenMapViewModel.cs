/*
 * Loads one stored run by id and turns its track into map layers for a full-screen map. Init keeps
 * the id and starts SetupMap, whose progress and result the view watches through MapDataReady.
 * SetupMap awaits LoadRun, which fetches the run and attaches its coordinates, and only then calls
 * FindMapData, which reads _run and publishes polylines and pins in MapData. An exception thrown
 * while loading or building is logged, the view model closes itself, and MapDataReady ends with
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Plugins.File;
using Nito.AsyncEx;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
    [Preserve (AllMembers = true)]
	public class FullScreenMapViewModel : MvvmCross.Core.ViewModels.MvxViewModel
	{
        IAzureMobileClientService _azureService;
        IMvxFileStore _fileStore;
        IMvxFileStoreAsync _fileStoreAsync;
        IPopupService _popupService;
        ICoordinateService _coordinateService;
        IAnalyticsLogger _analyticsLogger;
        string _runIdToLoad;

        Run _run;
        Dictionary<string, object> _mapData = new Dictionary<string, object>();
        INotifyTaskCompletion<bool> _mapDataReady;

        public FullScreenMapViewModel (IAzureMobileClientService azureService, IMvxFileStore fileStore, IMvxFileStoreAsync fileStoreAsync, IPopupService popupService, ICoordinateService coordinateService, IAnalyticsLogger analyticsLogger)
		{
            _azureService = azureService;
            _fileStore = fileStore;
            _fileStoreAsync = fileStoreAsync;
            _popupService = popupService;
            _coordinateService = coordinateService;
            _analyticsLogger = analyticsLogger;

            // Logged once per created instance, even if Init later finds no id.
            _analyticsLogger.LogEvent("Diary_Full_Screen_Map_Opened");
        }

        public void Init (string id)
        {
            // With a null or empty id nothing is loaded: MapDataReady stays null and MapData stays
            // empty.
            if (String.IsNullOrEmpty (id))
            {
                return;
            }

            _runIdToLoad = id;
            // The task starts right away; the wrapper lets the view bind to its completion and its
            // bool result.
            MapDataReady = NotifyTaskCompletion.Create(SetupMap);
        }

        /// <summary>
        /// Raises change notification only when the whole dictionary is replaced, not when its
        /// lists are changed in place.
        /// </summary>
        public Dictionary<string, object> MapData
        {
            get
            {
                return _mapData;
            }
            set
            {
                _mapData = value;
                RaisePropertyChanged(() => MapData);
            }
        }

        public INotifyTaskCompletion<bool> MapDataReady
        {
            get
            {
                return _mapDataReady;
            }

            set
            {
                // Reassigning the same wrapper raises no notification.
                if (_mapDataReady == value)
                    return;

                _mapDataReady = value;

                RaisePropertyChanged(() => MapDataReady);
            }
        }

        async Task<bool> SetupMap()
        {
            try
            {
                await LoadRun ();
                FindMapData ();
                return true;
            }
            catch (Exception ex)
            {
                // Loading and building errors end up here, so the view closes instead of showing a
                // partial map.
                Globals.FireLogExceptionEvent (ex);
                Close (this);
            }

            return false;
        }

        async Task LoadRun ()
        {
            var run = await _azureService.GetSyncedSingleItemtAsync<Run>(_runIdToLoad);
            if (run == null)
            {
                // A missing run becomes an exception so SetupMap's catch handles it like any other
                // load failure.
                throw new ArgumentException ("Run with this ID does not exist.");
            }

            // _run is assigned only after its coordinates load, so FindMapData never sees a run
            // without them.
            run.Coordinates = await _coordinateService.LoadCoordinates<Coordinate>(_runIdToLoad, "TRRuns");
            _run = run;
        }

        public void FindMapData ()
        {
            var coordinateCollections = new List<Tuple<List<Position>, HeartRateZone?>> ();
            var pausedCoordinateCollections = new List<List<Position>> ();
            var pushPinCollection = new List<RunPushpin> ();
            var pushPinStartStopCollection = new List<RunPushpin> ();
            var pushPinStartStopAndMileMakerCollection = new List<RunPushpin> ();

            var coordinates = _run.ComputedCoordinates;

            // distancecounter is the next whole unit to mark; conv is the metres per unit, 1000
            // for UnitSetting 0 (km), otherwise 1609.344 (mile).
            var distancecounter = 1;
            var conv = Globals.Settings.UnitSetting == 0 ? 1000d : 1609.344;
            var unitConverted = Globals.Settings.UnitSetting == 0 ? Resources.AppResources.UnitKmShortText : Resources.AppResources.UnitMiText;

            var heartRate = new HeartRate (Globals.Settings.MaxHeartRateSetting, Globals.Settings.RestingHeartRateSetting);

            var segments = Run.RunSegments (coordinates);
            for (var j = 0; j < segments.Count; j++)
            {
                var coordinateCollection = segments[j];

                // With three segments the labels run Start, Paused, Resumed, Paused, Resumed, End.
                var startPushpin = new RunPushpin {
                    Coordinate = new Position (coordinateCollection.First ().Latitude, coordinateCollection.First ().Longitude),
                    Label = j == 0 ? "Start" : "Resumed"
                };

                var endPushpin = new RunPushpin {
                    Coordinate = new Position (coordinateCollection.Last ().Latitude, coordinateCollection.Last ().Longitude),
                    Label = j + 1 == segments.Count ? "End" : "Paused"
                };

                // Every end pin goes into the full collection, but only the first segment's start
                // pin is added anywhere.
                pushPinCollection.Add (endPushpin);

                if (j == 0)
                {
                    pushPinCollection.Add (startPushpin);
                    pushPinStartStopCollection.Add (startPushpin);
                    pushPinStartStopAndMileMakerCollection.Add (startPushpin);
                }

                // The start/stop collections hold just the overall start and the final end.
                if (j + 1 == segments.Count)
                {
                    pushPinStartStopCollection.Add (endPushpin);
                    pushPinStartStopAndMileMakerCollection.Add (endPushpin);
                }

                HeartRateZone? startingHearRateZone = null;
                // firstPoint forces a new polyline at the start of each segment, so no coloured
                // line crosses a pause.
                var firstPoint = true;

                foreach (var coordinate in coordinateCollection)
                {
                    // A heart rate of zero or less gives a null zone, which groups readings
                    // without heart rate data.
                    var currentHeartRateZone = (coordinate.Heartrate > 0) ? heartRate.Zone (coordinate.Heartrate) : (HeartRateZone?)null;
                    if (currentHeartRateZone != startingHearRateZone || firstPoint)
                    {
                        // On a zone change the current point also ends the previous polyline, so
                        // adjacent colours meet: zones A, A, B give A = p1, p2, p3 and B starting
                        // at p3.
                        if (!firstPoint && coordinateCollections.Count > 0)
                        {
                            coordinateCollections.Last ().Item1.Add (new Position (coordinate.Latitude, coordinate.Longitude));
                        }

                        coordinateCollections.Add (Tuple.Create (new List<Position> (), currentHeartRateZone));
                        startingHearRateZone = currentHeartRateZone;
                    }

                    coordinateCollections.Last ().Item1.Add (new Position (coordinate.Latitude, coordinate.Longitude));

                    // In km the first point with TotalDistance above 1000, say 1003, gets a "1 km"
                    // pin and the threshold moves to 2000. One pin at most per point, and the
                    // counter carries across segments.
                    if (coordinate.TotalDistance > distancecounter * conv)
                    {
                        var distPin = new RunPushpin {
                            Coordinate = new Position (coordinate.Latitude, coordinate.Longitude),
                            Label = String.Format("{0:d} {1}", distancecounter, unitConverted)
                        };
                        pushPinCollection.Add (distPin);
                        pushPinStartStopAndMileMakerCollection.Add (distPin);
                        distancecounter++;
                    }

                    firstPoint = false;
                }

                // Each gap between segments gets a two-point line from its end to the next start,
                // one fewer than the segments.
                if (j + 1 < segments.Count)
                {
                    pausedCoordinateCollections.Add (new List<Position> () {
                        new Position (coordinateCollection.Last ().Latitude, coordinateCollection.Last ().Longitude),
                        new Position (segments [j + 1].First ().Latitude, segments [j + 1].First ().Longitude)
                    });
                }
            }

            // The view looks these layers up by these exact keys.
            MapData = new Dictionary<string, object> {
                { "CoordinateCollections", coordinateCollections },
                { "PausedCoordinateCollections", pausedCoordinateCollections },
                { "PushPinCollection", pushPinCollection },
                { "PushPinStartStopCollection", pushPinStartStopCollection },
                { "PushPinStartStopAndMileMakerCollection", pushPinStartStopAndMileMakerCollection }
            };
        }

        public void GoBack ()
        {
            Close (this);
        }
    }
}
