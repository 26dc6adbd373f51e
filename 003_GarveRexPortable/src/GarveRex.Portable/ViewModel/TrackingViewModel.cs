/*
 * Abstract MvvmCross view model behind a run-recording screen. It owns a RunRecorder built from
 * global settings, listens to its coordinate, warning and heart-rate events, and turns them into
 * bindable properties, path segments, spoken messages and automatic pauses. Start, pause and
 * resume go through StartStopResumeRun and the guarded Wrap methods, while stop and discard close
 * the view, navigate away and reset the singleton view model. Three timers run: a GPS quality
 * check every 5 seconds from construction, a pace timeout rescheduled on each coordinate, and a
 * 250 ms UI refresh that exists only after setUpProgressTimer is called. Dispose unhooks the
 * recorder and heart-rate service handlers and disposes the timers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Core;
using TimerPCL;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Resources;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel.Utilities;

namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    /// Subclasses must implement the two analytics hooks. They may override the live-tracking
    /// hooks, which do nothing here, and the voice notification methods that choose the spoken
    /// text.
    /// </summary>
    [Preserve(AllMembers = true)]
    public abstract class TrackingViewModel : MvxViewModel, IDisposable
    {
        // SERVICES
        protected IAzureMobileClientService _azureService;
        /// <summary>
        /// Each time this service reports BackgroundRunRecorderConnected, it is handed the current
        /// Recorder.
        /// </summary>
        private	IBackgroundRunRecorder			_backgroundRunRecorder;
        private IHRMService _hrmService;
        private ITextToSpeech _textToSpeech;

        private IPopupService _popupService;

        // TIMER	
        private TimerPCL.Timer _paceTimeoutTimer, _gpsQualityTimer, _progressTimer;

        // COUNTERS
        private int _batteryWarningCounter, _GPSWarningCounter, _SpeedExceededWarningCounter, _interactWithAppCounter;

        /// <summary>
        /// Written by CheckGPSQuality on the GPS timer and bound through GPSQuality.
        /// </summary>
        private GPS_QUALITY _gpsQuality;
        /// <summary>
        /// Left at DateTime.MinValue until the first coordinate arrives, so CheckGPSQuality reports
        /// BAD until then.
        /// </summary>
        protected DateTime _lastCoordinateReceived;
        /// <summary>
        /// Stays null until a coordinate arrives. A lifted comparison with null is false, so only
        /// the age of the last fix decides quality while it is null.
        /// </summary>
        protected double? _lastCoordidateAccuracy;
        /// <summary>
        /// Re-entry guards used by WrapPauseRun and WrapResumeRun.
        /// </summary>
        private bool isPausing, isResuming;

        private  HeartRate _hrZoneDecisionMaker;
        /// <summary>
        /// Holds the last six processed zone decisions at most. A new zone is accepted only when
        /// every entry agrees.
        /// </summary>
        private Queue<HeartRateZone> _recentHeartRateZones;
        private HeartRateZone     _heartRateZone;

        /// <summary>
        /// Paired with _fastPaceFeedbackMode. checkOnFastFeedbackMode measures its time window from
        /// this value.
        /// </summary>
        protected DateTime _fastPaceFeedbackModeStarted = DateTime.MinValue;
        private	HeartRateMonitorConnectionStatus	_hrConnectionStatus;
        protected	IAnalyticsLogger			_analyticsLogger;
        /// <summary>
        /// Each inner list is one continuous stretch of the drawn path. A new list starts whenever
        /// a coordinate arrives with zero delta.
        /// </summary>
        private		List<List<Position>>	_pathSegments	= new List<List<Position>>();
        private		string					_startStopButtonImage;
        /// <summary>
        /// Starts at construction time, so a speed warning within the first 10 seconds is counted
        /// but not spoken.
        /// </summary>
        private		DateTime				_lastMaxSpeedWarning = DateTime.Now;
        /// <summary>
        /// Starts at MinValue so the first heart-rate reading passes the one-second throttle, and
        /// so the freshness check stays false until data arrives.
        /// </summary>
        private		DateTime				_lastHRMDataReceived = DateTime.MinValue;
        protected		bool					_fastPaceFeedbackMode;
        /// <summary>
        /// Set only through handleProgressIndicatorForPopup. Nothing in this class reads it.
        /// </summary>
        protected   bool                    _lockProgressIndicator;

        private Position _startCoordinate;
        /// <summary>
        /// These are public delegate fields, not events. The FireHRM handlers invoke them with null
        /// event args.
        /// </summary>
        public EventHandler HeartRateMonitorConnectedEvent;

        public EventHandler HeartRateMonitorDisconnectedEvent;
        private bool _showHRMData;

        // EVENTS
        public event EventHandler				PauseCommandExecutedEvent;
        public event EventHandler				ResumeCommandExecutedEvent;
        public event EventHandler				SurviveNavigationEvent;
        public event EventHandler				LocationDataProcessedEvent;
        public event EventHandler				StartCoordinateSetEvent;
        public event EventHandler				UpdateUIHandler;

        public MvxCommand                       StartStopCommand { get; internal set; }
        public MvxCommand                       StartRunCommand { get; internal set; }
        public MvxCommand                       PauseRunCommand { get; internal set; }
        public MvxCommand                       ResumeRunCommand { get; internal set; }
        public MvxCommand                       StopRunCommand { get; internal set; }
        public MvxCommand                       DiscardRunCommand { get; internal set; }
        public MvxCommand                       EnableLiveTrackingCommand { get; internal set; }
        public MvxCommand                       DisableLiveTrackingCommand { get; internal set; }
        public MvxCommand                       GoToSettingsCommand { get; internal set; }
        public MvxCommand                       GoStraightToSettings { get; internal set; }
        public MvxCommand                       GoToHelpCommand { get; internal set; }
        public MvxCommand                       StartStopLiveTrackingCommand { get; internal set; }

        public  MvxCommand LiveTrackingShareSocialNetworkCommand { get; set; }
        public  MvxCommand LiveTrackingShareSMSCommand { get; set; }
        public  MvxCommand LiveTrackingShareEmailCommand { get; set; }
        public  MvxCommand LiveTrackingShareClipboardCommand { get; set; }
        public MvxCommand RetryHRMSetupCommand { get; set; }

        public		RunRecorder				Recorder	{ get; set; }
        public		Position				LastCoordinate	{ get; set; }

        /// <summary>
        /// Never returns null: an empty Position is created on first read and is replaced when the
        /// first coordinate (Order 1) is recorded.
        /// </summary>
        public Position StartCoordinate {
            get
            {
                if (_startCoordinate == null)
                {
                    _startCoordinate = new Position();
                }
                return _startCoordinate;
            }
            set { _startCoordinate = value; }
        }

        public double RunTime { get; internal set; }
        public double RunDistance { get; internal set; }
        public double RunPace { get; internal set; }
        public double HeartRate { get; internal set; }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so setting the same status
        /// again is silent.
        /// </summary>
        public HeartRateMonitorConnectionStatus HeartRateMonitorConnectionStatus
        {
            get { return _hrConnectionStatus; }
            set
            {
                if (value != _hrConnectionStatus)
                {
                    _hrConnectionStatus = value;
                    RaisePropertyChanged(() => HeartRateMonitorConnectionStatus);
                }
            }
        } 

        public bool HeartRateDataReceivedRecently { get; set; }
        public string HeartRateMonitorName { get; set; }
        public double? HeartRateMonitorBatteryLevel { get; set; }

        public bool isPaused { get; internal set; }

        public List<List<Position>> PathSegments {
            get { return _pathSegments; }
        }

        public string StartStopImage {
            get { return _startStopButtonImage; }
            set { _startStopButtonImage = value; RaisePropertyChanged(() => StartStopImage); }
        }

        /// <summary>
        /// False when Recorder is null, so callers need not check it.
        /// </summary>
        public bool IsTracking { get { return Recorder != null && Recorder.isTracking; } }
        public bool IsDiscardingOrSaving { get; set; }

        /// <summary>
        /// Reports only whether a recorder exists, not whether any sharing is active.
        /// </summary>
        public bool IsLiveTrackingEnabled { get { return Recorder != null; } }
        public event EventHandler<LiveTrackingEnabledChangedEventArgs> LiveTrackingEnabledChangedEvent;
        public Object LiveTrackingContextMenu { get; set; }

        // HRM combined signal to determine corresponding UI language
        public Tuple<HeartRateMonitorConnectionStatus, string, double?, bool> HeartRateMonitorStatus
        {
            get
            {
                // Combines four values so a view can pick its wording from a single binding.
                // Setting the parts raises nothing for this property, so every writer raises
                // HeartRateMonitorStatus explicitly.
                return Tuple.Create(HeartRateMonitorConnectionStatus, HeartRateMonitorName, HeartRateMonitorBatteryLevel,
                    HeartRateDataReceivedRecently);
            }
        }

        /// <summary>
        /// Built from Recorder.RunId, so Recorder must be set before this is read.
        /// </summary>
        protected string LiveTrackingURL {
            get { return "http://www.livepace.example/?run=" + Recorder.RunId; }
        }

        #region Properties
        public GPS_QUALITY GPSQuality
        {
            get { return _gpsQuality; }
            // Raises PropertyChanged on every set, even when the value is unchanged, which happens
            // on every 5-second GPS check.
            internal set { _gpsQuality = value; RaisePropertyChanged(() => GPSQuality); }
        }

        public HeartRateZone HeartRateZone
        {
            get { return _heartRateZone; }
            internal set { _heartRateZone = value; RaisePropertyChanged(() => HeartRateZone); }
        }

        public bool ShowHRMData
        {
            get { return _showHRMData; }
            set { _showHRMData = value; RaisePropertyChanged(() => ShowHRMData); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The order matters. Recorder is created before the commands, because their can-execute
        /// lambdas read it, and before the event subscriptions. Settings are read only once here.
        /// </summary>
        public TrackingViewModel(IBackgroundRunRecorder backgroundRunRecorder, IAzureMobileClientService azureService, IHRMService hrmService,
            ITextToSpeech textToSpeech, IPopupService popupService,
            IAnalyticsLogger analyticsLogger)
        {
            _backgroundRunRecorder = backgroundRunRecorder;
            // The lambda reads Recorder when the event fires, so a recorder replaced later is the
            // one handed over.
            _backgroundRunRecorder.BackgroundRunRecorderConnected += (sender, args) =>
            {
                _backgroundRunRecorder.RunRecorder = Recorder;
            };

            _azureService = azureService;
            _hrmService = hrmService;
            _textToSpeech = textToSpeech;
            _popupService = popupService;
            _analyticsLogger = analyticsLogger;

            Recorder = new RunRecorder(Globals.Settings.WalkingSpeedSetting,
                Globals.Settings.AutoResumeEnabledSetting,
                Globals.Settings.AutoPauseEnabledSetting);

            // Always enabled. StartStopResumeRun decides which of start, pause or resume to run.
            StartStopCommand =
                new MvxCommand(StartStopResumeRun,
                    () => true);
            StartRunCommand =
                new MvxCommand(StartRun,
                    () => !Recorder.isTracking);
            // Stopping needs an active recording and a RunDistance above 10.0.
            // Recorder_CoordinateRecordedEvent refreshes this when the distance crosses the limit.
            StopRunCommand =
                new MvxCommand(StopRun,
                    () => Recorder.isTracking && RunDistance > 10.0);
            // Pause and resume depend on the view model's own isPaused flag, not on
            // Recorder.isPaused.
            PauseRunCommand =
                new MvxCommand(WrapPauseRun,
                    () => !isPaused);
            DiscardRunCommand =
                new MvxCommand(DiscardRun,
                    () => true);
            ResumeRunCommand =
                new MvxCommand(WrapResumeRun,
                    () => isPaused);
            // Settings and help open only before tracking or while the recorder is paused.
            // GoStraightToSettings skips that check.
            GoToSettingsCommand =
                new MvxCommand(GoToSettings,
                    () => !Recorder.isTracking || Recorder.isPaused);
            GoStraightToSettings =
                new MvxCommand(GoToSettings,
                    () => true);
            GoToHelpCommand =
                new MvxCommand(GoToHelp,
                    () => !Recorder.isTracking || Recorder.isPaused);
            StartStopLiveTrackingCommand =
                new MvxCommand(StartStopLiveTracking,
                    () => true);
            LiveTrackingShareEmailCommand =
                new MvxCommand(LiveTrackingEmail,
                    () => IsLiveTrackingEnabled);
            LiveTrackingShareSMSCommand =
                new MvxCommand(LiveTrackingSMS,
                    () => IsLiveTrackingEnabled);
            LiveTrackingShareSocialNetworkCommand =
                new MvxCommand(LiveTrackingSocialNetworks,
                    () => IsLiveTrackingEnabled);
            LiveTrackingShareClipboardCommand =
                new MvxCommand(LiveTrackingClipboard,
                    () => IsLiveTrackingEnabled);

            // HRM: ZONE DECISION
            _hrZoneDecisionMaker = new HeartRate(Globals.Settings.MaxHeartRateSetting,
                Globals.Settings.RestingHeartRateSetting);
            // The capacity of 6 matches the six-entry window kept in
            // Recorder_HeartRateDataReceivedEvent.
            _recentHeartRateZones = new Queue<HeartRateZone>(6);

            // Set through the properties so bindings receive the initial values.
            HeartRateZone = HeartRateZone.RECOVERY;
            HeartRateMonitorConnectionStatus = HeartRateMonitorConnectionStatus.DISCONNECTED;

            Recorder.CoordinateRecordedEvent += Recorder_CoordinateRecordedEvent;
            Recorder.BatteryWarningEvent += Recorder_BatteryWarningEvent;
            Recorder.GPSWarningEvent += Recorder_GPSWarningEvent;
            Recorder.MaximalSpeedWarningEvent += Recorder_MaximalSpeedWarningEvent;
            Recorder.HeartRateDataReceivedEvent += Recorder_HeartRateDataReceivedEvent;
            Recorder.HRMConnectionChangedEvent += Recorder_HRMConnectionChangedEvent;
            Recorder.VeryLongRunEvent += Recorder_VeryLongRunEvent;

            _hrmService.HeartRateMonitorConnected += FireHRMConnectedEvent;
            _hrmService.HeartRateMonitorDisconnected += FireHRMDisconnectedEvent;

            // First fires after 5 seconds and then every 5 seconds until Dispose.
            _gpsQualityTimer = new TimerPCL.Timer(CheckGPSQuality, null, new TimeSpan(0, 0, 5), new TimeSpan(0, 0, 5));

            this.StartStopImage = "res:ic_FAB_play.png";

            // The synthesizer setup method has an empty body.
            setupSynthesizer();
        }

        protected abstract void LogAnalyticsForSavedRun(IAnalyticsLogger logger);

        protected abstract void LogAnalyticsForDiscardedRun(IAnalyticsLogger logger);

        public void StartBackgroundRecording()
        {
            _backgroundRunRecorder.StartBackgroundService();
        }

        public void StopBackgroundRecording()
        {
            _backgroundRunRecorder.StopBackgroundService();
        }

        /// <summary>
        /// Despite its name, this handler sets CONNECTED when the args say connected. In every case
        /// it hides HRM data and invokes HeartRateMonitorDisconnectedEvent. A null battery level in
        /// the args keeps the previous value.
        /// </summary>
        private void FireHRMDisconnectedEvent(object sender, HeartRateMonitorConnectionChangedArgs eventArgs)
        {
            
            if (eventArgs.BatteryLevel != null)
            {
                this.HeartRateMonitorBatteryLevel = eventArgs.BatteryLevel; 
            }
            this.HeartRateMonitorName = eventArgs.DeviceName;

            if (eventArgs.IsConnected)
            {
                this.HeartRateMonitorConnectionStatus =
                    HeartRateMonitorConnectionStatus.CONNECTED;
            }
            else
            {
                this.HeartRateMonitorConnectionStatus =
                    HeartRateMonitorConnectionStatus.DISCONNECTED;
                
            }

            if (HeartRateMonitorDisconnectedEvent != null)
            {
                HeartRateMonitorDisconnectedEvent(this, null);
            }

            ShowHRMData = false;

            RaisePropertyChanged(() => HeartRateMonitorStatus);
        }

        /// <summary>
        /// Status changes only when IsConnected is true, yet ShowHRMData becomes true and
        /// HeartRateMonitorConnectedEvent fires in every case. A null battery level keeps the
        /// previous value.
        /// </summary>
        private void FireHRMConnectedEvent(object sender, HeartRateMonitorConnectionChangedArgs eventArgs)
        {
            if (eventArgs.BatteryLevel != null)
            {
                this.HeartRateMonitorBatteryLevel = eventArgs.BatteryLevel;
            }
            this.HeartRateMonitorName = eventArgs.DeviceName;

            if (eventArgs.IsConnected)
            {
                this.HeartRateMonitorConnectionStatus =
                    HeartRateMonitorConnectionStatus.CONNECTED;
            }
            if (HeartRateMonitorConnectedEvent != null)
            {
                HeartRateMonitorConnectedEvent(this, null);
            }

            ShowHRMData = true;
            RaisePropertyChanged(() => HeartRateMonitorStatus);
        }

        /// <summary>
        /// Replays the last known connection state into the bindings with made-up args. Battery
        /// level is untouched because those args carry none.
        /// </summary>
        public virtual void RestoreUI()
        {
            if (ShowHRMData)
            {
                FireHRMConnectedEvent(this,
                    new HeartRateMonitorConnectionChangedArgs()
                    {IsConnected = true, DeviceName = _hrmService.Name});
            }
            else
            {
                FireHRMDisconnectedEvent(this,
                    new HeartRateMonitorConnectionChangedArgs() {IsConnected = false, DeviceName = string.Empty});
            }
        }

        public virtual void SetupAfterSettingsChange()
        {
        }

        /// <summary>
        /// Returns too-slow or too-fast flags from the recorder's p-values, where a larger Pace is
        /// slower. Example with alpha 0.05: p at the required pace is 0.01 and Pace 6.5 is above
        /// the required 6.0, so TooSlow is set. If p at 6.0 plus wayOffFactor is 0.03, which is
        /// below alpha and above 0.01, WayTooSlow is also set.
        /// </summary>
        protected PaceObservationResult checkPace(double requiredPace, double wayOffFactor, double alpha = 0.05,
            double alphaReliable = 0.01)
        {
            double propPaceOnPace = Recorder.PValueForCurrentPace(requiredPace);
            double reliablePValue = Recorder.PValueForReliablePace(requiredPace);

            double propLowerPace = Recorder.PValueForCurrentPace(requiredPace - wayOffFactor);
            double propHigherPace = Recorder.PValueForCurrentPace(requiredPace + wayOffFactor);

            bool slowerThanRequired = propPaceOnPace < alpha && Recorder.Pace > requiredPace;
            bool fasterThanRequired = propPaceOnPace < alpha && Recorder.Pace < requiredPace;

            bool wayTooFast = false;
            bool wayTooSlow = false;

            if (slowerThanRequired)
            {
                wayTooSlow = propHigherPace < alpha && propHigherPace > propPaceOnPace;
            }
            if (fasterThanRequired)
            {
                wayTooFast = propLowerPace < alpha && propLowerPace > propPaceOnPace;
            }

            // PACE FOR A LONG TIME WRONG
            if (!slowerThanRequired && propPaceOnPace < 2*alpha && reliablePValue < alphaReliable &&
                Recorder.Pace > requiredPace)
            {
                slowerThanRequired = true;
            }
            if (!fasterThanRequired && propPaceOnPace < 2*alpha && reliablePValue < alphaReliable &&
                Recorder.Pace < requiredPace)
            {
                fasterThanRequired = true;
            }

            return new PaceObservationResult()
            {
                TooSlow = slowerThanRequired,
                WayTooSlow = wayTooSlow,
                TooFast = fasterThanRequired,
                WayTooFast = wayTooFast
            };
        }

        /// <summary>
        /// Starts the time window that checkOnFastFeedbackMode measures.
        /// </summary>
        protected virtual void startFastFeedbackMode()
        {
            _fastPaceFeedbackMode = true;
            _fastPaceFeedbackModeStarted = DateTime.Now;
        }

        /// <summary>
        /// Returns true for `duration` seconds after startFastFeedbackMode. The first call after
        /// that clears the mode and returns false. Example: 31 seconds after the start with the
        /// default 30, the mode ends.
        /// </summary>
        protected virtual bool checkOnFastFeedbackMode(int duration = 30)
        {
            if (_fastPaceFeedbackMode)
            {
                if ((DateTime.Now - _fastPaceFeedbackModeStarted).TotalSeconds < duration)
                    return true;
            }

            if (_fastPaceFeedbackMode)
                _fastPaceFeedbackMode = false;
            return false;
        }

        /// <summary>
        /// EVENTS
        /// </summary>

        private void Recorder_HeartRateDataReceivedEvent(object sender, HeartRateDataUpdatedArgs e)
        {
            // UPDATE HRM VM
            HeartRate = e.HeartRateMeasurement.HeartRateValue;

            // HeartRate is updated on every reading, but zone handling runs at most once per
            // second. Readings within a second of the last processed one stop here.
            if (DateTime.Now <= _lastHRMDataReceived.AddSeconds(1))
            {
                return;
            }
            _lastHRMDataReceived = DateTime.Now;

            // HANDLE HR ZONE
            HeartRateZone decision = _hrZoneDecisionMaker.Zone(HeartRate);
            // Dequeues before enqueueing once six entries exist, so the window never grows past
            // six.
            if (_recentHeartRateZones.Count > 5)
                _recentHeartRateZones.Dequeue();
            _recentHeartRateZones.Enqueue(decision);

            // A zone is accepted only when every queued decision agrees. Example: after MODERATE,
            // six processed HARD readings in a row switch to HARD. The very first reading, with a
            // single entry, is accepted at once and announced even if it equals the initial
            // RECOVERY.
            if (_recentHeartRateZones.Distinct().Count() == 1)
            {
                // HEART THE FIRST TIME OR THE SAME AS BEFORE
                if (_recentHeartRateZones.Count == 1 || decision != HeartRateZone)
                {
                    HeartRateZone = decision;
                    if (Globals.Settings.HeartRateZoneVoiceNotificationSetting)
                    {
                        voiceNotificationHeartRateZone(decision);
                    }
                }
            }
        }

        /// <summary>
        /// Precedence is searching, then connected, then connecting, then disconnected. A name is
        /// kept only while connected or connecting. Unlike the FireHRM handlers, a null battery
        /// level here overwrites the stored one.
        /// </summary>
        private void Recorder_HRMConnectionChangedEvent(object sender, HeartRateMonitorConnectionChangedArgs e)
        {
            if (e.IsSearching)
            {
                HeartRateMonitorConnectionStatus = HeartRateMonitorConnectionStatus.SEARCHING;
            }
            else if (e.IsConnected)
            {
                HeartRateMonitorConnectionStatus = HeartRateMonitorConnectionStatus.CONNECTED;
            }
            else if (e.IsConnecting)
            {
                HeartRateMonitorConnectionStatus = HeartRateMonitorConnectionStatus.CONNECTING;
            }
            else
            {
                HeartRateMonitorConnectionStatus = HeartRateMonitorConnectionStatus.DISCONNECTED;
            }

            if (HeartRateMonitorConnectionStatus == HeartRateMonitorConnectionStatus.CONNECTED ||
                HeartRateMonitorConnectionStatus == HeartRateMonitorConnectionStatus.CONNECTING)
            {
                HeartRateMonitorName = e.DeviceName;
            }
            else
            {
                HeartRateMonitorName = null;
            }

            HeartRateMonitorBatteryLevel = e.BatteryLevel;

            // Raised by name here, while the FireHRM handlers use the expression form.
            RaisePropertyChanged("HeartRateMonitorStatus");
        }

        /// <summary>
        /// OPERATIONS
        /// </summary>
        /// 

        public virtual void handleProgressIndicatorForPopup(bool isOpen)
        {
            // Only records the popup state.
            _lockProgressIndicator = isOpen;
        }

        /// <summary>
        /// async void, so callers cannot await it and exceptions are not returned to them. The
        /// button image switches before the recorder starts. Afterwards StopRunCommand is
        /// re-evaluated on the main thread, because its condition reads isTracking.
        /// </summary>
        protected virtual async void StartRun()
        {
            StartStopImage = "res:ic_FAB_pause.png";
            // start run recorder
            await Recorder.StartRun();

            if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting)
            {
                voiceNotificationRunStarted();
            }

            Dispatcher.RequestMainThreadAction(() => { StopRunCommand.RaiseCanExecuteChanged(); });
        }

        protected virtual async void StopRun()
        {
            // The progress popup appears before the recorder is stopped and is hidden only after
            // navigation.
            IsDiscardingOrSaving = true;
            _popupService.ShowProgressPopup("Save run", "saving your run...");

            LogAnalyticsForSavedRun(_analyticsLogger);

            bool hasExceptionBeenThrown = false;
            Exception exceptionThatOccurred = null;
            // An ArgumentException from StopRun is the only failure caught. Any other exception
            // leaves this async void method.
            try
            {
                await Recorder.StopRun();
            }
            catch (ArgumentException ex)
            {
                // no record points are available to store as run
                // fail safe catch if stop button can be pressed inappropriately
                // do not store the run in this case
                hasExceptionBeenThrown = true;
                exceptionThatOccurred = ex;
            }
            // server sync
            if (hasExceptionBeenThrown)
            {
                // On failure, the synced Run row with the current RunId is updated, the exception
                // is logged with that id, and LastRunCrashedWhenSavingSetting is set.
                var synchedTable =
                    await
                        _azureService.GetSyncedTableListAsync<Run>(r => r.Id == Recorder.RunId);
                var runToUpdate = synchedTable.SingleOrDefault();
                // this should be 'Not started'
                runToUpdate.Length = -2;

                await _azureService.UpdateSyncedTableAsync<Run>(runToUpdate);

                var metaData = new Dictionary<string, string>();
                metaData["run-identifier"] = Recorder.RunId;
                Globals.FireLogExceptionEvent(exceptionThatOccurred, metaData, Xamarin.Insights.Severity.Warning);

                Globals.Settings.LastRunCrashedWhenSavingSetting = true;
            }

            // One back-stack entry is removed and this view is closed before navigating. A failed
            // save goes to MainViewModel, and a successful one opens RunDetailViewModel for the
            // run id.
            Globals.RemoveFromBackStack(1);
            Close(this);
            if (hasExceptionBeenThrown)
            {
                ShowViewModel<MainViewModel>();
            }
            else
            {
                ShowViewModel<RunDetailViewModel>(new {id = Recorder.RunId});
            }
            _popupService.HideProgressPopup();

            // Resetting singletons will make for fresh view models if the user navigates back to recording.
            SingletonViewModelLocator.ResetTrackingRunViewModel();
        }

        /// <summary>
        /// Auto-start and auto-resume are switched off before the recorder is torn down. A
        /// recording in progress is discarded, and otherwise only the recorder's timers and
        /// listeners are removed.
        /// </summary>
        protected virtual async void DiscardRun()
        {
            IsDiscardingOrSaving = true;
            LogAnalyticsForDiscardedRun(_analyticsLogger);
            Recorder.AutoStartEnabled = false;
            Recorder.AutoResumeEnabled = false;

            if (IsTracking)
            {
                await Recorder.DiscardRun();
            }
            else
            {
                Recorder.removeTimersAndListeners();
            }
            Globals.RemoveFromBackStack(1);
            Close(this);
            // The ClearBackstack presentation bundle asks the presenter to clear history when
            // showing the main view.
            ShowViewModel<MainViewModel>(null,
                NavigationHelper.CreatePresentationBundle("NavigationMode",
                    "ClearBackstack"));

            // Resetting singletons will make for fresh view models if the user navigates back to recording.
            SingletonViewModelLocator.ResetTrackingRunViewModel();
        }

        /// <summary>
        /// ResumeRun runs synchronously, so the flag blocks only a nested call made while it runs,
        /// such as from a handler of ResumeCommandExecutedEvent.
        /// </summary>
        private void WrapResumeRun()
        {
            if (isResuming)
            {
                return;
            }
            isResuming = true;

            ResumeRun();

            isResuming = false;
        }

        /// <summary>
        /// isPaused is cleared and auto-resume is restored from settings before listeners are told.
        /// The recorder is resumed only when tracking, but the commands are refreshed in every
        /// case.
        /// </summary>
        protected virtual void ResumeRun()
        {
            isPaused = false;
            Recorder.AutoResumeEnabled = Globals.Settings.AutoResumeEnabledSetting;

            FireResumeCommandExecuteEvent();
            if (IsTracking)
            {
                // start run recorder
                Recorder.ResumeRun();
                if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting)
                {
                    voiceNotificationRunResumed();
                }

                StartStopImage = "res:ic_FAB_pause.png";
            }

            // CanExecuteChanged is raised on the main thread because bound controls are updated
            // from it.
            MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() =>
            {
                PauseRunCommand.RaiseCanExecuteChanged();
                ResumeRunCommand.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Same guard as WrapResumeRun, and it also covers pauses triggered by the speed and GPS
        /// warning handlers.
        /// </summary>
        private void WrapPauseRun()
        {
            if (isPausing)
            {
                return;
            }
            isPausing = true;

            PauseRun();

            isPausing = false;
        }

        /// <summary>
        /// Auto-resume is turned off first, so the recorder stays paused until ResumeRun restores
        /// the setting. isPaused becomes true even when no recording is active.
        /// </summary>
        protected virtual void PauseRun()
        {
            var programmaticInvodation = false;
            Recorder.AutoResumeEnabled = false;

            FirePauseCommandExecutedEvent();
            if (IsTracking)
            {
                Recorder.PauseRun();
                StartStopImage = "res:ic_FAB_play.png";

                if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting && !programmaticInvodation)
                {
                    voiceNotificationRunPaused();
                }
            }
            isPaused = true;
            if (!programmaticInvodation)
            {
                MvxSingleton<IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() =>
                {
                    PauseRunCommand.RaiseCanExecuteChanged();
                    ResumeRunCommand.RaiseCanExecuteChanged();
                });
            }
        }

        /// <summary>
        /// Checks are made in order: start when not tracking, pause when not paused, otherwise
        /// resume. Example: during an unpaused recording, StartRun cannot execute and PauseRun
        /// runs.
        /// </summary>
        protected virtual void StartStopResumeRun()
        {
            if (StartRunCommand.CanExecute())
            {
                StartRunCommand.Execute();
            }
            else if (PauseRunCommand.CanExecute())
            {
                PauseRunCommand.Execute();
            }
            else if (ResumeRunCommand.CanExecute())
            {
                ResumeRunCommand.Execute();
            }
        }

        protected virtual void EnableLiveTracking()
        {
            // override in subclasses
        }

        protected virtual void DisableLiveTracking()
        {
            // override in subclasses
        }

        /// <summary>
        /// This and the neighbouring live-tracking hooks are bound to commands in the constructor
        /// and do nothing unless a subclass overrides them.
        /// </summary>
        protected virtual void StartStopLiveTracking()
        {
            // override in subclasses
        }

        protected virtual void LiveTrackingSocialNetworks()
        {
            // override in subclasses
        }

        protected virtual void LiveTrackingSMS()
        {
            // override in subclasses
        }

        protected virtual void LiveTrackingEmail()
        {
            // override in subclasses
        }

        protected virtual void LiveTrackingClipboard()
        {
            // override in subclasses
        }

        /// <summary>
        /// NAVIGATION SHORTCUTS
        /// </summary>
        public virtual void GoToSettings()
        {
            // SurviveNavigationEvent is raised before navigating, so subscribers hear of it before
            // the settings view is shown.
            FireSurviveNavigationEvent();
            ShowViewModel<QuickSettingsViewModel>();
        }

        public virtual void GoToHelp()
        {
            FireSurviveNavigationEvent();
            // The anonymous object is passed as navigation parameters to select standard help.
            ShowViewModel<QuickHelpViewModel>(new {isStandardHelp = true, isIntervalHelp = false});
        }

        protected void FireSurviveNavigationEvent()
        {
            if (SurviveNavigationEvent != null)
            {
                SurviveNavigationEvent(this, new EventArgs());
            }
        }

        /// EVENTS ///

        protected void FirePauseCommandExecutedEvent()
        {
            if (PauseCommandExecutedEvent != null)
            {
                PauseCommandExecutedEvent(this, new EventArgs());
            }
        }

        protected void FireResumeCommandExecuteEvent()
        {
            if (ResumeCommandExecutedEvent != null)
            {
                ResumeCommandExecutedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// The counter rises on every call while voice warnings are on, even inside the 10-second
        /// quiet period, so only the first three calls can speak. Example: warnings at 15, 30 and
        /// 45 seconds are all spoken, and the third also pauses. If the third falls inside the
        /// quiet period, that pause is not triggered.
        /// </summary>
        public virtual void Recorder_MaximalSpeedWarningEvent(object sender, EventArgs e)
        {
            if (Globals.Settings.WarningVoiceNotificationSetting)
            {
                if (_SpeedExceededWarningCounter++ < 3)
                {
                    if ((DateTime.Now - _lastMaxSpeedWarning).TotalSeconds > 10)
                    {
                        _lastMaxSpeedWarning = DateTime.Now;
                        if (_SpeedExceededWarningCounter == 3 && PauseRunCommand.CanExecute())
                        {
                            PauseRunCommand.Execute();
                        }
                        voiceNotificationRunningSpeedExceeded();
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while the recorder is paused or voice warnings are off. The first three
        /// remaining warnings are spoken, and the third pauses the run when PauseRunCommand allows
        /// it, adding a note to the message.
        /// </summary>
        public virtual void Recorder_GPSWarningEvent(object sender, EventArgs e)
        {
            // user knows they have paused the run, then
            if (Recorder.isPaused || !Globals.Settings.WarningVoiceNotificationSetting)
            {
                return;
            }

            if (_GPSWarningCounter++ < 3)
            {
                bool sendPause = false;

                if (_GPSWarningCounter == 3 && PauseRunCommand.CanExecute())
                {
                    PauseRunCommand.Execute();
                    sendPause = true;
                }

                voiceNotificationNoLocationData(sendPause);
            }
        }

        /// <summary>
        /// Speaks for the first three events, with counter values 0, 1 and 2. From the fourth on it
        /// returns early.
        /// </summary>
        private void Recorder_VeryLongRunEvent(object sender, EventArgs e)
        {
            if (Globals.Settings.WarningVoiceNotificationSetting)
            {
                if (_interactWithAppCounter++ > 2)
                {
                    return;
                }
                voiceNotificationInteractWithApp();
            }
        }

        /// <summary>
        /// Only the first three battery warnings are spoken, and later ones are counted but silent.
        /// </summary>
        public virtual void Recorder_BatteryWarningEvent(object sender, EventArgs e)
        {
            if (Globals.Settings.WarningVoiceNotificationSetting)
            {
                if (_batteryWarningCounter++ < 3)
                {
                    voiceNotificationBatteryLevel();
                }
            }
        }

        /// <summary>
        /// sender is cast to RunRecorder, so the event must come from a RunRecorder.
        /// </summary>
        public virtual void Recorder_CoordinateRecordedEvent(object sender, CoordinateRecordedEventArgs e)
        {
            var recorder = sender as RunRecorder;

            // Comparing can-execute before and after updating the distance raises
            // CanExecuteChanged only when the distance crosses the 10.0 stop limit.
            var couldStop = StopRunCommand.CanExecute();
            RunDistance = recorder.RunDistance;
            if (couldStop != StopRunCommand.CanExecute())
            {
                Dispatcher.RequestMainThreadAction(() => { StopRunCommand.RaiseCanExecuteChanged(); });
            }
            RunPace = recorder.Pace;

            // set timeout on pace measurement
            int timeOutInSeconds = (int) (Math.Round((RunPace < 1.0 && 0.12 < RunPace ? RunPace : 1.0) * 15.0) + 2);
            try
            {
                if (_paceTimeoutTimer != null)
                {
                    // Each coordinate pushes the timeout back. If no coordinate arrives in time,
                    // AutoAdjustPace runs every 500 ms.
                    _paceTimeoutTimer.Change(
                        new TimeSpan(0, 0, timeOutInSeconds),
                        new TimeSpan(0, 0, 0, 0, 500));
                }
                else
                {
                    _paceTimeoutTimer = new TimerPCL.Timer(AutoAdjustPace, null,
                        new TimeSpan(0, 0, timeOutInSeconds),
                        new TimeSpan(0, 0, 0, 0, 500));
                }
            }
            catch (ObjectDisposedException)
            {
                _paceTimeoutTimer = new TimerPCL.Timer(AutoAdjustPace, null,
                    new TimeSpan(0, 0, timeOutInSeconds),
                    new TimeSpan(0, 0, 0, 0, 500));
            }

            Position position = new Position(e.Position);

            if (position != null)
            {
                LastCoordinate = position;
                _lastCoordinateReceived = DateTime.Now;
                // The accuracy and the time are recorded for CheckGPSQuality.
                _lastCoordidateAccuracy = e.Position.Accuracy;

                // Order 1 marks the first recorded coordinate, which becomes the start coordinate.
                if (e.Coordinate.Order == 1)
                {
                    // SET START COORDINATE
                    // WRAPPED INTO MOCKPOSITION
                    StartCoordinate = new Position(e.Position);
                    RaisePropertyChanged(() => StartCoordinate);
                }

                // DO NOT APPEND TO PATH WHEN DELTA IS 0
                if (!_pathSegments.Any() || e.Coordinate.Delta == 0.0)
                {
                    _pathSegments.Add(new List<Position>());
                }
                _pathSegments.Last().Add(LastCoordinate);

                // CROSS PLATFORM
                if (LocationDataProcessedEvent != null)
                {
                    LocationDataProcessedEvent(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Called by the pace timeout timer every 500 ms while no coordinate arrives. Each call
        /// makes the pace 10% slower, for example 5.0, then 5.5, then 6.05, and the UI timer shows
        /// it on its next tick.
        /// </summary>
        public void AutoAdjustPace()
        {
            RunPace = RunPace*1.1;
        }

        /// <summary>
        /// BAD when accuracy is above 20 or the last fix is over 20 seconds old. FAIR when accuracy
        /// is above 10 or the fix is over 5 seconds old. Otherwise GOOD. Example: accuracy 12 with
        /// a fix 2 seconds old gives FAIR.
        /// </summary>
        private void CheckGPSQuality()
        {
            if (_lastCoordidateAccuracy > 20 || (DateTime.Now - _lastCoordinateReceived).TotalSeconds > 20.0)
            {
                GPSQuality = GPS_QUALITY.BAD;
            }
            else if (_lastCoordidateAccuracy > 10 || (DateTime.Now - _lastCoordinateReceived).TotalSeconds > 5.0)
            {
                GPSQuality = GPS_QUALITY.FAIR;
            }
            else
            {
                GPSQuality = GPS_QUALITY.GOOD;
            }
        }

        /// <summary>
        /// The window is 5 seconds. It returns true only when the freshness flag flips, so callers
        /// raise the status property just on change.
        /// </summary>
        public bool refreshHeartRateDataReceivedRecently()
        {
            bool receivedRecently = (DateTime.Now - _lastHRMDataReceived).TotalSeconds < 5;
            if (receivedRecently != HeartRateDataReceivedRecently)
            {
                HeartRateDataReceivedRecently = receivedRecently;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Copies live values from the recorder and raises the bound properties on each UI tick.
        /// HeartRateMonitorStatus is raised only when heart-rate freshness changes.
        /// </summary>
        protected virtual void handleUIUpdate()
        {
            RunTime = Recorder.RunTime;
            if (Recorder.HeartRateMeasurement != null)
            {
                HeartRate = Recorder.HeartRateMeasurement.HeartRateValue;
            }

            if (refreshHeartRateDataReceivedRecently())
            {
                RaisePropertyChanged(() => HeartRateMonitorStatus);
            }

            RaisePropertyChanged(() => HeartRate);
            RaisePropertyChanged(() => RunPace);
            RaisePropertyChanged(() => RunDistance);
            RaisePropertyChanged(() => RunTime);
            RaisePropertyChanged(() => LastCoordinate);

            if (UpdateUIHandler != null)
            {
                UpdateUIHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any earlier refresh timer is disposed first, so at most one runs. Ticks arrive every 250
        /// ms.
        /// </summary>
        public void setUpProgressTimer()
        {
            if (_progressTimer != null)
            {
                _progressTimer.Dispose();
                _progressTimer = null;
            }

            _progressTimer = new TimerPCL.Timer(_UIUpdateTimer_Tick, null, TimeSpan.FromMilliseconds(250), TimeSpan.FromMilliseconds(250));
        }

        /// <summary>
        /// In the background the timer disposes itself instead of updating. setUpProgressTimer must
        /// be called again to restart refreshes.
        /// </summary>
        private void _UIUpdateTimer_Tick()
        {
            if (Globals.RunningInBackground == false)
            {
                handleUIUpdate();
            }
            else
            {
                if (_progressTimer != null)
                {
                    _progressTimer.Dispose();
                    _progressTimer = null;
                }
            }
        }

        /// <summary>
        /// False only while a non-cancellable message is being passed to the speech engine.
        /// </summary>
        private bool _allowMessageToBeCancelled = true;

        /// <summary>
        /// During a call made with cancellable false, any other call arriving before Speak returns
        /// is dropped. The finally block sets the flag back, so the block lasts only as long as
        /// that call.
        /// </summary>
        protected void voiceNotificationSpeakMessage(string message, bool cancellable = true)
        {
            if (!_allowMessageToBeCancelled)
            {
                return; // only allow uncancellable messages, if there is no active message utterance
            }

            try
            {
                _allowMessageToBeCancelled = cancellable;
                _textToSpeech.Speak(message);
            }
            catch (UnauthorizedAccessException)
            {
                // happens when phone screen activates after the speech has been triggered.
            }
            catch (TaskCanceledException)
            {
                // happens, because utteranceCompleted thinks that it needs to restart the previous cancelled utterance.
            }
            catch (Exception ex)
            {
                // NOTE: to debug, do NOT catch all exceptions!
                // only catch known:
                //      HResult = -2147199736 (speech: next utterance interrupts current one)
                //          HResult = -2147199735 (speech: first utterance gets recognized)
                //      0x80020101:  904 = SPERR_WRONG_THREAD
                if (ex.HResult != -2147199736 && ex.HResult != -2147199735 && ex.HResult != -2147024891 &&
                    ex.HResult != -2147199584)
                {
                    throw ex;
                }
            }
            finally
            {
                _allowMessageToBeCancelled = true;
            }
        }

        private void setupSynthesizer()
        {
        }

        protected virtual void voiceNotificationLiveCheering(string message)
        {
            voiceNotificationSpeakMessage(message);
        }

        protected virtual void voiceNotificationRunStarted()
        {
            var message = AppResources.RunStartedVoice;
            voiceNotificationSpeakMessage(message);
        }

        /// <summary>
        /// The message is chosen from the HeartRateZone property. The zone handler sets that
        /// property to the decision before calling, so the two agree there.
        /// </summary>
        protected virtual void voiceNotificationHeartRateZone(HeartRateZone zone)
        {
            var message = "";
            switch (HeartRateZone)
            {
                case HeartRateZone.RECOVERY:
                    message = AppResources.RecoveryZoneVoice;
                    break;
                case HeartRateZone.LIGHT:
                    message = AppResources.LightZoneVoice;
                    break;
                case HeartRateZone.MODERATE:
                    message = AppResources.ModerateZoneVoice;
                    break;
                case HeartRateZone.HARD:
                    message = AppResources.HardZoneVoice;
                    break;
                case HeartRateZone.SPEED:
                    message = AppResources.SpeedZoneVoice;
                    break;
            }
            voiceNotificationSpeakMessage(message);
        }

        protected virtual void voiceNotificationRunResumed()
        {
            var message = AppResources.RunResumedVoice;
            voiceNotificationSpeakMessage(message);
        }

        protected virtual void voiceNotificationRunPaused()
        {
            var message = AppResources.RunPausedVoice;
            voiceNotificationSpeakMessage(message);
        }

        protected virtual void voiceNotificationBatteryLevel()
        {
            var message = AppResources.BatteryLowVoice;
            voiceNotificationSpeakMessage(message);
        }

        protected virtual void voiceNotificationNoLocationData(bool willBePaused = false)
        {
            // This message is a literal, not a resource, and gets a pause note when the run is
            // being paused.
            var message = "No location changes have been detected in the last 30 seconds.";
            if (willBePaused)
            {
                message += " Run paused.";
            }
            voiceNotificationSpeakMessage(message);
        }

        protected virtual void voiceNotificationRunningSpeedExceeded()
        {
            var message = AppResources.SpeedExceededVoice;
            voiceNotificationSpeakMessage(message);
        }

        protected virtual void voiceNotificationInteractWithApp()
        {
            var message = AppResources.LongRunVoice;
            voiceNotificationSpeakMessage(message);
        }

        /// <summary>
        /// Public entry for Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private bool disposed = false;

        /// <summary>
        /// The disposed flag makes repeated calls harmless. Handlers are unhooked before the
        /// recorder's heart-rate monitor and the timers are disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                Recorder.CoordinateRecordedEvent -= Recorder_CoordinateRecordedEvent;
                Recorder.BatteryWarningEvent -= Recorder_BatteryWarningEvent;
                Recorder.GPSWarningEvent -= Recorder_GPSWarningEvent;
                Recorder.MaximalSpeedWarningEvent -= Recorder_MaximalSpeedWarningEvent;
                Recorder.HeartRateDataReceivedEvent -= Recorder_HeartRateDataReceivedEvent;
                Recorder.HRMConnectionChangedEvent -= Recorder_HRMConnectionChangedEvent;
                Recorder.VeryLongRunEvent -= Recorder_VeryLongRunEvent;

                _hrmService.HeartRateMonitorConnected -= FireHRMConnectedEvent;
                _hrmService.HeartRateMonitorDisconnected -= FireHRMDisconnectedEvent;

                Recorder.DisposeHRM();

                if (_paceTimeoutTimer != null)
                {
                    _paceTimeoutTimer.Dispose();
                }
                if (_gpsQualityTimer != null)
                {
                    _gpsQualityTimer.Dispose();
                }
                if (_progressTimer != null)
                {
                    _progressTimer.Dispose();
                    _progressTimer = null;
                }
            }

            disposed = true;
        }

        #endregion
    }
}
