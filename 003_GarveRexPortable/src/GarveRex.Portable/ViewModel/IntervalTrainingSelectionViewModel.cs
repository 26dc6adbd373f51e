/*
 * Builds the interval-training picker: a grouped list of built-in sessions, whose intervals are
 * computed from a pace calculation, plus the user's own trainings read from Azure synced tables.
 * It also exposes commands to add, start, edit, delete and long-press-select sessions. Start
 * launches LoadIntervalTrainerData, and a flag drops any load requested while one is still
 * running. User trainings are found through the group keyed "MY CUSTOM TRAININGS", and the
 * row-index commands and the selection logic all go through that group.
 */
using System.Windows.Input;
using System.Linq;
using Microsoft.WindowsAzure.MobileServices;
using System.Collections.ObjectModel;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.ViewModel.Utilities;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Nito.AsyncEx;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
	[Preserve(AllMembers = true)]
	public class IntervalTrainingSelectionViewModel : MvxViewModel, ITableActions
	{
		readonly IAzureMobileClientService _azureService;
		readonly IPopupService _popupService;
		readonly IAnalyticsLogger _analyticsLogger;

		/// <summary>
		/// Created once in the constructor and afterwards only cleared and refilled, so views bound
		/// to IntervalItems keep the same instance.
		/// </summary>
		ObservableCollection<IntervalTrainingGroup> _intervalsItems;

		public event EventHandler LoadDataEvent;
		/// <summary>
		/// Carries whether an item is selected after the change; Add and Start send false before
		/// navigating away.
		/// </summary>
		public event EventHandler <bool> LongItemSelectionChanged;
		/// <summary>
		/// Set by the long-click command and read by UpdateItemSelections to find which custom
		/// session to toggle.
		/// </summary>
		public IntervalSessionViewModel SelectedForEditing;

		/// <summary>
		/// Each stored row can yield zero, one or two intervals, all with the intensity derived
		/// from its Pace. A row with Time 90 and Distance 400 gives a 90-second TimeInterval
		/// followed by a 400 DistanceInterval. A row where neither value is positive yields
		/// nothing.
		/// </summary>
		public static List<Interval> IntervalTrainingSessionToIntervalList(IEnumerable<IntervalTrainingSessionInterval> intervals)
		{
			List<Interval> result = new List<Interval> ();
			foreach (IntervalTrainingSessionInterval sessionInterval in intervals) {
				IntervalIntesity intensity = IntervalIntesity.PaceToIntensity (sessionInterval.Pace);
				if (sessionInterval.Time.HasValue && sessionInterval.Time.Value > 0)
					result.Add (new TimeInterval (TimeSpan.FromSeconds (sessionInterval.Time.Value), intensity));
				if (sessionInterval.Distance.HasValue && sessionInterval.Distance.Value > 0)
					result.Add (new DistanceInterval (sessionInterval.Distance.Value, intensity));
			}
			return result;
		}

		public void FireLoadDataEvent()
		{
			// Raised with null event args, so handlers must not rely on the args.
			if (LoadDataEvent != null)
				LoadDataEvent (this, null);

		}

		public void FireLongItemSelectionChangedEvent(bool isSelected)
		{
			if (LongItemSelectionChanged != null)
				LongItemSelectionChanged (this, isSelected);
		}

		public MvxCommand<IntervalSessionViewModel> DeleteIntervalTrainingCommand { get; set; }

		public MvxCommand<IntervalSessionViewModel> EditIntervalTrainingCommand { get; set; }

		MvxCommand<IntervalSessionViewModel> _addIntervalTrainingCommand;
		/// <summary>
		/// Created on first access. The parameter is ignored, selection is cleared, and the editor
		/// opens with an empty intervalId rather than an existing id.
		/// </summary>
		public MvxCommand<IntervalSessionViewModel> AddIntervalTrainingCommand
		{
			get {
				return _addIntervalTrainingCommand ?? 
					(_addIntervalTrainingCommand = new MvxCommand<IntervalSessionViewModel>(o =>
						{
							_analyticsLogger.LogEvent("Interval_Setup_Opened", "Interval_Setup_Action", "Add");
							FireLongItemSelectionChangedEvent(false);
							ShowViewModel<IntervalSessionViewModel>(new
								{
									intervalId = string.Empty
								});
					}));
			}
		}

		MvxCommand<object> _startCommand;
		/// <summary>
		/// Parameters that are not an IntervalSessionViewModel are ignored. If location permission
		/// is not granted, nothing else happens. Otherwise this view model closes before the run
		/// screen opens with the session's Identifier.
		/// </summary>
		public MvxCommand<object> StartCommand
		{
			get
			{
				return _startCommand ?? 
					(_startCommand = new MvxCommand<object>(
						async o =>
						{
						var interval = o as IntervalSessionViewModel;
						if (interval == null) 
							return;
						bool granted = await Permissions.IsLocationPermissionGranted ();
						if (granted) {
							FireLongItemSelectionChangedEvent(false);
							Close (this);
						ShowViewModel<IntervalRunViewModel>(new { id = interval.Identifier });
						}
						}));
			}
		}

		public ObservableCollection<IntervalTrainingGroup> IntervalItems
		{
			get { return _intervalsItems; } 
		}

		/// <summary>
		/// Returns the matching group itself, not a copy, so changes to it show up in
		/// IntervalItems. Returns null when no group has that key.
		/// </summary>
		public List<IntervalSessionViewModel> CustomIntervalItems
		{
			get {
				List<IntervalSessionViewModel> customTrainings = null;
				foreach (IntervalTrainingGroup group in IntervalItems) {
					if (group.Key == "MY CUSTOM TRAININGS") {
						customTrainings = group;
						break;
					}
				}
				return customTrainings;
			}
		}

		public async Task LoadIntervalTrainerData(bool refresh = false)
		{
			// A second caller returns at once without waiting, so it does not see the reload that
			// is already in progress.
			if (_refreshInProgress) {
				return;
			}
			_refreshInProgress = true;
			try {
				// Every built-in session below is computed from this pace calculation.
				PaceCalculation pc = await PaceCalculation.McMillanBaseOrDefault (_azureService);
				List<Interval> intervals;
				List<IntervalSessionViewModel> allSessions = new List<IntervalSessionViewModel> ();

				// Cleared before the table reads below are awaited, so bound views show an empty
				// list until the groups are added back.
				IntervalItems.Clear ();

				// For each built-in session, Time is the sum of interval Size values rounded by
				// roundTimeToMinute, and IntervalBar is built from the same list starting at index
				// 0.
				intervals = IntervalTrainingsession.IntervalsMarathonSpeedworkBoost (pc);
				allSessions.Add (
					new IntervalSessionViewModel (_azureService, _popupService, _analyticsLogger) {
					Identifier = "MarathonSpeedBoost",
					Title = IntervalTrainingsession.Name ("MarathonSpeedBoost"),
					Time = roundTimeToMinute (
						intervals.Sum (
							i => 
							i.Size))
					, 
					IntervalBar = IntervalRunViewModel.setupIntervalVMs (intervals, 0) }
				);


				intervals = IntervalTrainingsession.IntervalsWalkRunBeginners (pc);
				allSessions.Add (
					new IntervalSessionViewModel (_azureService, _popupService, _analyticsLogger) {
					Identifier = "WalkRunBeginner",
					Title = IntervalTrainingsession.Name ("WalkRunBeginner"),
					Time = roundTimeToMinute (
						intervals.Sum (
							i => 
							i.Size))

					, IntervalBar = IntervalRunViewModel.setupIntervalVMs (intervals, 0) }
				);


				intervals = IntervalTrainingsession.IntervalsPyramidDistance (pc);
				allSessions.Add (
					new IntervalSessionViewModel (_azureService, _popupService, _analyticsLogger) {
					Identifier = "PyramidDistance",
					Title = IntervalTrainingsession.Name ("PyramidDistance"),
					Time = roundTimeToMinute (
						intervals.Sum (
							i => 
							i.Size))
																				, 
					IntervalBar = IntervalRunViewModel.setupIntervalVMs (intervals, 0) }
				);


				intervals = IntervalTrainingsession.IntervalsWeightBuster (pc);
				allSessions.Add (
					new IntervalSessionViewModel (_azureService, _popupService, _analyticsLogger) {
					Identifier = "WeightBuster",
					Title = IntervalTrainingsession.Name ("WeightBuster"),
					Time = roundTimeToMinute (
						intervals.Sum (
							i => 
							i.Size))
					, 
					IntervalBar = IntervalRunViewModel.setupIntervalVMs (intervals, 0) }
				);

				intervals = IntervalTrainingsession.CustomIntervalTraining (pc);
				allSessions.Add (
					new IntervalSessionViewModel (_azureService, _popupService, _analyticsLogger) {
					Identifier = "TestCustom",
					Title = IntervalTrainingsession.Name ("TestCustom"),
					Time = roundTimeToMinute (
						intervals.Sum (
							i => 
							i.Size))
					, 
					IntervalBar = IntervalRunViewModel.setupIntervalVMs (intervals, 0) }
				);

				// User trainings are added in name order.
				List<IntervalTraining> usercreatedintervalsessions = (await _azureService.GetSyncedTableListAsync<IntervalTraining>())
					.OrderBy(i => i.Name)
					.ToList();
				List<IntervalTrainingSessionInterval> sessionIntervals = await _azureService.GetSyncedTableListAsync<IntervalTrainingSessionInterval>();
				foreach (IntervalTraining training in usercreatedintervalsessions) {
					// Attaches each training's rows by matching TrainingSessionId against the
					// whole interval table.
					training.Intervals = sessionIntervals.Where(t => t.TrainingSessionId == training.Id).ToList();
					List <Interval> trainingIntervals = IntervalTrainingSessionToIntervalList(training.OrderedIntervals);
					// A training with no usable interval is not listed. IsCustom marks listed ones
					// so the edit, delete and long-click commands accept them.
					if (trainingIntervals.Count>0)
					allSessions.Add (
						new IntervalSessionViewModel (_azureService, _popupService, _analyticsLogger) {
						IsCustom = true, 
						Identifier = training.Id, 
						Title = training.Name, 
						Time = roundTimeToMinute (
							trainingIntervals.Sum (
								j => 
								j.Size))
						, 
						IntervalBar = IntervalRunViewModel.setupIntervalVMs (trainingIntervals, 0) }
					);
				}
						

				// Which group each session lands in is decided by CreateIntervalGroups.
				foreach (var group in IntervalTrainingGroup.CreateIntervalGroups (allSessions))
					IntervalItems.Add (
						group);
			
				RaisePropertyChanged (() => IntervalItems);
			} finally {
				// Reset in finally so a failed load does not block every later load.
				_refreshInProgress = false;
			}

		}

		/// <summary>
		/// Treats the value as seconds and rounds to the nearest minute using Math.Round's default
		/// to-even rule. For example, 149 becomes 120, 150 (2.5 minutes) also becomes 120, and 210
		/// (3.5 minutes) becomes 240.
		/// </summary>
		private double roundTimeToMinute (double time)
		{
			return Math.Round (time / 60) * 60;
		}

		public IntervalTrainingSelectionViewModel (IAzureMobileClientService azureService, IPopupService popupService, IAnalyticsLogger analyticsLogger)
		{
			_azureService = azureService;
			_popupService = popupService;
			_analyticsLogger = analyticsLogger;
			_intervalsItems = new ObservableCollection<IntervalTrainingGroup> ();
			// Both commands use canModifyIntervalTraining, so they only run for custom sessions.
			DeleteIntervalTrainingCommand = new MvxCommand<IntervalSessionViewModel>(deleteIntervalTraining, canModifyIntervalTraining);
			EditIntervalTrainingCommand = new MvxCommand<IntervalSessionViewModel>(editIntervalTraining, canModifyIntervalTraining);
		}

		public override void Start()
		{
			// Wraps the load task so Start returns without awaiting it.
			NotifyTaskCompletion.Create(LoadIntervalTrainerData());
		}

		private bool _refreshInProgress;

		private MvxCommand<int> _removeRowCommand;
		private MvxCommand<int> _editRowCommand;
		private MvxCommand<int> _shareRowCommand;
		private MvxCommand<object> _longClickSelectItemCommand;

		public ICommand RemoveRowCommand
		{
			get
			{
				return _removeRowCommand ?? (_removeRowCommand = new MvxCommand<int>(i =>
					{
						// The row index counts within the custom group. GetGroupIndex locates that
						// group in IntervalItems, and an index past its end throws. The delete
						// then goes through DeleteIntervalTrainingCommand and its confirmation
						// popup.
						DeleteIntervalTrainingCommand.Execute(IntervalItems[IntervalTrainingGroup.GetGroupIndex("MY CUSTOM TRAININGS")].ElementAt(i));
					}));
			}
		}

		public ICommand EditRowCommand
		{
			get
			{
				return _editRowCommand ?? (_editRowCommand = new MvxCommand<int>(i =>
					{
						// Same row-to-session lookup as RemoveRowCommand, passed on to the edit
						// command.
						EditIntervalTrainingCommand.Execute(IntervalItems[IntervalTrainingGroup.GetGroupIndex("MY CUSTOM TRAININGS")].ElementAt(i));
					}));
			}
		}

		public ICommand ShareRowCommand
		{
			get
			{
				return _shareRowCommand ?? (_shareRowCommand = new MvxCommand<int>(i =>
					{
					}));
			}
		}

		public MvxCommand<object> LongClickSelectItemCommand
		{
			get {
			// Restricted to custom sessions by canModifyIntervalTraining; anything that is not a
			// session is ignored.
			return _longClickSelectItemCommand ?? (_longClickSelectItemCommand = new MvxCommand<object>(i =>
							{
								var session = i as IntervalSessionViewModel;
								if (session == null) 
									return;
								SelectedForEditing = session;
								
								UpdateItemSelections();
							}, canModifyIntervalTraining));
			}
		}

		/// <summary>
		/// Toggles the long-pressed session and clears every other custom session, so at most one
		/// stays selected. If A is selected and A is pressed, A becomes false and the event reports
		/// false. Pressing B then selects B, leaves A false, and reports true. The event fires only
		/// for the pressed session, and SelectedForEditing must already be set.
		/// </summary>
		void UpdateItemSelections()
		{
			List<IntervalSessionViewModel> customTrainings = CustomIntervalItems;

			if (customTrainings != null && customTrainings.Count>0) {
				for (int i = 0; i < customTrainings.Count; i++) {
					if (customTrainings[i].Identifier.Equals(SelectedForEditing.Identifier)) {
						customTrainings [i].IsSelectedInList = !customTrainings [i].IsSelectedInList;
						FireLongItemSelectionChangedEvent (
							customTrainings [i].IsSelectedInList);
					} else if (customTrainings [i].IsSelectedInList) {
						customTrainings [i].IsSelectedInList = false;
					}
				}
			}
		}
		private void editIntervalTraining(object o)
		{
			// Unlike Add, this passes the session's Identifier as id, so the editor opens an
			// existing training.
			_analyticsLogger.LogEvent("Interval_Setup_Opened", "Interval_Setup_Action", "Edit");
			var session = o as IntervalSessionViewModel;
			ShowViewModel<IntervalSessionViewModel>(new { id = session.Identifier});
		}

		/// <summary>
		/// The deletion runs only through the action handed to the popup with the DELETE label;
		/// CANCEL is given null.
		/// </summary>
		async private void deleteIntervalTraining(object o)
		{
			var session = o as IntervalSessionViewModel;

			Action deleteSession = async () =>
			{
				// The row disappears from the list before the stored data is touched. The training
				// record is then deleted, followed by its interval rows by TrainingSessionId, but
				// only if a record with that Id exists. The analytics event is logged either way.
				IntervalItems [IntervalTrainingGroup.GetGroupIndex("MY CUSTOM TRAININGS")].Remove(session);
				RaisePropertyChanged (() => IntervalItems);

				List<IntervalTraining> usercreatedintervalsessions = await _azureService.GetSyncedTableListAsync<IntervalTraining>();
				if (usercreatedintervalsessions.Any (i => i.Id == session.Identifier)) {
					await _azureService.DeleteFromSyncedTable(
						usercreatedintervalsessions.First(i => i.Id == session.Identifier));

					List<IntervalTrainingSessionInterval> sessionIntervals = await _azureService.GetSyncedTableListAsync<IntervalTrainingSessionInterval>();
					await _azureService.DeleteAllFromSyncedTable (sessionIntervals.Where (i => i.TrainingSessionId == session.Identifier));
				}
				_analyticsLogger.LogEvent("Interval_Training_Deleted");
			};


			_popupService.ShowPopup("Delete training?",
				$"Are you sure you want to permanently delete your {session.Title} interval training?",
				"DELETE", "CANCEL",
				deleteSession, null
			);
			
		}

		/// <summary>
		/// Null, non-session or non-custom arguments give false, which disables edit, delete and
		/// long-click selection for built-in sessions.
		/// </summary>
		bool canModifyIntervalTraining(object o)
		{
			var session = o as IntervalSessionViewModel;
			return (session != null) && session.IsCustom;
		}

		public void GoBack()
		{
			Close (this);
		}
	}
}
