/*
 * Records a single run from live position updates and saves it when the run stops. The constructor
 * resolves the services and subscribes to the geolocator, the heart-rate service and the step
 * counter, and it starts the timers, so position fixes arrive before StartRun and can trigger an
 * automatic start. Each fix becomes a Coordinate that feeds the rolling windows behind Pace and
 * ReliablePace and may auto-start or auto-resume the run. While the run is active and not paused,
 * the fix is also queued for saving and added to the distance and split totals. Queued coordinates
 * are flushed to numbered JSON files under TRTemp, and StopRun merges those files, adds weather
 * and run-type data, updates the run through the Azure service and writes the final coordinate
 * file under TRRuns. The coordinate window and the four speed queues are locked because timer
 * callbacks and position events can touch them at the same time.
 */
using MathNet.Numerics.Distributions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.ViewModel;
using BatteryPlugin = Battery.Plugin;
using Debug = System.Diagnostics.Debug;
using GarveRex.Portable.Utilities;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using TimerPCL;

namespace GarveRex.Portable.Model
{
    public class RunRecorder
    {

        /// <summary>
        /// Every timer is created in the constructor and is disposed and set to null in
        /// cleanUpWatchers, so the null checks there let that method run more than once.
        /// </summary>
        private TimerPCL.Timer _saveToDBTimer;
        private TimerPCL.Timer _batteryCheckTimer;
        private TimerPCL.Timer _gpsWatcherTimer;
        private TimerPCL.Timer _weatherDataTimer;
        private TimerPCL.Timer _liveTrackingTimer;
        private TimerPCL.Timer _runIsVeryLongTimer;

        /// <summary>
        /// PACE_AVERAGE_SAMPLE_SIZE sets the length of the short windows behind Pace.
        /// RELIABLE_PACE_AVERAGE_SAMPLE_SIZE sets the length of the long windows behind
        /// ReliablePace. AUTOSTART_COORDINATES_IN_RANGE_SAMPLE_SIZE is the number of latest
        /// coordinates the auto-start test looks at.
        /// </summary>
        private const int PACE_AVERAGE_SAMPLE_SIZE = 5;
        private const int RELIABLE_PACE_AVERAGE_SAMPLE_SIZE = 10;
        private const int AUTOSTART_COORDINATES_IN_RANGE_SAMPLE_SIZE = 3;

        private IGeolocator _locator;

        private SemaphoreSlim _ss = new SemaphoreSlim(1);

        private Run _run;
        /// <summary>
        /// Holds the local time of the previous processed fix and is used to compute each Delta. It
        /// is read only when _prevPosCoord is non-null, and by then it has already been set.
        /// </summary>
        private DateTime? _lastCoordinateAddedTick;
        /// <summary>
        /// Starts at construction time, so the GPS watcher measures staleness from construction
        /// until the first fix arrives.
        /// </summary>
        private DateTime _lastCoordinateReceivedTick = DateTime.Now;
        /// <summary>
        /// Holds the local start of the current active segment. It is null before the run starts
        /// and while the run is paused, and RunTime adds the time elapsed since it to
        /// _addThisToTime.
        /// </summary>
        private DateTime? _startTick;
        /// <summary>
        /// Holds the seconds of finished active segments. PauseRun adds each segment to it.
        /// </summary>
        private double _addThisToTime = 0.0;
        /// <summary>
        /// Holds the previous fix. It is null at first and after ResumeRun, so the next coordinate
        /// gets a Delta and DistanceDelta of zero and the distance covered during the pause is not
        /// counted.
        /// </summary>
        private Position _prevPosCoord;
        /// <summary>
        /// Holds the cumulative sensor step count at the previous fix, and the next fix's StepDelta
        /// is measured against it.
        /// </summary>
        private uint? _prevStepCount;
        private bool _paused = false;
        /// <summary>
        /// Is set once by CreateRun and never cleared, so each recorder inserts at most one run
        /// record.
        /// </summary>
        private bool _isStarted = false;
        private bool _isTracking = false;
        private double _autoStartSpeed;
        private bool _autoStartEnabled = false;
        private bool _autoResumeEnabled = false;
        private bool _autoPauseEnabled = false;
        private WeatherDataResponse _weatherResponse;

        /// <summary>
        /// _autoresuming is true only while AutoStartOrResumeCheck finishes an automatic resume.
        /// During that time a ResumeRun call, for example from a RunAutoResumedEvent handler,
        /// returns at once instead of throwing.
        /// </summary>
        private bool _autoresuming;
        private bool _autostarting;
        private bool _autopausing;

        /// <summary>
        /// Holds a battery percentage. BatteryCheckTimer_Tick warns when the remaining charge is at
        /// or below it.
        /// </summary>
        private int _batteryThreshold = 30;
        private TimeSpan _GPSThreshold = TimeSpan.FromSeconds(30);
		private double _maxAllowedSpeed = 10.0; // roughly 36 km/h
        private bool _weatherEnabled = true;

        /// <summary>
        /// Holds the total metres of the recorded run, as the sum of the recorded coordinates'
        /// DistanceDelta values and any auto-start or auto-resume batches.
        /// </summary>
        private double _distance;

        public int BatteryThreshold
        {
            get { return _batteryThreshold; }
            set { _batteryThreshold = value; }
        }
        public TimeSpan GPSThreshold
        {
            get { return _GPSThreshold; }
            set { _GPSThreshold = value; }
        }

		public double AutoStartSpeed {
			get { return _autoStartSpeed; }
			set { _autoStartSpeed = value; }
		}

		public double MaxAllowedSpeed
		{
			get { return _maxAllowedSpeed; }
			set { _maxAllowedSpeed = value; }
		}

		public bool WeatherEnabled
		{
			get { return _weatherEnabled; }
			set { _weatherEnabled = value; }
		}

		/// <summary>
		/// Returns the wall-clock seconds of active running, counted from finished segments plus
		/// the current one. For example, 120 s banked plus a segment resumed 30 s ago gives 150.
		/// While paused it returns only the banked value.
		/// </summary>
		public double RunTime 
        {
            get 
            { 
                if(!_startTick.HasValue)
                {
                    return _addThisToTime;
                }
                double time = 0;
                try{
                    time = _addThisToTime + (DateTime.Now - _startTick.Value).TotalSeconds;
                }catch (InvalidOperationException){
                    // nothing, don't know why, but it is throwing an exception when starttick fluctuates back & forth. Just return 0, shouldn't matter as it will correct itself anyway
                } 
                
                return time;
                
            }
        }

		/// <summary>
		/// Holds the sum of the Delta values of recorded coordinates, plus the time of the batch
		/// added at an automatic start or resume.
		/// </summary>
		public double NetRunTime { get; set; }

		/// <summary>
		/// Is set by CreateRun from the inserted run's Id. It is also the prefix that the temporary
		/// coordinate files use to identify this run.
		/// </summary>
		public string RunId { get; internal set; }

        public double RunDistance { get {return _distance;} }

        /// <summary>
        /// Gives every processed fix, recorded or not, an increasing Order starting at 1. Saving
        /// sorts by this value, and the saved Orders can have gaps.
        /// </summary>
        private int _counter = 1;

        private double _splitDistance = 0;

		/// <summary>
		/// Holds seconds per metre, the inverse of a speed in m/s, and is recomputed on every fix.
		/// </summary>
		public double Pace { get; set; }
        /// <summary>
        /// Starts at double.MaxValue and keeps its last value whenever a fix does not meet the
        /// conditions for an update.
        /// </summary>
        public double ReliablePace { get; set; }

        /// <summary>
        /// Holds the coordinates recorded since the last flush to a temporary file.
        /// </summary>
        private List<Coordinate> _coordinatesToBeSaved;

        /// <summary>
        /// Holds the latest fixes whether or not they were recorded, capped at
        /// _lastFewCoordinatesDesiredSize. It is cleared by PauseRun and is locked by every reader
        /// and writer.
        /// </summary>
        private List<Coordinate> _lastFewCoordinates;
        private int _lastFewCoordinatesDesiredSize;

        /// <summary>
        /// Holds four sliding speed windows in m/s. The recent ones keep the last 5 values and the
        /// others keep the last 10, one pair from device-reported speed and one pair computed from
        /// positions.
        /// </summary>
        private Queue<double?> _recentSpeedMeasurements;
        private Queue<double?> _speedMeasurements;
        private Queue<double?> _recentSpeedMeasurementsFromPositionData;
        private Queue<double?> _speedMeasurementsFromPositionData;

        public delegate void SplitDelegate(HeartRateSplit s);

        /// <summary>
        /// Each tuple holds the split length, its callback, the running accumulator for that split,
        /// and whether the split repeats after it fires.
        /// </summary>
        private List<Tuple<double, SplitDelegate, HeartRateSplit, bool>> _splitNotificationDelegates;

        public event EventHandler BatteryWarningEvent;
        public event EventHandler GPSWarningEvent;
        public event EventHandler GPSNoDataEvent;
        public event EventHandler MaximalSpeedWarningEvent;
        public event EventHandler RunAutoStartedEvent;
        public event EventHandler RunAutoPausedEvent;
        public event EventHandler RunAutoResumedEvent;
        public event EventHandler VeryLongRunEvent;
        public event EventHandler<HeartRateDataUpdatedArgs> HeartRateDataReceivedEvent;

        public event EventHandler<HeartRateMonitorConnectionChangedArgs> HRMConnectionChangedEvent;

        // This event can be useful for views that are mostly showing the live position, like in the 3d view. Event gets fired only if the app position data actually changed
        public event EventHandler<CoordinateRecordedEventArgs> CoordinateRecordedEvent;

        public bool AutoStartEnabled
        {
            get { return _autoStartEnabled; }
            set { _autoStartEnabled = value; }
        }

        public bool AutoResumeEnabled
        {
            get { return _autoResumeEnabled; }
            set { _autoResumeEnabled = value; }
        }

        public bool AutoPauseEnabled
        {
            get { return _autoPauseEnabled; }
            set { _autoPauseEnabled = value; }
        }

        /// <summary>
        /// Is true from StartRun or an automatic start until StopRun or DiscardRun, and stays true
        /// while the run is paused.
        /// </summary>
        public bool isTracking { get { return _isTracking; } }

        public bool isPaused { get { return _paused; } }

        public double SplitDistance { get { return _splitDistance; } set { _splitDistance = value; } }

        private IAzureMobileClientService _azureService;

        private IMvxFileStore _fileStore;
        private IMvxFileStoreAsync _fileStoreAsync;
        private RunType _runType;
        private List<RunInterval> _runIntervals;
        private string _intervalTrainingName;
        private double _pacerDistance = 0;
        private double _pacerTime = 0;

        private IHRMService _hrmService;

        private IStepCounterService _stepCounterService;

        private uint? _totalStepsFromSensor;

        /// <summary>
        /// Subscribes to position, heart-rate and step events and starts the timers at
        /// construction, before any run exists. A null autoStartThreshold leaves automatic start
        /// disabled.
        /// </summary>
        public RunRecorder(double? autoStartThreshold, bool autoResume = false, bool autoPause = false, bool liveTracking = false)
        {
            _azureService = Mvx.Resolve<IAzureMobileClientService>();
            _fileStore = Mvx.Resolve<IMvxFileStore>();
            _fileStoreAsync = Mvx.Resolve<IMvxFileStoreAsync>();
            _hrmService = Mvx.Resolve<IHRMService>();
            _stepCounterService = Mvx.Resolve<IStepCounterService>();

            _lastFewCoordinates = new List<Coordinate>();
            _recentSpeedMeasurements = new Queue<double?>();
            _speedMeasurements = new Queue<double?>();
            _recentSpeedMeasurementsFromPositionData = new Queue<double?>();
            _speedMeasurementsFromPositionData = new Queue<double?>();
            // Sizes the coordinate window so every consumer has enough data: 2 + max(max(10, 5),
            // 3) = 12 coordinates.
            _lastFewCoordinatesDesiredSize = 2 + Math.Max(Math.Max(RELIABLE_PACE_AVERAGE_SAMPLE_SIZE, PACE_AVERAGE_SAMPLE_SIZE), AUTOSTART_COORDINATES_IN_RANGE_SAMPLE_SIZE);

            _locator = Mvx.Resolve<IGeolocator>();
            _locator.DesiredAccuracy = 10;
            _locator.PositionChanged += _locator_PositionChanged;
            _locator.StartListening(5000, 5, false);

            _coordinatesToBeSaved = new List<Coordinate>();

            // Each timer fires first after its first TimeSpan and then again after each second
            // one. The save timer runs every 10 minutes, the GPS check after 30 s and then every
            // minute, the battery check after 30 s and then every 5 minutes, the weather fetch
            // every 2 minutes, and the very-long-run notice after 3 h 30 min and then every 10
            // minutes.
            _saveToDBTimer = new TimerPCL.Timer(SaveToDBTimer_Tick, null, new TimeSpan(0, 10, 0), new TimeSpan(0, 10, 0));
            _gpsWatcherTimer = new TimerPCL.Timer(GPSWatcherTimer_Tick, null, new TimeSpan(0, 0, 30), new TimeSpan(0, 0, 60));
            _batteryCheckTimer = new TimerPCL.Timer(BatteryCheckTimer_Tick, null, new TimeSpan(0, 0, 30), new TimeSpan(0, 5, 0));
            _weatherDataTimer = new TimerPCL.Timer(WeatherDataTimer_Tick, null, new TimeSpan(0, 2, 0), new TimeSpan(0, 2, 0));
            _runIsVeryLongTimer = new TimerPCL.Timer(RunIsVeryLongTimer_Tick, null, new TimeSpan(3, 30, 0), new TimeSpan(0, 10, 0));

            if (autoStartThreshold.HasValue)
            {
                _autoStartEnabled = true;
                _autoStartSpeed = autoStartThreshold.Value;
            }
            _autoResumeEnabled = autoResume;
            _autoPauseEnabled = autoPause;

            // Setting this to MaxValue makes 1/ReliablePace close to zero, so CheckMaxSpeed stays
            // silent until a real estimate exists.
            ReliablePace = double.MaxValue;
            _splitNotificationDelegates = new List<Tuple<double, SplitDelegate, HeartRateSplit, bool>>();
            NetRunTime = 0;

            _hrmService.StartScanning(15, false);
            _hrmService.HeartRateUpdated += hrmService_HeartRateUpdated;

            _stepCounterService.SetupService();
            _stepCounterService.StepReadingChanged += StepCounterServiceOnStepReadingChanged;
        }

        /// <summary>
        /// Decides which saving branch StopRun takes in handleRunTypesAtSaving.
        /// </summary>
        public RunType RunType { get { return _runType; } set { _runType = value; } }

        // Used to describe an interval session, and is then saved to the Runs table.
        public List<RunInterval> RunIntervals { get { return _runIntervals; } set { _runIntervals = value; } }
        public string IntervalTrainingName { get { return _intervalTrainingName; } set { _intervalTrainingName = value; } }

        // Determines how far has to be run in total for pacer type runs
        public double PacerDistance { get { return _pacerDistance; } set { _pacerDistance = value; } }
        public double PacerTime { get { return _pacerTime; } set { _pacerTime = value; } }


        /// <param name="run">Determines the run type and any additional data the type might need to function correctly (such as interval data).</param>
        private async Task handleRunTypesAtSaving(Run run)
        {
            // Only Standard, Interval and Pacer types are written here. Any other RunType value
            // leaves the run without this final update.
            switch (this.RunType)
            {
                case RunType.Standard:
                    await HandleStandardRunTypeSaving(run);
                    break;
                case RunType.Interval:
                    await handleIntervalTypeAtSaving(run);
                    break;
                case RunType.Pacer:
                    await handlePacerTypeAtSaving(run);
                    break;
            }
        }

        private async Task HandleStandardRunTypeSaving(Run run)
        {
            run.Type = RunType.Standard;
            await _azureService.UpdateSyncedTableAsync(run);
        }
        /// <summary>
        /// Stamps the run type and session name on the run, updates it, and then gives every
        /// interval the current RunId before inserting them all in one call.
        /// </summary>
        private async Task handleIntervalTypeAtSaving(Run run)
        {
            run.Type = RunType.Interval;
            run.IntervalTrainingSessionName = this.IntervalTrainingName;
            await _azureService.UpdateSyncedTableAsync(run);

            // set ids in intervals and then save them.
            if (this.RunIntervals != null)
            {
                foreach (RunInterval ri in this.RunIntervals)
                {
                    ri.RunId = this.RunId;
                }
            }

            await _azureService.InsertAllSyncedTableAsync(RunIntervals);
        }

        /// <summary>
        /// Copies the pacer target distance and time onto the run before updating it.
        /// </summary>
        private async Task handlePacerTypeAtSaving(Run run)
        {
            run.Type = RunType.Pacer;
            run.PacerDistance = this.PacerDistance;
            run.PacerTime = this.PacerTime;

            await _azureService.UpdateSyncedTableAsync(run);
        }

        /// <summary>
        /// Each registration gets its own fresh accumulator, so two callbacks with the same length
        /// are counted independently.
        /// </summary>
        public void RegisterPeriodicSplitEvent(double length, SplitDelegate callback)
        {
            _splitNotificationDelegates.Add(new Tuple<double, SplitDelegate, HeartRateSplit, bool>(length,callback,new HeartRateSplit(),true));
        }

        public void RemovePeriodSplitEvent(double length, SplitDelegate callback)
        {
            // Matches on both the length and the delegate, and removes only the first matching
            // entry if the same pair was registered twice.
            var pair = _splitNotificationDelegates.FirstOrDefault(t=> t.Item1 == length && t.Item2 == callback);
            if (pair != null)
            {
                _splitNotificationDelegates.Remove(pair);
            }
        }

        /// <summary>
        /// Registers a split that fires once and is then removed from the list by
        /// HandleSplitNotifications.
        /// </summary>
        public void RegisterSingleSplitEvent(double length, SplitDelegate callback)
        {
            _splitNotificationDelegates.Add(new Tuple<double, SplitDelegate, HeartRateSplit, bool>(length, callback, new HeartRateSplit(), false));
        }

        /// <summary>
        /// Throws if a run is already tracked, including one started automatically. If a run was
        /// already created on this recorder, CreateRun returns false and nothing changes, so a
        /// stopped recorder cannot start a second run.
        /// </summary>
        public async Task StartRun()
        {
            if (_isTracking)
            {
                throw new InvalidOperationException("Trying to start a run that is already active.");
            }

            if (await CreateRun())
            {
                _isTracking = true;
                _startTick = DateTime.Now;
            }
        }

        private async Task<bool> CreateRun(DateTime? startUTC = null)
        {
            if (_isStarted)
                return false;

            // Is set before the await, so a second caller, such as the auto-start path running
            // during a pending insert, sees it and gets false.
            _isStarted = true;

            _run = new Run(startUTC ?? DateTime.UtcNow);

            // save run details
            await _azureService.InsertSyncedTableAsync(_run);
            RunId = _run.Id;
            
            return true;
        }

        /// <summary>
        /// An active pause clears the coordinate window, so a later auto-resume only looks at fixes
        /// taken after the pause. It also adds the finished segment to _addThisToTime. For example,
        /// a segment started at 10:00:00 and paused at 10:05:00 adds 300 s.
        /// </summary>
        public void PauseRun()
        {
            if (_autopausing)
                return;

            if (_paused)
            {
                throw new InvalidOperationException("Trying to pause a run that's already paused.");
            }
            lock (_lastFewCoordinates)
            {
                _lastFewCoordinates.Clear();
            }

            _paused = true;
            _addThisToTime += _startTick.HasValue ? (DateTime.Now - _startTick.Value).TotalSeconds : 0;
            _startTick = null;
        }

        /// <summary>
        /// Empties all four speed windows, so Pace and ReliablePace are rebuilt from fixes taken
        /// after the resume. It also starts a new segment and drops the previous position, so the
        /// distance covered while paused is not counted.
        /// </summary>
        public void ResumeRun()
        {
            if(_autoresuming)
                return;

            if (!_paused)
            {
                throw new InvalidOperationException("Trying to resume a run that is not paused.");
            }
            lock (_speedMeasurements)
            {
                _speedMeasurements.Clear();  
            }           
            lock (_recentSpeedMeasurements)
            {
                _recentSpeedMeasurements.Clear();
            }
            lock (_recentSpeedMeasurementsFromPositionData)
            {
                _recentSpeedMeasurementsFromPositionData.Clear();
            }
            lock (_speedMeasurementsFromPositionData)
            {
                _speedMeasurementsFromPositionData.Clear();
            }

            _paused = false;
            _startTick = DateTime.Now;
            _prevPosCoord = null;
        }

        /// <summary>
        /// The order matters here. Automatic start and resume are switched off and the listeners
        /// stopped, so no new coordinates arrive. The last partial batch is then flushed so the
        /// merge sees every temporary file. The merged coordinates, the weather and the
        /// type-specific data are attached before the run is updated and the auxiliary data are
        /// generated. Finally the coordinate file is written and the temporary folder removed.
        /// </summary>
        public async Task StopRun()
        {
            if (!_isTracking)
            {
                throw new InvalidOperationException("Trying to stop an inactive run.");
            }

            AutoStartEnabled = false;
            AutoResumeEnabled = false;
            _isTracking = false;

            cleanUpWatchers();

            await SaveTempCoordinatesAsync();

            // Reloads the stored run record by Id and works on that copy rather than the in-memory
            // _run.
            var run = await _azureService.GetSyncedSingleItemtAsync<Run>(_run.Id);
            run.Coordinates = await MergeTempCoordinatesAsync();
            
            if (_weatherResponse != null)
            {
                run.WindDirection = _weatherResponse.WindDirection;
                run.WeatherCondition = _weatherResponse.WeatherCondition;
                run.Temperature = _weatherResponse.Temperature;
                run.Windspeed = _weatherResponse.Windspeed;
            }

            await handleRunTypesAtSaving(run);

			await MaintenanceTasks.generateAuxilliaryRunData(run, true, true);

            await SaveCoordinatesAsync(run.Id,run.Coordinates);
        }

        public void removeTimersAndListeners()
        {
            cleanUpWatchers();
        }

        /// <summary>
        /// Unhooks and stops the geolocator once. It then disconnects the heart-rate service and
        /// disposes the step counter on every call, and disposes each remaining timer.
        /// </summary>
        private void cleanUpWatchers()
        {
            if(_locator != null)
            {
                _locator.PositionChanged -= _locator_PositionChanged;
                _locator.StopListening();
                _locator = null;
            }

            var _sw = Stopwatch.StartNew();

            _hrmService.Disconnect();
            _sw.Stop();

            DisposeStepcounterService();

			if(_saveToDBTimer != null)
			{
				_saveToDBTimer.Dispose();
				_saveToDBTimer = null;
			}
			if(_batteryCheckTimer != null)
			{
				_batteryCheckTimer.Dispose();
				_batteryCheckTimer = null;
			}
			if(_gpsWatcherTimer != null)
			{
				_gpsWatcherTimer.Dispose();
				_gpsWatcherTimer = null;
			}
            if (_runIsVeryLongTimer != null)
            {
                _runIsVeryLongTimer.Dispose();
                _runIsVeryLongTimer = null;
            }
            if (_weatherDataTimer != null)
            {
                _weatherDataTimer.Dispose();
                _weatherDataTimer = null;
            }
        }

        /// <summary>
        /// Stops everything, drops the unsaved coordinates and the window, deletes the run record,
        /// and removes the temporary coordinate folder.
        /// </summary>
        public async Task DiscardRun()
        {
            if (!_isTracking)
            {
                throw new InvalidOperationException("Trying to discard an inactive run.");
            }

            _isTracking = false;
            cleanUpWatchers();

            _coordinatesToBeSaved = new List<Coordinate>();
            lock (_lastFewCoordinates)
            {
                _lastFewCoordinates = new List<Coordinate>();
            }
            await _azureService.DeleteRunFromSyncedTable(_run);
            DeleteTempCoordinates();
        }

        // how likely is this value from this distribution
        // 1. check how likely are the measurements in a roundness test
        // 2. if not rounded, go on with a t-test
        public static double PValue(Queue<double?> queue, double u_0)
        {
            // Locks the queue and keeps only speeds strictly between 0 and 100. With one value or
            // none it returns 1. When every value lies within 0.01 of a multiple of 0.25, the
            // rounded test is used instead of the t-test. For example, values 2.5, 2.75 and 3.0
            // are all treated as rounded.
            lock (queue)
            {
                var values = queue.Where(c => c.HasValue && c.Value > 0 && c.Value < 100).Select(c => c.Value);
                int n = values.Count();
                if (n <= 1)
                    return 1.0;
                // d % 0.25 is the distance above the lower multiple, and 0.25 minus it is the
                // distance to the upper one. For example, 3.26 leaves 0.01, which is not below
                // 0.01, so 3.26 counts as not rounded.
                int nRounded = values.Where(d => Math.Min(0.25 - d % 0.25, d % 0.25) < 0.01).Count();
                if (n == nRounded)
                    return PValueForRounded(values,u_0);
                // this is somewhat controversial, it is used in case of unavailable step sensors. It will make sure that the variance remains at human level running variance for paces (<=+-0.1m/s^2), as we don't know step count, 
                // and it will also be used in the test:) Problem now is, that it is slow to allow the pace value to change rapidly (it is slower in improving the resolution, i.e. the more reliablepace value is trusted, the less likely it will be changed faster than defined by variance).
                double var = MathStatic.Variance(values);
                double mean = MathStatic.Mean(values);
                // Sets a lower bound on the variance. With mean 3.1, u_0 3.0 and n 5, the t value
                // is 0.1 / sqrt(0.02 / 5), about 1.58, which gives a two-sided p of about 0.19
                // with 4 degrees of freedom.
                var = Math.Max(var, 0.02);
                double t_value = (mean - u_0) / Math.Sqrt(var / n);
                // Builds a standard Student t distribution with location 0, scale 1 and n minus 1
                // degrees of freedom.
                var dist = new StudentT(0, 1, n - 1); // deg = n-1
                double x = -1.0 * Math.Abs(t_value);
                double pval = dist.CumulativeDistribution(x); // this is one direction -avg..-inf
                return 2 * pval; // times two to take both sides into notice, save computational time by not computing the complicated cdf twice (result is symmetric)
            }
        }

		// Likelihood ratio test for rounded (categorised) data against a normal distribution with mean u_0
		public static double PValueForRounded(IEnumerable<double> values, double u_0)
		{
			// Treats each value as the centre of a bin 0.25 wide and estimates the variance from
			// the bin counts. It then compares the likelihood of the data at u_0 with the best
			// likelihood found over 21 candidate means from avg - 0.25 to avg + 0.25 in steps of
			// 0.025. The statistic 2 ln(best / at u_0) is tested against a chi-square distribution
			// with 1 degree of freedom.
			double width = 0.25;

			double avg = values.Average();
			var groupedData = values.GroupBy(d => d).Select(g => g);
			double gValueSum = 0;
			foreach (var g in groupedData)
			{
				int r = g.Count();
				// ui is the lower edge of the bin centred on this distinct value, and r is the
				// number of samples in that bin.
				double ui = g.First()-width/2;
				gValueSum += r * ((2*r + 1) * width * width / (6.0 * (r+1)) - (avg - ui) * (ui + width - avg));
			}
			double empiricalVariance = gValueSum / values.Count();
			double refZ = ProbabilityForCategorifiedDataForNormalDistribution(values, width, u_0, empiricalVariance);

			// Returning here also keeps G = maxZ / refZ from dividing by zero.
			if (refZ == 0)
				return 0; // impossible data for variance, returning 0 for p-value of impossibility

			// solve for max z given the sample & variance, and compute maximum likelihood ratio chi-square statistics
			double maxZ = 0;
			int precisionSteps = 10;

			// Runs i from -10 to 10, which gives 21 candidate means spaced width / 10 = 0.025
			// apart.
			for (int i = -1*precisionSteps; i <= precisionSteps; i++)
			{
				double testU = avg + i*width/precisionSteps;
				double z = ProbabilityForCategorifiedDataForNormalDistribution(values, width, testU, empiricalVariance);
				if (z > maxZ)
					maxZ = z;
			}
			double G = maxZ / refZ;
			// The scan is discrete, so refZ at u_0 can exceed every candidate. The clamp then
			// gives a statistic of 0 and a p-value of 1.
			double lhrStat = Math.Max(0, 2 * Math.Log(G));
			var chiSquare = new MathNet.Numerics.Distributions.ChiSquared(1);
			return 1 - chiSquare.CumulativeDistribution(lhrStat);
		}


		/// <summary>
		/// Multiplies, for each value, the normal probability mass of its bin [v - width/2, v +
		/// width/2]. A long sample can make this product reach 0, which PValueForRounded treats as
		/// impossible data.
		/// </summary>
		public static double ProbabilityForCategorifiedDataForNormalDistribution(IEnumerable<double> values, double width, double mean, double variance)
		{
			double probability = 1;
			var dist = MathNet.Numerics.Distributions.Normal.WithMeanVariance(mean, variance);
			foreach (var v in values)
				probability *= dist.CumulativeDistribution(v + width / 2) - dist.CumulativeDistribution(v - width / 2);
			return probability;
		}
		
        /// <summary>
        /// Converts the pace in seconds per metre into a speed in m/s with 1 / pace. Two combined
        /// p-values give a chi-square distribution with 4 degrees of freedom. For example, p1 = p2
        /// = 0.5 gives a statistic of 2.77, a CDF of about 0.40 and a result of about 0.60. If
        /// either p is 0, the log is negative infinity and the result is 0.
        /// </summary>
        public double PValueForCurrentPace(double pace)
        {
            // get p value 1 based on the "10 second"  pace
            double p1 = PValue(_recentSpeedMeasurements, 1.0 / pace);

            // get the pvalue based on this indirect statistics according to differences in the observed distance & velocity differences
            double p2 = PValue(_recentSpeedMeasurementsFromPositionData, 1.0 / pace);

            // combine these two by fisher's method (https://en.wikipedia.org/wiki/Fisher%27s_method)
            double fisherStat = -2.0 * (Math.Log(p1) + Math.Log(p2));
            double combinedP = new MathNet.Numerics.Distributions.ChiSquared(4).CumulativeDistribution(fisherStat);
            return 1.0 - combinedP;
        }

        /// <summary>
        /// Does the same as PValueForCurrentPace over the longer 10-sample windows, and u_0 here is
        /// also a pace in seconds per metre.
        /// </summary>
        public double PValueForReliablePace(double u_0)
        {
            double p1 = PValue(_speedMeasurements, 1.0 / u_0);
            double p2 = PValue(_speedMeasurementsFromPositionData, 1.0 / u_0);
            double fisherStat = -2.0 * (Math.Log(p1) + Math.Log(p2));
            double combinedP = new MathNet.Numerics.Distributions.ChiSquared(4).CumulativeDistribution(fisherStat);
            return 1.0 - combinedP;
        }

        /// <summary>
        /// Keeps the latest heart-rate reading so that the next position fix can attach it if it is
        /// recent enough, and then forwards the event.
        /// </summary>
        private void hrmService_HeartRateUpdated(object sender, HeartRateDataUpdatedArgs e)
        {
            HeartRateMeasurement = e.HeartRateMeasurement;
            if (HeartRateDataReceivedEvent != null)
                HeartRateDataReceivedEvent.Invoke(this, e);
        }

        /// <summary>
        /// Only unsubscribes from heart-rate updates and does not disconnect the service.
        /// </summary>
        public void DisposeHRM()
        {
            _hrmService.HeartRateUpdated -= hrmService_HeartRateUpdated;
        }

        public HeartRateMeasurement HeartRateMeasurement { get; set; }

        /// <summary>
        /// Stores the sensor's cumulative step count. The position handler turns it into a delta
        /// per fix.
        /// </summary>
        private void StepCounterServiceOnStepReadingChanged(object sender, StepCounterEventArgs stepCounterEventArgs)
        {
            _totalStepsFromSensor = (uint) stepCounterEventArgs.StepCount;
        }

        private void DisposeStepcounterService()
        {
            _stepCounterService.DisposeStepCounter();
            _stepCounterService.StepReadingChanged -= StepCounterServiceOnStepReadingChanged;
        }

        /// <summary>
        /// Fetches the weather only once. The method returns if weather is disabled or already
        /// stored. It needs a tracked run with more than two window coordinates and every
        /// DistanceDelta below 30. The last coordinate is copied under the lock and the request is
        /// made outside it, because await is not allowed inside a lock. A null response leaves the
        /// timer running to retry.
        /// </summary>
        private async void WeatherDataTimer_Tick(object StateInfo)
        {
            if (!_weatherEnabled || _weatherResponse != null)
            {
                return;
            }

            Coordinate recentCoordinate;
            lock (_lastFewCoordinates)
            {
                // The Count check runs first, so Max is never evaluated on an empty sequence.
                if (!isTracking || _lastFewCoordinates.Count <= 2 || !(_lastFewCoordinates.Select(c => c.DistanceDelta).Max() < 30))
                {
                    return;
                }

                recentCoordinate = _lastFewCoordinates.Last();
            }
        
            var response = await _azureService.GetWeatherDataAsync(recentCoordinate.Latitude, recentCoordinate.Longitude);

            if (response != null)
            {
                _weatherResponse = response;

                if (_weatherDataTimer != null)
                {
                    _weatherDataTimer.Dispose();
                    _weatherDataTimer = null;
                }
            }
        }


        /// <summary>
        /// A coordinate whose Speed is above MaxAllowedSpeed is never recorded. Derived classes can
        /// change this test.
        /// </summary>
        protected virtual bool isImpossible(Coordinate coord)
        {
            if (coord.Speed > MaxAllowedSpeed)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises the warning on every tick while the charge stays at or below the threshold. With
        /// the default of 30, a device at 30 % is warned every 5 minutes.
        /// </summary>
        private void BatteryCheckTimer_Tick()
        {
            if (Battery.Plugin.CrossBattery.Current.RemainingChargePercent <= BatteryThreshold)
            {
                if (BatteryWarningEvent != null)
                    BatteryWarningEvent.Invoke(this, new EventArgs());
            }
        }
        /// <summary>
        /// Writes the current batch to a new temporary file on each save-timer tick. This bounds
        /// how much data lives only in memory.
        /// </summary>
        private async void SaveToDBTimer_Tick()
        {
            await SaveTempCoordinatesAsync();
        }

        ///// <summary>
        ///// This timer event handler checks how long it has been since the last time a position GPS coordinate was recorded.
        ///// If this time is long enough, a GPSWarning event is fired.
        ///// </summary>
        private void GPSWatcherTimer_Tick()
        {
            // Compares against the last fix received, whether or not it was recorded. The warning
            // repeats every minute while fixes stay stale.
            if (DateTime.Now - _lastCoordinateReceivedTick > _GPSThreshold)
            {
                if (GPSWarningEvent != null)
                    GPSWarningEvent.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs for every fix, recorded or not. It builds the coordinate, updates the windows and
        /// pace values, checks for an automatic start or resume, records the fix when the run is
        /// active, advances distance and splits, and then raises CoordinateRecordedEvent.
        /// </summary>
        private async void _locator_PositionChanged(object sender, PositionEventArgs args)
        {
            // update last time coordinate received
            _lastCoordinateReceivedTick = DateTime.Now;

            if (sender != null)
            {
                Position position = args.Position;

                int? stepDelta = null;

                // A step delta is set only when both counts are known and the count has risen. For
                // example, a previous count of 1200 and a current count of 1212 give 12, and
                // anything else leaves it null.
                if (_totalStepsFromSensor.HasValue && _prevStepCount.HasValue)
                {
                    var totalSteps = _totalStepsFromSensor;
                    var newSteps = totalSteps - _prevStepCount;
                    if (newSteps.GetValueOrDefault() > 0)
                    {
                        newSteps = totalSteps - _prevStepCount;

                        stepDelta = (int) newSteps.GetValueOrDefault();
                    }

                }

                Coordinate coord = new Coordinate() { UTCTimeRecorded = _lastCoordinateReceivedTick, Order = _counter++ };
                coord.Latitude = position.Latitude;
                coord.Longitude = position.Longitude;
				// Delta is the number of seconds since the previous fix and DistanceDelta is the
				// approximate distance from it. Both are 0 for the first fix after construction or
				// ResumeRun.
				coord.Delta = (float)(_prevPosCoord == null?0:(DateTime.Now - _lastCoordinateAddedTick.Value).TotalSeconds);
				coord.DistanceDelta = _prevPosCoord != null?Coordinate.ApproximateD(position.Latitude, position.Longitude, _prevPosCoord.Latitude, _prevPosCoord.Longitude):0;
				coord.StepDelta = stepDelta;

                // The reference position and step count advance even for fixes that are not
                // recorded, so the next delta always measures from the latest fix.
                _prevPosCoord = position;
                if (_totalStepsFromSensor.HasValue)
                {
                    _prevStepCount = _totalStepsFromSensor;
                }
                
                _lastCoordinateAddedTick = DateTime.Now;

				// The heart rate is attached only when the reading is less than 5 seconds old.
				if (HeartRateMeasurement != null)
				{
					DateTimeOffset now = DateTime.Now;
					var diff = now - HeartRateMeasurement.Timestamp;
					if (diff.TotalSeconds < 5)
					{
						coord.Heartrate = HeartRateMeasurement.HeartRateValue;
					}
				}

                double lastFewCoordinatesAveragePace = 0;
                double lastFewCoordinatesAveragePaceFromStepCountDeltas = 0;
                lock (_lastFewCoordinates)
                {
                    _lastFewCoordinates.Add(coord);
                    if (_lastFewCoordinates.Count > _lastFewCoordinatesDesiredSize)
                    {
                        _lastFewCoordinates.RemoveAt(0);
                    }

                    // Takes the last 5 window coordinates and keeps those with positive time and
                    // distance. At least 3 must remain.
                    int firstIndex = Math.Max(_lastFewCoordinates.Count - PACE_AVERAGE_SAMPLE_SIZE, 0);
                    int count = Math.Min(_lastFewCoordinates.Count, PACE_AVERAGE_SAMPLE_SIZE);
                    var recentCoords = _lastFewCoordinates.GetRange(firstIndex, count).Where(c => c.Delta > 0 && c.DistanceDelta > 0);
					if (recentCoords.Count() > 2)
					{
						// Gives seconds per metre as total time over total distance. For example,
						// three coordinates of 2 s and 6 m each give 6 / 18 = 0.333 s/m, or 3 m/s.
						lastFewCoordinatesAveragePaceFromStepCountDeltas = recentCoords.Sum(c => c.Delta) / recentCoords.Sum(c => c.DistanceDelta);

                        // these coordinates are used to compute the pace from step count deltas, the last one is chosen as the one with the highest delta time (it has the position info to go with the most accurate step counts given)
                        double dist = Coordinate.ApproximateD(recentCoords.Last(), recentCoords.ElementAt(recentCoords.Count() - 3));
                        double dt = recentCoords.Last().Delta + recentCoords.ElementAt(recentCoords.Count() - 2).Delta;
                        double currentSpeedFromPositionData = dist / dt;

                        lock (_recentSpeedMeasurementsFromPositionData)
                        {
                            if (_recentSpeedMeasurementsFromPositionData.Count >= PACE_AVERAGE_SAMPLE_SIZE)
                            {
                                _recentSpeedMeasurementsFromPositionData.Dequeue();
                            }
                            _recentSpeedMeasurementsFromPositionData.Enqueue(currentSpeedFromPositionData);
                        }
                        lock (_speedMeasurementsFromPositionData)
                        {
                            if (_speedMeasurementsFromPositionData.Count >= RELIABLE_PACE_AVERAGE_SAMPLE_SIZE)
                            {
                                _speedMeasurementsFromPositionData.Dequeue();
                            }
                            _speedMeasurementsFromPositionData.Enqueue(currentSpeedFromPositionData);
                        }                        
                    }

                    // reliable pace with angles
                    List<Coordinate> recentCoordsWithCorrectBehaviour = _lastFewCoordinates.Where(c =>
                        MaxAllowedSpeed*1.5f > c.DistanceDelta && c.DistanceDelta > 3 && c.Delta > 0
                        ).ToList();
					// Keeps coordinates with a positive Delta and a DistanceDelta above 3 and
					// below 1.5 × MaxAllowedSpeed, which is 15 with the default. The Pace of the
					// last 10 of these is averaged, and with fewer than 10 the value stays 0.
					if (recentCoordsWithCorrectBehaviour.Count >= RELIABLE_PACE_AVERAGE_SAMPLE_SIZE)
					{
						lastFewCoordinatesAveragePace = recentCoordsWithCorrectBehaviour.GetRange(recentCoordsWithCorrectBehaviour.Count - RELIABLE_PACE_AVERAGE_SAMPLE_SIZE, RELIABLE_PACE_AVERAGE_SAMPLE_SIZE).Average(c => c.Pace);
					}
                }
                lock (_recentSpeedMeasurements)
                {
                    if (_recentSpeedMeasurements.Count >= PACE_AVERAGE_SAMPLE_SIZE)
                    {
                        _recentSpeedMeasurements.Dequeue();
                    }
                    _recentSpeedMeasurements.Enqueue(args.Position.Speed);
                    
                    // When all 5 device speeds lie between 0 and MaxAllowedSpeed, device speed
                    // gets about two thirds of the weight and the position-based pace one third.
                    // For example, an average of 4 m/s gives 2/4 = 0.5, and with 0.25 s/m this
                    // yields 0.333 × 0.75 ≈ 0.25. Otherwise only the position pace is used, which
                    // can be 0.
                    if (_recentSpeedMeasurements.Where(c => c != null && c.Value > 0 && c.Value < MaxAllowedSpeed).Count() == PACE_AVERAGE_SAMPLE_SIZE)
                    {
                        Pace = 0.333 * (2.0 / _recentSpeedMeasurements.Average(c => (double)c) + lastFewCoordinatesAveragePaceFromStepCountDeltas);
                    }
                    else
                    {
                        Pace = lastFewCoordinatesAveragePaceFromStepCountDeltas;
                    }
                }

                lock (_speedMeasurements)
                {
                    if (_speedMeasurements.Count >= RELIABLE_PACE_AVERAGE_SAMPLE_SIZE)
                    {
                        _speedMeasurements.Dequeue();
                    }
                    _speedMeasurements.Enqueue(args.Position.Speed);

                    // The value blends device speed with the filtered coordinate pace when both
                    // are available, uses device speed alone or the coordinate pace alone when
                    // only one is, and stays unchanged when neither is.
                    if (_speedMeasurements.Where(c => c != null && c.Value > 0 && c.Value < MaxAllowedSpeed).Count() >= RELIABLE_PACE_AVERAGE_SAMPLE_SIZE && lastFewCoordinatesAveragePace > 0)
                    {
                        ReliablePace = 0.333 * (2.0 / _speedMeasurements.Average(c => c.Value) + lastFewCoordinatesAveragePace);
                    }
                    else if(_speedMeasurements.Where(c => c != null && c.Value > 0 && c.Value < MaxAllowedSpeed).Count() >= RELIABLE_PACE_AVERAGE_SAMPLE_SIZE)
                    {
                        ReliablePace = 1/_speedMeasurements.Average(c => c.Value);
                    } else if (lastFewCoordinatesAveragePace > 0)
                    {
                        ReliablePace = lastFewCoordinatesAveragePace;
                    }
                }
                // Runs after ReliablePace is updated, so the warning reflects this fix.
                CheckMaxSpeed();

                // Autostart and autoresume
                var splitInfo = await AutoStartOrResumeCheck();

                // Don't add coordinates if impossible (speed etc.) or run is paused.
                var additionalLength = splitInfo?? new HeartRateSplit();

				// The splitInfo == null test keeps a coordinate that was just queued by an
				// automatic start or resume from being added a second time.
				if (splitInfo == null && !isImpossible(coord) && !isPaused && isTracking)
                { 
                    // Only record the route when run is actually active.
                    if (!_startTick.HasValue)
                    {
                        // If no segment start is set, the time of the first recorded fix starts
                        // the segment.
                        _startTick = _lastCoordinateAddedTick;
                    }
                    _coordinatesToBeSaved.Add(coord);

                    additionalLength = new HeartRateSplit{ Length = coord.DistanceDelta, Time  = coord.Delta} ;
                }
                else if (splitInfo != null)
                {
                    additionalLength = splitInfo;
                }

				// Distance, NetRunTime and splits advance only for recorded fixes or for an
				// automatic start or resume batch.
				if (additionalLength.Length > 0)
                {
                    _distance += additionalLength.Length;
					NetRunTime += additionalLength.Time;

                    HandleSplitNotifications(coord, additionalLength.Length, additionalLength.Time);
                }

                // Push event out for hax3d
                if (CoordinateRecordedEvent != null)
                {
                    // Is raised for every processed fix with a non-null sender, including paused
                    // and unrecorded ones.
                    CoordinateRecordedEvent.Invoke(this, new CoordinateRecordedEventArgs() {Position = args.Position, Coordinate = coord} );
                }
            }
        }

		/// <summary>
		/// Adds the distance and time to every registered accumulator. When one reaches its length,
		/// the overshoot is trimmed using the coordinate's pace to estimate the extra time. For
		/// example, a 1000 m target reached at 1007 m with 0.3 s/m reports 1000 m, removes 2.1 s,
		/// and starts the repeating split at 7 m and 2.1 s.
		/// </summary>
		private void HandleSplitNotifications(Coordinate coord, double distanceDelta, double timeDelta)
		{
            for (int i = 0; i < _splitNotificationDelegates.Count; i++)
            {
                // Item3 is updated in place, so these changes persist in the stored tuple until it
                // is replaced or removed.
                var split = _splitNotificationDelegates[i].Item3;
                var splitLength = _splitNotificationDelegates[i].Item1;
                var splitCallback = _splitNotificationDelegates[i].Item2;
                var shouldRepeat = _splitNotificationDelegates[i].Item4;

                split.Length += distanceDelta;
                split.Time += timeDelta;
                if (coord.HasHRMReading)
                {
                    split.HRSum += coord.Heartrate;
                    split.HRMeasurements++;
                }
                                
                if (split.Length >= splitLength)
                {
                    var extraLength = split.Length - splitLength;
                    var extraTime = extraLength * coord.Pace;
                    split.Length -= extraLength;
                    split.Time -= extraTime;

                    split.TryComputeAverageHR();

                    if (shouldRepeat)
                    {
                        var newSplit = new HeartRateSplit { Length = extraLength, Time = extraTime };
                        _splitNotificationDelegates[i] = new Tuple<double, SplitDelegate, HeartRateSplit, bool>(splitLength, splitCallback, newSplit, true);
                    }
                    else
                    {
                        // Decrementing i after RemoveAt keeps the loop from skipping the entry
                        // that shifts into this index.
                        _splitNotificationDelegates.RemoveAt(i);
                        i--;
                    }

					// The accumulator is reset or removed before this test, so a split with a
					// non-positive trimmed time or length is dropped without a callback.
					if(split.Time <= 0 || split.Length <= 0)
					{
						continue;
					}

                    splitCallback.Invoke(split);
                }
            }
		}
		
        /// <summary>
        /// Returns null at once unless automatic start or resume is enabled and the run is not
        /// actively recording. It orders the last 3 window coordinates by time and computes a speed
        /// and a heading for each pair.
        /// </summary>
        private async Task<HeartRateSplit> AutoStartOrResumeCheck()
        {
            HeartRateSplit split = null;
            if (!AutoStartEnabled && !AutoResumeEnabled || (isTracking && !isPaused))
            {
                return split;
            }
            var shallIStart = false;
            EventHandler eventToRaise = null;
			List<Coordinate> coords;
            lock (_lastFewCoordinates)
            {

                int firstIndex = Math.Max(_lastFewCoordinates.Count - AUTOSTART_COORDINATES_IN_RANGE_SAMPLE_SIZE, 0);
                int count = Math.Min(_lastFewCoordinates.Count, AUTOSTART_COORDINATES_IN_RANGE_SAMPLE_SIZE);
                coords = _lastFewCoordinates.GetRange(firstIndex, count).OrderBy(c => c.UTCTimeRecorded).ToList();
                List<double> speeds = new List<double>(); // instantaneous speed of the three last coordinate pairs
                List<double> angles = new List<double>();  // instantaneous turning angle of the three last coordinate pairs
                for (int i = 0; i < coords.Count; i++)
                {
                    for (int j = i + 1; j < coords.Count; j++)
                    {
                        var dV = new GarveRex.Portable.Model.Helpers.Vector(
                            Coordinate.PointFromCoordinateAndReference(coords[i], coords[j]));
                        double time = (coords[j].UTCTimeRecorded - coords[i].UTCTimeRecorded).TotalSeconds;

                        if (time != 0)
                        {
                            speeds.Add(dV.Norm / time);
                            angles.Add(Math.Atan2(dV.Y, dV.X));
                        }
                    }
                }
                // Filter based on angle & speed
				List<double> speedFiltered = speeds.Where(v => v > _autoStartSpeed && v <= _maxAllowedSpeed).ToList();
                // Starting requires all 3 pair speeds to be above _autoStartSpeed and at most
                // _maxAllowedSpeed. Every heading must also give a CounterClockwiseRotation below
                // π/6 or above 11π/6 against every heading. Fewer than 3 coordinates give fewer
                // than 3 pairs, so no start happens.
                List<double> anglesFiltered = angles.Where(a => angles.TrueForAll(b => (MathStatic.CounterClockwiseRotation(a, b) < (Math.PI / 6) || (MathStatic.CounterClockwiseRotation(a, b) > Math.PI * 11 / 6) ))).ToList();
                
                int measuredCount = 3;
                if (speedFiltered.Count() == measuredCount && anglesFiltered.Count() == measuredCount)
                {
                    shallIStart = true;
                }

            }

            bool resumedOrStarted = false;
            // An automatic start creates the run and then disables automatic start, so it cannot
            // fire again on this recorder.
            if (!_isTracking && shallIStart && AutoStartEnabled) // Autostart
            {
                if (await CreateRun())
                {
                    _isTracking = true;
                    eventToRaise = RunAutoStartedEvent;
                    resumedOrStarted = true;
                    AutoStartEnabled = false;
                }
            }
            else if (_isTracking && _paused && shallIStart && AutoResumeEnabled) // Autoresume
            {
                // The flag stays set until the resume event has been raised below.
                _autoresuming = true;
                _paused = false;
                eventToRaise = RunAutoResumedEvent;
                resumedOrStarted = true;
            }

            if (resumedOrStarted) {
                lock (_lastFewCoordinates)
                {
                    // Zeroing the first coordinate's deltas removes the gap before it, whether the
                    // time before the start or the pause. For example, three fixes 2 s and 5 m
                    // apart produce a batch of 10 m and 4 s.
                    coords[0].DistanceDelta = 0;
                    coords[0].Delta = 0;
                }
                split = new HeartRateSplit
                {
                    Length = coords.Sum(c => c.DistanceDelta),
                    Time = coords.Sum(c => c.Delta)
                };

                // The batch goes in front of any queued coordinates. SaveTempCoordinatesAsync
                // sorts by Order, which restores the sequence.
                _coordinatesToBeSaved.InsertRange(0, coords);
                // Moves the segment start back to the first fix of the batch in local time, so
                // RunTime includes the seconds before detection.
                _startTick = coords[0].UTCTimeRecorded.ToLocalTime();
                if (eventToRaise != null)
                    eventToRaise.Invoke(this, new EventArgs());
                _autoresuming = false;
                }

            return split;
        }

        private void CheckMaxSpeed()
        {
            // With the initial MaxValue, 1 / ReliablePace is close to zero, so no warning fires
            // before a real estimate exists.
            if (1/ReliablePace > MaxAllowedSpeed && ReliablePace > 0)
            {
                if (MaximalSpeedWarningEvent != null)
                    MaximalSpeedWarningEvent.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises the notice on every tick once the timer's first delay has passed.
        /// </summary>
        private void RunIsVeryLongTimer_Tick()
        {
            if (VeryLongRunEvent != null)
                VeryLongRunEvent.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Sorts a snapshot by Order, serializes it, and writes it to the next numbered file, so
        /// two existing files for the run give _3. Afterwards only the snapshot entries are
        /// removed, and coordinates added during the write stay for the next batch. An empty batch
        /// still writes a file.
        /// </summary>
        private async Task SaveTempCoordinatesAsync()
        {
            var savedCoordinates = _coordinatesToBeSaved.OrderBy(c=> c.Order).ToList();
            var coordString = JsonConvert.SerializeObject(savedCoordinates);

            _fileStore.EnsureFolderExists("TRTemp");
            // Counts every file in TRTemp whose name contains RunId to choose the next number.
            int fileCounter = _fileStore.GetFilesIn("TRTemp").Where(f => f.Contains(RunId)).Count() + 1;

            var fileName = $"{RunId}_TempCoords_{fileCounter}.json";

            var path = _fileStore.PathCombine("TRTemp", fileName);
            await _fileStoreAsync.WriteFileAsync(path, coordString);
            
            _coordinatesToBeSaved = _coordinatesToBeSaved.Except(savedCoordinates).ToList();
        }

        private void DeleteTempCoordinates()
        {
            _fileStore.EnsureFolderExists("TRTemp");
            // Deletes the whole TRTemp folder recursively, including files for any other run Id.
            _fileStore.DeleteFolder("TRTemp", true);
        }

        /// <summary>
        /// Reads every temporary file whose name contains RunId and appends their lists in the
        /// order GetFilesIn returns them. The result is not sorted again here.
        /// </summary>
        private async Task<List<Coordinate>> MergeTempCoordinatesAsync()
        {
            var coords = new List<Coordinate>();
            _fileStore.EnsureFolderExists("TRRuns");
            var filesOfInterest = _fileStore.GetFilesIn("TRTemp").Where(f => f.Contains(RunId));
            foreach (var file in filesOfInterest)
            {
                var path = _fileStore.PathCombine("TRTemp", file);
                var tryRead = await _fileStoreAsync.TryReadTextFileAsync(path);
                var coordsText = tryRead.Result;
                coords.AddRange(JsonConvert.DeserializeObject<List<Coordinate>>(coordsText));
            }
            return coords;
        }


        /// <summary>
        /// Writes the final coordinate file under TRRuns, named after the run Id, and then removes
        /// all temporary files.
        /// </summary>
        private async Task SaveCoordinatesAsync(string runId, List<Coordinate> coordinates)
        {
            var coordString = JsonConvert.SerializeObject(coordinates);
			_fileStore.EnsureFolderExists("TRRuns");
			var path = _fileStore.PathCombine("TRRuns", runId);
			await _fileStoreAsync.WriteFileAsync(path, coordString);

            DeleteTempCoordinates();
        }
    }
}
