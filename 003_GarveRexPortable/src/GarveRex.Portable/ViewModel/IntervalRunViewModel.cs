/*
 * Drives one interval-training run: it loads a preset or stored custom interval list, builds one
 * proportional progress-bar view model per interval, and starts an IntervalTrainingsession that
 * reports when each interval starts and completes. Handlers on those session events move the
 * active bar segment, announce each new interval by voice, log a RunInterval and a performance
 * score per finished interval, and speak a closing rating built from the average score. Two timers
 * run beside the session: one compares the runner's pace with the current target pace and tells
 * them to speed up or slow down, the other announces progress milestones and the next interval.
 * The periodic UI update turns the current interval's progress into elapsed/remaining values and
 * bar offsets. Until InitializeIntervals has created the session, the session-dependent members
 * are not usable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using TimerPCL;
using MvvmCross.Platform;

namespace GarveRex.Portable.ViewModel
{
    using Converter = GarveRex.Portable.Model.Converter;
    /// <summary>
    /// AllMembers keeps every member of this class, including those reached only through data
    /// binding, when the linker trims the assembly.
    /// </summary>
    [Preserve(AllMembers=true)]
    public class IntervalRunViewModel : TrackingViewModel
    {
        /// <summary>
        /// Screen width in pixels, read once in the constructor; handleUIUpdate uses it for the
        /// progress marker offset and for the full bar width once training has ended.
        /// </summary>
        private int _screenWidth;
        private IntervalTrainingsession _session;
        /// <summary>
        /// Bar segments in the same order as the session's interval list, so an index found in
        /// _session.Intervals also selects the matching segment here.
        /// </summary>
        private ObservableCollection<IntervalViewModel> _intervals;
        /// <summary>
        /// Segment of the interval that is running now; set on each interval start and read by
        /// handleUIUpdate to fill part of its width.
        /// </summary>
        private IntervalViewModel _currentIvm;

        private int _leftOffset;

        private Timer _paceObservationTimer;
        private Timer _progressObservationTimer;
        /// <summary>
        /// Signed streak counter for each interval: positive counts consecutive too-slow checks,
        /// negative counts consecutive too-fast checks, and zero means the pace is in range.
        /// </summary>
        private Dictionary<Interval, int> _observePaceInformation = new Dictionary<Interval, int>();
        /// <summary>
        /// One entry per completed interval that passed the time checks in
        /// TrainingSession_CompletedIntervalEvent; StopRun hands the list to the recorder.
        /// </summary>
        private List<RunInterval> _runIntervals;
        /// <summary>
        /// Performance of each completed interval that is neither minimum nor low intensity,
        /// clamped to 0..1; averaged for the end-of-training message.
        /// </summary>
        private List<double> _scores; 
  

        public ObservableCollection<IntervalViewModel> Intervals
        {
            get { return _intervals; }
            set
            {
                _intervals = value;
                RaisePropertyChanged(() => Intervals);
            }
        }

        public IntervalIntesity CurrentIntensity { get; internal set; } 
        /// <summary>
        /// Computed from the session each time it is read, so it reflects intensity changes made
        /// with the commands at once and needs InitializeIntervals to have run.
        /// </summary>
        public IntervalIntesity ScaledIntensity
        { 
            get { return _session.CurrentScaledIntesity (); } 
        }

        public string Name {get; set; }
        public double ElapsedLeftOffset { get; internal set; }
        public double RemainingRightOffset { get; internal set; }
        public double ProgressLeftOffset { get; internal set; }
        public double IntervalTimeElapsed { get; internal set; }
        public double IntervalTimeRemaining { get; internal set; }
        public double IntervalDistanceElapsed { get; internal set; }
        public double IntervalDistanceRemaining { get; internal set; }
        public bool CurrentIntervalIsDistanceBased { get; internal set; }
        public bool CurrentIntervalIsTimeBased { get; internal set; }
        public double PercentageProgress { get; set; }
        public double ElapsedIntervalWidth { get; set; }

        /// <summary>
        /// Width in pixels of the filled part of the whole bar; a plain field without notification,
        /// because handleUIUpdate raises its change after setting it.
        /// </summary>
        double _elapsedTotalProgress = 0;
        public double ElapsedTotalProgress {
            get { return _elapsedTotalProgress; }
            set { _elapsedTotalProgress = value;}
        }

        public MvxCommand IncreaseIntensity { get; internal set; }
        public MvxCommand DecreaseIntensity { get; internal set; }

        public IntervalRunViewModel(
            IAzureMobileClientService azureService,
            IBackgroundRunRecorder backgroundRecorder,
            IHRMService hrmService,
            ITextToSpeech textToSpeech,
            IPopupService popupService,
            IAnalyticsLogger analyticsLogger
        ) : base (backgroundRecorder, azureService, hrmService, textToSpeech, popupService, analyticsLogger)
        {
            _runIntervals = new List<RunInterval> ();

            Recorder.RunType = RunType.Interval;

            // After scaling the intensity, both commands re-evaluate on the main thread, because a
            // step up can re-enable decrease and reaching the maximum must disable increase.
            IncreaseIntensity  = new MvxCommand(() => {
                _session.IncreaseIntensity ();
                _analyticsLogger.LogEvent("Interval_Intensity_Changed", "Intensity", "Increased");
                Dispatcher.RequestMainThreadAction(() => {
                    
                    RaisePropertyChanged (() => ScaledIntensity); 
                    IncreaseIntensity.RaiseCanExecuteChanged ();
                    DecreaseIntensity.RaiseCanExecuteChanged ();
                });
            }, 
                                            () => { return _session != null && _session.Active
                && !_session.CurrentScaledIntesity().IsMax;
            }
            );


            DecreaseIntensity  = new MvxCommand (() => {
                _session.DecreaseIntensity ();
                _analyticsLogger.LogEvent("Interval_Intensity_Changed", "Intensity", "Decreased");
                Dispatcher.RequestMainThreadAction(() => {
                    RaisePropertyChanged (() => ScaledIntensity); 
                    IncreaseIntensity.RaiseCanExecuteChanged ();
                    DecreaseIntensity.RaiseCanExecuteChanged ();
                });
            }, 
            ()  => {
                // Mirror of the increase rule: disabled at the minimum intensity or when no active
                // session exists.
                return _session != null && _session.Active 
                && !_session.CurrentScaledIntesity().IsMin;
            }
            );

            _screenWidth = (int)Mvx.Resolve<IScreenService> ().GetScreenWidth ();
            setUpProgressTimer ();
            _scores = new List<double> ();
        }

        public bool Initialized { get; private set; }

        public async Task Init(string id)
        {
            // Set before the awaits below, so the flag is already true while loading is still in
            // progress.
            Initialized= true;

            PaceCalculation paceCalc = await PaceCalculation.McMillanBaseOrDefault(_azureService);
            // A non-null result means the id names a preset training; otherwise the id is treated
            // as the key of a stored custom training.
            List<Interval> intervalList = IntervalTrainingsession.IntervalsByName (id, paceCalc);
            if (intervalList != null) {
                await InitializeIntervals (intervalList, IntervalTrainingsession.Name (id));
                _analyticsLogger.LogEvent("Interval_Run_Started", "Interval_Training_Type", "Preset");
            } else {
                
                var training = await _azureService.GetSyncedSingleItemtAsync<IntervalTraining> (id);

                // An unknown id closes this view model instead of starting a run without
                // intervals.
                if (training == null) {
                    Close (this); // dismiss
                    return;
                }
                var intervals = await _azureService.GetSyncedTableListAsync<IntervalTrainingSessionInterval> ();
                // The synced interval table holds rows for every custom training, so only rows
                // whose TrainingSessionId matches this training are kept.
                training.Intervals = intervals.Where (i => {
                    return i.TrainingSessionId == training.Id;
                }).ToList();

                intervalList = IntervalTrainingSelectionViewModel.IntervalTrainingSessionToIntervalList (training.OrderedIntervals);
                await InitializeIntervals (intervalList, training.Name);
                _analyticsLogger.LogEvent("Interval_Run_Started", "Interval_Training_Type", "Custom");
            }
        }

        public async Task InitializeIntervals(List<Interval> intervalList, string name)
        {
            // A null or empty list is rejected here, before any timer or session is created.
            if (intervalList == null || intervalList.Count == 0) {
                throw new ArgumentException ("Interval training requires a non-empty list of intervals");
            }
            // Created with infinite due time and period so it stays idle;
            // TrainingSession_StartedIntervalEvent arms it once an interval is running.
            _paceObservationTimer = new Timer (() => ObservePace(), 
                                               new Dictionary<Interval,int>(),
                                               System.Threading.Timeout.InfiniteTimeSpan, 
                                               System.Threading.Timeout.InfiniteTimeSpan);

            // First tick after 30 s, then every 5 s; the dictionary passed here is the state
            // ObserveProgress uses to record which announcements each interval already had.
            _progressObservationTimer  = new Timer ((o) => ObserveProgress(o), 
                                                    new Dictionary<Interval,List<Progress>>(),
                                                    new TimeSpan(0,0,30), 
                                                    new TimeSpan (0,0,5));
            
            Recorder.IntervalTrainingName = name;
            Name = name;
            // Bar segments are built before the session exists, because the started-interval
            // handler indexes _intervals as soon as an interval begins; passing 0 makes
            // setupIntervalVMs read the screen width itself.
            Intervals = setupIntervalVMs (intervalList, 0);
            _session = new IntervalTrainingsession (intervalList, Recorder);
            // Handlers are attached before Start is awaited, so events raised for the first
            // interval reach this view model.
            _session.CompletedIntervalEvent += TrainingSession_CompletedIntervalEvent;
            _session.StartedIntervalEvent += TrainingSession_StartedIntervalEvent;
            _session.CompletedEvent += TrainingSession_CompletedEvent;
            _session.DelayNextInterval (10); // 10s training start delay
            await _session.Start ();

            StartStopImage = "res:ic_FAB_pause.png";
        }

        public override void RestoreUI()
        {
            base.RestoreUI ();
			// The view is being shown again, so the progress timer is set up again and all
			// interval-dependent properties are re-raised for the fresh bindings.
			setUpProgressTimer ();
            updateUIForInterval ();
        }

        protected override void StopRun ()
        {
            // The session stops first and the collected run intervals go to the recorder before
            // the base class finishes stopping the run.
            _session.Stop ();
            Recorder.RunIntervals = _runIntervals;
            base.StopRun ();
        }

        protected override void DiscardRun ()
        {
            // Unlike StopRun, the collected run intervals are not handed to the recorder.
            _session.Stop ();
            base.DiscardRun ();
        }

        public override void GoToSettings()
        {
            FireSurviveNavigationEvent();
            ShowViewModel<QuickSettingsViewModel>();
        }

        public override void GoToHelp()
        {
            FireSurviveNavigationEvent();
            ShowViewModel<QuickHelpViewModel>(new { isStandardHelp = false, isIntervalHelp = true });
        }

        void TrainingSession_CompletedEvent (object sender, IntervalTrainingCompletedEventArgs e)
        {
            // The session has finished, so both intensity commands re-check whether they may still
            // run.
            Dispatcher.RequestMainThreadAction (() => {
                IncreaseIntensity.RaiseCanExecuteChanged ();
                DecreaseIntensity.RaiseCanExecuteChanged ();
            });

            if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting) {
                // ActuallyCompleted selects between the rated message for a finished training and
                // the plain ending.
                voiceNotifcationEndTraining (e.ActuallyCompleted);
            }
        }

        void TrainingSession_StartedIntervalEvent (object sender, StartedIntervalArgs e)
        {
            updateActiveInterval (e.Interval);

            try {
                // Every interval start re-arms pace checks: the first runs 16 s later and then
                // every 15 s. A timer that was already disposed throws, and that case is ignored.
                _paceObservationTimer.Change (new TimeSpan (0, 0, 16), new TimeSpan (0, 0, 15));
            } catch (ObjectDisposedException) {
            }

            if(Globals.Settings.IntervalTrainerVoiceNotificationSetting) {
                voiceNotificatonForNewInterval(e.Interval);
            }
        }

        /// <summary>
        /// Returns true when the absolute value of n is in the fixed list (1, 2, 3, 5, then every
        /// fourth number from 9 up to 81); ObservePace uses it to decide on which streak counts a
        /// voice prompt is spoken, so prompts grow sparser as a streak lasts.
        /// </summary>
        bool IsFibonacci(int n) {
            if (n < 0) {
                n *= -1;
            }
            return (new List<int> { 1, 2, 3, 5, 9, 13, 17, 21, 25, 29, 33, 37, 41, 45, 49, 53, 57, 61, 65, 69, 73, 77, 81}).Contains (n);
        }

        public void ObservePace()
        {
            if (checkOnFastFeedbackMode (30)) {
                return;
            } 
            // Pace is not judged while nothing is running, while the runner is paused, or when the
            // target is the minimum intensity.
            if (_session.Active && !ScaledIntensity.IsMin 
                && !Recorder.isPaused
            ) {
                
                Interval actualInterval = _session.CurrentInterval;

                // The first check of an interval starts its streak at zero.
                if (!_observePaceInformation.ContainsKey (actualInterval)) {
                    _observePaceInformation.Add (actualInterval, 0);
                }
                int numOfObservations = _observePaceInformation [actualInterval];

                // Size times the progress fraction gives the amount already covered, in seconds or
                // meters. Example: a 400 m interval at 0.5 progress gives 200.
                double progress = actualInterval.Size * actualInterval.Progress(); // needed because with no location fixes we do not get a Recorder.Distance;

                // With the 400 m example, 200 > 10 and 400 - 200 > 10, so the pace is checked; the
                // first and last 10 units of every interval are skipped.
                if (progress > 10 && actualInterval.Size - progress > 10) {
                    // i.e. give at least 10 m or 10 seconds for the pace to pick up accordingly
                    PaceObservationResult result = checkPace (ScaledIntensity.IntensityAsPace, 1 / 60.0);
                    if (result.TooSlow) {
                        // A too-slow result after a too-fast streak restarts counting at zero, so
                        // the counter always holds the current streak. Example: -2 becomes 0, then
                        // 1.
                        if (numOfObservations < 0) {
                            numOfObservations = 0;
                        }
                        numOfObservations++;
                        if (Globals.Settings.SpeedUpSlowDownVoiceNotificationSetting
                            && IsFibonacci (numOfObservations)
                        ) {
                            voiceNotificationSpeedup (!result.WayTooSlow); // only inform the user of the "little feedback"
                        }
                    } else if (result.TooFast) {
                        // Mirror of the slow case: a positive streak resets to zero and the
                        // counter then counts down, so the list check in IsFibonacci works on its
                        // absolute value.
                        if (numOfObservations > 0) {
                            numOfObservations = 0;
                        }
                        numOfObservations--;
                        if (Globals.Settings.SpeedUpSlowDownVoiceNotificationSetting
                            && IsFibonacci (numOfObservations)
                        ) {
                            voiceNotificationSlowDown (!result.WayTooFast); // only inform the user of the "little feedback"
                        }
                    } else {
                        // Back in range after any streak: the counter clears, and the correct-pace
                        // message is spoken only on that first in-range check.
                        if (numOfObservations != 0) {
                            numOfObservations = 0;
                            if (Globals.Settings.SpeedUpSlowDownVoiceNotificationSetting) {
                                voiceNotificationCorrectPace ();
                            }
                        }
                    }
                    _observePaceInformation [actualInterval] = numOfObservations;
                }

                // The product equals the absolute value, so this is true only on the first check
                // of a new too-slow or too-fast streak (1 or -1), and that is when fast feedback
                // starts.
                if (numOfObservations * Math.Sign (numOfObservations) == 1) {
                    // only receive incidents of being too fast or too slow here, not being in range
                    startFastFeedbackMode ();
                }
            }
        }

        void HandleFastFeedbackMode ()
        {
            // Runs on every recorded coordinate while fast feedback is on; it ends when the
            // recorder's p-value for the target pace exceeds 0.075, and it also requires the
            // runner not to be paused and interval voice notifications to be enabled.
            if (!Recorder.isPaused
                && Globals.Settings.IntervalTrainerVoiceNotificationSetting
                && Recorder.PValueForCurrentPace (ScaledIntensity.IntensityAsPace) > 0.075) {
                // then correction worked, continue normal observations

                Interval actual = _session.CurrentInterval;
                // Clearing the streak means the next timer check counts from zero instead of
                // continuing the old streak.
                if (_observePaceInformation.ContainsKey (actual)) {
                    _observePaceInformation [actual] = 0;
                }

                _fastPaceFeedbackMode = false;
                voiceNotificationCorrectPace ();
            }
        }

        public override void Recorder_CoordinateRecordedEvent (object sender, CoordinateRecordedEventArgs e)
        {
            base.Recorder_CoordinateRecordedEvent (sender, e);
            // Fast feedback is checked on each location update rather than on the 15 s pace timer.
            if (_fastPaceFeedbackMode) {
                HandleFastFeedbackMode ();
            }
        }

        public void ObserveProgress (object StateInfo)
        {
            // get progress percentage for current interval 

            if (_session.Active && Globals.Settings.IntervalTrainerVoiceNotificationSetting 
                && !Recorder.isPaused
            ) {
                // fire progress events every quarter or so
                var progressTracker = StateInfo as Dictionary<Interval,List<Progress>>; 
                Interval actualInterval = _session.CurrentInterval;
                // The lock covers only adding the interval's list; the reads and additions that
                // follow happen outside it.
                lock (progressTracker) {
                    if (!progressTracker.ContainsKey (actualInterval)) {
                        progressTracker.Add (actualInterval, new List<Progress> ());
                    }
                }
                List<Progress> alreadyRun = progressTracker [actualInterval];
                double progress = actualInterval.Progress ();
                // Milestones are announced only for intervals of 240 units or more, and the
                // quarter only from 480 units.
                if (actualInterval.Size >= 240d) {
                    if (480d <= actualInterval.Size && 0.25 <= progress && progress < .5
                        && !alreadyRun.Contains (Progress.ONE_QUARTER)) {
                        // only tell that we reached one quarter the progress if it is a longer interval
                        alreadyRun.Add (Progress.ONE_QUARTER);
                        voiceNotificationProgressThroughInterval (Progress.ONE_QUARTER);
                    } else if (.5 <= progress && progress < 1 && !alreadyRun.Contains (Progress.HALFWAY)) {
                        alreadyRun.Add (Progress.HALFWAY);
                        voiceNotificationProgressThroughInterval (Progress.HALFWAY);
                    } else if (.75 <= progress && progress < 1 && !alreadyRun.Contains (Progress.THREE_QUARTER)) {
                        alreadyRun.Add (Progress.THREE_QUARTER);
                        voiceNotificationProgressThroughInterval (Progress.THREE_QUARTER);
                    }
                }

                // The remaining amount is Size times (1 - progress), in seconds for time intervals
                // and meters for distance intervals. Example: a 400 m interval at 0.97 leaves 12,
                // so the next interval is announced.
                if (actualInterval.Size * (1 - progress) < 15 //i.e. 15s
                    && !alreadyRun.Contains (Progress.NEXT_SPLIT_ANNOUNCED)) {
        
                    // indicate that the next interval will start
                    int i = _session.Intervals.IndexOf (actualInterval);
                    // The last interval has no successor, so for it nothing is announced and no
                    // flag is recorded.
                    if (i + 1 < _session.Intervals.Count) {
                        // fire next interval event
                        Interval next = _session.Intervals [i + 1];
                        voiceNotificationPrepareForNewInterval (next);
                        alreadyRun.Add (Progress.NEXT_SPLIT_ANNOUNCED);
                    }
                }
            }
        }

        void voiceNotificationProgressThroughInterval (Progress progress)
        {
            string speechMessage = "";
            // Each milestone has its own text; any other value leaves the message empty.
            switch (progress) {
                case Progress.ONE_QUARTER:
                    speechMessage = "You finished one quarter!";
                    break;
                case Progress.HALFWAY:
                    speechMessage = "Halfway done!";
                    // and give target pace
                    double toMeters = Globals.Settings.UnitSetting == 0 ? 1000.0 : 1609.344;
                    string paceOutput = Converter.SecondsToHrMinSecLongFormat ((int)Math.Round (ScaledIntensity.IntensityAsPace * toMeters));
                    // don't tell the target pace when its min intensity since the task is to rest
                    if (!ScaledIntensity.IsMin) {
                        speechMessage += string.Format ("Remember your target pace is: {0}", paceOutput);
                    }
                    break;
                case Progress.THREE_QUARTER:
                    speechMessage = "three quarters done - keep it up.";
                    break;
            }
            voiceNotificationSpeakMessage (speechMessage);
        }

        void voiceNotificatonForNewInterval (Interval interval)
        {
            // give information about target pace computed according to wished inensity level
            double toMeters = Globals.Settings.UnitSetting == 0 ? 1000.0 : 1609.344;
            // The target pace is the session's scaled intensity for this interval, but the rest
            // check below uses the interval's own intensity.
            string paceOutput = Converter.SecondsToHrMinSecLongFormat ((int)Math.Round (_session.ScaledIntensity (interval).IntensityAsPace * toMeters));
            string kmOrMile = Globals.Settings.UnitSetting == 0 ? "kilometer" : "mile";

            string speechMessage = "";
            // Time intervals state their duration and distance intervals their distance with
            // units; the two type checks set the message independently.
            if (interval is TimeInterval) {
                string sizeOutput = Converter.SecondsToHrMinSecLongFormat ((int)Math.Round (interval.Size));
                if (interval.Intensity.IsMin) {
                    speechMessage = string.Format ("Rest for {0}", sizeOutput);
                } else {
                    speechMessage = string.Format ("Now run for {0}, target pace {1} per {2}", sizeOutput, paceOutput, kmOrMile);
                }
            }
            if (interval is DistanceInterval) {
                string sizeOutput = Converter.distanceToSpeechSynthesiserInsistOnUnits ((interval as DistanceInterval).Distance, Globals.Settings.UnitSetting == 0);
                if (interval.Intensity.IsMin) {
                    speechMessage = string.Format ("Rest for {0}", sizeOutput);
                } else {
                    speechMessage = string.Format ("Now run for {0}, target pace {1} per {2}", sizeOutput, paceOutput, kmOrMile);
                }
            }
            // The first interval in the session's list gets a get-ready preamble that includes the
            // training name.
            if (_session.Intervals.IndexOf (interval) == 0) {
                speechMessage = string.Format ("Get ready, {0} interval training starts in a few seconds. First interval: {1}", Name, speechMessage);
            }
            voiceNotificationSpeakMessage (speechMessage);
        }

        void voiceNotificationPrepareForNewInterval (Interval nextInterval)
        {
            string speechMessage = "";
            // A next interval at minimum intensity gets the last-push message and no level.
            if (nextInterval.Intensity.IsMin) {
                // cool down
                speechMessage = "Almost done, last push.";
            } else {
                string level = "";
                if (nextInterval.Intensity.IsLow) {
                    level = "low";
                } 
                if (nextInterval.Intensity.IsMid) {
                    level = "mid";
                }
                // Maximum is spoken as high; an intensity with none of these flags leaves the
                // level text empty.
                if (nextInterval.Intensity.IsHigh || nextInterval.Intensity.IsMax) {
                    level = "high";
                }
                speechMessage = string.Format ("Prepare to run at {0} intensity in a moment.", level);
            }
            voiceNotificationSpeakMessage (speechMessage);
        }

        protected override void voiceNotificationRunStarted ()
        {
            voiceNotificationSpeakMessage ("Interval training started.", true);
        }

        void voiceNotifcationEndTraining (bool completed)
        {
            string finition = "";
            // An empty score list counts as 0. Example: scores 0.9 and 0.85 average 0.875, above
            // 0.8 but not 0.92, so the second rating is chosen.
            double averageScore = _scores.Count () > 0 ? _scores.Average () : 0.0;
            if (completed && averageScore > .92) {
                finition = "well done, truly great achievement";
            } else if (completed && averageScore > .8) {
                finition = "solid performance you can be proud";
            } else if (completed && averageScore > .5) {
                finition = "A for effort";
            } else if (completed) {
                finition = "You're not a garverex yet but well done for working hard";
            }

            // Only a completed training says that tracking continues; otherwise the rating text is
            // empty and only the ending is spoken.
            string ending = "";
            if (completed) {
                ending = string.Format ("interval training ended. {0}. the app will keep tracking your run until you stop.", finition);
            } else {
                ending = string.Format ("interval training ended. {0}", finition);
            }
            voiceNotificationSpeakMessage (ending, true);
        }

        void voiceNotificationCorrectPace ()
        {
            voiceNotificationSpeakMessage("now running in target range, keep it up.", true);
        }

        void voiceNotificationSpeedup (bool aLittle = false)
        {
            string speedup = "speed up";
            if (aLittle) {
                speedup += " a little";
            }
            voiceNotificationSpeakMessage (speedup, true);
        }

        void voiceNotificationSlowDown (bool aLittle = false)
        {
            string slowDown = "slow down";
            if (aLittle) {
                slowDown += " a little";
            }
            voiceNotificationSpeakMessage (slowDown, true);
        }

        void TrainingSession_CompletedIntervalEvent (object sender, CompletedIntervalArgs e)
        {
            // Fast feedback ends with every interval, so a deviation in the next interval starts a
            // new feedback cycle.
            _fastPaceFeedbackMode = false;

            // build run intervals
            if (Recorder.NetRunTime > 0 
                && Recorder.NetRunTime - e.Split.Time > 0 // length measurement in interval at a location update can be later
            ) {
                // Only one of Time and Distance is set, depending on the interval type; the other
                // stays null. Pace is the current scaled target, not the interval's base
                // intensity.
                _runIntervals.Add (new RunInterval {
                    Time = (e.Interval as TimeInterval)?.Size,
                    Distance = (e.Interval as DistanceInterval)?.Distance,
                    End = Recorder.NetRunTime,
                    Duration = e.Split.Time,
                    Pace = ScaledIntensity.IntensityAsPace
                });
            }

            // evaluate interval performance
            if (!e.Interval.Intensity.IsMin && !e.Interval.Intensity.IsLow) {
                // proceed only if the interval was not about resting or keeping a very easy pace
                double perf = 0;
                if (e.Interval is TimeInterval) {
                    // For a time interval, Size divided by pace (seconds per meter) is the
                    // expected distance, and the result is actual over expected. Example: 120 s at
                    // 0.25 s/m expects 480 m; 432 m run gives 0.9.
                    perf = (e.Split.Length / ((e.Interval as TimeInterval).Size / e.Interval.Intensity.IntensityAsPace));
                } else if (e.Interval is DistanceInterval) {
                    // For a distance interval, expected time over actual time. Example: 400 m at
                    // 0.25 s/m expects 100 s; taking 125 s gives 0.8. A faster run would exceed 1
                    // and is clamped below.
                    perf = ((e.Interval as DistanceInterval).Size * e.Interval.Intensity.IntensityAsPace / e.Split.Time);
                }
                // A NaN result, for example 0 divided by 0, counts as a score of 0 instead of
                // spoiling the average.
                if (Double.IsNaN (perf)) {
                    perf = 0;
                }
                _scores.Add (Math.Min (1, Math.Max (0, perf)));
            }

            // give the user some time to regain before training goes on
            (sender as IntervalTrainingsession).DelayNextInterval (5);
        }

        // helper function for displaying the intervals in view
        public static ObservableCollection<IntervalViewModel> setupIntervalVMs (List<Interval> list, double elementWidth = 0)
        {
            // estimation of interval width in screen
            if (elementWidth == 0) {
                elementWidth = Mvx.Resolve<IScreenService> ().GetScreenWidth ();
            }
            // Each segment's width is its share of the summed sizes. Example: sizes 60, 120 and 60
            // on a 360 px bar give widths 90, 180, 90 at offsets 0, 90, 270.
            double intervalSize = list.Sum (i => i.Size);
            double percentOfElementWidth = 0;

            List<IntervalViewModel> ivmList = new List<IntervalViewModel> ();
            for (int i = 0; i < list.Count; i++) {
                var ivm = new IntervalViewModel () {
                    IsFirst = i == 0,
                    IsLast = i + 1 == list.Count,
                    Intensity = list [i].Intensity,
                    Width = list [i].Size / intervalSize * elementWidth,
                    LeftXOffset = percentOfElementWidth
                };
                // Despite its name, this holds the running sum of segment widths in pixels, which
                // becomes the next segment's left offset.
                percentOfElementWidth += ivm.Width;
                ivmList.Add (ivm);
            }
            // When the summed widths fall more than 2 px short of the bar, the whole-pixel
            // remainder goes to the last segment; the count check prevents calling Last on an
            // empty list.
            if (percentOfElementWidth < elementWidth - 2 && ivmList.Count > 0) {
                // here, percentOfElementWidth is the actual width, since it was incremented by the width of each element
                ivmList.Last ().Width += (int)(elementWidth - percentOfElementWidth); // evenly distribute any width landfill on the last element if any
            }
            return new ObservableCollection<IntervalViewModel> (ivmList);
        }

        void updateActiveInterval (Interval interval)
        {
            // The session's list and _intervals share their order, so the same index picks the
            // matching segment.
            int intervalIndex = _session.Intervals.IndexOf (interval);
            _currentIvm = _intervals [intervalIndex];

            if (intervalIndex > 0) {
                IntervalViewModel preceding = _intervals [intervalIndex - 1];
                // The elapsed width grows by the preceding segment on each start, so it stays
                // right only if intervals start once each, in order.
                ElapsedIntervalWidth += preceding.Width;
            }

            foreach (var ivm in _intervals) {
                ivm.IsActive = ivm == _currentIvm;
            } 

            setupPopup (_currentIvm);
            CurrentIntensity = _currentIvm.Intensity;
            handleTimeOrDistance (interval);
            // The session is marked active on its first interval start, which also enables the
            // intensity commands through their checks.
            if (!_session.Active) {
                _session.Active = true;
            }
            Dispatcher.RequestMainThreadAction (() => {
                IncreaseIntensity.RaiseCanExecuteChanged ();
                DecreaseIntensity.RaiseCanExecuteChanged ();
            });
            // we dont need to update the UI since the ViewController has an observing timer
            if (!Globals.RunningInBackground) {
                updateUIForInterval ();
            }
        }

        void updateUIForInterval ()
        {
            RaisePropertyChanged (() => ScaledIntensity);
            RaisePropertyChanged (() => CurrentIntervalIsTimeBased);
            RaisePropertyChanged (() => CurrentIntervalIsDistanceBased);
            RaisePropertyChanged (() => ProgressLeftOffset);
            RaisePropertyChanged (() => RemainingRightOffset);
            RaisePropertyChanged (() => ElapsedLeftOffset);
            RaisePropertyChanged (() => CurrentIntensity);
        }

        public void handleTimeOrDistance (Interval interval)
        {
            // Both flags are cleared first, so an interval that is neither subtype leaves both
            // false.
            CurrentIntervalIsDistanceBased = false;
            CurrentIntervalIsTimeBased = false;
            if (interval is TimeInterval) {
                CurrentIntervalIsTimeBased = true;
            }
            if (interval is DistanceInterval) {
                CurrentIntervalIsDistanceBased = true;
            }
        }

        void setupPopup (IntervalViewModel ivm)
        {

        }

        protected override void handleUIUpdate ()
        {
            // exit early
            if (_session == null) {
                return;
            }
            if (_session.Active) {
                Interval actualInterval = _session.CurrentInterval;
                double intervalProgress = actualInterval.Progress ();
                // A NaN progress is shown as a full interval, and any value outside 0..1 is
                // clipped.
                if (Double.IsNaN(intervalProgress)) {
                    intervalProgress = 1; // full
                }
                intervalProgress = Math.Max(0, Math.Min(1, intervalProgress)); // clipped if out of bounds

                if (actualInterval is TimeInterval) {
                    IntervalTimeElapsed = (actualInterval as TimeInterval).Size * intervalProgress;
                    IntervalTimeRemaining = (actualInterval as TimeInterval).Size - IntervalTimeElapsed;
                    PercentageProgress = intervalProgress;
                }
                if (actualInterval is DistanceInterval) {
                    IntervalDistanceElapsed = intervalProgress * (actualInterval as DistanceInterval).Distance;
                    IntervalDistanceRemaining = (actualInterval as DistanceInterval).Distance - IntervalDistanceElapsed;

                    // Extrapolates between location fixes: seconds since the last fix divided by
                    // the reliable pace gives meters, divided by the interval distance gives a
                    // fraction. Example: 4 s at 0.25 s/m is 16 m, 0.04 of a 400 m interval.
                    double paceDiff = (DateTime.Now - _lastCoordinateReceived).TotalSeconds // the time elapsed since last crumb
                        * (1 / Recorder.ReliablePace) // the pace since latest crumb
                        / (actualInterval as DistanceInterval).Distance; // the progress in percent of the interval

                    if (Double.IsNaN (paceDiff)) {
                        paceDiff = 0;
                    }

                    // Only the percentage uses the extrapolated value; distances, offsets and
                    // total progress use the clipped progress from fixes.
                    PercentageProgress = Math.Max (0, Math.Min (1, intervalProgress + paceDiff));
                }
                ProgressLeftOffset = _leftOffset + intervalProgress * (_screenWidth - 2);

                // Completed segments plus the filled part of the current one. Example: 90 px done
                // and a 180 px segment at 0.5 give 180 px.
                ElapsedTotalProgress = (ElapsedIntervalWidth + (_currentIvm.Width * intervalProgress));
                RaisePropertyChanged(() => ElapsedTotalProgress);
                RaisePropertyChanged(() => IntervalDistanceElapsed);
                RaisePropertyChanged(() => IntervalDistanceRemaining);
                RaisePropertyChanged(() => PercentageProgress);
                RaisePropertyChanged(() => IntervalTimeElapsed);
                RaisePropertyChanged(() => IntervalTimeRemaining);
                RaisePropertyChanged(() => ProgressLeftOffset);
            } else if (_session.TrainingEnded) {
				PercentageProgress = 1.0;
				ElapsedTotalProgress = _screenWidth;

				CurrentIntervalIsDistanceBased = false;
				CurrentIntervalIsTimeBased = false;

				RaisePropertyChanged(() => PercentageProgress);
				RaisePropertyChanged(() => ElapsedTotalProgress);
				RaisePropertyChanged(() => CurrentIntervalIsDistanceBased);
				RaisePropertyChanged(() => CurrentIntervalIsTimeBased);
            }

            base.handleUIUpdate ();
        }

        protected override void LogAnalyticsForSavedRun (IAnalyticsLogger logger)
        {
            // Truncates to two decimals. Example: 5237 gives 5.237, times 100 is 523.7, the cast
            // gives 523, result 5.23.
            double distanceKm = (int)(RunDistance / 1000 * 100) / 100.0;

            var eventArgs = new Dictionary<string, string>
            {{"Run_Type", "Interval"}, {"Run_Distance_km", distanceKm.ToString()}};

            logger.LogEvent("Run_Saved", eventArgs);
        }

        protected override void LogAnalyticsForDiscardedRun(IAnalyticsLogger logger)
        {
            logger.LogEvent("Run_Discarded", "Run_Type", "Interval");
        }

        private bool disposed;

        protected override void Dispose (bool disposing)
        {
            // The flag makes repeated calls do nothing here, while the base class is still called
            // each time.
            if (!disposed) {
                if (disposing) {
                    if (_session != null) {
                        // Unsubscribing stops the session from calling handlers on this view model
                        // after disposal.
                        _session.CompletedIntervalEvent -= TrainingSession_CompletedIntervalEvent;
                        _session.StartedIntervalEvent -= TrainingSession_StartedIntervalEvent;
                        _session.CompletedEvent -= TrainingSession_CompletedEvent;
                    }

                    if (_paceObservationTimer != null) {
                        // After disposal the pace timer's Change throws, which the
                        // started-interval handler ignores.
                        _paceObservationTimer.Dispose ();
                    }
                    if (_progressObservationTimer != null) {
                        _progressObservationTimer.Dispose ();
                    }
                    if (_session != null) {
                        // Marking the session inactive makes later pace and progress checks and
                        // the command checks treat the training as no longer running.
                        _session.Active = false;
                    }
                }
                disposed = true;
            }
            base.Dispose (disposing);
        }
    }
}
