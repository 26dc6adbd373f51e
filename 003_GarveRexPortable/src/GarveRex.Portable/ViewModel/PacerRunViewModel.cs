/*
 * Drives a run against a goal of a set distance in a set time. The constructor starts a one-second
 * warmup timer that counts down 120 seconds and then starts the run itself. It also registers
 * recorder events at 400 m before the goal and 50 m past it. Once running, a pace timer, the
 * coordinate handler and UI updates compare the runner with a plan shaped by the negative-split
 * factor, keep a projected finish time and speak cues. Setting _itsover ends the goal logic, after
 * which the overrides fall back to the base behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.IoC;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
    using Converter = GarveRex.Portable.Model.Converter;
    [Preserve (AllMembers = true)]
    public class PacerRunViewModel : TrackNewRunViewModel
    {
        #region properties / backing fields

        public event EventHandler SurrenderCommandExecutedEvent;

        /// <summary>
        /// Planned average pace in seconds per distance unit (target time divided by target
        /// length), before any negative-split shaping.
        /// </summary>
        private double _goalPaceAverage;
        /// <summary>
        /// Negative-split shape parameter k passed to GoalPaceFactor; zero gives an even pace.
        /// </summary>
        private double _goalPaceFactor;

        /// <summary>
        /// Estimated finish time in seconds; written by ComputeProjectedTime from the coordinate
        /// handler and from handleUIUpdate.
        /// </summary>
        public double ProjectedTime { get; set; }

        private double _warmupLength = 120;

        /// <summary>
        /// Moment the countdown last resumed; null while paused, so the countdown is frozen at its
        /// accrued value.
        /// </summary>
        private DateTime? _countdownStart;
        /// <summary>
        /// Warmup seconds already spent before the latest pause.
        /// </summary>
        private double _countdownAddTo = 0.0;

        /// <summary>
        /// Seconds of warmup left, clamped at zero. Example: 45 s after start the run is paused, so
        /// _countdownAddTo becomes 120 - 75 = 45 and this reads 75. Ten seconds after resuming it
        /// reads 120 - (45 + 10) = 65.
        /// </summary>
        public double Countdown
        {
            get {
                if (  _countdownStart == null )
                {
                    return _warmupLength - _countdownAddTo;
                    
                }
                else
                {
                    double secondsSinceCountdownStart = (DateTime.Now - ((DateTime)_countdownStart)).TotalSeconds;
                    double warmup = _countdownAddTo + secondsSinceCountdownStart;
                    return Math.Max(0, (_warmupLength - warmup));
                }
            }
        } // remaining warmup countdown *in seconds*

        private bool _showCountdown = true;
        public bool ShowCountdown 
        { 
            get { return _showCountdown; }

            set { _showCountdown = value;
                this.RaisePropertyChanged(() => ShowCountdown);
            }
        }

        private TimerPCL.Timer _warmupTimer;
        /// <summary>
        /// Set on the first "about to end" cue so it is spoken only once per warmup.
        /// </summary>
        private bool _warmupAboutToEndAnnounced;

        private double _recentPace;

        private double _length;
        public double Length { get { return _length; } } // set in constructor

        private double _time;

        /// <summary>
        /// True once the goal distance is passed or the runner surrenders. After that, no pace cues
        /// are given and the progress, split and timer overrides use the base versions.
        /// </summary>
        private bool _itsover;

        /// <summary>
        /// Throttles projection updates in handleUIUpdate to one every three seconds or more.
        /// </summary>
        private DateTime _lastProjectionUpdate = DateTime.Now;

        /// <summary>
        /// Remaining target time over remaining distance, clamped at zero. Example: 5000 m in 1800
        /// s, 2000 m done in 700 s gives 1100 / 3000 ≈ 0.367 s/m. Once the elapsed time passes the
        /// target while distance remains, the quotient is negative and the result is 0.
        /// </summary>
        public double RequiredAveragePace
        {
            get
            {
                var retVal = (_time - Recorder.RunTime)/(_length - Recorder.RunDistance);
                return Math.Max(0, retVal);
            }
        }

        private TimerPCL.Timer _paceObservationTimer;
        /// <summary>
        /// Positive values count consecutive too-fast observations and negative values count
        /// consecutive too-slow ones. Its magnitude picks which observations get spoken.
        /// </summary>
        private int _paceObservationCounter = 0;

        private bool disposed;

        public MvxCommand SurrenderCommand { get; set; }

        #endregion

        #region constructors

        public PacerRunViewModel(IAzureMobileClientService azureService, IBackgroundRunRecorder backgroundRecorder,
            IHRMService hrmService, ITextToSpeech textToSpeech, IPopupService popupService, IAnalyticsLogger analyticsLogger,
            double length, double time, double negativeSplitFactor = 0 ) 
            : base (azureService, backgroundRecorder, hrmService, textToSpeech, popupService, analyticsLogger)
        {
            // The surrender command is disabled once the run is over; FinishGoalTraining raises
            // CanExecuteChanged so bound buttons update.
            SurrenderCommand = new MvxCommand(Surrender, () => !_itsover);

            // Auto start, pause and resume are off, so the run begins only from the countdown or
            // the start command.
            Recorder.AutoStartEnabled = false;
            Recorder.AutoPauseEnabled = false;
            Recorder.AutoResumeEnabled = false;
            
            _length = length;
            _time = time;
            _goalPaceAverage = time / length;
            _goalPaceFactor = negativeSplitFactor;

            this.Recorder.RunType = RunType.Pacer;
            this.Recorder.PacerDistance = length;
            this.Recorder.PacerTime = time;

            _countdownStart = DateTime.Now;

            // Ticks every second, from one second on, to drive ObserveWarmup until the countdown
            // reaches zero.
            _warmupTimer = new TimerPCL.Timer(ObserveWarmup, new List<int>(), TimeSpan.FromSeconds(1),
                TimeSpan.FromSeconds(1));

            // The end-spurt cue fires 400 m before the goal. The finish fires 50 m past it, which
            // leaves slack for GPS error.
            this.Recorder.RegisterSingleSplitEvent(_length - 400, RecorderEndSpurt);
            this.Recorder.RegisterSingleSplitEvent(_length + 50, RecorderGoalTrainingFinished);

            // without the progress indicator, we can safely scroll the page
            hideProgressIndicator();
            // Keeps the progress indicator hidden during the warmup; StartRun clears the lock.
            _lockProgressIndicator = true;
        }

        /// <summary>
        /// Defaults to a 5000 m goal in 1800 s with an even pace.
        /// </summary>
        public PacerRunViewModel(IAzureMobileClientService azureService, IBackgroundRunRecorder backgroundRunRecorder, IHRMService hrmService, ITextToSpeech textToSpeech, IPopupService popupService, IAnalyticsLogger analyticsLogger)
            : this(azureService, backgroundRunRecorder, hrmService, textToSpeech, popupService, analyticsLogger, 5000, 1800, 0)
        {
        }

        #endregion

        /// <summary>
        /// Settings changes may re-enable automatic start, pause or resume, so they are switched
        /// off again.
        /// </summary>
        public override void SetupAfterSettingsChange()
        {
            Recorder.AutoResumeEnabled = false;
            Recorder.AutoPauseEnabled = false;
            Recorder.AutoStartEnabled = false;
        }

        #region timer and tick handlers

        /// <summary>
        /// Picks which observations in a streak are spoken: the 1st, 2nd and 4th, then every 6th
        /// (6, 12, 18...). A long deviation therefore gets quieter cues instead of one every 20
        /// seconds.
        /// </summary>
        public static bool ShallWeGiveVoiceNotification(double number)
        {
            if (number == 1)
            {
                return true;
            }

            if (number == 2)
            {
                return true;
            }

            if (number == 4)
            {
                return true;
            }

            if (number % 6 == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// handles the periodic pace observation timer tick
        /// </summary>
        public void handlePaceObservationTimer_Tick()
        {

            // When the base fast-feedback check handles this tick, the regular observation is
            // skipped.
            if (checkOnFastFeedbackMode(30))
            {
                return;
            }

            // Observations are meant to fall 10, 30 or 50 seconds into each minute of run time.
            // The three-second windows allow for timer drift and pauses.
            double pos = Recorder.RunTime % 60;
            if ((pos >= 10 && pos <= 13) || (pos >= 30 && pos <= 33) || (pos >= 50 && pos <= 53))
            {
                ObservePace();
                return;
            }

            try
            {

                // Off schedule, the timer is realigned to the next 10/30/50 mark. Example: pos =
                // 25 gives 30 - 5 = 25, which is over 20, so it waits 5 s and lands on 30. pos =
                // 14 gives 30 - 14 = 16 and also lands on 30.
                double secondsToNextObservation = 30 - (pos % 20);
                if (secondsToNextObservation > 20)
                {
                    secondsToNextObservation = secondsToNextObservation - 20;
                }
                // The timer may already have been disposed by FinishGoalTraining or Dispose, so
                // ObjectDisposedException is ignored.
                _paceObservationTimer?.Change(TimeSpan.FromSeconds(secondsToNextObservation), TimeSpan.FromSeconds(20));
            }
            catch (ObjectDisposedException)
            {
            }

        }

        private void ObservePace()
        {
            // Checks are skipped after the finish, while paused, within the first 50 m (where pace
            // readings are unreliable) and when voice cues are turned off in settings.
            if
                (
                _itsover == false
                &&
                Recorder.isPaused == false
                &&
                Recorder.RunDistance > 50
                &&
                (Globals.Settings.IntervalTrainerVoiceNotificationSetting == true)
                )
            {
                // Required pace for the next 50 m. The remaining course is treated as its own run
                // (length = remaining + 50), so the negative-split shape still applies to what is
                // left.
                double requiredPaceAverage2ep = RequiredAveragePace*
                                                 GoalPaceFactor(new Split(0, 50), Length - Recorder.RunDistance + 50);

                // do we take recorded pace or average pace

                double goalPaceAverage2cp = _goalPaceAverage*GoalPaceFactor(new Split(RunDistance - 25, RunDistance + 25), Length + 25);

                // The base checkPace compares the current pace with the required pace using three
                // thresholds, which yields the TooFast/WayTooFast/TooSlow/WayTooSlow flags.
                PaceObservationResult paceObservationResult = checkPace(requiredPaceAverage2ep, 1/60.0*1, 3/60.0*1, 0.6/60.0*1);

                // Being faster than required only counts as too fast if the runner is also ahead
                // of the original plan at this point. A runner making up lost time is not told to
                // slow down.
                if (paceObservationResult.TooFast && Recorder.Pace < goalPaceAverage2cp - 0.01)
                {
                    // A change of direction restarts the streak at 1 (or -1), so the first cue
                    // after switching is always spoken.
                    _paceObservationCounter = _paceObservationCounter < 0 ? 1 : _paceObservationCounter + 1;
                    if (ShallWeGiveVoiceNotification(_paceObservationCounter))
                    {
                        voiceNotificationSlowDown(!paceObservationResult.WayTooFast);
                    }
                }
                else if (paceObservationResult.TooSlow)
                {
                    _paceObservationCounter = _paceObservationCounter > 0 ? -1 : _paceObservationCounter - 1;
                    if (ShallWeGiveVoiceNotification(-_paceObservationCounter))
                    {
                        voiceNotificationSpeedup(!paceObservationResult.WayTooSlow);
                    }
                }
                else
                {
                    // Returning to the correct pace is announced only when a deviation streak was
                    // running, and the streak is then cleared.
                    if (_paceObservationCounter != 0)
                    {
                        _paceObservationCounter = 0;
                        voiceNotificationCorrectPace();
                    }
                }

                // The first observation of a new deviation (|counter| == 1) switches on fast
                // feedback. After that, each recorded coordinate checks whether the error has been
                // fixed.
                if (_paceObservationCounter*Math.Sign(_paceObservationCounter) == 1)
                {
                    startFastFeedbackMode();
                }


            }
        }

        /// <summary>
        /// If on the fast feedback mode, will check if pace error is fixed
        /// </summary>
        private void HandleFastFeedbackMode()
        {
            if
                (
                _itsover == false
                &&
                Recorder.isPaused == false
                &&
                (Globals.Settings.IntervalTrainerVoiceNotificationSetting == true)
                )
            {
                double requiredPaceAverage2ep = RequiredAveragePace*
                                                 GoalPaceFactor(new Split(0, 50), Length - Recorder.RunDistance + 50);
                // Fast feedback ends once the recorder's p-value for the current pace against the
                // required pace exceeds 0.1.
                if (Recorder.PValueForCurrentPace(requiredPaceAverage2ep) > 0.1)
                {
                    _fastPaceFeedbackMode = false;
                    _paceObservationCounter = 0;
                    voiceNotificationCorrectPace();
                }
            }
        }

        #endregion

        #region recordering event handlers

        public virtual void RecorderEndSpurt(Split s)
        {
            if (!_itsover)
            {
                // Positive means behind the plan: elapsed time minus planned time to the current
                // distance. voiceNotificationEndspurt words negative values as "ahead of".
                double timeBehindGoal = Recorder.RunTime -
                                        _goalPaceAverage*GoalPaceFactor(s, _length)*Recorder.RunDistance;
                voiceNotificationEndspurt((int)Math.Round(timeBehindGoal));
            }
        }

        public virtual void RecorderGoalTrainingFinished(Split s)
        {
            if (!_itsover)
            {
                // Success is announced outright only when the split time is more than 60 s under
                // target. Otherwise the message tells the runner to check the saved run.
                voiceNotificationGoalTrainingFinished(s.Time < _time - 60);
            }

            // Set even if already over, so a surrender followed by crossing the line stays
            // finished.
            _itsover = true;
        }

        public override void Recorder_CoordinateRecordedEvent(object sender, CoordinateRecordedEventArgs e)
        {
            base.Recorder_CoordinateRecordedEvent(sender, e);

            // Recomputed on every GPS fix; handleUIUpdate only recomputes when fixes have stopped.
            ProjectedTime = ComputeProjectedTime();

            if (_fastPaceFeedbackMode)
            {
                HandleFastFeedbackMode();
            }
        }

        #endregion

        public override void handleProgressIndicatorForPopup(bool isOpen)
        {
            // Popup-driven indicator changes are ignored while the countdown is on screen.
            if(ShowCountdown == false)
            {
                 base.handleProgressIndicatorForPopup(isOpen);
            }
        }

        /// <summary>
        /// in this case 60s progress, 120s notification
        /// </summary>
        protected override void setUpPeriodicProgressTimer()
        {
            if(_itsover == true)
            {
                 // After the finish the base timing is used. Until then the first tick comes at
                 // 121 s, then one every 60 s.
                 base.setUpPeriodicProgressTimer();
                return;
            };
            TimeSpan progressIndicatorInterval = TimeSpan.FromSeconds(60);

            // used by progress indicator
            if (_progressTimer != null)
            {
                _progressTimer.Dispose();
            }

            // Replaces any earlier progress timer, which is disposed first so two never run at
            // once.
            _progressTimer = new TimerPCL.Timer(ObserveProgress, null,
                TimeSpan.FromSeconds(121), progressIndicatorInterval);

        }

        public void ObserveProgress()
        {
            handleProgressTimer_Tick(60);
        }

        public void ObserveWarmup()
        {
            // Fires once, between 5 and 10 s left, to match the "ten seconds" wording. The
            // IsTracking check stops it if the run was started by hand.
            if (ShowCountdown && 5 < Countdown && Countdown < 10 && !IsTracking && !_warmupAboutToEndAnnounced)
            {
                _warmupAboutToEndAnnounced = true;
                voiceNotificationWarmupAboutToEnd();
            }

            // Countdown is clamped with Math.Max, so it reaches exactly 0 and the equality test is
            // met.
            if (ShowCountdown && Countdown == 0 && !IsTracking)
            {
                // The start command is posted to the main thread because this runs on a timer
                // callback. CanExecute guards against starting twice.
                Dispatcher.RequestMainThreadAction(() =>
                {
                    if (StartRunCommand.CanExecute(null))
                    {
                        StartRunCommand.Execute(null);
                    }
                }); 

                // The warmup timer disposes itself from its own callback once the run has been
                // started.
                _warmupTimer.Dispose();
            }
        }

        private double ComputeProjectedTime()
        {

            // In the first 50 m the pace is too noisy. After more than 30 s there, the elapsed
            // time is treated as lost on top of the target.
            if (Recorder.RunDistance <= 50 && Recorder.RunTime > 30)
            {
                return _time + Recorder.RunTime;
            }

            if (Recorder.RunDistance <= 50)
            {
                return _time;
            }
          
            double restDistance = Length - Recorder.RunDistance;

            // Actual average pace over the covered distance divided by the planned average pace
            // for that stretch; above 1 means slower than planned.
            double paceFactor =
                Recorder.RunTime / Recorder.RunDistance / (_goalPaceAverage * GoalPaceFactor(new Split(0, Recorder.RunDistance), _length));

            // Current pace against the pace required for the next 100 m of the remaining course.
            double smallFactor = Recorder.Pace / (RequiredAveragePace * GoalPaceFactor(new Split(0,100), Length - Recorder.RunDistance + 100));

            // Weights the long-term ratio 2:1 over the momentary one, then clamps it to 0–2.
            // Example: 5000 m in 1800 s, k = 0, 2000 m in 700 s at a current pace of 0.35 gives
            // 0.972 and 0.955, weighted 0.966, so the projection is 700 + 3000 × 0.367 × 0.966 ≈
            // 1763 s.
            double weightedFactor = (2 * paceFactor + smallFactor) / 3;

            if (weightedFactor > 2)
            {
                weightedFactor = 2;
            }

            if (weightedFactor < 0)
            {
                weightedFactor = 0;
            }

            // NaN passes both clamps because comparisons with NaN are false, so it is replaced
            // with a neutral factor of 1 here.
            if ( double.IsNaN(weightedFactor) )
            {
                weightedFactor = 1;
            }

            return Recorder.RunTime + restDistance * RequiredAveragePace * weightedFactor;
        }

        private double GoalPaceFactor(Split s, double length)
        {
            return GoalPaceFactor(s, length, _goalPaceFactor);
        }

        /// <summary>
        /// Scales the average pace for the stretch from s.Start to s.Start + s.Length of a course
        /// of the given length, with shape k. With k = 1 the whole course gives (1+2)/(1+2) = 1, a
        /// zero-length split at the start gives 3/2 = 1.5 and one at the end gives 3/4 = 0.75. Pace
        /// therefore starts slower and ends faster while averaging to the plan. k = 0 always gives
        /// 1, and a non-positive length returns 1.
        /// </summary>
        internal static double GoalPaceFactor(Split s, double length, double k)
        {
            if (length <= 0)
            {
                return 1;
            }
            double topPart = k + 2;
            double bottomPart = Math.Sqrt(1 + ((s.Start / length) * (k * k + 2 * k)))
                                  + Math.Sqrt(1 + (((s.Start + s.Length) / length) * (k * k + 2 * k)));
            return topPart / bottomPart;
        }

        public static double NegativeSplitFactor(Split s, double length, double factor)
        {
            return GoalPaceFactor(s, length, factor);
        }

        private double PaceForSplit(Split s)
        {
            // Moves the split into the coordinates of the remaining course and shapes the required
            // average pace for it, so targets adapt to time already gained or lost.
            return
                GoalPaceFactor(new Split(s.Start - Recorder.RunDistance, s.Start + s.Length - Recorder.RunDistance), _length - RunDistance)
                *
                RequiredAveragePace;
        }

        #region UIUpdate

        protected override void handleUIUpdate()
        {
            if(ShowCountdown)
            {
              // Refreshed every UI update so the countdown display ticks down.
              this.RaisePropertyChanged (() => Countdown);
            }
            if (_itsover == false)
            {
                if ((DateTime.Now - _lastProjectionUpdate).TotalSeconds > 3)
                {
                    // we don't want to update projected time while ( time has been update, but distance not )
                
                    if((DateTime.Now - _lastCoordinateReceived).TotalSeconds > 10)
                    {
                        ProjectedTime = ComputeProjectedTime();
                    }
                    this.RaisePropertyChanged(() => ProjectedTime);
                    _lastProjectionUpdate = DateTime.Now;
                }
            }

            base.handleUIUpdate();
        }

        #endregion

        protected override void PauseRun()
        {
            base.PauseRun();
            if (ShowCountdown)
            {
                // Freezes the countdown by saving the seconds spent so far. A nulled start makes
                // Countdown return the frozen value.
                _countdownAddTo = _warmupLength - Countdown;
                _countdownStart = null;
            }
        }

        protected override void ResumeRun()
        {
            base.ResumeRun();
            if (ShowCountdown)
            {
                _countdownStart = DateTime.Now;
            }
            // Resuming may re-enable auto start in the base, so it is switched off again.
            Recorder.AutoStartEnabled = false;
        }

        protected override void StartRun()
        {
            // The lock is lifted before base.StartRun so the base can show the progress indicator.
            _lockProgressIndicator = false;
            base.StartRun();
            
            ShowCountdown = false;
            // Realigns progress ticks to the run start: the first at 61 s, then every 60 s.
            _progressTimer.Change(TimeSpan.FromSeconds(61), TimeSpan.FromSeconds(60));
            SetupPaceObservationTimer();
        }


        private void SetupPaceObservationTimer()
        {
            if(_paceObservationTimer != null)
            {
                _paceObservationTimer.Dispose();
            }

            // First observation at 10 s, then every 20 s, which matches the 10/30/50-second
            // schedule in the tick handler.
            _paceObservationTimer = new TimerPCL.Timer(handlePaceObservationTimer_Tick, null,
                TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(20));
        }

        public override void RestoreUI()
        {
            base.RestoreUI();
            // Timers are recreated when the UI is restored, and any previous pace timer is
            // disposed first.
            SetupPaceObservationTimer();
        }

        protected void Surrender()
        {
            // Only notifies listeners; SurrenderGoalTraining performs the actual ending.
            if (SurrenderCommandExecutedEvent != null)
            {
                SurrenderCommandExecutedEvent(this, new System.EventArgs());
            }
        }

        public override void GoToSettings()
        {
            ShowViewModel<QuickSettingsViewModel>(new { speedUpSlowDownSettingVisibility = true });
        }

        public override void GoToHelp()
        {
            ShowViewModel<QuickHelpViewModel>(new {isStandardHelp = true, isIntervalHelp = false});
        }

        public void SurrenderGoalTraining()
        {
            FinishGoalTraining();

            VoiceNotificationSurrendered();
        }

        private void FinishGoalTraining()
        {
            // Setting _itsover before setUpPeriodicProgressTimer makes that call take the base
            // path.
            _itsover = true;
            if (_paceObservationTimer != null)
            {
                _paceObservationTimer.Dispose();
                _paceObservationTimer = null;
            }
            setUpPeriodicProgressTimer();

            Dispatcher.RequestMainThreadAction(() =>
            {
                SurrenderCommand.RaiseCanExecuteChanged();
            }); 
        }

        #region voice notification routines

        protected void voiceNotificationWarmupAboutToEnd()
        {
            string message = "Get ready, run starts in ten seconds.";
            voiceNotificationSpeakMessage(message);
        }

        protected void VoiceNotificationSurrendered()
        {
            string message = "You have surrendered. You may continue running.";
            voiceNotificationSpeakMessage(message, false);
        }

        protected void voiceNotificationGoalTrainingFinished(bool knowHeMadeIt = false)
        {
            string message;
            if (knowHeMadeIt)
            {
                message = "Congratulations, you achieved your target. Save the run to see your time.";
            }
            else
            {
                message = "You're done! Save the run to see whether you achieved your target.";
            }
            
            voiceNotificationSpeakMessage(message, false);
        }

        protected override void voiceNotificationProgress()
        {
            if (_itsover)
            {
                 base.voiceNotificationProgress();
                return;
            }

            double actualDistance = Recorder.RunDistance;
            double actualTime = Recorder.RunTime;

            // Planned time to reach the current distance on the shaped plan.
            double projectedDistanceTime = _goalPaceAverage*GoalPaceFactor(new Split { Start = 0, Length = actualDistance }, _length)*actualDistance;

            string message = null;

            PaceCalculation pc = new PaceCalculation {
                Distance = Length,
                Pace = _goalPaceAverage
            };

            double normalisedPace = pc.NormalisedPace(_length - actualDistance);

            // With more than 400 m left, no announcement is made when the normalised goal pace for
            // the remaining distance exceeds the required pace by more than 15%.
            if ((_length - actualDistance) > 400 && normalisedPace > 1.15 * this.RequiredAveragePace)
            {
                return;
            }

            {
                double timeDifference = projectedDistanceTime - actualTime;
                // The difference is rounded to the nearest 5 s for speech, e.g. 23 s becomes 25 s.
                // Positive means ahead, and anything within ±10 s is "On Target".
                string timeDifferenceDescription = Converter.SecondsToHrMinSecLongFormat(5*(int)Math.Round(Math.Abs(timeDifference)/5));
                // in seconds
                string statusDescription = "";
                if (timeDifference > 10)
                {
                    statusDescription = string.Format("{0} ahead of target", timeDifferenceDescription);
                }
                else if (timeDifference < -10)
                {
                    statusDescription = string.Format("{0} behind target", timeDifferenceDescription);
                }
                else
                {
                    statusDescription = "On Target";
                }

                string distanceDescription = Converter.distanceToSpeechSynthesiserInsistOnUnits(Length - RunDistance, Globals.Settings.UnitSetting == 0, 20, 100);
               
                // Heart rate is included only when the monitor is connected and reporting a
                // positive value.
                if(HeartRateMonitorConnectionStatus == HeartRateMonitorConnectionStatus.CONNECTED && HeartRate > 0)
                {
                    message = string.Format("{0}. {1:F0} beats per minute. {2} to go.", statusDescription,HeartRate, distanceDescription);
                }
                else
                {
                    message = string.Format("{0}. {1} to go.", statusDescription, distanceDescription);
                }
            }

            voiceNotificationSpeakMessage(message, false);
        }

        protected override void voiceNotificationSplit(HeartRateSplit s)
        {
            // Past the goal, or after it, the base split message is used.
            if (_itsover || Recorder.RunDistance >= _length)
            {
                base.voiceNotificationSplit(s);
                return;
            }

            string splitTimeDescrition = Converter.SecondsToHrMinSecLongFormat((int)Math.Round(s.Time));
          
            // Rounds the distance to the nearest split boundary, e.g. 2010 m with 1000 m splits
            // gives 2000. The split's end is capped at the goal length.
            double nextSplitStart = s.Length*Math.Round(RunDistance/s.Length);
            double nextSplitEnd = nextSplitStart + s.Length;

            var nextSplit = new Split(nextSplitStart, Math.Min(_length, nextSplitEnd));
            var nextSplitPace = PaceForSplit(nextSplit);
            string unitDescription = Globals.Settings.UnitSetting == 0 ? "kilometer" : "mile";
            // Pace times split length gives the spoken time for the next kilometer or mile.
            string nextSplitPaceDescription =
                Converter.SecondsToHrMinSecLongFormat((int)Math.Round(nextSplitPace * s.Length));
            string message = string.Format("Split time {0}. Pace for next {1}: {2}", splitTimeDescrition, unitDescription, nextSplitPaceDescription);

            voiceNotificationSpeakMessage(message, false);
        }

        protected virtual void voiceNotificationEndspurt(int delta)
        {
            string endspurtDistanceDescrition = Globals.Settings.UnitSetting == 0 ? "400 meters" : "A quarter mile";
            string deltaDescrition = Converter.SecondsToHrMinSecLongFormat(Math.Abs(delta));
            var message = string.Format("Endspurt: {0} to go. {1} {2} target. Last Push.", endspurtDistanceDescrition, deltaDescrition, delta < 0 ? "ahead  of" : "behind");
            voiceNotificationSpeakMessage(message, false);
        }

        protected override void voiceNotificationRunStarted()
        {
            string unitDescription = Globals.Settings.UnitSetting == 0 ? "kilometer" : "mile";
            // 1609.344 m is one mile.
            double splitDistance = Globals.Settings.UnitSetting == 0 ? 1000 : 1609.344;

            // The opening cue gives the shaped pace for the first kilometer or mile, not the flat
            // average.
            double nextSplitPace = PaceForSplit(new Split(0, splitDistance));
            var message = string.Format("Start running. Your target: {0} in {1}. Pace for first {2}: {3}", Converter.distanceToSpeechSynthesiserDescription(_length, Globals.Settings.UnitSetting == 0,20, 100),
                Converter.SecondsToHrMinSecLongFormat((int)_time), unitDescription,
                Converter.SecondsToHrMinSecLongFormat((int)Math.Round(nextSplitPace*splitDistance)));
            voiceNotificationSpeakMessage(message, false);
        }

        private void voiceNotificationCorrectPace()
        {
            string correctPace = "correct pace";
            voiceNotificationSpeakMessage(correctPace);
        }

        private void voiceNotificationSpeedup(bool aLittle = false)
        {
            string speedup = "speed up";
            if(aLittle)
            {
                speedup += " a little";
            }
            voiceNotificationSpeakMessage(speedup);
        }

        private void voiceNotificationSlowDown(bool aLittle = false)
        {
            string slowdown = "slow down";
            if (aLittle)
            {
                slowdown += " a little";
            }
            voiceNotificationSpeakMessage(slowdown);
        }

        #endregion

        protected override void LogAnalyticsForSavedRun(IAnalyticsLogger logger)
        {
            // Converts meters to kilometers truncated to two decimals, e.g. 5234 m gives 523.4,
            // then 523, then 5.23. ToString uses the current culture's decimal separator.
            double distanceRounded = (int)(RunDistance / 1000 * 100) / 100.0;
            var parameters = new Dictionary<string, string>
            {
                { "Run_Type", "Pacer" },
                { "Run_Distance_km", distanceRounded.ToString() }
            };

            logger.LogEvent("Run_Saved", parameters);
        }

        protected override void LogAnalyticsForDiscardedRun(IAnalyticsLogger logger)
        {
            logger.LogEvent("Run_Discarded", "Run_Type", "Pacer");
        }

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    if(_warmupTimer != null)
                    {
                        _warmupTimer.Dispose();
                    }
                    
                    if(_paceObservationTimer != null)
                    {
                        _paceObservationTimer.Dispose();
                    }
                }
                // Note disposing has been done.
                disposed = true;
            }

            // Base dispose
            base.Dispose(disposing);
        }
 
        #endregion
    }
}
