/*
 * Holds the form for a hand-logged run and saves it through SaveCommand. Save checks the distance
 * and duration text, turns the picked date and time into a UTC start and the distance into metres,
 * inserts the run into the synced table, logs an analytics event, runs the follow-up task and
 * closes the screen. The view shows the pickers and the error message when it hears
 * ChangeDateClicked, ChangeTimeClicked or InvalidEntryEvent.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    ///     Logs a run that was not tracked: its start, distance and duration.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LogRunViewModel : MvxViewModel
    {
        /// <summary>
        /// TryParseExact tries these in order, so "1:05:30" matches the first and "45:00" the
        /// second. Minutes stop at 59, so 90 minutes must be entered as 1:30:00.
        /// </summary>
        private static readonly string[] DurationFormats = { @"h\:mm\:ss", @"m\:ss" };

        private IAzureMobileClientService _azureService;
        private IAnalyticsLogger _analyticsLogger;

        private DateTime? _runDate = DateTime.Today;
        /// <summary>
        /// The form opens on today at the current hour and minute, with seconds dropped.
        /// </summary>
        private TimeSpan? _runTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        private string _distance;
        private string _duration;
        private MvxCommand _changeDateCommand;
        private MvxCommand _changeTimeCommand;
        private MvxCommand _saveCommand;

        public event EventHandler ChangeDateClicked;
        public event EventHandler ChangeTimeClicked;
        public event EventHandler<LogRunEventArgs> InvalidEntryEvent;

        public LogRunViewModel(IAzureMobileClientService azureService, IAnalyticsLogger analyticsLogger)
        {
            _azureService = azureService;
            _analyticsLogger = analyticsLogger;
        }

        public DateTime? RunDate
        {
            get { return _runDate; }
            set
            {
                _runDate = value;
                RaisePropertyChanged(() => RunDate);
            }
        }

        public TimeSpan? RunTime
        {
            get { return _runTime; }
            set
            {
                _runTime = value;
                RaisePropertyChanged(() => RunTime);
            }
        }

        /// <summary>
        ///     In kilometers or miles, as the unit setting says.
        /// </summary>
        public string Distance
        {
            get { return _distance; }
            set
            {
                _distance = value;
                RaisePropertyChanged(() => Distance);
            }
        }

        /// <summary>
        ///     As h:mm:ss or m:ss.
        /// </summary>
        public string Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                RaisePropertyChanged(() => Duration);
            }
        }

        public MvxCommand ChangeDateCommand
        {
            get
            {
                // Created on first access and then reused, so bindings always get the same
                // command.
                return _changeDateCommand ?? (_changeDateCommand = new MvxCommand(() =>
                {
                    if (ChangeDateClicked != null)
                        ChangeDateClicked(this, EventArgs.Empty);
                }));
            }
        }

        public MvxCommand ChangeTimeCommand
        {
            get
            {
                return _changeTimeCommand ?? (_changeTimeCommand = new MvxCommand(() =>
                {
                    if (ChangeTimeClicked != null)
                        ChangeTimeClicked(this, EventArgs.Empty);
                }));
            }
        }

        public MvxCommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new MvxCommand(async () => await Save())); }
        }

        private async Task Save()
        {
            double distance;
            TimeSpan duration;

            // NumberStyles.Float allows a sign, a decimal mark and an exponent but no group
            // separators, and the current culture sets the decimal mark: 5,5 reads as 5.5 under a
            // German culture but fails under an English one.
            if (!double.TryParse(Distance, NumberStyles.Float, CultureInfo.CurrentCulture, out distance) || distance <= 0)
            {
                RaiseInvalidEntry("Please enter the distance of your run.");
                return;
            }

            if (!TimeSpan.TryParseExact(Duration, DurationFormats, CultureInfo.InvariantCulture, out duration) || duration.TotalSeconds < 1)
            {
                RaiseInvalidEntry("Please enter the duration of your run, e.g. 45:00 or 1:05:30.");
                return;
            }

            // A missing date falls back to today and a missing time to midnight; 3 March with
            // 07:30 gives 3 March 07:30.
            var start = RunDate.GetValueOrDefault(DateTime.Today).Date + RunTime.GetValueOrDefault();
            // ToUniversalTime treats a Local or Unspecified value as local time. A UnitSetting of
            // 0 multiplies by 1000 and any other value by 1609.344, so 5 gives 5000 m or 8046.72
            // m. The duration is rounded to whole seconds, so 1:05:30 gives 3930.
            var run = new Run(start.ToUniversalTime())
            {
                Length = distance * (Globals.Settings.UnitSetting == 0 ? 1000.0 : 1609.344),
                Duration = (int)Math.Round(duration.TotalSeconds)
            };

            await _azureService.InsertSyncedTableAsync(run);
            _analyticsLogger.LogEvent(Globals.UntrackedRunSavaedEvent);

            // links the default gear and tells the diary and stats
            await MaintenanceTasks.generateAuxilliaryRunData(run);

            // Closes only after every save step has finished; invalid input returns earlier and
            // keeps the screen open with the typed values.
            Close(this);
        }

        public void GoBack()
        {
            Close(this);
        }

        private void RaiseInvalidEntry(string description)
        {
            if (InvalidEntryEvent != null)
                InvalidEntryEvent(this, new LogRunEventArgs { Description = description });
        }
    }
}
