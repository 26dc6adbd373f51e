/*
 * Loads one run by id and turns it into bindable state for a run detail screen: summary numbers,
 * map overlays, pace, heart-rate and elevation chart axes, split tables, fastest distances with
 * record flags, interval scores, weather text and share text. Init stores the id, and LoadData
 * then calls loadRun to fetch and enrich the run and setupDiary to run the find* builders.
 * setupDiary sets LoadingCompleted last, and several visibility getters stay false until then.
 * Commands write user edits back through the Azure service: notes, track name, gear links, record
 * exclusion and deletion.
 */
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using Nito.AsyncEx;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Resources;
using GarveRex.Portable.Services;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
    using Converter = GarveRex.Portable.Model.Converter;
    /// <summary>
    /// Visibility flags here come in two layers. A private "show" field is set by a find* builder
    /// without notification, and the public getter ANDs it with LoadingCompleted or
    /// DisplayDetailedInformation. The builders can therefore fill data at any point during
    /// setupDiary, and the view sees the sections only when setupDiary raises the combined
    /// properties at its end.
    /// </summary>
    public class RunDetailViewModel : MvxViewModel
    {
        /// <summary>
        /// Raised only by ShowEditTrackNameDialogCommand. The view opens the actual dialog, and the
        /// edited name comes back through Trackname and SaveIfUniqueTrackname.
        /// </summary>
        public event EventHandler ShowEditTrackNameDialogCommandExecutedEvent;
        /// <summary>
        /// Raised only by ShowAddNotesDialogCommand. The view opens the dialog and later feeds
        /// RunNotesForEditing and calls SaveNotes.
        /// </summary>
        public event EventHandler ShowAddNotesDialogCommandExecutedEvent;
        /// <summary>
        /// Raised at the end of findMapData, after MapData has been replaced, so a handler can read
        /// the new overlay collections.
        /// </summary>
        public event EventHandler MapDataGeneratedEvent;
        /// <summary>
        /// Raised once at the end of setupDiary with null event args, after LoadingCompleted is
        /// true and all section properties have been re-raised.
        /// </summary>
        public event EventHandler RunDataGeneratedEvent;

        /// <summary>
        /// Backing field for Run. Many helpers read _run directly and bypass the property, so they
        /// all depend on loadRun having assigned it.
        /// </summary>
        private GarveRex.Portable.Model.Run _run;

        private List<IndexBasedSplit> _speedPlotData;
        /// <summary>
        /// Placeholder pace-axis values used until findPlotData replaces them with values computed
        /// from the run's splits.
        /// </summary>
        private double _speedPlotVerticalMin = 0.24;
        private double _speedPlotVerticalMax = 0.42;
        private int _speedPlotHorizontalLabelInterval = 1;
        private double _speedPlotVerticalMajorStep = 0.03;
        private double _speedPlotHorizontalMajorStep = 1000;

        /// <summary>
        /// Height for a scroll viewer in a popup, exposed through ScrollviewerPopupHeight. It is
        /// not set anywhere in this class, so the view supplies it.
        /// </summary>
        private int _scrollviewerPopupHeight;

        /// <summary>
        /// Placeholder elevation-axis values used until findElevationPlotData computes axis bounds,
        /// step and tick count from the elevation splits.
        /// </summary>
        private int _elevationPlotVerticalTickCount = 7;
        private double _elevationPlotVerticalMajorStep = 0.03;
        private double _elevationPlotVerticalMax = 100;

        private List<ElevationSplit> _elevationPlotData;
        private double _elevationPlotVerticalMin = 0;

        /// <summary>
        /// Default heart-rate axis of 50 to 200 in steps of 5. It stays in use, hidden, whenever
        /// findHeartRatePlotData finds no step that fits.
        /// </summary>
        private double _heartratePlotVerticalMin = 50;
        private double _heartratePlotVerticalMax = 200;
        private int _heartratePlotVerticalMajorStep = 5;

        /// <summary>
        /// Set to true only by findHeartRatePlotData, after it has chosen a heart-rate step size.
        /// </summary>
        private bool _heartratePlotVisible = false;

        /// <summary>
        /// Cache of all tracks, filled on the first call to Tracks(). This class assigns it in no
        /// other place, so tracks inserted later in the same session are not added to it.
        /// </summary>
        private List<GarveRex.Portable.Model.Track> _tracks;

        /// <summary>
        /// Starts as an empty list rather than null, so bindings see no rows before findSplits
        /// runs.
        /// </summary>
        private List<SplitsPivotListItem> _splits = new List<SplitsPivotListItem>();
        /// <summary>
        /// Starts empty, so GearNames and ShowChooseGearDialogCommand see "no gear" until
        /// setupDiary assigns the real list through the GearItems setter.
        /// </summary>
        private List<GearForViewModel> _gearItems = new List<GearForViewModel>();
        private bool _noGearAvailable;
        private double _runLength;
        private double _runDuration;
        private double _runPace;
        private double _runSpeed;
        private DateTime _runStart;
        private bool _detailedInformationAvailable;

        private bool _showMap;
        private string _trackName;
        /// <summary>
        /// Filled by findMapData under five string keys, each holding one overlay collection for
        /// the map view.
        /// </summary>
        private Dictionary<string, object> _mapData = new Dictionary<string, object>();
        private double _netelevationgain;
        private double _cumulativeelevationgain;
        private List<RecordSplitDecorator> _fastest_distances = new List<RecordSplitDecorator>();
        /// <summary>
        /// A list of lists. findIntervalAnalysis always wraps its single list of intervals as the
        /// one inner element.
        /// </summary>
        private List<List<IntervalRelativeSplitDecorator>> _interval_analysis = new List<List<IntervalRelativeSplitDecorator>>();
        /// <summary>
        /// Keyed by fastest-distance length. Each value holds the computed coordinates that lie
        /// within that fastest stretch, for highlighting on the map.
        /// </summary>
        private Dictionary<int, List<Coordinate>> _fastestdistancesmapdata = new Dictionary<int, List<Coordinate>>();
        private bool _isRunDataUnreliable;

        private IAzureMobileClientService _azureService;
        private IMvxFileStore _fileStore;
        private IMvxFileStoreAsync _fileStoreAsync;
        private IPopupService _popupService;
        private ICoordinateService _coordinateService;
        private IAnalyticsLogger _analyticsLogger;

        /// <summary>
        /// Set to false in the constructor and to true near the end of setupDiary. It gates the
        /// visibility getters and makes later setupDiary calls refresh only the map.
        /// </summary>
        public bool LoadingCompleted { get; set; }
        /// <summary>
        /// Observable wrapper around FetchAndSaveWeather. It is assigned only when setupDiary
        /// decides to fetch weather, so it is null otherwise.
        /// </summary>
        public INotifyTaskCompletion WeatherFetcher { get; set; }

        /// <summary>
        /// Elevation populator started by PopulateElevation. Its progress reaches this class
        /// through the StartedEvent and FinishedEvent handlers wired in the constructor.
        /// </summary>
        private PopulateElevationData _elevationfetcher;

        private bool _elevationPlotVisibility;
        private bool _fetchElevationProgressVisibility;
        private string _fetchingElevationLabel;
        private bool _fetchingElevationRetryButtonVisible;
        /// <summary>
        /// Starts true so the elevation fetch shows as active before any result arrives. The
        /// failure handler turns it off.
        /// </summary>
        private bool _fetchingElevationActive = true;
        /// <summary>
        /// Backing flags for the section visibility getters. find* methods set them directly
        /// without notification, and setupDiary raises the combined properties once
        /// LoadingCompleted is true.
        /// </summary>
        private bool _showRecords;
        private bool _showPaceGraph;
        private bool _showSplits;
        private bool _showIntervalAnalysis;

        /// <summary>
        /// Best time per record distance across other runs whose records are not excluded.
        /// findFastestDistances uses it to decide whether this run set a new record.
        /// </summary>
        private Dictionary<int, double> _recordData;

        /// <summary>
        /// This run's own track record row, or null. findFastestDistances appends it to
        /// FastestDistances as a lap entry.
        /// </summary>
        public TrackRecord TrackRecord { get; set; }

        /// <summary>
        /// Fastest time on the same track and orientation among other runs whose records are not
        /// excluded. An empty match leaves it at 0.0, which findFastestDistances treats as "no
        /// competitor".
        /// </summary>
        private double _trackRecordData;
        /// <summary>
        /// The plain auto-properties that follow raise no change notification by themselves.
        /// loadRun and setupDiary raise the ones that matter by name after setting them.
        /// </summary>
        public bool IsPacer { get; set; }
        public bool ShowFailedPacerDiaryText { get; set; }
        public bool ShowTooShortPacerDiaryText { get; set; }
        public bool ShowSuccessfulPacerDiaryText { get; set; }
        public double PacerDistance { get; set; }
        public double PacerTime { get; set; }
        public double ActualPacerPace { get; set; }
        public double ActualPacerTime { get; set; }
        public bool ShowStandardDiaryText { get; set; }
        public bool ShowIntervalDiaryText { get; set; }
        public double IntervalScore { get; set; }
        public string IntervalName { get; set; }
        private bool _showHeartRateInformation;

        /// <summary>
        /// Set by loadRun only when both a maximum and a positive average heart rate exist.
        /// </summary>
        public bool ShowHeartRateInformation
        {
            get { return _showHeartRateInformation; }
            set
            {
                _showHeartRateInformation = value;
                RaisePropertyChanged(() => ShowHeartRateInformation);
            }
        }

        /// <summary>
        /// Filled from the run in loadRun inside the heart-rate branch. They keep their defaults
        /// when the run has no heart-rate data.
        /// </summary>
        public int MaxHeartRate { get; set; }
        public int AverageHeartRate { get; set; }
        public double DistanceIntoRunWhenMaxHROccured { get; set; }

        /// <summary>
        /// StrideRate holds steps per minute, derived in loadRun from StepCount and Duration.
        /// </summary>
        public bool ShowStrideRateInformation { get; set; }
        public double StrideRate { get; set; }

        /// <summary>
        /// The getter ANDs the flag with LoadingCompleted. Setting it to true during loading
        /// therefore still reads false until setupDiary completes and raises it again.
        /// </summary>
        public bool RecordVisibility
        {
            get { return _showRecords && LoadingCompleted; }
            set
            {
                _showRecords = value;
                RaisePropertyChanged(() => RecordVisibility);
            }
        }

        public bool PaceGraphVisibility
        {
            get { return _showPaceGraph && LoadingCompleted; }
            set
            {
                _showPaceGraph = value;
                RaisePropertyChanged(() => PaceGraphVisibility);
            }
        }

        public bool SplitsTableVisibility
        {
            get { return _showSplits && LoadingCompleted; }
            set
            {
                _showSplits = value;
                RaisePropertyChanged(() => SplitsTableVisibility);
            }
        }

        public bool IntervalTrainerAnalysisVisibility
        {
            get { return _showIntervalAnalysis && LoadingCompleted; }
            set
            {
                _showIntervalAnalysis = value;
                RaisePropertyChanged(() => IntervalTrainerAnalysisVisibility);
            }
        }

        public bool NoGearAvailable
        {
            get { return _noGearAvailable; }
            set
            {
                _noGearAvailable = value;
                RaisePropertyChanged(() => NoGearAvailable);
            }
        }

        /// <summary>
        /// The setter reads value.Count, so a non-null list is required. It derives NoGearAvailable
        /// from the count and raises GearNames, because the sentence depends on which items are
        /// selected.
        /// </summary>
        public List<GearForViewModel> GearItems
        {
            get { return _gearItems; }
            set
            {
                _gearItems = value;
                NoGearAvailable = value.Count == 0;
                RaisePropertyChanged(() => GearItems);
                RaisePropertyChanged(() => NoGearAvailable);
                RaisePropertyChanged(() => GearNames);
            }
        }

        /// <summary>
        /// Builds a fresh helper on every read from the selected gear names, in list order. One
        /// name gives "A". Two give "A and B". Three give "A, B, and C". No selection returns an
        /// empty helper.
        /// </summary>
        public GearNamesHelper GearNames
        {
            get
            {
                var gearnames = new GearNamesHelper();

                if (GearItems == null) return gearnames;

                if (GearItems.Where(g => g.IsSelected).Count() <= 0) return gearnames;

                var gearnameslist =
                    GearItems.Where(g => g.IsSelected).Select(g => g.Gear.Name).ToList();

                switch (gearnameslist.Count)
                {
                    case 1:
                        gearnames.GearNames = gearnameslist.First();
                        gearnames.ItemCount = 1;
                        break;
                    case 2:
                        // The "and" index is saved before the second name is appended, so it marks
                        // the position right after "and".
                        gearnames.GearNames = string.Format("{0} and", gearnameslist.First());
                        gearnames.SaveAndIndex();
                        gearnames.GearNames += string.Format(" {0}", gearnameslist.Last());
                        gearnames.ItemCount = 2;
                        break;
                    default:
                        // Every name except the last is followed by ", ", with the comma index
                        // saved after each. Names A, B, C become "A, B, " and then "A, B, and C".
                        for (var index = 0; index < gearnameslist.Count - 1; index++)
                        {
                            gearnames.GearNames += string.Format("{0}, ", gearnameslist[index]);
                            gearnames.SaveCommaIndex();
                        }
                        gearnames.GearNames += "and";
                        gearnames.SaveAndIndex();
                        gearnames.GearNames += string.Format(" {0}", gearnameslist.Last());
                        gearnames.ItemCount = gearnameslist.Count;
                        break;
                }

                return gearnames;
            }
        }

        /// <summary>
        /// Stays false unless detailed information is available and loading is complete, whatever
        /// findElevationPlotData sets.
        /// </summary>
        public bool ElevationPlotVisibility
        {
            get { return _elevationPlotVisibility && DisplayDetailedInformation; }
            set
            {
                _elevationPlotVisibility = value;
                RaisePropertyChanged(() => ElevationPlotVisibility);
            }
        }

        /// <summary>
        /// Gated the same way as ElevationPlotVisibility. The elevation fetcher handlers set the
        /// underlying flag.
        /// </summary>
        public bool FetchElevationProgressVisibility
        {
            get { return _fetchElevationProgressVisibility && DisplayDetailedInformation; }
            set
            {
                _fetchElevationProgressVisibility = value;
                RaisePropertyChanged(() => FetchElevationProgressVisibility);
            }
        }

        public string FetchingElevationLabel
        {
            get { return _fetchingElevationLabel; }
            set
            {
                _fetchingElevationLabel = value;
                RaisePropertyChanged(() => FetchingElevationLabel);
            }
        }

        public bool FetchingElevationRetryButtonVisible
        {
            get { return _fetchingElevationRetryButtonVisible; }
            set
            {
                _fetchingElevationRetryButtonVisible = value;
                RaisePropertyChanged(() => FetchingElevationRetryButtonVisible);
            }
        }

        public bool FetchingElevationActive
        {
            get { return _fetchingElevationActive; }
            set
            {
                _fetchingElevationActive = value;
                RaisePropertyChanged(() => FetchingElevationActive);
            }
        }

        /// <summary>
        /// Copied from the run in loadRun. findPlotData and findElevationPlotData read the field
        /// _runLength, so loadRun must set it before they run.
        /// </summary>
        public double RunLength
        {
            get { return _runLength; }
            set
            {
                _runLength = value;
                RaisePropertyChanged(() => RunLength);
            }
        }

        public double RunDuration
        {
            get { return _runDuration; }
            set
            {
                _runDuration = value;
                RaisePropertyChanged(() => RunDuration);
            }
        }

        /// <summary>
        /// Returns an empty string until a temperature exists, and it reads Run without a null
        /// check, so Run must already be loaded. The wind phrase is added only at a wind speed of 5
        /// or more.
        /// </summary>
        public string WeatherDescription
        {
            get
            {
                if (Run.Temperature == null) return String.Empty;

                var timeOfDay = Run.Start.TimeOfDayDescriptive();

                if (Run.Windspeed >= 5)
                    return String.Format("{0} {1} {2}.", Run.WeatherCondition.Description(), timeOfDay,
                        Run.WindDirection.WindDescription(Run.Windspeed));

                return String.Format("{0} {1}.", Run.WeatherCondition.Description(), timeOfDay);
            }
        }

        /// <summary>
        /// The temperature is held in Celsius and converted with F = C × 1.8 + 32 for non-metric
        /// settings. For example, 20 becomes 68 Fahrenheit. The Celsius branch prints the stored
        /// value unrounded.
        /// </summary>
        public string TemperatureDescription
        {
            get
            {
                if (Run.Temperature == null) return String.Empty;

                if (Globals.Settings.UnitSetting != (int)UnitSetting.Metric)
                    return String.Format("{0}° Fahrenheit", Math.Round(Run.Temperature.Value*1.8 + 32));

                return String.Format("{0}° Celsius", Run.Temperature);
            }
        }

        /// <summary>
        /// Uses the night icon variant when the descriptive time of day of the run start is "night"
        /// or "evening".
        /// </summary>
        public string WeatherConditionIcon
        {
            get
            {
                if (Run.Temperature == null) return String.Empty;

                var isNight = Run.Start.TimeOfDayDescriptive() == "night" ||
                              Run.Start.TimeOfDayDescriptive() == "evening";

                return Run.WeatherCondition.IconName(isNight);
            }
        }

        public bool ShowWeatherDescription
        {
            // The null-conditional makes this return false before Run is assigned, unlike the
            // other weather getters.
            get { return Run?.Temperature != null; }
        }

        public double RunNetElevationGain
        {
            get { return _netelevationgain; }
            set
            {
                _netelevationgain = value;
                RaisePropertyChanged(() => RunNetElevationGain);
            }
        }

        public double RunCumulativeElevationGain
        {
            get { return _cumulativeelevationgain; }
            set
            {
                _cumulativeelevationgain = value;
                RaisePropertyChanged(() => RunCumulativeElevationGain);
            }
        }

        public double RunPace
        {
            get { return _runPace; }
            set
            {
                _runPace = value;
                RaisePropertyChanged(() => RunPace);
            }
        }

        public double RunSpeed
        {
            get { return _runSpeed; }
            set
            {
                _runSpeed = value;
                RaisePropertyChanged(() => RunSpeed);
            }
        }

        public DateTime RunStart
        {
            get { return _runStart; }
            set
            {
                _runStart = value;
                RaisePropertyChanged(() => RunStart);
            }
        }

        /// <summary>
        /// Reassigning the same instance raises no notification.
        /// </summary>
        public GarveRex.Portable.Model.Run Run
        {
            get { return _run; }
            set
            {
                if (_run == value) return;

                _run = value;
                RaisePropertyChanged(() => Run);
            }
        }

        public string Trackname
        {
            get { return _trackName; }
            set
            {
                _trackName = value;
                RaisePropertyChanged(() => Trackname);
            }
        }

        public bool ShowDetailedInformation
        {
            get { return _detailedInformationAvailable; }
            set
            {
                _detailedInformationAvailable = value;
                RaisePropertyChanged(() => ShowDetailedInformation);
            }
        }

        /// <summary>
        /// Read-only combination with no notification of its own. setupDiary raises it explicitly
        /// once LoadingCompleted turns true.
        /// </summary>
        public bool DisplayDetailedInformation
        {
            get { return _detailedInformationAvailable && LoadingCompleted; }
        }

        /// <summary>
        /// Replaced as a whole by findMapData. Its keys are the overlay names the map view reads.
        /// </summary>
        public Dictionary<string, object> MapData
        {
            get { return _mapData; }
            set
            {
                _mapData = value;
                RaisePropertyChanged(() => MapData);
            }
        }

        /// <summary>
        /// Filled by findFastestDistances from GetFastestDistanceMapData.
        /// </summary>
        public Dictionary<int, List<Coordinate>> FastestDistancesMapData
        {
            get { return _fastestdistancesmapdata; }
            set
            {
                _fastestdistancesmapdata = value;
                RaisePropertyChanged(() => FastestDistancesMapData);
            }
        }

        public bool ShowMap
        {
            get { return _showMap; }
            set
            {
                _showMap = value;
                RaisePropertyChanged(() => ShowMap);
            }
        }

        /// <summary>
        /// The pace-axis properties that follow are written by findPlotData in seconds per length
        /// unit, the same unit as the split paces.
        /// </summary>
        public double SpeedPlotVerticalMaximum
        {
            get { return _speedPlotVerticalMax; }
            set
            {
                _speedPlotVerticalMax = value;
                RaisePropertyChanged(() => SpeedPlotVerticalMaximum);
            }
        }

        public double SpeedPlotVerticalMinimum
        {
            get { return _speedPlotVerticalMin; }
            set
            {
                _speedPlotVerticalMin = value;
                RaisePropertyChanged(() => SpeedPlotVerticalMinimum);
            }
        }

        public double SpeedPlotVerticalMajorStep
        {
            get { return _speedPlotVerticalMajorStep; }
            set
            {
                _speedPlotVerticalMajorStep = value;
                RaisePropertyChanged(() => SpeedPlotVerticalMajorStep);
            }
        }

        /// <summary>
        /// The heart-rate axis properties are written together by findHeartRatePlotData, and only
        /// when it finds a suitable step.
        /// </summary>
        public double HeartratePlotVerticalMaximum
        {
            get { return _heartratePlotVerticalMax; }
            set
            {
                _heartratePlotVerticalMax = value;
                RaisePropertyChanged(() => HeartratePlotVerticalMaximum);
            }
        }

        public double HeartratePlotVerticalMinimum
        {
            get { return _heartratePlotVerticalMin; }
            set
            {
                _heartratePlotVerticalMin = value;
                RaisePropertyChanged(() => HeartratePlotVerticalMinimum);
            }
        }

        public int HeartratePlotVerticalMajorStep
        {
            get { return _heartratePlotVerticalMajorStep; }
            set
            {
                _heartratePlotVerticalMajorStep = value;
                RaisePropertyChanged(() => HeartratePlotVerticalMajorStep);
            }
        }

        public bool HeartratePlotVisible
        {
            get { return _heartratePlotVisible; }
            set
            {
                _heartratePlotVisible = value;
                RaisePropertyChanged(() => HeartratePlotVisible);
            }
        }

        /// <summary>
        /// The elevation-axis properties are written together by findElevationPlotData in the run's
        /// stored elevation units, already divided back from display units.
        /// </summary>
        public double ElevationPlotVerticalMaximum
        {
            get { return _elevationPlotVerticalMax; }
            set
            {
                _elevationPlotVerticalMax = value;
                RaisePropertyChanged(() => ElevationPlotVerticalMaximum);
            }
        }

        public double ElevationPlotVerticalMinimum
        {
            get { return _elevationPlotVerticalMin; }
            set
            {
                _elevationPlotVerticalMin = value;
                RaisePropertyChanged(() => ElevationPlotVerticalMinimum);
            }
        }

        public double ElevationPlotVerticalMajorStep
        {
            get { return _elevationPlotVerticalMajorStep; }
            set
            {
                _elevationPlotVerticalMajorStep = value;
                RaisePropertyChanged(() => ElevationPlotVerticalMajorStep);
            }
        }

        public double SpeedPlotHorizontalMajorStep
        {
            get { return _speedPlotHorizontalMajorStep; }
            set
            {
                _speedPlotHorizontalMajorStep = value;
                RaisePropertyChanged(() => SpeedPlotHorizontalMajorStep);
            }
        }

        /// <summary>
        /// Converts a non-metric weight setting from pounds to kilograms with 0.454 before
        /// rounding. For example, 165 gives 74.91, which rounds to 75. The value reads _run, so the
        /// run must be loaded.
        /// </summary>
        public int Calories
        {
            get
            {
                var settings = Globals.Settings;

                var weight = settings.UnitSetting == (int)UnitSetting.Metric
                    ? (int)Math.Round(settings.WeightSetting)
                    : (int)Math.Round(settings.WeightSetting*0.454);

                return (int)Math.Round(_run.Calories(weight, settings.HeightSetting, settings.AgeSetting,
                    settings.SexSetting == (int)Sex.Male));
            }
        }

        /// <summary>
        /// Set to null by findPlotData when the run yields no splits.
        /// </summary>
        public List<IndexBasedSplit> SpeedPlotData
        {
            get { return _speedPlotData; }
            set
            {
                _speedPlotData = value;
                RaisePropertyChanged(() => SpeedPlotData);
            }
        }

        public List<ElevationSplit> ElevationPlotData
        {
            get { return _elevationPlotData; }
            set
            {
                _elevationPlotData = value;
                RaisePropertyChanged(() => ElevationPlotData);
            }
        }

        private bool _buildElevationChart;

        /// <summary>
        /// Set to true by findElevationPlotData. Equal values are ignored, so the notification
        /// fires only on the first change.
        /// </summary>
        public bool BuildElevationChart
        {
            get { return _buildElevationChart; }
            set
            {
                if (_buildElevationChart == value) return;

                _buildElevationChart = value;
                RaisePropertyChanged(() => BuildElevationChart);
            }
        }

        public List<List<IntervalRelativeSplitDecorator>> IntervalAnalysis
        {
            get { return _interval_analysis; }
            set
            {
                _interval_analysis = value;
                RaisePropertyChanged(() => IntervalAnalysis);
            }
        }

        public int ElevationPlotVerticalTickCount
        {
            get { return _elevationPlotVerticalTickCount; }
            set
            {
                _elevationPlotVerticalTickCount = value;
                RaisePropertyChanged(() => ElevationPlotVerticalTickCount);
            }
        }

        public int SpeedPlotHorizontalLabelInterval
        {
            get { return _speedPlotHorizontalLabelInterval; }
            set
            {
                _speedPlotHorizontalLabelInterval = value;
                RaisePropertyChanged(() => SpeedPlotHorizontalLabelInterval);
            }
        }

        /// <summary>
        /// Queries the synced track table only on the first call and afterwards returns the cached
        /// list.
        /// </summary>
        public async Task<List<GarveRex.Portable.Model.Track>> Tracks()
        {
            if (_tracks == null) _tracks = await _azureService.GetSyncedTableListAsync<GarveRex.Portable.Model.Track>();
            return _tracks;
        }

        /// <summary>
        /// The setter raises ShowUnreliableButton but not IsRunDataUnreliable itself. setupDiary
        /// raises that by name after its other updates.
        /// </summary>
        public bool IsRunDataUnreliable
        {
            get { return _isRunDataUnreliable; }
            set
            {
                _isRunDataUnreliable = value;
                RaisePropertyChanged(() => ShowUnreliableButton);
            }
        }

        public bool ShowUnreliableButton
        {
            // Shown only when detailed information is available and this run has no Record rows of
            // its own.
            get { return ShowDetailedInformation && IsRunDataUnreliable; }
        }

        private bool _areRecordsExcluded;

        public bool AreRecordsExcluded
        {
            get { return _areRecordsExcluded; }
            set
            {
                if (_areRecordsExcluded == value) return;
                _areRecordsExcluded = value;
                RaisePropertyChanged(() => AreRecordsExcluded);
            }
        }

        /// <summary>
        /// Whitespace-only notes read as empty here, while RunNotesForEditing only checks for null
        /// or empty.
        /// </summary>
        public string RunNotes
        {
            get { return _run == null || string.IsNullOrWhiteSpace(_run.Notes) ? "" : _run.Notes; }
        }

        private string _runNotesForEditing;

        /// <summary>
        /// The getter always reflects the saved notes. The setter trims input into a separate
        /// field, which SaveNotes compares with the run's notes. The setter calls Trim on its
        /// value, so it needs a non-null string.
        /// </summary>
        public string RunNotesForEditing
        {
            get { return _run != null && !string.IsNullOrEmpty(_run.Notes) ? _run.Notes : ""; }
            set { _runNotesForEditing = value.Trim(); }
        }

        /// <summary>
        /// Writes the notes and re-raises RunNotes only when the edited text differs from the
        /// stored notes. Identical text causes no server update.
        /// </summary>
        public async Task SaveNotes()
        {
            if (_runNotesForEditing != _run.Notes)
            {
                _run.Notes = _runNotesForEditing;
                await _azureService.UpdateSyncedTableAsync(_run);
                RaisePropertyChanged(() => RunNotes);
            }
        }

        /// <summary>
        /// An unchanged name does nothing. A name already used by any cached track is rejected:
        /// Trackname reverts to the run's name and UniqueTrackNameErrorEvent fires. Otherwise the
        /// name goes through setTrackOrName. The match is exact, case-sensitive string equality.
        /// </summary>
        public async Task SaveIfUniqueTrackname()
        {
            if (_trackName == _run.Trackname) return;

            var runs = await Tracks();

            if (runs.FirstOrDefault(t => t.Name == _trackName) != null)
            {
                Trackname = _run.Trackname;
                FireUniqueTracknameErrorEvent();
                return;
            }

            await setTrackOrName(_run.Track, _trackName);
        }

        public event EventHandler UniqueTrackNameErrorEvent;

        public void FireUniqueTracknameErrorEvent()
        {
            // Raises the event only when a handler is attached.
            if (UniqueTrackNameErrorEvent != null) UniqueTrackNameErrorEvent(this, EventArgs.Empty);
        }

        public int ScrollviewerPopupHeight
        {
            get { return _scrollviewerPopupHeight; }
            set
            {
                _scrollviewerPopupHeight = value;
                RaisePropertyChanged(() => ScrollviewerPopupHeight);
            }
        }

        private List<double> _allowedSplitLengths = new List<double>();


        public List<double> AllowedSplitLengths
        {
            get { return _allowedSplitLengths; }
            set
            {
                _allowedSplitLengths = value;
                RaisePropertyChanged(() => AllowedSplitLengths);
            }
        }

        private List<double> _allowedFastestDistances = new List<double>();


        public List<double> AllowedFastestDistances
        {
            get { return _allowedFastestDistances; }
            set
            {
                _allowedFastestDistances = value;
                RaisePropertyChanged(() => AllowedFastestDistances);
            }
        }

        public List<RecordSplitDecorator> FastestDistances
        {
            get { return _fastest_distances; }
            set
            {
                if (_fastest_distances == value) return;

                _fastest_distances = value;
                RaisePropertyChanged(() => FastestDistances);
            }
        }

        public List<SplitsPivotListItem> Splits
        {
            get { return _splits; }
            set
            {
                _splits = value;
                RaisePropertyChanged(() => Splits);
            }
        }

        /// <summary>
        /// Finds the distance's position in SPLIT_DISTANCES and returns the title at the same
        /// index. IndexOf uses exact double equality, and a distance not in the list throws
        /// ArgumentException.
        /// </summary>
        public static string TitleColumnHeaderForSplitDistance(double distance)
        {
            var splitDistanceIndex = Globals.SPLIT_DISTANCES.IndexOf(distance);
            if (splitDistanceIndex == -1) throw new System.ArgumentException("This distance does not have a name");
            return Globals.SPLIT_DISTANCES_TITLES[splitDistanceIndex];
        }

        /// <summary>
        /// Computes index factor × distance × row and prints it without decimals when it is within
        /// 0.05 of a whole number, otherwise with one decimal. For example, a product of 2.02
        /// prints "2" and 1.5 prints "1.5". An unknown distance throws, as in the title lookup.
        /// </summary>
        public static string IndexColumnValueForSplitDistance(double distance, double row)
        {
            var splitDistanceIndex = Globals.SPLIT_DISTANCES.IndexOf(distance);
            if (splitDistanceIndex == -1) throw new System.ArgumentException("This distance does not have a name");
            var outValue = Globals.SPLIT_DISTANCES_INDEX_FACTOR[splitDistanceIndex] * distance * row;

            return Math.Abs(outValue - Math.Round(outValue)) > 0.05 ? outValue.ToString("0.0") : outValue.ToString("0");
        }

        /// <summary>
        /// Only stores services, logs the opening event and wires the elevation populator's events.
        /// Loading is left to Init and LoadData.
        /// </summary>
        public RunDetailViewModel(IAzureMobileClientService azureService,
            IMvxFileStore fileStore,
            IMvxFileStoreAsync fileStoreAsync,
            IPopupService popupService,
            IAnalyticsLogger analyticsLogger, ICoordinateService coordinateService)
        {
            _azureService = azureService;
            _fileStore = fileStore;
            _fileStoreAsync = fileStoreAsync;
            _popupService = popupService;
            _analyticsLogger = analyticsLogger;
            _coordinateService = coordinateService;
            _analyticsLogger.LogEvent("DiaryOpened");
            LoadingCompleted = false;
            IsRunDataUnreliable = false;

            _elevationfetcher = new PopulateElevationData();
            _elevationfetcher.StartedEvent += elevationfetcher_StartedEvent;
            _elevationfetcher.FinishedEvent += elevationfetcher_FinishedEvent;
        }

        private string _runIdToLoad;

        /// <summary>
        /// Stores the run id for LoadData and loads nothing itself. An empty id returns early,
        /// which makes a later LoadData call throw. The rating reminder is checked only when the
        /// screen is opened from the diary list.
        /// </summary>
        public async void Init(string id, bool openingFromDiaryList)
        {
            if (String.IsNullOrEmpty(id)) return;

            _runIdToLoad = id;

            if (openingFromDiaryList)
                Mvx.Resolve<IRatingService>().CheckRateReminder();
        }

        /// <summary>
        /// The missing-id check sits outside the try and throws to the caller. Any failure inside
        /// loadRun or setupDiary is reported through Globals.FireLogExceptionEvent and swallowed,
        /// so properties set before the failure keep their values.
        /// </summary>
        public async Task LoadData()
        {
            if (String.IsNullOrEmpty(_runIdToLoad))
            {
                throw new ArgumentException("Provided run id is null or empty.", "_runIdToLoad");
            }

            try
            {
                await loadRun(_runIdToLoad);
                await setupDiary();
            }
            catch (Exception ex)
            {
                Globals.FireLogExceptionEvent(ex);
            }

        }

        public void NavigateToMainPage()
        {
            Close(this);
        }

        /// <summary>
        /// With a track, renames the track and then every run whose TrackId matches, updating each
        /// and reporting it through Globals.changedRun. The current Run is renamed in memory, and
        /// its row is saved if it is among those runs. Without a track, only the current run is
        /// renamed and saved.
        /// </summary>
        public async Task setTrackOrName(GarveRex.Portable.Model.Track track, string trackname)
        {
            if (track != null)
            {
                track.Name = trackname;
                await _azureService.UpdateSyncedTableAsync(track);
            }

            var runs = track == null ? null : await _azureService.GetSyncedTableListAsync<GarveRex.Portable.Model.Run>(r => r.TrackId == track.Id);

            if (runs != null)
            {
                Run.Trackname = trackname;
                foreach (var run in runs)
                {
                    run.Trackname = trackname;
                    await _azureService.UpdateSyncedTableAsync(run);
                    Globals.changedRun(run.Id, trackname);
                }
            }
            else
            {
                Run.Trackname = trackname;
                await _azureService.UpdateSyncedTableAsync(Run);
                Globals.changedRun(Run.Id, trackname);
            }
        }

        /// <summary>
        /// Toggles the link row between this run and the gear. An existing Gear2Run row is deleted,
        /// otherwise one is inserted, so the caller must already have flipped the selection state
        /// to match.
        /// </summary>
        public async Task UpdateGearForRun(Gear gear)
        {
            var g2r = (await _azureService.GetSyncedTableListAsync<Gear2Run>(g => g.RunId == Run.Id && g.GearId == gear.Id)).FirstOrDefault();

            if (g2r != null)
            {
                await _azureService.DeleteFromSyncedTable(g2r);
            }
            else
            {
                g2r = new Gear2Run() { RunId = Run.Id, GearId = gear.Id };
                await _azureService.InsertSyncedTableAsync(g2r);
            }
        }

        /// <summary>
        /// Built lazily on first access, like the other commands. It only shows an explanatory
        /// popup and changes no data.
        /// </summary>
        public MvxCommand ShowUnreliableRecordsCommand

        {
            get
            {
                return _showUnreliableRecordsCommand ?? (_showUnreliableRecordsCommand = new MvxCommand(
                    () =>

                        _popupService.ShowPopup("Unreliable GPS", "This run will not count towards your PR statistics because of unreliable location data. Likely, something went wrong with your GPS or you paused for too long while tracking your run.", "DISMISS", null, true))
                        );
            }
        }

        private MvxCommand _showUnreliableRecordsCommand;


        /// <summary>
        /// Does nothing while the run is marked unreliable or not loaded. Otherwise it sets the
        /// exclusion flag in this order: on the bound property, on the run row, on every Record row
        /// of the run, and on its TrackRecord row if one exists. Analytics are logged last.
        /// </summary>
        public MvxCommand<bool> ExcludeOrIncludeRecordsCommand
        {
            get
            {
                return _excludeOrIncludeRecordsCommand ?? (_excludeOrIncludeRecordsCommand = new MvxCommand<bool>(
                    async isExcluded =>
                    {
                        if (IsRunDataUnreliable) return;
                        if (Run == null) return;


                        AreRecordsExcluded = isExcluded;

                        Run.ExcludeRecords = isExcluded;
                        await _azureService.UpdateSyncedTableAsync(Run);

                        var records = await _azureService.GetSyncedTableListAsync<Record>(r => r.RunId == Run.Id);

                        if (records != null && records.Count > 0)
                            foreach (var record in records)
                            {
                                record.IsExcluded = isExcluded;
                                await _azureService.UpdateSyncedTableAsync(record);
                            }
                        var trackrecord = (await _azureService.GetSyncedTableListAsync<TrackRecord>(tr => tr.RunId == Run.Id)).FirstOrDefault();

                        if (trackrecord != null)
                        {
                            trackrecord.IsExcluded = isExcluded;
                            await _azureService.UpdateSyncedTableAsync(trackrecord);
                        }

                        _analyticsLogger.LogEvent(isExcluded ? "Run_Records_Excluded" : "Run_Records_Included");
                    })
                        );
            }
        }

        private MvxCommand<bool> _excludeOrIncludeRecordsCommand;

        public MvxCommand GoToFullScreenCommand
        {
            get
            {
                // Opens the full-screen map for this run's id only when the map is shown.
                // Otherwise execution is a no-op.
                return _goToFullScreenCommand ?? (_goToFullScreenCommand = new MvxCommand(
                    () =>
                    {
                        if (ShowMap)
                            ShowViewModel<FullScreenMapViewModel>(new { id = Run.Id });
                    }
                    ));
            }
        }

        private MvxCommand _goToFullScreenCommand;

        public MvxCommand ExportGpxCommand
        {
            get
            {
                // Checks three conditions in order, each ending with a popup: Facebook login, at
                // least 6 stored coordinates, and a configured email. The export result only
                // chooses the notification text, and the analytics event is logged whether the
                // export succeeded or failed.
                return _exportGpxCommand ?? (_exportGpxCommand = new MvxCommand(
                    async () =>
                    {
                        if (!Mvx.Resolve<ILoginService>().IsFbLoggedIn)
                        {
                            _popupService.ShowPopup("GPX Export", "To use the gpx export feature, you need to be logged in.", "OK");
                            return;
                        }
                        if (Run.Coordinates == null || Run.Coordinates.Count < 6)
                        {
                            _popupService.ShowPopup("GPX Export", "Run does not have enough recorded coordinates to be exported.", "ok");
                            return;
                        }
                        if (string.IsNullOrEmpty(Globals.Settings.EmailGPXSetting))
                        {
                            _popupService.ShowPopup("GPX Export", "You haven't set an email address. Please go to Settings -> Sync and set your email.", "ok");
                            return;
                        }
                        var success = await _azureService.ExportSingleGpxAsync(Run.Id);

                        _analyticsLogger.LogEvent("GPX_Export_Runs", "Runs_Exported", "1");
                        _popupService.ShowSimpleNotification(success ? "GPX export complete." : "GPX export failed.");
                    }, () => { return true; }
                    ));
            }
        }

        private MvxCommand _exportGpxCommand;

        public MvxCommand ShowEditTrackNameDialogCommand
        {
            get
            {
                // Only raises ShowEditTrackNameDialogCommandExecutedEvent. The view shows the
                // dialog.
                return _showEditTrackNameDialogCommand ?? (_showEditTrackNameDialogCommand = new MvxCommand(
                    () =>
                    {
                        if (ShowEditTrackNameDialogCommandExecutedEvent != null)
                            ShowEditTrackNameDialogCommandExecutedEvent(this, new EventArgs());
                    }, () => { return true; })
                        );
            }
        }

        private MvxCommand _showEditTrackNameDialogCommand;

        public MvxCommand ShowAddNotesDialogCommand
        {
            get
            {
                // Only raises ShowAddNotesDialogCommandExecutedEvent for the view to open the
                // notes dialog.
                return _showAddNotesDialogCommand ?? (_showAddNotesDialogCommand = new MvxCommand(
                    () =>
                    {
                        if (ShowAddNotesDialogCommandExecutedEvent != null)
                            ShowAddNotesDialogCommandExecutedEvent(this, new EventArgs());
                    }, () => { return true; })
                        );
            }
        }

        private MvxCommand _showAddNotesDialogCommand;

        public MvxCommand ShowChooseGearDialogCommand
        {
            get
            {
                // With no gear it explains where to add gear. Otherwise it opens the gear
                // selection popup with this view model as context.
                return _showChooseGearDialogCommand ?? (_showChooseGearDialogCommand = new MvxCommand(
                        () =>
                    {
                        if (GearItems == null || GearItems.Count < 1)
                        {
                            _popupService.ShowPopup("select gear used on your run", "You haven’t added any gear yet. Please go to the \"gear\" tab on the main screen to set up your gear.", "OK");
                            return;
                        }
                        _popupService.ShowCustomPopup(CustomPopup.SelectGearPopup, this);

                    }, () => { return true; })
                        );
            }
        }

        private MvxCommand _showChooseGearDialogCommand;

        public MvxCommand<GearForViewModel> SelectOrDeselectGearCommand
        {
            get
            {
                // Flips the selection, then adds or subtracts this run's figures on the in-memory
                // gear. Selecting gear for a run of Length 5000 adds 5000 to Mileage, and
                // deselecting removes it. Shoes also track steps, and interval runs are left out
                // of the net step count and time. UpdateGearForRun stores only the link row, not
                // these totals.
                return _selectOrDeselectGearCommand ?? (_selectOrDeselectGearCommand = new MvxCommand<GearForViewModel>(async
                        (GearForViewModel g) =>
                    {
                        g.IsSelected = !g.IsSelected; //toggle selected state

                        g.Gear.Mileage += (g.IsSelected ? 1 : -1) * Run.Length;
                        if (g.Gear.IsShoe)
                        {
                            if (Run.StepCount.HasValue)
                            {
                                g.Gear.StepCount += (g.IsSelected ? 1 : -1) * Run.StepCount.Value;
                                if (!Run.IsIntervalTrainingRun)
                                {
                                    g.Gear.NetStepCount += (g.IsSelected ? 1 : -1) * Run.StepCount.Value;
                                    g.Gear.NetStepTime += (g.IsSelected ? 1 : -1) * Run.Duration;
                                }
                            }
                        }
                        RaisePropertyChanged(() => GearNames);

                        await UpdateGearForRun(g.Gear);
                    })
                        );
            }
        }

        private MvxCommand<GearForViewModel> _selectOrDeselectGearCommand;

        public MvxCommand DeleteRunCommand
        {
            get
            {
                // Deletes only after confirmation. It then reports the deletion through
                // Globals.DeletedRun and closes this view model.
                return _deleteRunCommand ?? (_deleteRunCommand = new MvxCommand(
                    () =>

                        _popupService.ShowPopup("Delete run?", "Are you sure you want to permanently delete this run?", "DELETE", "CANCEL", new Action(async
                            () =>
                        {
                            await _azureService.DeleteRunFromSyncedTable(Run);
                            Globals.DeletedRun(Run);
                            Close(this);
                        })))
                        );
            }
        }

        private MvxCommand _deleteRunCommand;

        public MvxCommand RefreshElevationCommand
        {
            get
            {
                // Starts a new elevation fetch through the populator. Progress and results come
                // back through the elevationfetcher_ handlers.
                return _refreshElevataionCommand ?? (_refreshElevataionCommand = new MvxCommand(PopulateElevation));
            }
        }

        private MvxCommand _refreshElevataionCommand;

        /// <summary>
        /// Returns 0 with no run loaded. Otherwise it splits the run into pieces of Length / 5 − 20
        /// (10000 gives 1980) and returns 25 when the last piece is slower than the run's average
        /// pace.
        /// </summary>
        public int AveragePaceAnnotationOffset()
        {
            if (_run == null) return 0;

            return _run.Splits(_run.Length / 5 - 20).Last().Pace > _run.Pace ? 25 : 0;
        }

        /// <summary>
        /// Fetches the run row and throws if it is missing, then attaches coordinates from the
        /// local file, its track from the cache and, for interval runs, its intervals. Only then
        /// does it publish the run and the derived values to the bindable properties.
        /// </summary>
        public async Task loadRun(String id)
        {
            GarveRex.Portable.Model.Run run;
            {
                run = await _azureService.GetSyncedSingleItemtAsync<GarveRex.Portable.Model.Run>(id);
            }

            if (run == null) throw new System.ArgumentException("Run with this ID does not exist.");

            {
                run.Coordinates = await LoadCoordinatesAsync(id);
            }

            run.Track = (await Tracks()).FirstOrDefault(t => t.Id == run.TrackId);

            // A run with more than two coordinates and no matching track gets a new track built
            // from the run. The track uses the run's track name, or a default name chosen against
            // the existing tracks, and the run row is saved with the new track id and name.
            if (run.Track == null && run.Coordinates != null && run.Coordinates.Count > 2)
            {
                var track = new GarveRex.Portable.Model.Track(run);
                track.Name =
                    String.IsNullOrEmpty(run.Trackname) ? GarveRex.Portable.Model.Track.defaultTrackname(track, await Tracks()) : run.Trackname;

                await _azureService.InsertSyncedTableAsync(track);

                run.Track = track;
                run.TrackId = track.Id;
                run.Trackname = track.Name;

                await _azureService.UpdateSyncedTableAsync(run);
            }

            if (run.IsIntervalTrainingRun)
            {
                run.RunIntervals =
                    await
                        _azureService.GetSyncedTableListAsync<RunInterval>(i => i.RunId == run.Id);
            }

            // Run is assigned only after coordinates, track and intervals are attached, so
            // bindings and later builders see the complete object.
            Run = run;
            RunStart = Run.Start;
            Trackname = run.Trackname ?? Globals.UNKNOWN_TRACKNAME;

            RunLength = run.Length;
            RunDuration = run.Duration;
            RunPace = run.Pace;
            RunSpeed = run.Speed;
            AreRecordsExcluded = run.ExcludeRecords;

            // These weather getters depend on Temperature, so they are re-raised once a run that
            // already has weather is loaded.
            if (run.Temperature != null)
            {
                RaisePropertyChanged(() => WeatherDescription);
                RaisePropertyChanged(() => WeatherConditionIcon);
                RaisePropertyChanged(() => TemperatureDescription);
                RaisePropertyChanged(() => ShowWeatherDescription);
            }

            // The branches are exclusive. A pacer run only copies its target distance and time
            // here, with missing values becoming 0, and setupDiary decides success later.
            if (Run.IsPacerRun)
            {
                PacerDistance = Run.PacerDistance.HasValue ? Run.PacerDistance.Value : 0;
                PacerTime = Run.PacerTime.HasValue ? Run.PacerTime.Value : 0;
            }
            else if (Run.IsIntervalTrainingRun)
            {
                ShowIntervalDiaryText = true;
                IntervalName = Run.IntervalTrainingSessionName;
            }
            else if (Run.IsStandardRun)
            {
                ShowStandardDiaryText = true;
                RaisePropertyChanged(() => ShowStandardDiaryText);
            }
            // Heart-rate details appear only when both a maximum value and a positive average
            // exist. The distance at the maximum is copied only when stored.
            if (Run.MaxHeartRate.HasValue && Run.AverageHeartrate > 0)
            {
                ShowHeartRateInformation = true;
                MaxHeartRate = Run.MaxHeartRate.Value;
                AverageHeartRate = Run.AverageHeartrate;
                if (Run.DistanceWhenMHROccured != null) DistanceIntoRunWhenMaxHROccured = Run.DistanceWhenMHROccured.Value;
                RaisePropertyChanged(() => ShowHeartRateInformation);
                RaisePropertyChanged(() => MaxHeartRate);
                RaisePropertyChanged(() => AverageHeartRate);
                RaisePropertyChanged(() => DistanceIntoRunWhenMaxHROccured);
            }

            if (Run.StepCount.HasValue)
            {
                ShowStrideRateInformation = true;
                // Duration is in seconds, so 60 × steps / seconds gives steps per minute. For
                // example, 5400 steps in 1800 seconds gives 180.
                StrideRate = 60 * Run.StepCount.Value / Run.Duration;
                RaisePropertyChanged(() => ShowStrideRateInformation);
                RaisePropertyChanged(() => StrideRate);
            }
        }

        /// <summary>
        /// Reads the coordinate list from a JSON file named after the run id inside the "TRRuns"
        /// folder, creating the folder if needed. It returns null when no file exists.
        /// </summary>
        private async Task<List<Coordinate>> LoadCoordinatesAsync(String id)
        {
            _fileStore.EnsureFolderExists("TRRuns");
            var path = _fileStore.PathCombine("TRRuns", id);

            if (!_fileStore.Exists(path)) return null;

            var fileText = await _fileStoreAsync.TryReadTextFileAsync(path);

            return JsonConvert.DeserializeObject<List<Coordinate>>(fileText.Result);
        }

        /// <summary>
        /// Builds every derived section of the screen from the loaded Run. loadRun must have
        /// completed first.
        /// </summary>
        public async Task setupDiary()
        {
            // At least two computed coordinates are needed to draw a track. The map is rebuilt on
            // every call, even after loading is complete.
            ShowMap = Run.ComputedCoordinates.Count > 1;
            if (ShowMap) findMapData();
            // Once a first pass has finished, later calls stop here, so records, gear and plots
            // are not rebuilt.
            if (LoadingCompleted) return;

            // Charts, records and splits need both a drawable track and a run longer than
            // MIN_FOR_DETAILED_DISPLAY.
            ShowDetailedInformation = Run.ComputedCoordinates.Count > 1 && Run.Length > Globals.MIN_FOR_DETAILED_DISPLAY;

            List<Record> records = null;
            if (ShowDetailedInformation)
            {
                records =
                    await
                        _azureService.GetSyncedTableListAsync<Record>();

                // Other runs only: this run's own records must not compete with it. For example,
                // other runs with 1000 at 250 and 240 give a best of 240 for distance 1000.
                _recordData = records
                    .Where(r => r.RunId != Run.Id && !r.IsExcluded)
                    .GroupBy(r => r.Distance)
                    .Select(g => new { record = g.Min(s => s.Time), distance = g.Key })
                    .ToDictionary(a => a.distance, a => a.record);

                List<GarveRex.Portable.Model.TrackRecord> trackRecords = null;
                trackRecords = await _azureService.GetSyncedTableListAsync<GarveRex.Portable.Model.TrackRecord>();

                TrackRecord =
                    trackRecords.Where(tr => tr.RunId == Run.Id).FirstOrDefault();

                // GroupBy(true) puts every match into one group, so the result is the single
                // minimum time, or 0.0 when no other run matches.
                if (TrackRecord != null)
                    _trackRecordData =
                        trackRecords
                            .Where(tr => tr.TrackId == TrackRecord.TrackId && tr.RunId != Run.Id && !tr.IsExcluded && tr.Orientation == TrackRecord.Orientation)
                            .GroupBy(tr => true)
                            .Select(g => g.Min(r => r.Time))
                            .SingleOrDefault();
            }

            var gearItems = new List<GearForViewModel>();

            // Loads every link row once. Each gear's selection is then found in memory by matching
            // this run's id.
            var gear2runs = await _azureService.GetSyncedTableListAsync<Gear2Run>(g2r => g2r.RunId != null && g2r.GearId != null);

            var gears = await Gear.GetCalculatedGearItems();
            foreach (var gear in gears)
            {
                gearItems.Add(new GearForViewModel()
                {
                    Gear = gear,
                    IsSelected = gear2runs.Any(g => g.GearId == gear.Id && g.RunId == Run.Id)
                });
            }

            GearItems = gearItems;

            // A run that produced no Record rows of its own counts as unreliable. This must be set
            // before findFastestDistances, which reads it when flagging records.
            if (ShowDetailedInformation)
                IsRunDataUnreliable = !records.Where(r => r.RunId == Run.Id).Any();

            if (ShowDetailedInformation) findPlotData();

            // Interval runs get the interval analysis. Pacer and standard runs get fastest
            // distances and splits, but only when detailed information is available.
            if (Run.IsIntervalTrainingRun)
            {
                findIntervalAnalysis();
                ShowIntervalDiaryText = true;
            }
            else if (Run.IsPacerRun)
            {
                // Compares the fastest stretch of the target distance with the target time. For
                // example, a 5000 target with a time of 1500 and a fastest 5000 of 1480 succeeds,
                // with ActualPacerPace = 1480 / 5000 = 0.296.
                if (Run.Length > PacerDistance)
                {
                    ActualPacerTime = Run.FastestDistance((int)PacerDistance).Time;
                    ActualPacerPace = ActualPacerTime / PacerDistance;

                    if (ActualPacerTime < PacerTime) ShowSuccessfulPacerDiaryText = true;
                    else ShowFailedPacerDiaryText = true;
                }
                else
                {
                    ShowTooShortPacerDiaryText = true;
                }
                if (ShowDetailedInformation)
                {
                    findFastestDistances();
                    findSplits();
                }
            }
            else if (Run.IsStandardRun)
            {
                if (ShowDetailedInformation)
                {
                    findFastestDistances();
                    findSplits();
                }
            }

            // If any coordinate lacks altitude, altitudes are fetched in the background and the
            // elevation plot is built when that finishes. Otherwise the plot is built immediately.
            if (Run.ComputedCoordinates.Any(c => c.Altitude == null) && ShowDetailedInformation)
            {
                NotifyTaskCompletion.Create(FetchElevationData);
            }
            else if (ShowDetailedInformation)
                findElevationPlotData();

            if (Run.Temperature == null)
            {
                // Weather is fetched only for runs without a temperature that started within one
                // hour plus the run's duration. A 3600-second run qualifies for up to two hours
                // after its start.
                if ((System.DateTime.Now - Run.Start).TotalHours < 1 + (Run.Duration / 3600) && Run.ComputedCoordinates.Count > 0)
                {
                    WeatherFetcher = NotifyTaskCompletion.Create(FetchAndSaveWeather);
                }
            }

            // LoadingCompleted turns true before the notifications, so every gated getter raised
            // below now reports its final value.
            LoadingCompleted = true;
            RaisePropertyChanged(() => ShowIntervalDiaryText);
            RaisePropertyChanged(() => ShowSuccessfulPacerDiaryText);
            RaisePropertyChanged(() => ActualPacerTime);
            RaisePropertyChanged(() => ActualPacerPace);
            RaisePropertyChanged(() => ShowFailedPacerDiaryText);
            RaisePropertyChanged(() => ShowTooShortPacerDiaryText);
            RaisePropertyChanged(() => PaceGraphVisibility);
            RaisePropertyChanged(() => RecordVisibility);
            RaisePropertyChanged(() => IntervalTrainerAnalysisVisibility);
            RaisePropertyChanged(() => IntervalScore);
            RaisePropertyChanged(() => SplitsTableVisibility);
            RaisePropertyChanged(() => IsRunDataUnreliable);
            RaisePropertyChanged(() => DisplayDetailedInformation);
            RaisePropertyChanged(() => ElevationPlotVisibility);
            RaisePropertyChanged(() => FetchElevationProgressVisibility);

            if (RunDataGeneratedEvent != null) RunDataGeneratedEvent(this, null);
        }

        /// <summary>
        /// Uses the run's first computed coordinate as the weather location and stops quietly if
        /// there is no coordinate or no weather. It saves the run before re-raising the weather
        /// getters.
        /// </summary>
        private async Task FetchAndSaveWeather()
        {
            var coordinate =
                Run.ComputedCoordinates.FirstOrDefault();

            if (coordinate == null) return;

            var weather = await _azureService.GetWeatherDataAsync(coordinate.Latitude, coordinate.Longitude);

            if (weather == null) return;

            _run.WindDirection = weather.WindDirection;
            _run.WeatherCondition = weather.WeatherCondition;
            _run.Temperature = weather.Temperature;
            _run.Windspeed = weather.Windspeed;

            await _azureService.UpdateSyncedTableAsync(_run);

            RaisePropertyChanged(() => WeatherDescription);
            RaisePropertyChanged(() => WeatherConditionIcon);
            RaisePropertyChanged(() => TemperatureDescription);
            RaisePropertyChanged(() => ShowWeatherDescription);
        }

        /// <summary>
        /// Recomputes the elevation plot only when altitude processing reports success. On failure
        /// the plot is left as it was.
        /// </summary>
        private async Task FetchElevationData()
        {
            var result = await _coordinateService.ProcessAltitudesForRun(Run);
            if (result)
            {
                findElevationPlotData();
            }
        }

        /// <summary>
        /// On success the plot is built and shown and the progress indicator is hidden. On failure
        /// the label explains the problem and the retry button becomes visible.
        /// </summary>
        private void elevationfetcher_FinishedEvent(object sender, ElevationDataEventArgs e)
        {
            if (e.Success)
            {
                findElevationPlotData();
                ElevationPlotVisibility = true;
                FetchElevationProgressVisibility = false;
            }
            else
            {
                FetchingElevationLabel = "Could not load elevation data. Check your internet connection.";
                FetchingElevationRetryButtonVisible = true;
                FetchingElevationActive = false;
            }
        }

        private void elevationfetcher_StartedEvent(object sender, EventArgs e)
        {
            // Shows the progress indicator and the loading label whenever a fetch starts,
            // including a retry.
            FetchElevationProgressVisibility = true;
            FetchingElevationLabel = "loading elevation data...";
            FetchingElevationActive = true;
        }

        private void elevationfetcher_NoConnection()
        {
            FetchElevationProgressVisibility = true;
            FetchingElevationLabel = "You may be close to your data limit or roaming. Tap retry to fetch the elevation data for your run.";
            FetchingElevationRetryButtonVisible = true;
            FetchingElevationActive = false;
        }

        /// <summary>
        /// Requires Run to be loaded, since it is handed to the populator as is.
        /// </summary>
        public void PopulateElevation()
        {
            _elevationfetcher.Populate(Run);
        }

        /// <summary>
        /// Builds one decorated entry per stored interval. The distance is the stored one, or is
        /// derived from the time window between End − Duration and End. Intervals whose window
        /// throws ArgumentException are skipped, and numbering counts only the intervals kept.
        /// Run.RunIntervals must already be loaded.
        /// </summary>
        private void findIntervalAnalysis()
        {
            var splits = new List<IntervalRelativeSplitDecorator>();

            var runIntervals = Run.RunIntervals;

            var intervalNumber = 1;

            foreach (var runInterval in runIntervals)
            {
                double distance,
                    averageHeartratePerInterval;

                try
                {
                    distance = runInterval.Distance.HasValue
                        ? runInterval.Distance.Value
                        : Run.DistanceForTimeSegment(runInterval.End - runInterval.Duration,
                            runInterval.End);
                    averageHeartratePerInterval = Run.HeartrateForTimeSegment(runInterval.End - runInterval.Duration, runInterval.End);
                }
                catch (ArgumentException)
                {
                    continue;
                }

                var runIntervalDecorated = new IntervalRelativeSplitDecorator(runInterval, distance, averageHeartratePerInterval);
                runIntervalDecorated.Number = intervalNumber++;
                splits.Add(runIntervalDecorated);
            }
            IntervalAnalysis = new List<List<IntervalRelativeSplitDecorator>>()
            {
                splits
            };

            // Scores are weighted by intensity: Low 1, Mid 2, High 3, Max 4. Min intervals carry
            // no weight. For example, Low 0.8 and High 0.6 give (0.8 + 3 × 0.6) / (1 + 3) = 0.65.
            var sumScoreMid = splits.Where(s => s.Intensity.IsMid).Sum(s => s.Score);
            var countScoreMid = splits.Where(s => s.Intensity.IsMid).Count();

            var sumScoreLow = splits.Where(s => s.Intensity.IsLow).Sum(s => s.Score);
            var countScoreLow = splits.Where(s => s.Intensity.IsLow).Count();

            var sumScoreHigh = splits.Where(s => s.Intensity.IsHigh).Sum(s => s.Score);
            var countScoreHigh = splits.Where(s => s.Intensity.IsHigh).Count();

            var sumScoreMax = splits.Where(s => s.Intensity.IsMax).Sum(s => s.Score);
            var countScoreMax = splits.Where(s => s.Intensity.IsMax).Count();

            if (splits.Where(s => !s.Intensity.IsMin).Count() > 0)
                IntervalScore = (sumScoreLow + 2 * sumScoreMid + 3 * sumScoreHigh + 4 * sumScoreMax) /
                                (countScoreLow + 2 * countScoreMid + 3 * countScoreHigh + 4 * countScoreMax);
            else
                IntervalScore = 0;
            // Shows the analysis section only when at least one interval was kept.
            if (IntervalAnalysis.Count > 0 && IntervalAnalysis.First().Count > 0)
                _showIntervalAnalysis = true;
        }

        /// <summary>
        /// Builds one split table per configured split distance whose length range contains the
        /// run's length, plus a lap table when the run has laps.
        /// </summary>
        private void findSplits()
        {
            var splitsForAverages = new List<SplitsPivotListItem>();

            for (var i = 0; i < Globals.SPLIT_DISTANCES.Count; i++)
            {
                var splitcategory = Globals.SPLIT_DISTANCES[i];
                var splitcategorymax = Globals.SPLIT_DISTANCES_MAX[i];
                // A category is used only when SPLIT_DISTANCES_MIN[i] ≤ run length ≤
                // SPLIT_DISTANCES_MAX[i], so short runs skip long split distances and long runs
                // skip short ones.
                if (Globals.SPLIT_DISTANCES_MIN[i] > _run.Length || splitcategorymax < _run.Length) continue;
                var rawsplits = _run.Splits(splitcategory);

                // The heart-rate column is shown only when some split has a positive average heart
                // rate.
                var hasHR = rawsplits.Any(s => s.AverageHR > 0);

                // We just convert the array of indexbasedsplit to whatever it was before
                List<SplitGroup> splits = new List<SplitGroup>() { SplitGroup.SplitGroups(rawsplits.Cast<ISplit>().ToList()) };

                var splitname = Globals.SPLIT_DISTANCES_NAMES[i];
                splitsForAverages.Add(new SplitsPivotListItem() { SplitName = splitname, SplitList = splits, ShowHeartRateColumn = hasHR });
            }

            var laps = Run.Laps;

            // We need at least 2 laps
            if (laps != null && laps.Count > 1)
            {
                // Laps get their own table, flagged with areLaps. They get no heart-rate column
                // flag.
                var lapsplits = SplitGroup.SplitGroups(laps.Cast<ISplit>().ToList());
                lapsplits.areLaps = true;
                var lapssplits = new List<SplitGroup>() { lapsplits };
                splitsForAverages.Add(new SplitsPivotListItem() { SplitName = "Lap", SplitList = lapssplits });
            }

            Splits = splitsForAverages;

            _showSplits = true;
        }

        /// <summary>
        /// Walks FASTEST_DISTANCES and stops at the first one longer than the run, so the list must
        /// be in ascending order. For each distance it takes the fastest stretch, its map
        /// coordinates and its record flag.
        /// </summary>
        private void findFastestDistances()
        {
            var fastestSplits = new List<RecordSplitDecorator>();
            var fastestsplitsmapdata = new Dictionary<int, List<Coordinate>>();
            foreach (var d in Globals.FASTEST_DISTANCES)
            {
                if (d > _run.Length) break;
                var fastestSplitDecorated = new RecordSplitDecorator(_run.FastestDistance(d));
                fastestsplitsmapdata[d] = GetFastestDistanceMapData(fastestSplitDecorated.Start, d);
                // A record needs reliable data and either no earlier time at that distance or a
                // slower earlier best. With a best of 240 at 1000, a time of 235 is a record.
                fastestSplitDecorated.IsRecord = !IsRunDataUnreliable && (!_recordData.ContainsKey(d) || _recordData[d] > fastestSplitDecorated.Time);
                fastestSplits.Add(fastestSplitDecorated);
            }
            if (TrackRecord != null)
            {
                var s = new RecordSplitDecorator(new Split()
                {
                    Length = TrackRecord.Length,
                    Time = TrackRecord.Time,
                    IsLap = true
                });

                // A track record counts as new when no other run has a time there (0.0) or this
                // time is faster.
                s.IsRecord = _trackRecordData == 0.0 || TrackRecord.Time < _trackRecordData;
                fastestSplits.Add(s);
            }
            FastestDistances = fastestSplits;
            FastestDistancesMapData = fastestsplitsmapdata;
            _showRecords = true;
        }

        /// <summary>
        /// Keeps coordinates whose TotalDistance lies within the stretch, both ends included.
        /// </summary>
        private List<Coordinate> GetFastestDistanceMapData(double startPointDistance, double distance)
        {
            return
                Run.ComputedCoordinates.Where(
                    c => c.TotalDistance >= startPointDistance && c.TotalDistance <= startPointDistance + distance)
                    .ToList();
        }

        /// <summary>
        /// Chooses the split length and the pace axis from the run's splits. The axis is snapped to
        /// 30-second-per-km (or per-mile) steps and then converted back to seconds per unit of
        /// Length.
        /// </summary>
        private void findPlotData()
        {
            // About 50 splits per run, and never shorter than 50. A Length of 10000 gives 200, and
            // 1500 gives 50.
            var splitLength = Math.Max(50, _runLength / 50);
            var allsplits = _run.Splits(splitLength);

            var unitFactor = Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? 1 : 1.609344;

            // The slowest pace shown is capped at 1.25 × the average pace, so long stops don't
            // stretch the axis.
            var paceLimit = 1.25 * _run.Pace;

            var slowestSplitPace = allsplits.Max(s => s.Pace);

            var highpace = (slowestSplitPace < paceLimit ? slowestSplitPace : paceLimit) * 1000 * unitFactor;

            var lowpace = allsplits.Min(s => s.Pace) * 1000 * unitFactor;

            // Metric example: average pace 0.3, slowest split 0.36 and fastest 0.27 give highpace
            // 360 and lowpace 270. Then max = ceil(360 / 30) = 12 and min = 9, so the axis runs
            // from 0.36 to 0.27. Clamping to 0–120 caps the axis at 3600 s per km.
            var speedvaxis_new_max = (int)Math.Ceiling(highpace / 30);
            var speedvaxis_new_min = (int)(lowpace / 30);

            if (speedvaxis_new_max < 0) speedvaxis_new_max = 0;
            if (speedvaxis_new_max > 120) speedvaxis_new_max = 120;
            if (speedvaxis_new_min < 0) speedvaxis_new_min = 0;
            if (speedvaxis_new_min > 120) speedvaxis_new_min = 120;

            SpeedPlotVerticalMaximum = speedvaxis_new_max * 0.03 / unitFactor;
            SpeedPlotVerticalMinimum = speedvaxis_new_min * 0.03 / unitFactor;

            var verticalTickCount = speedvaxis_new_max - speedvaxis_new_min + 1;

            // Integer division widens the step only from 10 ticks upward. With 4 ticks the step
            // stays 0.03, and with 12 it doubles to 0.06.
            SpeedPlotVerticalMajorStep = 0.03 / unitFactor * (verticalTickCount / 10 + 1);

            SpeedPlotHorizontalMajorStep = 1000 * unitFactor;
            // A label appears every (Length / 10 km or 10 mi) + 1 units. For example, a Length of
            // 10000 in metric gives 2.
            SpeedPlotHorizontalLabelInterval = (int)(_run.Length / (unitFactor * 10000)) + 1;

            if (allsplits.Any(s => s.AverageHR > 0))
            {
                // The heart-rate axis must line up with the pace gridlines, so it receives the
                // pace tick count, fraction included. The example above gives (0.36 − 0.27) / 0.03
                // + 1 = 4.
                var pacetickcount = 1 + (SpeedPlotVerticalMaximum - SpeedPlotVerticalMinimum) / SpeedPlotVerticalMajorStep;

                findHeartRatePlotData(pacetickcount, allsplits);
            }

            SpeedPlotData = allsplits.Count == 0 ? null : allsplits;

            _showPaceGraph = true;
        }

        /// <summary>
        /// Tries the step sizes in ascending order and takes the first one whose rounded span needs
        /// fewer than tickcount − 1 steps. It then pads the range to exactly that many steps and
        /// stretches the top by the pace axis's fractional tick. If no step fits, the heart-rate
        /// plot stays hidden.
        /// </summary>
        private void findHeartRatePlotData(double fractionalTickcount, List<IndexBasedSplit> splits)
        {
            var intTickcount = (int)fractionalTickcount;
            var fractionalPart = fractionalTickcount - intTickcount;

            var highHeartRate = Math.Round(splits.Where(s => s.AverageHR > 0).Max(s => s.AverageHR));
            var lowHeartRate = Math.Round(splits.Where(s => s.AverageHR > 0).Min(s => s.AverageHR));

            var stepSizeFound = false;
            var heartrateaxis_new_max = 0;
            var heartrateaxis_new_min = 0;
            var heartratestep = 0;
            // These are our acceptable step sizes in BPM.
            foreach (
                var acceptableStep in new[] { 5, 10, 20, 25, 30, 50, 100 })
            {
                heartratestep = acceptableStep;
                heartrateaxis_new_max = (int)Math.Ceiling(highHeartRate / heartratestep) * heartratestep;
                heartrateaxis_new_min = (int)Math.Floor(lowHeartRate / heartratestep) * heartratestep;

                // With 4 ticks and heart rates from 140 to 172: step 5 spans 140–175, and 35 ≥ 15
                // rejects it. Step 10 spans 140–180, and 40 ≥ 30 rejects it. Step 20 spans
                // 140–180, and 40 < 60 accepts it.
                if (heartrateaxis_new_max - heartrateaxis_new_min >= heartratestep * (intTickcount - 1)) continue;
                stepSizeFound = true;
                break;
            }

            // Extend graph if necessary
            if (stepSizeFound)
            {
                // Continuing the example: delta = 3 − 40 / 20 = 1 and halfdelta = 1. The bottom
                // moves down one step to 120 and the top stays at 180, which gives 3 steps for 4
                // ticks.
                var delta = (intTickcount - 1) - (heartrateaxis_new_max - heartrateaxis_new_min) / heartratestep;

                if (delta > 0)
                {
                    var halfdelta = (delta + 1) / 2;
                    // Downward padding is limited to min / step steps, so the axis minimum never
                    // drops below zero. Any padding that cannot go below goes above.
                    var startlow_deltahalvesmin = Math.Min(heartrateaxis_new_min / heartratestep,
                        halfdelta);
                    heartrateaxis_new_max += (delta - startlow_deltahalvesmin) * heartratestep;
                    heartrateaxis_new_min -= startlow_deltahalvesmin * heartratestep;
                }

                HeartratePlotVerticalMajorStep = heartratestep;
                HeartratePlotVerticalMaximum = heartrateaxis_new_max + fractionalPart * heartratestep;
                HeartratePlotVerticalMinimum = heartrateaxis_new_min;

                HeartratePlotVisible = true;
            }
        }

        /// <summary>
        /// Publishes the elevation gains and then fits an axis to the elevation splits. The range
        /// is padded to at least 50 and a step is chosen by range. Bounds are snapped to multiples
        /// of that step in display units and stored divided back by the unit factor. The splits
        /// must not be empty, since Min and Max are read.
        /// </summary>
        public void findElevationPlotData()
        {
            RunCumulativeElevationGain = _run.CumulativeElevationGain;
            RunNetElevationGain = _run.NetElevationGain;

            var splitLength = Math.Max(50, _runLength / 50);
            var splits = _run.ElevationSplits(splitLength);

            var unitFactor = Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? 1 : 3.2808399;

            var lowElevation = splits.Min(s => s.Elevation) * unitFactor;
            var highElevation = splits.Max(s => s.Elevation) * unitFactor;
            var range = highElevation - lowElevation;

            // Metric example: elevations from 112 to 138 give a range of 26, below 50, so the top
            // becomes 162. The range of 50 picks step 20, the axis runs from 100 to 180, and the
            // tick count is 1 + (9 − 5) = 5.
            if (range / unitFactor < 50)
            {
                highElevation = lowElevation + 50 * unitFactor;
                range = 50 * unitFactor;
            }

            double acceptableMajorStep;
            if (range < 100)
            {
                acceptableMajorStep = 20;
            }
            else if (range < 250)
            {
                acceptableMajorStep = 50;
            }
            else if (range < 500)
            {
                acceptableMajorStep = 100;
            }
            else if (range < 1250)
            {
                acceptableMajorStep = 250;
            }
            else if (range < 2500)
            {
                acceptableMajorStep = 500;
            }
            else if (range < 5000)
            {
                acceptableMajorStep = 1000;
            }
            else
            {
                acceptableMajorStep = 2000;
            }

            ElevationPlotVerticalMinimum = acceptableMajorStep / unitFactor * Math.Floor(lowElevation / acceptableMajorStep);
            ElevationPlotVerticalMaximum = acceptableMajorStep / unitFactor * Math.Ceiling(highElevation / acceptableMajorStep);
            ElevationPlotVerticalMajorStep = acceptableMajorStep / unitFactor;
            // 1 Extra tick naturally, since going from floor. And floor is lower than true minimum
            ElevationPlotVerticalTickCount = 1 + (int)Math.Round(Math.Ceiling(highElevation / acceptableMajorStep) -
                                                                 Math.Floor(lowElevation / acceptableMajorStep));

            ElevationPlotData = splits.Count == 0 ? null : splits;
            BuildElevationChart = true;
            ElevationPlotVisibility = true;
        }

        /// <summary>
        /// Splits the computed coordinates into recorded segments. From them it builds polylines
        /// coloured by heart-rate zone, gap lines across pauses, start, stop and distance-marker
        /// pins in three collections, and the per-km or per-mile markers. The results are published
        /// together in MapData.
        /// </summary>
        public void findMapData()
        {
            var runGeo = new List<Tuple<List<Position>, HeartRateZone?>>();
            var runPausedGeo = new List<List<Position>>();
            var runPushPins = new List<RunPushpin>();
            var runPushPinsStartStop = new List<RunPushpin>();
            var runPushPinsStartStopAndMileMarkers = new List<RunPushpin>();

            var computedCoordinates = Run.ComputedCoordinates;

            int curIntervalKMorMi = 1;

            var unitFactor = Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? 1000 : 1609.344;

            var unitName = Globals.Settings.UnitSetting == (int)UnitSetting.Metric
                ? AppResources.UnitKmShortText
                : AppResources.UnitMiText;

            var heartRate = new HeartRate(Globals.Settings.MaxHeartRateSetting,
                Globals.Settings.RestingHeartRateSetting);

            var segments = GarveRex.Portable.Model.Run.RunSegments(computedCoordinates);

            for (int i = 0; i < segments.Count; i++)
            {
                var segment = segments[i];

                var startPushPin = new RunPushpin()
                {
                    Coordinate =
                        new Position(segment.First().Latitude, segment.First().Longitude),
                    Label = i == 0 ? "Start" : "Resumed"
                };
                var stopPushPin = new RunPushpin()
                {
                    Coordinate =
                        new Position(segment.Last().Latitude, segment.Last().Longitude),
                    Label = i + 1 == segments.Count ? "End" : "Paused"
                };

                // Every segment's stop pin ("Paused", or "End" for the last) goes into the full
                // pin list. Only the first segment's start pin is added to any list.
                runPushPins.Add(stopPushPin);

                if (i == 0)
                {
                    // make sure we start with a start pushpin ;)
                    runPushPins.Add(startPushPin);
                    runPushPinsStartStop.Add(startPushPin);
                    runPushPinsStartStopAndMileMarkers.Add(startPushPin);
                }

                if (i + 1 == segments.Count)
                {
                    // make sure we end with a stop pushpin
                    runPushPinsStartStop.Add(stopPushPin);
                    runPushPinsStartStopAndMileMarkers.Add(stopPushPin);
                }

                HeartRateZone? currentheartratezone = null;
                var first = true;

                foreach (var coordinate in segment)
                {
                    HeartRateZone? heartratezone = null;
                    if (coordinate.Heartrate > 0)
                        heartratezone = heartRate.Zone(coordinate.Heartrate);

                    // A new polyline begins on the first point and whenever the zone changes. The
                    // previous polyline also receives the current point, so coloured sections join
                    // without a gap.
                    if (!(heartratezone == currentheartratezone) || first)
                    {
                        if (!first && runGeo.Count > 0) runGeo.Last().Item1.Add(new Position(coordinate.Latitude, coordinate.Longitude));
                        runGeo.Add(Tuple.Create(new List<Position>(), heartratezone));
                        currentheartratezone = heartratezone;
                    }

                    runGeo.Last().Item1.Add(new Position(coordinate.Latitude, coordinate.Longitude));

                    // mile marker logic
                    if (coordinate.TotalDistance > curIntervalKMorMi * unitFactor)
                    {
                        // The counter persists across segments and advances once per marker, so in
                        // metric the first point beyond 1000 is labelled "1 km" and the next
                        // marker waits for 2000. A single coordinate places at most one marker.
                        var pushpin = new RunPushpin();
                        pushpin.Coordinate = new Position(coordinate.Latitude, coordinate.Longitude);
                        pushpin.Label = string.Format("{0:d} {1}", curIntervalKMorMi, unitName);

                        runPushPins.Add(pushpin);
                        runPushPinsStartStopAndMileMarkers.Add(pushpin);

                        ++curIntervalKMorMi;
                    }
                    first = false;
                }

                // For every pause, a two-point line joins the last point of this segment to the
                // first point of the next.
                if (i + 1 < segments.Count)
                {
                    runPausedGeo.Add(new List<Position>()
                    {
                        // From the end of this segment
                        new Position(segment.Last().Latitude, segment.Last().Longitude),
                        // To the beginning of the next segment
                        new Position(segments[i + 1].First().Latitude, segments[i + 1].First().Longitude)
                    });
                }
            }

            MapData = new Dictionary<string, object>()
            {
                {"CoordinateCollections", runGeo},
                {"PausedCoordinateCollections", runPausedGeo},
                {"PushPinCollection", runPushPins},
                {"PushPinStartStopCollection", runPushPinsStartStop},
                {"PushPinStartStopAndMileMakerCollection", runPushPinsStartStopAndMileMarkers}
            };

            if (MapDataGeneratedEvent != null) MapDataGeneratedEvent(this, new EventArgs());
        }

        /// <summary>
        /// Chooses the share text by run type and throws for a run that is none of standard, pacer
        /// or interval.
        /// </summary>
        public string ShareStatusText()

        {
            if (Run.IsStandardRun)
                return StandardRunShareStatusText();
            if (Run.IsPacerRun)
                return PacerRunShareStatusText();
            if (Run.IsIntervalTrainingRun)
                return IntervalsShareStatusText();

            throw new ArgumentException("Unknown run type , cannot create sharing text");
        }

        /// <summary>
        /// In ".NET" number formats, a comma just before the decimal point divides by 1000. A
        /// metric Length of 10000 therefore prints as "My 10.0 km run.", and in miles 10000 /
        /// 1.609344 prints as 6.2.
        /// </summary>
        public string ShareStatusTitle()
        {
            var unitFactor = Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? 1 : 1.609344;
            return String.Format("My {0:#0,.0} {2} run.", RunLength / unitFactor,
                        Converter.SecondsToHrMinSecMediumFormat(_run.Duration),
                        Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? "km" : "mi");
        }

        /// <summary>
        /// Failed or too-short pacer runs fall back to the standard text. Success is marked as a
        /// record only when a flagged fastest distance matches the target distance within 0.1.
        /// </summary>
        private string PacerRunShareStatusText()
        {
            if (ShowFailedPacerDiaryText || ShowTooShortPacerDiaryText)
                return StandardRunShareStatusText();

            var isrecord = FastestDistances.Any(s => s.IsRecord && Math.Abs(s.Length - PacerDistance) < 0.1);

            var distancestring = Converter.distanceToDescription(PacerDistance);
            var timestring = Converter.SecondsToHrMinSecMediumFormat((int)Math.Round(ActualPacerTime));
            string outstring;

            if (isrecord)
            {
                outstring = String.Format("I paced myself to run {0} and managed in {1}. New record!", distancestring,
                    timestring);
            }
            else
            {
                outstring = String.Format("I paced myself to run {0} and managed in {1}!", distancestring, timestring);
            }

            return outstring;
        }

        private string IntervalsShareStatusText()
        {
            // The P0 format shows the score as a whole percentage, so 0.65 appears as 65 percent,
            // with the exact symbol spacing set by the current culture.
            return string.Format("I scored {0:P0} in the {1} interval workout. {2} kcal.", IntervalScore, IntervalName, Calories);
        }


        /// <summary>
        /// Starts with distance and time, and adds the track name when it is not a default one. It
        /// then lists records, or falls back to pace and calories when there are none.
        /// </summary>
        private string StandardRunShareStatusText()
        {
            var unitFactor = Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? 1 : 1.609344;
            var outstring = String.Format("I ran {0:#0,.0} {2} in {1}.", RunLength / unitFactor,
                Converter.SecondsToHrMinSecMediumFormat(_run.Duration),
                Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? "km" : "miles");

            if (!Track.isDefaultTrackname(Trackname))
            {
                // Drops the final period so " on track." can replace it.
                outstring = outstring.Remove(outstring.Length - 1);
                outstring += String.Format(" on {0}.", Trackname);
            }

            // Records are listed longest first. At most the first two are named, and a lap entry
            // among them is skipped here because it is appended separately at the end.
            var records = FastestDistances.Where(s => s.IsRecord).OrderByDescending(s => s.Length).ToList();
            if (records.Count > 0)
            {
                outstring += string.Format(" Record{0}: ", records.Count() > 1 ? "s" : "");
                foreach (var record in records.Take(2).ToList())
                {
                    if (record.IsLap) continue;
                    outstring += String.Format("{0} in {1}, ", Converter.distanceToDescription(record.Length),
                        Converter.SecondsToHrMinSecShortFormat((int)Math.Round(record.Time)));
                }

                // For more than two records, the trailing ", " is replaced by " & n more, ", which
                // the trim below shortens again.
                if (records.Count > 2)
                {
                    outstring = outstring.Remove(outstring.Length - 2);
                    outstring += string.Format(" & {0} more, ",
                        records.Count - 2);
                }
                // Removes the trailing ", " in every case except a lone lap record. In that case
                // nothing was appended after "Record: ", and trimming would cut the colon.
                if (!records.Any(r => r.IsLap) || records.Count != 1) outstring = outstring.Remove(outstring.Length - 2);

                if (records.Any(r => r.IsLap))
                {
                    var lap = records.First(r => r.IsLap);
                    outstring +=
                            string.Format("{2}{0} in {1}", Trackname,
                                Converter.SecondsToHrMinSecShortFormat((int)Math.Round(lap.Time)),
                                (records.Count > 1 ? " and also " : ""));
                }

                outstring += "!";
            }
            else
            {
                // Pace is stored per unit of Length, so 1000 × pace × unit factor gives seconds
                // per km or mile. A pace of 0.3 in metric becomes 300 seconds, shown per km.
                var pace = Converter.SecondsToHrMinSecShortFormat((int)Math.Round((1000 * RunPace) * unitFactor));

                outstring += String.Format(" Pace: {0} / {1}. {2} kcal.", pace, Globals.Settings.UnitSetting == (int)UnitSetting.Metric ? "km" : "mile", Calories);
            }

            return outstring;
        }
    }
}
