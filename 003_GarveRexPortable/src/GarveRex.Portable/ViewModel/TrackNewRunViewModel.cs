/*
 * Drives the screen that records a standard run. It configures the shared Recorder, reacts to its
 * split events and its automatic start, pause and resume events, speaks progress through voice
 * notifications, and keeps a bindable progress indicator (visibility, spinner and text) in step
 * with the run state. The constructor wires up the recorder events and starts a periodic timer.
 * Each tick reschedules that timer so spoken updates land on whole multiples of the notification
 * period. Splits are registered for both a kilometre and a mile and are then filtered by the
 * current unit setting. Dispose unhooks the recorder events and disposes both timers.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.Resources;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

using Microsoft.WindowsAzure.MobileServices;


namespace GarveRex.Portable.ViewModel
{
	using Converter = GarveRex.Portable.Model.Converter;
	[Preserve(AllMembers = true)]
    public class TrackNewRunViewModel : TrackingViewModel
    {
        //Timer controling speech progress notifications for time
        protected TimerPCL.Timer _progressTimer;

        //tracking the last split for display on UI
        double _lastSplitPace;

        private bool _progressIndeterminate;
        private bool _progressVisible;
        private string _progressText;
        private bool _progressChanged;

        private TimerPCL.Timer _progressStateRestoreTimer;

		/// <summary>
		/// Each of the three progress setters sets _progressChanged only when the value really
		/// changes, and raises its notification by property name string.
		/// </summary>
		public bool ProgressIsIndeterminate
		{
			get { return _progressIndeterminate; }
			set
			{
				if (_progressIndeterminate != value)
				{
					_progressIndeterminate = value;
					_progressChanged = true;
					RaisePropertyChanged("ProgressIsIndeterminate");
				}
			}
		}

		public bool ProgressIsVisible
		{
			get { return _progressVisible; }
			set
			{
				if (_progressVisible != value)
				{
					_progressChanged = true;
					_progressVisible = value;
					RaisePropertyChanged("ProgressIsVisible");
				}
			}
		}

		public string ProgressText
		{
			get { return _progressText; }
			set
			{
				if (_progressText != value)
				{
					_progressText = value;
					_progressChanged = true;
					RaisePropertyChanged("ProgressText");
				}
			}
		}

        /// <summary>
        /// Unlike the other setters, this one raises a notification on every assignment, even when
        /// the pace is unchanged.
        /// </summary>
        public double LastSplitPace
        {
            get { return _lastSplitPace; }
            set
            {
                _lastSplitPace = value;
                RaisePropertyChanged("LastSplitPace");
            }
        }

        /// <summary>
        /// Returns the instance itself, typed as TrackingViewModel.
        /// </summary>
        public TrackingViewModel Object { get { return this; } }

        private Stack<Tuple<string, bool, bool>> _progressStack = new Stack<Tuple<string, bool, bool>> ();
            
        #region Constructor

        public TrackNewRunViewModel(IAzureMobileClientService azureService, IBackgroundRunRecorder backgroundRunRecorder, IHRMService hrmService, ITextToSpeech textToSpeech, IPopupService popupService, IAnalyticsLogger analyticsLogger)
            : base(backgroundRunRecorder, azureService, hrmService, textToSpeech, popupService, analyticsLogger)
        {
            // initialize the type of run for the recorder
            Recorder.RunType = RunType.Standard;

            // hook up splits for heart rate measurement & voice notification
            Recorder.RegisterPeriodicSplitEvent(1000, RecorderSplitReceived);
            // Splits arrive every 1000 m and every 1609.344 m (one mile). RecorderSplitReceived
            // keeps only the one that matches the unit setting.
            Recorder.RegisterPeriodicSplitEvent(1609.344, RecorderSplitReceived);

            Recorder.RunAutoStartedEvent += Recorder_RunAutoStartedEvent;
            Recorder.RunAutoPausedEvent += Recorder_RunAutoPausedEvent;
            Recorder.RunAutoResumedEvent += Recorder_RunAutoResumedEvent;
                
            setUpProgressTimer();
            // The indicator starts in the indeterminate "finding location" state and stays there
            // until a coordinate arrives; see Recorder_CoordinateRecordedEvent.
            setProgressIndicatorToObtainingLocation();
            setUpPeriodicProgressTimer();
        }

        /// <summary>
        /// Rebuilds the announcement timer from the current setting. Any earlier timer is disposed
        /// first so two timers never run at once. The due time is zero, so the first tick fires
        /// immediately. A period of 0 gives that single tick and no repeat, and the tick then
        /// returns at once. Example: a setting of 60 fires now and then every 60 s, although
        /// handleProgressTimer_Tick may shift that schedule.
        /// </summary>
        protected virtual void setUpPeriodicProgressTimer()
		{
			double period = Globals.Settings.PeriodicNotificationSetting;
			TimeSpan timerPeriod = (period == 0)
                ? System.Threading.Timeout.InfiniteTimeSpan
                : TimeSpan.FromSeconds(period);

            if (_progressTimer != null)
            {
                _progressTimer.Dispose();
            }
			_progressTimer = new TimerPCL.Timer(ProgressTimer_Tick, null, TimeSpan.FromSeconds (0), timerPeriod);
        }

        /// <summary>
        /// Re-creates the announcement timer with the new period. It then copies the auto-pause,
        /// auto-resume and auto-start speed settings onto the recorder.
        /// </summary>
        public override void SetupAfterSettingsChange()
        {
            setUpPeriodicProgressTimer();
            Recorder.AutoPauseEnabled = Globals.Settings.AutoPauseEnabledSetting;
            Recorder.AutoResumeEnabled = Globals.Settings.AutoResumeEnabledSetting;
            Recorder.AutoStartSpeed = Globals.Settings.WalkingSpeedSetting;
        }

        /// <summary>
        /// Event driven voice progress display
        /// </summary>
        public void ProgressTimer_Tick()
        {
            // The setting is re-read on every tick, so switching it to 0 silences ticks even
            // before the timer is rebuilt.
            var period = Globals.Settings.PeriodicNotificationSetting;
            if (period == 0)
                return;

            // Only NullReferenceException is caught, and it is logged as a warning. Any other
            // exception leaves the timer callback.
            try
			{
				handleProgressTimer_Tick(period);

            }
            catch (NullReferenceException ex)
			{
				Globals.FireLogExceptionEvent(ex, null, Xamarin.Insights.Severity.Warning);
            }
        }

        /// <summary>
        /// The run time is truncated to whole seconds before the integer division, which gives the
        /// number of completed periods. It speaks only within 5 s after a period boundary;
        /// otherwise it moves the next tick to just past the next boundary. Example with period 60:
        /// RunTime 123.4 gives lastTick 2, and 123.4 ≤ 125, so it speaks. RunTime 130 is outside
        /// that window, so the next tick comes in 3×60−130+0.1 = 50.1 s. RunTime 30 gives lastTick
        /// 0, so the next tick comes in 30.1 s.
        /// </summary>
        protected virtual void handleProgressTimer_Tick(int period)
        {
			var lastTick = (int)Recorder.RunTime / period;
			//if the time reached the next interval
			//say it out loud
			if (lastTick > 0 && Recorder.RunTime <= (lastTick * period + 5))
			{
				voiceNotificationProgress();
                return;
            }

			//if we missed the time (most likely due to a heart rate split) re-calibrate timer
			try
            {
				// The extra 0.1 s makes the rescheduled tick land just after the boundary, so the
				// recomputed lastTick reaches the new period. ObjectDisposedException is ignored
				// in case the timer was disposed while this tick ran.
				_progressTimer.Change(TimeSpan.FromSeconds((lastTick + 1) * period - Recorder.RunTime + 0.1), TimeSpan.FromSeconds(period));
            }
			catch (ObjectDisposedException) { }
        }

        #endregion

        #region Overridable implementation

        /// <summary>
        /// A coordinate that arrives while not yet tracking means a location fix exists. The
        /// indicator therefore switches from "finding location" to the "get running" prompt.
        /// </summary>
        public override void Recorder_CoordinateRecordedEvent(object sender, CoordinateRecordedEventArgs e)
        {
            base.Recorder_CoordinateRecordedEvent(sender, e);

            if (!IsTracking)
                setProgressIndicatorToGetRunning();
        }

        #endregion

		public override void RestoreUI()
		{
			base.RestoreUI();

			//we have to restart the timer, otherwise it won't get called on first startup and messages show big delay
			setUpProgressTimer();
		}

		#region Recorder Command handling
        /// <summary>
        /// Runs when the recorder starts the run on its own. The spoken message here depends on the
        /// split notification setting. StopRunCommand's can-execute state is refreshed on the main
        /// thread through the MvvmCross dispatcher.
        /// </summary>
        private void Recorder_RunAutoStartedEvent(object sender, EventArgs e)
        {
			if (Globals.Settings.SpeechSplitNotificationSetting)
            voiceNotificationRunAutomaticallyStarted();

			setProgressIndicatorDuringRun();
			MvvmCross.Platform.Core.MvxSingleton<MvvmCross.Platform.Core.IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() => { StopRunCommand.RaiseCanExecuteChanged(); });
			StartStopImage = "res:ic_FAB_pause.png";
        }

        /// <summary>
        /// Follows a manual pause: it sets isPaused and fires the base pause event, then changes
        /// the image and hides the indicator. The refresh of the pause and resume commands is
        /// dispatched to the main thread.
        /// </summary>
        private void Recorder_RunAutoPausedEvent(object sender, EventArgs e)
        {
            isPaused = true;
            FirePauseCommandExecutedEvent();
            
			StartStopImage = "res:ic_FAB_play.png";

			if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting)
            voiceNotificationRunAutomaticallyPaused();

			hideProgressIndicator();
			MvvmCross.Platform.Core.MvxSingleton<MvvmCross.Platform.Core.IMvxMainThreadDispatcher>.Instance.RequestMainThreadAction(() => 
			{ 
				PauseRunCommand.RaiseCanExecuteChanged();
				ResumeRunCommand.RaiseCanExecuteChanged();
			});
        }

        /// <summary>
        /// The resume counterpart of the paused handler. Here the command refresh is called
        /// directly, without the dispatcher.
        /// </summary>
        private void Recorder_RunAutoResumedEvent(object sender, EventArgs e)
        {
            isPaused = false;
            FireResumeCommandExecuteEvent();

			if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting)
            voiceNotificationRunAutomaticallyResumed();

			StartStopImage = "res:ic_FAB_pause.png";
			setProgressIndicatorDuringRun();

            PauseRunCommand.RaiseCanExecuteChanged();
            ResumeRunCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Recording

        /// <summary>
        /// Both registered split lengths arrive here. Only a split within 1 m of the current unit's
        /// length (1000 m for unit 0, 1609.344 m otherwise) updates LastSplitPace and may be
        /// spoken. Example: with miles selected, a 1000 m split gives |1000 − 1609.344| ≈ 609, so
        /// it is ignored.
        /// </summary>
        public virtual void RecorderSplitReceived(HeartRateSplit s)
        {
			double target = Globals.Settings.UnitSetting == 0 ? 1000 : 1609.344;
            if (Math.Abs(s.Length - target) < 1)
            {
                LastSplitPace = s.Pace;

				if (Globals.Settings.SpeechSplitNotificationSetting)
                voiceNotificationSplit(s);
            }
        }
        #endregion

        #region UI methods and commands
        protected override void StartRun()
        {
            base.StartRun();

            setProgressIndicatorDuringRun();
        }

        /// <summary>
        /// Pausing before tracking starts turns off auto-start, so the recorder won't begin the run
        /// on its own. The indicator is hidden after base.PauseRun.
        /// </summary>
        protected override void PauseRun()
        {
            if (!IsTracking)
                Recorder.AutoStartEnabled = false;

            base.PauseRun();
            hideProgressIndicator();
        }

        /// <summary>
        /// The inverse of PauseRun. When not yet tracking, auto-start is re-enabled and the "get
        /// running" prompt is shown; otherwise the running indicator comes back. The indicator is
        /// set before base.ResumeRun runs.
        /// </summary>
        protected override void ResumeRun()
        {
            if (!IsTracking)
            {
                Recorder.AutoStartEnabled = true;
                setProgressIndicatorToGetRunning();
            }
            else
                setProgressIndicatorDuringRun();

            base.ResumeRun();
        }

        protected override void EnableLiveTracking()
        {
            base.EnableLiveTracking();

			if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting)
            voiceNotificationLiveTrackingStarted();
        }

        protected override void DisableLiveTracking()
        {
            base.DisableLiveTracking();

			if (Globals.Settings.StartStopPauseResumeVoiceNotificationSetting)
            voiceNotificationLiveTrackingStopped();
        }

        /// <summary>
        /// Before tracking, it hides the prompt before the base handles an opening popup and
        /// restores it after the base handles a closing one. While tracking, only the base logic
        /// applies.
        /// </summary>
        public override void handleProgressIndicatorForPopup(bool isOpen)
        {
            if (!IsTracking & isOpen)
                hideProgressIndicator();

            base.handleProgressIndicatorForPopup(isOpen);

            if (!IsTracking && !isOpen)
                setProgressIndicatorToGetRunning();
        }

        protected virtual void voiceNotificationRunAutomaticallyStarted()
        {
            voiceNotificationSpeakMessage(AppResources.RunAutoStartVoice, false);
        }

        protected virtual void voiceNotificationRunAutomaticallyPaused()
        {
            voiceNotificationSpeakMessage(AppResources.RunAutoPauseVoice, false);
        }

        protected virtual void voiceNotificationRunAutomaticallyResumed()
        {
            voiceNotificationSpeakMessage(AppResources.RunAutoResumeVoice, false);
        }

        protected virtual void voiceNotificationLiveTrackingStarted()
        {
            voiceNotificationSpeakMessage(AppResources.LiveTrackingStartVoice, true);
        }

        protected virtual void voiceNotificationLiveTrackingStopped()
        {
            voiceNotificationSpeakMessage(AppResources.LiveTrackingStopVoice, true);
        }

        /// <summary>
        /// Uses the heart-rate wording only when the monitor is connected and the split itself
        /// holds at least one heart-rate measurement. Both wordings append the progress summary
        /// built with split-oriented values.
        /// </summary>
        protected virtual void voiceNotificationSplit(HeartRateSplit s)
        {
            string time = Converter.SecondsToHrMinSecLongFormat((int) Math.Round(s.Time));
			string msg;
			if (HeartRateMonitorConnectionStatus == HeartRateMonitorConnectionStatus.CONNECTED && s.HRMeasurements > 0)
			{
				msg = string.Format(AppResources.SplitHeartrateVoice, time, (int)s.AverageHR) +
				progressNotificationMessage(true);
            }
			else
			{
				msg = string.Format(AppResources.SplitTimeVoice, time) +
				progressNotificationMessage(true);
			}
            voiceNotificationSpeakMessage(msg);
        }

        /// <summary>
        /// The periodic message puts the current heart rate first only when the monitor is
        /// connected and HeartRate is positive.
        /// </summary>
        protected virtual void voiceNotificationProgress()
        {
            string msg;
			if (HeartRateMonitorConnectionStatus == HeartRateMonitorConnectionStatus.CONNECTED && HeartRate > 0)
            {
				msg = string.Format(AppResources.ProgressVoice, HeartRate, progressNotificationMessage());
            }
                else
            {
                msg = progressNotificationMessage();
            }
            voiceNotificationSpeakMessage(msg);
        }

        /// <summary>
        /// Builds the spoken distance and time summary. When optimiseForSplits is true, it passes
        /// 50 and 150 instead of 20 and 100 to the distance converter. With average pace enabled,
        /// pace in seconds per unit is target × RunTime / RunDistance. Example: 5000 m in 1500 s,
        /// metric, gives 1000 × 1500 / 5000 = 300 s per kilometre. The check that distance is
        /// positive also prevents a division by zero.
        /// </summary>
        protected string progressNotificationMessage(bool optimiseForSplits = false)
        {
            string time = Converter.SecondsToHrMinSecLongFormat((int)Math.Round(Recorder.RunTime));
			string distance = Converter.distanceToSpeechSynthesiserInsistOnUnits(Recorder.RunDistance, Globals.Settings.UnitSetting == 0, optimiseForSplits ? 50 : 20, optimiseForSplits ? 150 : 100);
            string res;

			if (Globals.Settings.AnnounceAveragePaceVoiceNotificationSetting && Recorder.RunDistance > 0)
            {
				double target = Globals.Settings.UnitSetting == 0 ? 1000 : 1609.344;
				string unitstring = Globals.Settings.UnitSetting == 0 ? AppResources.UnitKilometerText : AppResources.UnitMileText;

				res = string.Format(AppResources.FullProgressText, distance, time, Converter.SecondsToHrMinSecLongFormat((int)Math.Round(target * Recorder.RunTime / Recorder.RunDistance)), unitstring);
            }
            else
            {
				res = string.Format(AppResources.TotalDistanceVoice, distance, time);
            }

            return res;
        }

        public void setProgressIndicatorAndResetItLater(string message, bool isVisible, bool isIndeterminate, double seconds)
        {
        }

		/// <summary>
		/// This and the indicator setters below do nothing while _lockProgressIndicator is set.
		/// </summary>
		public void hideProgressIndicator()
		{
			if (!_lockProgressIndicator)
			{
				ProgressIsVisible = false;
				ProgressIsIndeterminate = false;
				ProgressText = "";
			}
		}

		private void setProgressIndicatorToObtainingLocation()
        {
			if (!_lockProgressIndicator)
			{
				ProgressIsIndeterminate = true;
				ProgressIsVisible = true;
				ProgressText = AppResources.FindingLocationText;
			}
        }

        private void setProgressIndicatorToGetRunning()
        {
			if (!_lockProgressIndicator)
			{
				ProgressIsIndeterminate = false;
				ProgressIsVisible = true;
				ProgressText = AppResources.GetRunningText;
			}
        }

        private void setProgressIndicatorDuringRun()
        {
			if (!_lockProgressIndicator)
			{
				ProgressIsIndeterminate = true;
				ProgressIsVisible = true;
				ProgressText = AppResources.ProgressDuringRunText;
			}
        }

        /// <summary>
        /// The cheer text shows at most the first 50 characters of message. message must not be
        /// null, since its Length is read.
        /// </summary>
        public void setProgressIndicatorToMessage(string message)
        {
			if (!_lockProgressIndicator)
			{
				ProgressIsIndeterminate = false;
				ProgressIsVisible = true;
				ProgressText = string.Format(AppResources.ProgessCheerText, message.Substring(0, Math.Min(50, message.Length)));
			}
        }

        protected override void LogAnalyticsForSavedRun(IAnalyticsLogger logger)
        {
            // Truncates the distance to two decimals of a kilometre. Example: 5234.7 m gives
            // 523.47, then 523, then 5.23.
            var distKm = (double)((int)(RunDistance / 1000 * 100)) / 100;

			var events = new Dictionary<string, string>
			{
				{ "Run_Type", "Standard" },
				{ "Run_Distance_km", distKm.ToString() }
			};
			logger.LogEvent("Run_Saved", events);
        }

        protected override void LogAnalyticsForDiscardedRun(IAnalyticsLogger logger)
		{
			// Send a custom discard message
            logger.LogEvent("Run_Discarded", "Run_Type", "Standard");
        }
		#endregion
		#region IDisposable Support
		private bool disposed = false;

		// This code added to correctly implement the disposable pattern.
		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes the cleanup run only once, but base.Dispose is called every
			// time. Unhooking the auto events stops the recorder from calling back into this
			// instance. _progressTimer is disposed but not set to null.
			if (!disposed)
			{
				if (disposing)
				{
					Recorder.RunAutoStartedEvent -= Recorder_RunAutoStartedEvent;
					Recorder.RunAutoPausedEvent -= Recorder_RunAutoPausedEvent;
					Recorder.RunAutoResumedEvent -= Recorder_RunAutoResumedEvent;

                    
					if (_progressTimer != null)
					{
						_progressTimer.Dispose();
					}

					if (_progressStateRestoreTimer != null)
					{
						_progressStateRestoreTimer.Dispose();
						_progressStateRestoreTimer = null;
					}
				}

				disposed = true;
			}

			// Call base class implementation.
			base.Dispose(disposing);
		}
		#endregion
	}
}
