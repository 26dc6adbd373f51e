/*
 * Edits an existing interval training or builds a new one, then saves it through the synced Azure
 * tables. Init picks Load for a known id or Create for a blank draft, and both subscribe to
 * Intervals before filling it. Every change to the collection, and every Pace, Time or Distance
 * edit on an interval, rebuilds IntervalBar, refreshes the save commands' CanExecute and sets
 * _changeOcurred. GoBack reads that flag to decide whether to ask before discarding. Save upserts
 * the session and its intervals, deletes stored intervals that are no longer listed, then either
 * closes the view or moves on to the run view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using System.ComponentModel;
using System.Threading.Tasks;
using MvvmCross.Platform;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel.Utilities;

namespace GarveRex.Portable.ViewModel
{
    [Microsoft.WindowsAzure.MobileServices.Preserve(AllMembers = true)]
    public class IntervalSessionViewModel : MvxViewModel
    {
        private IAzureMobileClientService _azureService;
        private IPopupService _popupService;
        private IAnalyticsLogger _analyticsLogger;

        private bool _isSelecctedInList = false;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
        public bool IsSelectedInList
        {
            get { return _isSelecctedInList; }
            set
            {
                _isSelecctedInList = value;
                RaisePropertyChanged(() => IsSelectedInList);
            }
        }

        /// <summary>
        /// Set by Load. When no session is loaded, Save checks this id against the stored
        /// trainings.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Set by Title changes, collection changes and interval edits. Reset at the end of Load
        /// and Create so that filling the list does not count as an edit. GoBack reads it.
        /// </summary>
        private bool _changeOcurred = false;
        /// <summary>
        /// Picks the analytics event and notification text in Save and the wording of the discard
        /// prompt in GoBack.
        /// </summary>
        private bool _isAddingNew = false;

        #region manipulating existing data or creating new

        /// <summary>
        /// The mode flag is set only after the awaited Load or Create has finished, so it is not
        /// yet set while loading is still running.
        /// </summary>
        public async void Init(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                await this.Load(id);

                _isAddingNew = false;
            }
            else
            {
                await this.Create(); //adding new interval

                _isAddingNew = true;
            }
        }

        private IntervalTraining _session;
        private PaceCalculation _pc;

        /// <summary>
        /// The collection handler is attached before the first interval is added, so the bar is
        /// built for it. The flag is then cleared so a fresh draft with only the default interval
        /// closes without a prompt.
        /// </summary>
        public async Task Create()
        {
            await GetPaceCalculation(); // so that the first interval is added before the change flag is reset
            Intervals.CollectionChanged += Intervals_CollectionChanged;
            AddIntervalCommand.Execute();

            LoadingComplete = true;
            _changeOcurred = false;
        }

        private string _title;

        /// <summary>
        /// Finds the session by id in the full synced list and throws ArgumentException if it is
        /// absent. Its intervals are fetched from the whole interval table and filtered by
        /// TrainingSessionId.
        /// </summary>
        public async Task Load(string myIdentifier)
        {
            this.Identifier = myIdentifier;
            _session = (await _azureService.GetSyncedTableListAsync<IntervalTraining>()).FirstOrDefault(i => i.Id == myIdentifier);
            if (_session == null)
            {
                throw new ArgumentException("Cannot load a non-existing session");
            }
            _session.Intervals = (await _azureService.GetSyncedTableListAsync<IntervalTrainingSessionInterval>()).Where(i => i.TrainingSessionId == _session.Id).ToList();

            // Each Add below fires the handler, which rebuilds the bar and sets _changeOcurred.
            // The flag is therefore reset at the end of this method.
            Intervals.CollectionChanged += Intervals_CollectionChanged;
            Title = _session.Name;
            foreach (IntervalTrainingSessionInterval interval in _session.OrderedIntervals)
            {
                Intervals.Add(interval);
                interval.PropertyChanged += interval_PropertyChanged;
            }

            // Called directly as well, so the bar and command states are refreshed even when the
            // session has no intervals and no Add fired the handler.
            refreshIntervalBar();
            LoadingComplete = true;
            _changeOcurred = false;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                // Only a real change marks the draft dirty. The assignment in Load also sets the
                // flag, which is then cleared after loading.
                if (_title != value)
                {
                    _changeOcurred = true;
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        /// <summary>
        /// Set to true at the end of Load and Create. This class never reads it.
        /// </summary>
        public bool LoadingComplete { get; set; }
        public ObservableCollection<IntervalViewModel> IntervalBar { get; set; }
        public ObservableCollection<IntervalTrainingSessionInterval> Intervals { get; set; }

        private IntervalTrainingSessionInterval _currentInterval;
        public IntervalTrainingSessionInterval CurrentInterval
        {
            // While nothing is selected, the getter falls back to the last interval.
            // Intervals_CollectionChanged clears the field, so after an add or remove the next
            // read selects the new last item.
            get
            {
                if (_currentInterval == null && this.Intervals != null && Intervals.Count > 0)
                {
                    _currentInterval = Intervals.Last();
                }
                return _currentInterval;
            }
            set
            {
                _currentInterval = value;
                RaisePropertyChanged(() => CurrentInterval);
            }
        }

        public int CurrentIntervalCenter
        {
            // Pixel offset of the middle of the selected bar. It adds the ceiling of each earlier
            // bar's width, then half of the selected bar's ceiled width using integer division.
            // Widths 30.2, 40 and 25 with index 2 selected give 31 + 40 + 12 = 83. It assumes
            // IntervalBar holds one entry per interval in the same order.
            get
            {
                int offset = 0;
                if (CurrentInterval != null)
                {
                    int targetIndex = Intervals.IndexOf(CurrentInterval);
                    for (int i = 0; i < targetIndex; i++)
                    {
                        offset += (int)Math.Ceiling(IntervalBar[i].Width);
                    }
                    offset += (int)Math.Ceiling(IntervalBar[targetIndex].Width) / 2;
                }
                return offset;
            }
        }

        /// <summary>
        /// An index out of range returns null from ElementAtOrDefault and is ignored, leaving the
        /// selection unchanged.
        /// </summary>
        public void SelectIntervalByIndex(int index)
        {
            IntervalTrainingSessionInterval interval = Intervals.ElementAtOrDefault(index);
            if (interval != null)
            {
                CurrentInterval = interval;
                RaisePropertyChanged(() => CurrentIntervalCenter);
            }
        }


        public double Time { get; set; }

        public bool IsCustom { get; set; }

        /// <summary>
        /// The first call fetches the pace calculation and caches it in _pc. Later calls, including
        /// those from AddInterval, reuse it.
        /// </summary>
        public async Task<PaceCalculation> GetPaceCalculation()
        {
            if (_pc == null)
            {
                _pc = await PaceCalculation.McMillanBaseOrDefault(_azureService);
            }
            return _pc;
        }

        #endregion

        #region commands

        public MvxCommand AddIntervalCommand { get; set; }
        public MvxCommand<IntervalTrainingSessionInterval> RemoveIntervalCommand { get; set; }
        public MvxCommand RemoveSpecificSegmentCommand { get; set; }
        public MvxCommand<bool> SaveCommand { get; set; }
        public MvxCommand SaveAndRunCommand { get; set; }

        public event EventHandler IntervalBarHasBeenUpdatedEvent;

        
        private MvxCommand _showTimeDurationPickerCommand;
        public MvxCommand ShowTimeDurationPickerCommand
        {
            get
            {
                // The command is built on first access. It passes the current duration in
                // milliseconds, or 0 when it has none, and writes the picked TimeSpan back to
                // whichever interval is current when the picker returns. It reads CurrentInterval
                // without a null check, so at least one interval must exist.
                return _showTimeDurationPickerCommand ?? (_showTimeDurationPickerCommand = new MvxCommand(() =>
                {
                    var current = CurrentInterval.TimeAsTimeSpan?.TotalMilliseconds;
                    _popupService.ShowTimeDurationPickerPopup((long)(current ?? 0), ts =>
                    {
                        this.CurrentInterval.TimeAsTimeSpan = ts;                
                    });
                }));
            }
        }

        #endregion


        #region constructors

        public IntervalSessionViewModel(IAzureMobileClientService azureService, IPopupService popupService, IAnalyticsLogger analyticsLogger)
        {
            _azureService = azureService;
            _popupService = popupService;
            _analyticsLogger = analyticsLogger;


            LoadingComplete = false;
            Intervals = new ObservableCollection<IntervalTrainingSessionInterval>();
            IntervalBar = new ObservableCollection<IntervalViewModel>();
            // Removal is allowed only while more than one interval remains, so the list cannot be
            // emptied through the command. Saving needs at least one interval, and every interval
            // must pass hasNonZeroSize.
            AddIntervalCommand = new MvxCommand(AddInterval, () => true);
            RemoveIntervalCommand = new MvxCommand<IntervalTrainingSessionInterval>(RemoveInterval, o => (Intervals.Count > 1));
            SaveCommand = new MvxCommand<bool>(Save, b => (Intervals.Count > 0) && !Intervals.Any(i => !i.hasNonZeroSize()));
            SaveAndRunCommand = new MvxCommand(SaveAndRun, () => ((Intervals.Count > 0) && !Intervals.Any(i => !i.hasNonZeroSize())));
        }

        #endregion

        #region manipulating vm lists

        /// <summary>
        /// Clears the cached selection so the CurrentInterval getter picks the new last item. It
        /// raises CanExecuteChanged on the main thread because this handler can run after an await.
        /// </summary>
        void Intervals_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _currentInterval = null;
            RaisePropertyChanged(() => CurrentInterval);
            Dispatcher.RequestMainThreadAction(RemoveIntervalCommand.RaiseCanExecuteChanged);
            this.refreshIntervalBar();
            _changeOcurred = true;
        }

        /// <summary>
        /// Rebuilds the whole bar from the current Intervals rather than patching it, which keeps
        /// the bar indices aligned with the interval indices. It then refreshes the save commands,
        /// the center offset and any listeners of IntervalBarHasBeenUpdatedEvent.
        /// </summary>
        private void refreshIntervalBar()
        {
            IntervalBar.Clear();
            if (this.Intervals.Count > 0)
            {
                // The intervals are converted to a list and laid out against the screen width with
                // standard margins, giving one view model per interval.
                var NewIntervalBarIntervalViewer = IntervalRunViewModel.setupIntervalVMs(IntervalTrainingSelectionViewModel.IntervalTrainingSessionToIntervalList(this.Intervals),
                                                                                        Mvx.Resolve<IScreenService>().GetScreenWidthWithStandardMargins()) // Resolve screenWith to setup interval VM
                                                                                        .ToList<IntervalViewModel>();
                foreach (IntervalViewModel ivm in NewIntervalBarIntervalViewer)
                {
                    IntervalBar.Add(ivm);
                }
            }
            Dispatcher.RequestMainThreadAction(SaveCommand.RaiseCanExecuteChanged);
            Dispatcher.RequestMainThreadAction(SaveAndRunCommand.RaiseCanExecuteChanged);
            RaisePropertyChanged(() => CurrentIntervalCenter);

            if (IntervalBarHasBeenUpdatedEvent != null)
            {
                IntervalBarHasBeenUpdatedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Order is the count before the add, so orders run from 0. The first interval defaults to
        /// 120 s at the greater of two paces from the cached calculation, and the second to 120 s
        /// at another normalised pace. Each later one copies distance, time and pace from two
        /// positions back. With 2 intervals it copies index 0, with 3 it copies index 1, so the
        /// pattern of the pair before it repeats.
        /// </summary>
        private async void AddInterval()
        {
            IntervalTrainingSessionInterval interval = new IntervalTrainingSessionInterval();
            interval.Order = Intervals.Count();

            if (Intervals.Count == 0) // default is 2 min interval at VO2 max under McMillan
            {
                interval.Time = 120;
                IntervalIntesity intensity = new IntervalIntesity(10);
                var pc = await GetPaceCalculation();
                interval.Pace = Math.Max(pc.NormalisedPace(100000), intensity.IntensityAsPace);
            }
            else if (Intervals.Count == 1)
            {
                interval.Time = 120;
                var pc = await GetPaceCalculation();
                interval.Pace = pc.NormalisedPace(1000);
            }
            else
            {
                int prevItemIndex = Intervals.Count - 2;
                interval.Distance = Intervals[prevItemIndex].Distance;
                interval.Time = Intervals[prevItemIndex].Time;
                interval.Pace = Intervals[prevItemIndex].Pace;
            }

            // The handler is attached before Add, so later edits to this interval also refresh the
            // bar and mark the draft dirty.
            interval.PropertyChanged += interval_PropertyChanged;
            Intervals.Add(interval);
        }

        /// <summary>
        /// Other property changes are ignored, so they neither rebuild the bar nor mark the draft
        /// as changed.
        /// </summary>
        void interval_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only update pace if the interval setting visible is affected.
            if (e.PropertyName == "Pace" || e.PropertyName == "Time" || e.PropertyName == "Distance")
            {
                refreshIntervalBar();
                _changeOcurred = true;
            }
        }

        /// <summary>
        /// If the argument is not an interval in the list, the last interval is removed instead. An
        /// empty list throws. The later intervals are then renumbered to close the gap: removing
        /// order 1 from orders 0, 1, 2, 3 leaves 0, 1, 2.
        /// </summary>
        private void RemoveInterval(object o)
        {
            IntervalTrainingSessionInterval interval;
            if (o is IntervalTrainingSessionInterval && Intervals.Contains(o))
            {
                interval = o as IntervalTrainingSessionInterval;
            }
            else if (Intervals.Count > 0)
            {
                interval = Intervals.Last();
            }
            else
            {
                throw new InvalidOperationException("cannot remove intervals from empty list");
            }

            int index = Intervals.IndexOf(interval);

            Intervals.RemoveAt(index);

            foreach (IntervalTrainingSessionInterval element in Intervals.Where(i => i.Order > index))
            {
                element.Order -= 1;
            }
        }

        /// <summary>
        /// Saving stops with a popup when the title is blank. If no session was loaded, a new one
        /// is inserted, but only when Identifier matches no stored training, and ArgumentException
        /// is thrown otherwise. Intervals without an Id are inserted under this session's Id, and
        /// the rest are updated.
        /// </summary>
        private async void Save(bool startRun)
        {
            // SavePopup
            if (string.IsNullOrWhiteSpace(this.Title))
            {
                this._popupService.ShowPopup("Training name", "Please enter an interval training name.", "OK", null, false);
                return;
            }

            var trainings = await this._azureService.GetSyncedTableListAsync<IntervalTraining>();
            if (this._session == null)
            {
                if (!trainings.Any(i => i.Id == this.Identifier))
                {
                    this._session = new IntervalTraining();
                    await this._azureService.InsertSyncedTableAsync<IntervalTraining>(this._session);
                }
                else
                {
                    throw new ArgumentException("Session already exists");
                }
            }
            this._session.Name = this.Title;
            await this._azureService.UpdateSyncedTableAsync<GarveRex.Portable.Model.IntervalTraining>(this._session);
            foreach (IntervalTrainingSessionInterval interval in this.Intervals.ToList<IntervalTrainingSessionInterval>())
            {
                if (string.IsNullOrEmpty(interval.Id))
                {
                    interval.TrainingSessionId = this._session.Id;
                    await this._azureService.InsertSyncedTableAsync<GarveRex.Portable.Model.IntervalTrainingSessionInterval>(interval);
                }
                else
                {
                    await this._azureService.UpdateSyncedTableAsync<GarveRex.Portable.Model.IntervalTrainingSessionInterval>(interval);
                }
            }
            // Any stored interval of this session whose Id is missing from the edited list was
            // removed in the editor, so it is deleted here.
            var storedIntervals = await this._azureService.GetSyncedTableListAsync<IntervalTrainingSessionInterval>();
            var removedIntervals = storedIntervals.Where(i => (i.TrainingSessionId == this._session.Id) && !this.Intervals.Select(j => j.Id).Contains(i.Id)).ToList<IntervalTrainingSessionInterval>();
            await this._azureService.DeleteAllFromSyncedTable<GarveRex.Portable.Model.IntervalTrainingSessionInterval>(removedIntervals);
            // A plain save closes the view and reports creation or update according to the mode
            // set in Init.
            if (!startRun)
            {
                Close(this);
                if (_isAddingNew)
                {
                    _analyticsLogger.LogEvent("Interval_Training_Created");
                    _popupService.ShowSimpleNotification("Training successfully saved.");
                }
                else
                {
                    _analyticsLogger.LogEvent("Interval_Training_Updated");
                    _popupService.ShowSimpleNotification("Training successfully updated.");
                }
            }
            else
            {
                // If location permission is not granted, the data is already saved but the view
                // stays open and no navigation happens.
                bool granted = await Permissions.IsLocationPermissionGranted();
                if (granted)
                {
                    // ATTENTION REMOVALBACKSTACK REQUIRES EDITING IF THIS IS CALLED ALSO FROM INTERVALTRAININGSELECTION VIEWMODEL
                    Globals.RemoveFromBackStack(2);
                    this.ShowViewModel<IntervalRunViewModel>(new { id = this._session.Id }, NavigationHelper.CreatePresentationBundle("NavigationMode", "ClearBackstack"));
                }
            }
        }

        /// <summary>
        /// Runs the shared save path with startRun set to true, so the run view opens only after
        /// saving and the permission check.
        /// </summary>
        private void SaveAndRun()
        {
            SaveCommand.Execute(true);
        }

        #endregion

        #region navigation
        /// <summary>
        /// Closes straight away when nothing changed. Otherwise it closes only after the user
        /// confirms DISCARD, with wording that depends on whether this is a new draft.
        /// </summary>
        public void GoBack()
        {
            if (_changeOcurred)
            {
                if (_isAddingNew)
                {
                    _popupService.ShowPopup("Discard draft?", string.Empty, "DISCARD", "CANCEL", () =>
                    {
                        Close(this);
                    });
                }
                else
                {
                    _popupService.ShowPopup("Discard edits?", string.Empty, "DISCARD", "CANCEL", () =>
                    {
                        Close(this);
                    });
                }
            }
            else
            {
                Close(this);
            }

        }
        #endregion
    }
}
