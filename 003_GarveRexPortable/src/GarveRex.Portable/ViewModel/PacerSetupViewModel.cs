/*
 * Lets the user pick a goal distance and time for a paced run, and previews the target time for
 * each split. Init awaits LoadData, which pulls personal records and past runs from the synced
 * Azure tables, then builds the distance list and applies the saved pacer settings. Changing the
 * distance, time or negative-splits flag clears the cached split task and raises change
 * notifications, so bound views re-read PacerSplits and it is recomputed lazily.
 * StartGoalTrainingCommand is enabled only for a goal time and a non-zero distance; on start it
 * saves the settings, closes this screen and opens PacerRunViewModel with the time, distance and
 * pace factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using Nito.AsyncEx;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using MvvmCross.Platform.IoC;
using System.IO;
using Microsoft.WindowsAzure.MobileServices;

namespace GarveRex.Portable.ViewModel
{
    [Preserve(AllMembers = true)]
    public class PacerSetupViewModel : MvxViewModel
    {
        public MvxCommand StartGoalTrainingCommand { get; internal set; }
        private MvxCommand _showTimeDurationPopupCommand;
        /// <summary>
        /// Created on first access. It passes the current goal to the picker in milliseconds, or 0
        /// when there is none, and the callback assigns the picked duration through GoalTime so the
        /// splits and command state refresh.
        /// </summary>
        public MvxCommand ShowTimeDurationPopupCommand => _showTimeDurationPopupCommand ?? (_showTimeDurationPopupCommand = new MvxCommand(()=>
        {
            var time =  GoalTime?.TotalMilliseconds ?? 0;
            _popupService.ShowTimeDurationPickerPopup((long) time, (ts) =>
            {
                GoalTime = ts;
            });

        }));

        private readonly IAzureMobileClientService _azureService;
        private IAnalyticsLogger _analyticsLogger;
        private IPopupService _popupService;
        private List<Run> _runs;
        /// <summary>
        /// Best time per distance, filled by LoadData. It stays null until then, and
        /// SuggestedGoalTime and SecondsDeltaToCurrentRecord treat null as having no records.
        /// </summary>
        private Dictionary<int, double> _currentRecords = null;
        /// <summary>
        /// Built in Init. Index 0 is a hidden zero-distance placeholder, so slider index 0 means no
        /// distance has been chosen.
        /// </summary>
        private List<SelectDistanceItem> _availableDistances;

        #region infos about all splits

        private bool _isSplitsButtonVisible;

        public bool IsSplitsButtonVisible
        {
            get { return _isSplitsButtonVisible; }
            set
            {
                if (_isSplitsButtonVisible == value) return;
                _isSplitsButtonVisible = value;
                RaisePropertyChanged(() => IsSplitsButtonVisible);
            }
        }
        private INotifyTaskCompletion<List<PacerRelativeSplitDecorator>> _splits;

        public INotifyTaskCompletion<List<PacerRelativeSplitDecorator>> PacerSplits
        {
            // Starts CalculateSplits lazily on the first read. The setters below null _splits and
            // raise this property, so the next read starts a fresh calculation.
            get { return _splits ?? (_splits = NotifyTaskCompletion.Create(CalculateSplits)); }
            set
            {
                _splits = value;
                RaisePropertyChanged(() => PacerSplits);
            }
        }
        /// <summary>
        /// Reads _runs, so it relies on LoadData having finished. It returns an empty list unless
        /// both a distance and a goal time are set.
        /// </summary>
        private async Task<List<PacerRelativeSplitDecorator>> CalculateSplits()
        {
            var splits = new List<PacerRelativeSplitDecorator>();
            // The most recent past run at this pacer distance, used to show how long each split
            // took on the last attempt.
            var lastAttemptRun =  _runs.Where(r => r.PacerDistance == GoalDistance).OrderByDescending(r => r.Start).FirstOrDefault();

            if (GoalDistance > 0 && GoalTime.HasValue && GoalTime.Value.TotalSeconds > 0)
            {
                // Splits are one kilometre when UnitSetting is 0, and one mile (1609.344 m)
                // otherwise.
                var splitDistance = Globals.Settings.UnitSetting == 0 ? 1000.0 : 1609.344;
                // Rounds up so that a partial last split is included: 4200 m in kilometres gives 5
                // splits, and Math.Min below caps the last one at the goal distance.
                var splitCount = Math.Ceiling(GoalDistance/splitDistance);
                double total = 0;
                for (int i = 0; i < splitCount; i++)
                {
                    var split = new Split(i * splitDistance, Math.Min(GoalDistance, ((i + 1)*splitDistance)));
                    // Even pace scaled by the pace factor: for 5000 m in 1500 s, a 1000 m split
                    // gets 300 s, which is then multiplied by GoalPaceFactor; that factor also
                    // takes the negative-splits factor.
                    split.Time =
                        split.Length*GoalTime.Value.TotalSeconds/GoalDistance*
                        PacerRunViewModel.GoalPaceFactor(split, GoalDistance, NegativeSplitsFactor);
                    PacerRelativeSplitDecorator splitDecorator = new PacerRelativeSplitDecorator(split);
                    total += split.Time;
                    // Running sum, so each row shows the cumulative target time at the end of its
                    // split.
                    splitDecorator.Total = total;
                    // The split's end position in split units, e.g. 3 for the split ending at 3000
                    // m, or 4.2 for a last split ending at 4200 m.
                    splitDecorator.Number = (split.Start + split.Length)/splitDistance;
                    // Only splits that the last attempt fully covered are compared. Coordinates
                    // are loaded from the local file for each such split, and the fallback flag
                    // from TimeForSegment is not used.
                    if (lastAttemptRun != null && lastAttemptRun.Length > (split.Start + split.Length))
                    {
                        lastAttemptRun.Coordinates = await LoadCoordinatesAsync(lastAttemptRun.Id);
                        bool fallback;
                        splitDecorator.TimeLastAttempt = lastAttemptRun.TimeForSegment(split.Start, split.Length, out fallback);
                    }
                    splits.Add(splitDecorator);
                }
            }
            return splits;
        }

        /// <summary>
        /// Reads a run's coordinates as JSON from the TRRuns folder, creating the folder if needed.
        /// It returns null when no file exists for the id.
        /// </summary>
        private async Task<List<Coordinate>> LoadCoordinatesAsync(string id)
        {
            var fileStore = Mvx.Resolve<IMvxFileStore>();
            var fileStoreAsync = Mvx.Resolve<IMvxFileStoreAsync>();
            fileStore.EnsureFolderExists("TRRuns");
            string filePath = fileStore.PathCombine("TRRuns", id);
            if (!fileStore.Exists(filePath)) return null;
            var result = await fileStoreAsync.TryReadTextFileAsync(filePath);
            return JsonConvert.DeserializeObject<List<Coordinate>>(result.Result);
        }
        #endregion

        /// <summary>
        /// Both throw until Init has filled _availableDistances; canStartGoalTraining relies on
        /// this when it catches NullReferenceException.
        /// </summary>
        public int GoalDistance => _availableDistances[_goalSliderIndex].Distance;

        public string GoalDistanceDescription => _availableDistances[_goalSliderIndex].Description;

        /// <summary>
        /// A negative delta means the goal beats the stored record.
        /// </summary>
        public bool IsFasterThanRecord => SecondsDeltaToCurrentRecord() < 0;


        public int AbsoluteDeltaToCurrentRecord => (int) Math.Round(Math.Abs(SecondsDeltaToCurrentRecord()));

        /// <summary>
        /// The slider's double value is truncated to an index, with null counting as 0. A new
        /// distance discards the goal time and the cached splits, then raises every property that
        /// depends on the distance; the command state is refreshed on the main thread.
        /// </summary>
        public double? GoalSliderIndex
        {
            get { return _goalSliderIndex; }
            set
            {
                int valueInt = (int)(value ?? 0);
                if (valueInt != _goalSliderIndex)
                {
                    // first handle slider/time issue, which won't let a time of 0 pass
                    _goalSliderIndex = valueInt;
                    _splits = null;
                    _goalTime = null;
                    RaisePropertyChanged(() => PacerSplits);
                    RaisePropertyChanged(() => GoalTime);
                    RaisePropertyChanged(() => GoalSliderIndex);
                    RaisePropertyChanged(() => GoalDistanceDescription);
                    RaisePropertyChanged(() => AbsoluteDeltaToCurrentRecord);
                    RaisePropertyChanged(() => IsFasterThanRecord);
                    RaisePropertyChanged(() => SuggestedGoalTime);
                    Dispatcher.RequestMainThreadAction(() => StartGoalTrainingCommand.RaiseCanExecuteChanged());
                }
            }
        }
        private int _goalSliderIndex;
        private TimeSpan? _goalTime;
        public TimeSpan? GoalTime
        {
            get
            {
                // Durations under one second read as null, so the time picker's zero position
                // counts as no goal.
                if (_goalTime.HasValue && _goalTime.Value.TotalSeconds < 1) return null;
                return _goalTime;
            }
            set
            {
                _goalTime = value;
                _splits = null;
                RaisePropertyChanged(() => PacerSplits);
                RaisePropertyChanged(() => GoalTime);
                RaisePropertyChanged(() => AbsoluteDeltaToCurrentRecord);
                RaisePropertyChanged(() => IsFasterThanRecord);
                Dispatcher.RequestMainThreadAction(() => StartGoalTrainingCommand.RaiseCanExecuteChanged());
            }
        }

        /// <summary>
        /// Prefers the user's best time at this distance, then the GOAL_TRAINER_TIMES entry for it,
        /// then 1800 seconds.
        /// </summary>
        public TimeSpan SuggestedGoalTime => _currentRecords != null && _currentRecords.ContainsKey(GoalDistance) ? TimeSpan.FromSeconds(_currentRecords[GoalDistance]) : TimeSpan.FromSeconds(Globals.GOAL_TRAINER_TIMES.ContainsKey(GoalDistance) ? Globals.GOAL_TRAINER_TIMES[GoalDistance] : 1800);

        private bool _negativeSplits;
        /// <summary>
        /// Setting this only invalidates the splits. The pace factor derived from it is read when
        /// the splits are calculated and when the run starts.
        /// </summary>
        public bool GoalNegativeSplits
        {
            get { return _negativeSplits; }
            set
            {
                _negativeSplits = value;

                _splits = null;
                RaisePropertyChanged(() => PacerSplits);
                RaisePropertyChanged(() => GoalNegativeSplits);
            }
        }

        public List<SelectDistanceItem> AvailableDistances => _availableDistances;

        public async Task LoadData()
        {
            List<Record> records = await _azureService.GetSyncedTableListAsync<Record>();
            // Groups records by distance and keeps the smallest Time in each group, giving a map
            // from distance to best time.
            _currentRecords = records.OrderBy(r => r.Distance).GroupBy(r => r.Distance).Select(g => new { Distance = g.Key, Time = g.OrderBy(r => r.Time).First().Time }).ToDictionary(a => a.Distance, a => a.Time);
            _runs = await _azureService.GetSyncedTableListAsync<Run>();
        }
        public PacerSetupViewModel(IAzureMobileClientService azureService, IAnalyticsLogger analyticsLogger, IPopupService popupService)
        {
            _azureService = azureService;
            _analyticsLogger = analyticsLogger;
            _popupService = popupService;
            StartGoalTrainingCommand = new MvxCommand(async () => await startGoalTraining(), canStartGoalTraining);
        }

        /// <summary>
        /// This is async void, so the caller does not wait. Anything read before LoadData and the
        /// list build finish sees null data.
        /// </summary>
        public async void Init()
        {
            // prepare data for view
            await LoadData();
            // The placeholder sits in the same list, so slider indexes line up with the trainer
            // distances starting at 1.
            string zeroDistanceDescription = Globals.Settings.UnitSetting == 0 ? "0m" : "0mi";
            _availableDistances = new List<SelectDistanceItem>(){ new SelectDistanceItem() {IsVisibleInSelection = false, Distance = 0, Description = zeroDistanceDescription}};
            foreach (var kvp in Globals.GOAL_TRAINER_DISTANCES.ToList())
            {
                _availableDistances.Add(new SelectDistanceItem(){ IsVisibleInSelection = true, Distance = kvp.Key, Description = kvp.Value});
            }
            LoadDefaultPacerSettings();
        }

        private void LoadDefaultPacerSettings()
        {
            if (Globals.Settings.PacerDistance.HasValue)
            {
                // A saved distance that is no longer in the list is ignored, and the slider stays
                // where it is.
                var item = AvailableDistances.FirstOrDefault(c => c.Distance == Globals.Settings.PacerDistance.Value);
                if (item != null)
                {
                    GoalSliderIndex = AvailableDistances.IndexOf(item);
                }
            }

            // The time is applied after the distance because setting GoalSliderIndex clears
            // GoalTime. Only positive saved times are restored.
            if (Globals.Settings.PacerTime.HasValue &&
                Globals.Settings.PacerTime > 0 && 
                Globals.Settings.PacerTime.HasValue)
            {
                GoalTime = TimeSpan.FromSeconds(Globals.Settings.PacerTime.Value);
            }

            GoalNegativeSplits = Globals.Settings.PacerNegativeSplits;
        }

        private void SavePacerSettings()
        {
            Globals.Settings.PacerDistance = GoalDistance;
            // Needs a goal time. It is reached only from startGoalTraining, which the command's
            // CanExecute allows only when a goal time is set.
            Globals.Settings.PacerTime = (int)GoalTime.Value.TotalSeconds;
            Globals.Settings.PacerNegativeSplits = GoalNegativeSplits;
        }

        /// <summary>
        /// Goal minus best time for this distance: a 1500 s goal against a 1560 s record gives -60,
        /// so IsFasterThanRecord is true and AbsoluteDeltaToCurrentRecord is 60. Returns 0 when
        /// there is no record or no goal.
        /// </summary>
        public double SecondsDeltaToCurrentRecord()
        {
            if (_currentRecords != null)
            {
                if (GoalTime != null && _currentRecords.ContainsKey(GoalDistance))
                {
                    return (GoalTime.Value.TotalSeconds - _currentRecords[GoalDistance]);
                }
            }
            return 0;
        }

        private async Task startGoalTraining()
        {
            // Nothing happens when location permission is not granted.
            var permissionGranted = await Permissions.IsLocationPermissionGranted();
            if (permissionGranted)
            {
                _analyticsLogger.LogEvent("Pacer_Run_Started");
                // The settings are saved before navigating so the next setup screen restores this
                // goal. GoalTime is read again for the navigation parameters.
                Globals.RemoveFromBackStack(1);
                SavePacerSettings();
                Close(this);
                ShowViewModel<PacerRunViewModel>(new { time = GoalTime.Value.TotalSeconds, distance = GoalDistance, negativeSplitsFactor = NegativeSplitsFactor });
            }
        }

        private double NegativeSplitsFactor
        {
            get
            {
                // 0.03 when negative splits are on, otherwise 0. The value goes to GoalPaceFactor
                // here and to the run screen as a parameter.
                if (!GoalNegativeSplits) return 0;
                return 0.03;
            }
        }

        /// <summary>
        /// Also updates IsSplitsButtonVisible each time the command's state is queried, so the
        /// splits button follows the same conditions as the command.
        /// </summary>
        private bool canStartGoalTraining()
        {
            try
            {
                bool canStartTraining = GoalTime != null && GoalTime.Value.TotalSeconds > 0;
                bool splitsCanBeShown = GoalDistance > 0;
                IsSplitsButtonVisible = canStartTraining && splitsCanBeShown;
                return canStartTraining && splitsCanBeShown;
            }
            catch (NullReferenceException)
            {
                return false;
            }
        }

        public void ShowSplitsTablePopup()
        {
            // Passes this view model to the popup, so the popup can bind to PacerSplits.
            _popupService.ShowCustomPopup(CustomPopup.PacerSetupSplits, this);
        }

        public void GoBack()
        {
            Close(this);
        }
    }
}
