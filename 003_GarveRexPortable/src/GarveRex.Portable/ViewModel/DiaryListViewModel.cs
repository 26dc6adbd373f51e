/*
 * Backs a diary screen that lists the user's runs. It loads runs from a synced table, groups them
 * and tracks which runs the user has picked. It also offers commands to open, sync, export or
 * delete them. RefreshRuns fetches the runs, sorts them newest first, groups them by the current
 * UI culture, drops empty groups and assigns Runs, which notifies views. SelectDeselectRunCommand
 * keeps each run's SelectedInList flag and SelectedRuns in step; export and delete read
 * SelectedRuns. Each command is built on first access and cached in its backing field.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel.Utilities;
using System.Threading.Tasks;

namespace GarveRex.Portable.ViewModel
{
	/// <summary>
	/// Asks for every member to be preserved, so members reached only through binding are kept.
	/// </summary>
	[Microsoft.WindowsAzure.MobileServices.PreserveAttribute(AllMembers = true)]
	public class DiaryListViewModel : MvxViewModel, IDiaryTableActions
	{
		readonly IAzureMobileClientService _azureService;
		readonly IAzureStorageService _azureStorage;
		readonly IPopupService _popupService;
		readonly IAnalyticsLogger _analyticsLogger;
		/// <summary>
		/// Unit setting as of construction or the last UpdateIfUnitsChanged call; a difference
		/// means displayed lengths are stale.
		/// </summary>
		int _oldUnitsSetting;
        bool _syncInProgress;
		/// <summary>
		/// Supplied by the caller; SyncCommand only awaits it, so how a sync works is decided
		/// outside this class.
		/// </summary>
		readonly Func<Task> _syncDelegate;

		public DiaryListViewModel(IAzureMobileClientService azureService, IAzureStorageService azureStorage, IPopupService popupService, IAnalyticsLogger analyticsLogger, Func<Task> syncDelegate)
		{
			_azureService = azureService;
			_azureStorage = azureStorage;
			_popupService = popupService;
			_analyticsLogger = analyticsLogger;
			_syncDelegate = syncDelegate;
			_oldUnitsSetting = Globals.Settings.UnitSetting; 
        }

		public Boolean SyncInProgress {
			get { return _syncInProgress; }
			// Raises a change on every set, even when the value is unchanged.
			set
			{
				_syncInProgress = value;
				RaisePropertyChanged(() => SyncInProgress);
			}
		}

		List<RunKeyGroup<Run>> _runs;
		public List<RunKeyGroup<Run>> Runs
		{
			get { return _runs; }
            set
            {
                // A reference check, so changing the same list in place raises nothing;
                // RefreshRuns always assigns a new list.
                if (_runs == value)
                    return;
                
                _runs = value;
                RaisePropertyChanged(() => Runs);
                // IsDiaryEmpty is computed from Runs and has no setter, so its change must be
                // raised here.
                RaisePropertyChanged(() => IsDiaryEmpty);
                
            }
		}

		public bool IsDiaryEmpty
		{
			// RefreshRuns removes empty groups, so for its lists zero groups means zero runs.
			get { return Runs == null || Runs.Count <= 0;  }
		}

        /// <summary>
        /// Mirrors each run's SelectedInList flag; only SelectDeselectRunCommand and
        /// ResetSelectedRuns change it.
        /// </summary>
        public readonly ObservableCollection<Run> SelectedRuns = new ObservableCollection<Run>();

        MvxCommand<object> _chooseRunCommand;
        public MvxCommand<object> ChooseRunCommand {
            get { return _chooseRunCommand ?? (_chooseRunCommand = new MvxCommand<object>(r =>
                {
                    // Ignores any parameter that is not a Run, including null.
                    if (!(r is Run))
                    {
                        return;
                    }
                    // Closes the list first, then shows the detail view model with the run's Id
                    // and a flag that marks the diary list as the source.
                    Close(this);
                    ShowViewModel<RunDetailViewModel>(new { id = (r as Run).Id, openingFromDiaryList = true });
                }));
            }
        }

        MvxCommand<object> _selectDeselectRunCommand;
        public MvxCommand<object> SelectDeselectRunCommand {
            get { return _selectDeselectRunCommand ?? (_selectDeselectRunCommand = new MvxCommand<object>(r =>
                {
                    var run = r as Run;
                    if (run == null)
                        return;
                    // Flips the flag, then mirrors it. An unselected run becomes true and is
                    // added. A selected run becomes false and is removed, and the Contains check
                    // skips runs that are not in the collection.
                    run.SelectedInList = !run.SelectedInList;
                    if (run.SelectedInList)
                        SelectedRuns.Add(run);
                    else if (SelectedRuns.Contains(run))
                        SelectedRuns.Remove(run);
                }));
            }
        }

		MvxCommand _syncCommand;
		public MvxCommand SyncCommand {
			get { return _syncCommand ?? (_syncCommand = new MvxCommand(async () => await _syncDelegate.Invoke()));
			}
		}

        MvxCommand _exportGpxRuns;

        public MvxCommand ExportGpxRuns
        {
            get
            {
                return _exportGpxRuns ?? (_exportGpxRuns = new MvxCommand(async () =>
                {
                    // Resolved from the Mvx container each time the command runs rather than
                    // injected.
                    var loginService = Mvx.Resolve<ILoginService>();
                    
                    // Requires login first and a saved email second. Either failure shows a popup
                    // and stops before any export.
                    if(!loginService.IsFbLoggedIn)
					{
						_popupService.ShowPopup("GPX Export",
							"To use the gpx export feature, you need to be logged in.", "OK");
						return;
					}

					if(string.IsNullOrEmpty(Globals.Settings.EmailGPXSetting))
					{
						_popupService.ShowPopup("GPX Export",
							"You haven't set an email address. Please go to Settings -> Sync and set your email.", "ok");
						return;
					}

					// Ids are taken before the await, so the export covers the selection at the
					// moment of the tap.
					var runIds = SelectedRuns.Select(r => r.Id).ToList();
                    var success = await _azureService.ExportGpxAsync(runIds);

					// Logged whether the export succeeded or not, with the number of run ids sent.
					_analyticsLogger.LogEvent("GPX_Export_Runs", "Runs_Exported", runIds.Count.ToString());
					_popupService.ShowSimpleNotification(success ? "GPX export complete." : "GPX export failed.");
                }));
            }
        }

        MvxCommand _deleteSelectedRunsCommand;
        public MvxCommand DeleteSelectedRunsCommand
    	{
    		get
    		{
                return _deleteSelectedRunsCommand ?? (_deleteSelectedRunsCommand = new MvxCommand(() =>
                                                                        {
                                                                            if (SelectedRuns == null || SelectedRuns.Count <= 0)
                                                                            {
                                                                                _popupService.ShowPopup("Delete runs", "No runs were selected. Please try again.", "ok");
                                                                                return;
                                                                            }
                                                                            // Copied to a list so the confirm callback deletes
                                                                            // the runs that were selected when the prompt
                                                                            // opened, even if SelectedRuns changes in the
                                                                            // meantime.
                                                                            var runsToDelete = SelectedRuns.ToList();
                                                                            // Deletion happens only inside the callback handed
                                                                            // to the popup service, never directly in this
                                                                            // command.
                                                                            _popupService.ShowPopup("Delete run?", string.Format("Are you sure you want to permanently delete {0} run(s)?", runsToDelete.Count), "DELETE", "CANCEL", async () =>
                                                                                                                          {
                                                                                                                              foreach (var run in runsToDelete)
                                                                                                                              {
                                                                                                                                  // Runs are deleted one at a time, and each delete is
                                                                                                                                  // awaited before Globals is told about that run.
                                                                                                                                  await _azureService.DeleteRunFromSyncedTable(run);
                                                                                                                                  Globals.DeletedRun(run);   
                                                                                                                              }
                                                                                                                          });
                                                                        }));
            }
    	}

        public void UpdateIfUnitsChanged()
        {
            if (Globals.Settings.UnitSetting == _oldUnitsSetting)
                return;
            // The snapshot is updated before the empty check, so a change seen while the list has
            // no runs is not acted on later.
            _oldUnitsSetting = Globals.Settings.UnitSetting;
            if (Runs == null || Runs.Count < 1)
                return;

            // Flattens every group, so every run raises its length change once.
            foreach (var run in from g in Runs from run in g select run)
				run.RaiseLengthChanged();
        }

        public void ResetSelectedRuns()
        {
            // Clears each run's flag before emptying the collection, so the rows and SelectedRuns
            // stay in agreement.
            foreach (var r in SelectedRuns)
                r.SelectedInList = false;
            SelectedRuns.Clear();
        }

        public event EventHandler RefreshEvent;
        public async Task RefreshRuns()
        {
            var query = await _azureService.GetSyncedTableListAsync<Run>();
            // Sorts by Start, newest first, then groups the runs with the current UI culture, e.g.
            // for headers.
            var groupedList = RunKeyGroup<Run>.CreateGroups(query.OrderByDescending(r => r.Start), System.Globalization.CultureInfo.CurrentUICulture);
            // Removes empty rows
            groupedList.RemoveAll(r => !r.Any());
            // Assigns a new list, which raises Runs and IsDiaryEmpty.
            Runs = groupedList;
        }

        public void FireRefreshEvent()
        {
            // Does nothing when there are no subscribers; otherwise passes this as sender and null
            // as args.
            if (RefreshEvent != null)
                RefreshEvent(this, null);
        }

        public event EventHandler<bool> SyncCompleteEvent;

        public event EventHandler<RunArgs> ShowDeletePopupEvent;

        IMvxCommand _removeRowCommand;

        public ICommand RemoveRowCommand
        {
            get
            {
                // Takes a [section, row] pair. For example, [1, 3] picks the fourth run of the
                // second group. The run is not deleted here; the run is handed to
                // ShowDeletePopupEvent subscribers.
                return _removeRowCommand ?? (_removeRowCommand = new MvxCommand<int[]>(async i =>
                    {
                        var section = i[0];
                        var row = i[1];
                        var run = Runs[section].ElementAt(row); 

                        if (ShowDeletePopupEvent != null)
                            ShowDeletePopupEvent(this, new RunArgs{ Run = run});
                    }));
            }
        }

        public ICommand ShareRowCommand
        {
            get { return null; }
        }
    }
}
