/*
 * Loads the user's runs from a synced Azure mobile table and exposes aggregate statistics over a
 * selectable date window for data binding. LoadOrRefreshInBackground calls SetupRunsAndRecords,
 * which awaits FindRuns; assigning Runs queues TellUIAboutData on the main thread, and that raises
 * change notifications for every bound statistic. The filter commands set FilterStartDate,
 * FilterEndDate and _selectedFilter, then raise the same notifications. Each numeric statistic is
 * recomputed from Runs on every read, keeping only runs whose Start lies inclusively inside the
 * window. A change of unit setting is found by comparing against a stored snapshot, and it marks
 * the runs for reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
	[Preserve(AllMembers=true)]
	public class StatsViewModel : MvxViewModel
	{
        /// <summary>
        /// Raised by FireLoadDataEvent with null event args.
        /// </summary>
        public event EventHandler LoadDataEvent;
        /// <summary>
        /// Raised once FindRuns has finished and before TellUIAboutData is queued for the second
        /// time, so handlers run before the final notification pass.
        /// </summary>
        public event EventHandler SetupCompleted;

		private List<Run> _runs = new List<Run>();

        /// <summary>
        /// True while SetupRunsAndRecords is in progress; LoadOrRefreshInBackground checks it so
        /// overlapping reloads are skipped.
        /// </summary>
        public bool reloadingRuns;
        /// <summary>
        /// Starts true so the first LoadOrRefreshInBackground call loads. Settings_PropertyChanged
        /// sets it again on a unit change, and SetupRunsAndRecords clears it when a load finishes.
        /// </summary>
        public bool reloadRuns = true;

		/// <summary>
		/// The statistic getters call Runs.Count and Runs.Where with no null check, so only
		/// ShowDetailedStatsButton tolerates a null list; assign a non-null list.
		/// </summary>
		public List<Run> Runs 
		{ 
			get
            {
                return _runs;
            }
			set
			{
				_runs = value;
				// Every assignment queues a full notification pass on the main thread, whichever
				// thread does the assigning, so bound views read the new list from the UI thread.
				Dispatcher.RequestMainThreadAction (TellUIAboutData);
			}
		}

		private ObservableCollection<AchievementViewModel> _latestAchievements = new ObservableCollection<AchievementViewModel> ();

        private bool _settingsChanged;
        /// <summary>
        /// Set false when a reload starts and true at the end of TellUIAboutData. Because the Runs
        /// setter also queues TellUIAboutData, it can turn true before SetupRunsAndRecords clears
        /// reloadingRuns.
        /// </summary>
        public bool LoadingComplete;

        private readonly IAzureMobileClientService _azureService;
        private IAnalyticsLogger _analyticsLogger;
        /// <summary>
        /// Snapshot of Globals.Settings.UnitSetting taken at construction. UpdateIfUnitsChanged
        /// compares against it to spot a change made elsewhere.
        /// </summary>
        private int _oldUnitsSetting;

        private const int NUMBER_OF_WEEKLY_DISTANCES_ON_GRAPH = 8;

        /// <summary>
        /// Both filter commands and the detailed-stats command are created here. The window starts
        /// open on both sides, which is the same state FilterStatistics("total") produces.
        /// </summary>
        public StatsViewModel(IAzureMobileClientService azureService, IAnalyticsLogger analyticsLogger)
		{
            _azureService = azureService;
			_analyticsLogger = analyticsLogger;
		    _oldUnitsSetting = Globals.Settings.UnitSetting;

            // Both filter commands can always execute; the parameter picks the filter.
            FilterStatisticsCommand = new MvxCommand<object>(this.FilterStatistics, o => true);
            FilterStatisticsCustomRangeCommand = new MvxCommand<object>(this.FilterStatisticsCustom, o => true);

            // MinValue to MaxValue makes the inclusive date test accept every run.
            FilterStartDate = DateTime.MinValue;
            FilterEndDate = DateTime.MaxValue;
            // The field is set directly instead of through FilterStatistics, so IsFilteredByTotal
            // has to be raised by hand on the next line.
            _selectedFilter = FILTER_BY_TOTAL;
            RaisePropertyChanged(() => IsFilteredByTotal);
            // Keeps ShowAchievments in step with the collection, since that getter reads the count
            // and nothing else notifies for it.
            _latestAchievements.CollectionChanged += (s, e) => RaisePropertyChanged(() => ShowAchievments);
            // Logs the analytics event before navigating, so it is recorded even if navigation
            // does not complete.
            ShowDetailedStatsCommand = new MvxCommand(() => { _analyticsLogger.LogEvent("Detailed_Stats_Opened"); ShowViewModel<FullStatsViewModel>(); });
		}

		/// <summary>
		/// Has the NotifyCollectionChangedEventHandler signature so it can be attached to a
		/// collection's CollectionChanged event. It only forwards to UpdateAchievements.
		/// </summary>
		private void CallUpdateAchievements(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			UpdateAchievements ();
		}
			
        private void UpdateAchievements()
		{
		}

        /// <summary>
        /// Reacts only to a property named exactly "UnitSetting". It sets reloadRuns so the next
        /// LoadOrRefreshInBackground reloads, then re-raises the displayed statistics.
        /// UpdateIfUnitsChanged calls it with synthesized event args.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            if (e.PropertyName == "UnitSetting")
			{
				SettingsChanged = true;
			    reloadRuns = true;
                RaisePropertyChanged(() => TotalRuns);
				RaisePropertyChanged(() => TotalTime);
				RaisePropertyChanged(() => TotalDistance);
				RaisePropertyChanged(() => TotalSteps);
				RaisePropertyChanged(() => AverageStrideRate);
				RaisePropertyChanged(() => FurthestRunDistance);
				RaisePropertyChanged(() => TotalCalories);
				RaisePropertyChanged(() => AverageHR);
				RaisePropertyChanged(() => LongestRunTime);
				RaisePropertyChanged(() => AverageTime);
				RaisePropertyChanged(() => AverageRunDistance);
				RaisePropertyChanged(() => HighestCaloriesSingleRun);
			}
		}

        /// <summary>
        /// Returns true only when it actually ran a reload. It returns false when no reload was
        /// requested or one is already running. reloadingRuns is set inside SetupRunsAndRecords
        /// before its first await, so a second call made while the first is suspended sees it and
        /// returns false.
        /// </summary>
        public async Task<bool> LoadOrRefreshInBackground()
	    {
            if (reloadRuns && !reloadingRuns)
	        {
                LoadingComplete = false;

	            await SetupRunsAndRecords();
                return true;
	        }
            return false;
	    }

		/// <summary>
		/// If FindRuns throws, the exception propagates before the flags are reset, so
		/// reloadingRuns stays true and later LoadOrRefreshInBackground calls return false.
		/// </summary>
		public async Task SetupRunsAndRecords()
		{
		    reloadingRuns = true;

            await FindRuns();

            if (SetupCompleted != null)
            {
                SetupCompleted(this, new EventArgs());
            }
			// A second notification pass, queued after the SetupCompleted handlers have run. The
			// Runs setter already queued one when FindRuns assigned the list.
			Dispatcher.RequestMainThreadAction (TellUIAboutData);
			reloadingRuns = false;
		    reloadRuns = false;
		}

		/// <summary>
		/// Raises every bound property in one pass, then marks loading complete. It is always
		/// queued through the dispatcher, so it runs on the main thread.
		/// </summary>
		public void TellUIAboutData()
		{
			UpdateAchievements ();

			RaisePropertyChanged (() => ShowEmptyDiaryWarning);

			RaisePropertyChanged(() => TotalRuns);
			RaisePropertyChanged(() => TotalTime);
			RaisePropertyChanged(() => TotalSteps);
			RaisePropertyChanged(() => AverageStrideRate);
			RaisePropertyChanged(() => TotalDistance);
			RaisePropertyChanged(() => FurthestRunDistance);
			RaisePropertyChanged(() => TotalCalories);
			RaisePropertyChanged(() => AverageHR);
			RaisePropertyChanged(() => DetailedStatistics);

			RaisePropertyChanged(() => LongestRunTime);
			RaisePropertyChanged(() => AverageTime);
			RaisePropertyChanged(() => AverageRunDistance);
			RaisePropertyChanged(() => HighestCaloriesSingleRun);

            RaisePropertyChanged(() => ShowDetailedStatsButton);

            LoadingComplete = true;
		}

        /// <summary>
        /// This is the command that will be executed when the time filter is changed.
        /// </summary>
        public MvxCommand<object> FilterStatisticsCommand { 
            get;
            internal set;
        }
        /// <summary>
        /// Parameter is stored as the selected filter; pass "custom" so IsFilteredByCustom becomes
        /// true.
        /// </summary>
        public MvxCommand<object> FilterStatisticsCustomRangeCommand { 
            get;
            internal set;
        }

        /// <summary>
        /// Raised with null args by StartDateCommand and EndDateCommand, letting the view show its
        /// own date picker.
        /// </summary>
        public event EventHandler ChangeStartDateClicked;
        public event EventHandler ChangeEndDateClicked;
        
        /// <summary>
        /// Inclusive lower bound on Run.Start. As a plain auto-property it raises nothing, so
        /// whoever changes it must raise the statistic properties.
        /// </summary>
        public DateTime FilterStartDate {
            get;
            set;
        }


        /// <summary>
        /// Inclusive upper bound on Run.Start. FilterStatistics resets it to DateTime.MaxValue for
        /// every preset.
        /// </summary>
        public DateTime FilterEndDate {
            get;
            set;
        }
        
        /// <summary>
        /// Besides moving the window, this also stores the date as the suggested start, so a later
        /// FilterStatisticsCustom reuses the user's last choice instead of the earliest run.
        /// </summary>
        public DateTime CustomFilterStartDate {
            get { return FilterStartDate; }
            set { 
                _suggestedFilterStartDate = value;
                FilterStartDate = value;
                RaisePropertyChanged(() => CustomFilterStartDate); 
                RaisePropertyChanged(() => TotalRuns);
                RaisePropertyChanged(() => TotalTime);
                RaisePropertyChanged(() => TotalSteps);
                RaisePropertyChanged(() => AverageStrideRate);
                RaisePropertyChanged(() => TotalDistance);
                RaisePropertyChanged(() => FurthestRunDistance);
                RaisePropertyChanged(() => TotalCalories);
                RaisePropertyChanged(() => AverageHR);

                RaisePropertyChanged(() => LongestRunTime);
                RaisePropertyChanged(() => AverageTime);
                RaisePropertyChanged(() => AverageRunDistance);
                RaisePropertyChanged(() => HighestCaloriesSingleRun);
            }
        }
        public DateTime CustomFilterEndDate {
            get { return FilterEndDate; }
            set { 
                _suggestedFilterEndDate = value;
                FilterEndDate = value;
                RaisePropertyChanged(() => CustomFilterEndDate); 
                RaisePropertyChanged(() => TotalRuns);
                RaisePropertyChanged(() => TotalTime);
                RaisePropertyChanged(() => TotalSteps);
                RaisePropertyChanged(() => AverageStrideRate);
                RaisePropertyChanged(() => TotalDistance);
                RaisePropertyChanged(() => FurthestRunDistance);
                RaisePropertyChanged(() => TotalCalories);
                RaisePropertyChanged(() => AverageHR);

                RaisePropertyChanged(() => LongestRunTime);
                RaisePropertyChanged(() => AverageTime);
                RaisePropertyChanged(() => AverageRunDistance);
                RaisePropertyChanged(() => HighestCaloriesSingleRun);
            }
        }


        /// <summary>
        /// Filter keys compared with the command parameter via string equality. Views must pass
        /// these exact strings.
        /// </summary>
        const string FILTER_BY_TOTAL = "total";
        const string FILTER_BY_WEEK = "week";
        const string FILTER_BY_MONTH = "month";
        const string FILTER_BY_YEAR = "year";
        const string FILTER_BY_CUSTOM = "custom";

        /// <summary>
        /// Null until the custom filter is first used or a custom date is set. After that they keep
        /// the last custom range.
        /// </summary>
        DateTime? _suggestedFilterStartDate = null;
        DateTime? _suggestedFilterEndDate = null;

        /// <summary>
        /// Drives the IsFilteredBy properties; only one of them is true at a time while this holds
        /// one of the keys.
        /// </summary>
        string _selectedFilter;

        MvxCommand _startDateCommand;
        public MvxCommand StartDateCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance.
                return _startDateCommand ?? (_startDateCommand = new MvxCommand(() =>
                {
                    if (ChangeStartDateClicked != null)
                        ChangeStartDateClicked(this, null);
                }));
            }
        }

        MvxCommand _endDateCommand;
        public MvxCommand EndDateCommand
        {
            get
            {
                return _endDateCommand ?? (_endDateCommand = new MvxCommand(() =>
                {
                    if (ChangeEndDateClicked != null)
                        ChangeEndDateClicked(this, null);
                }));
            }
        }

        /// <summary>
        /// This is the method that actually changes the time filter.
        /// </summary>
        /// <param name="o"></param>
        public void FilterStatistics(object o)
        {
            FilterEndDate = DateTime.MaxValue;

            switch (o as string)
            {
                case FILTER_BY_TOTAL:
                    FilterStartDate = DateTime.MinValue;
                    _selectedFilter = FILTER_BY_TOTAL;
                    break;
                case FILTER_BY_MONTH:
                    FilterStartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                    _selectedFilter = FILTER_BY_MONTH;
                    break;
                case FILTER_BY_WEEK:
                    FilterStartDate = DateTime.Now.StartOfWeek(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
                    _selectedFilter = FILTER_BY_WEEK;
                    break;
                case FILTER_BY_YEAR:
                    FilterStartDate = new DateTime(DateTime.Now.Year, 1, 1);
                    _selectedFilter = FILTER_BY_YEAR;
                    break;
            }

            RaisePropertyChanged(() => TotalRuns);
            RaisePropertyChanged(() => TotalTime);
            RaisePropertyChanged(() => TotalSteps);
            RaisePropertyChanged(() => AverageStrideRate);
            RaisePropertyChanged(() => TotalDistance);
            RaisePropertyChanged(() => FurthestRunDistance);
            RaisePropertyChanged(() => TotalCalories);
            RaisePropertyChanged(() => AverageHR);

            RaisePropertyChanged(() => LongestRunTime);
            RaisePropertyChanged(() => AverageTime);
            RaisePropertyChanged(() => AverageRunDistance);
            RaisePropertyChanged(() => HighestCaloriesSingleRun);

            RaisePropertyChanged(()=>IsFilteredByTotal);
            RaisePropertyChanged(()=>IsFilteredByWeek);
            RaisePropertyChanged(()=>IsFilteredByMonth);
            RaisePropertyChanged(()=>IsFilteredByYear);
            RaisePropertyChanged(()=>IsFilteredByCustom);
        }
        /// <summary>
        /// This is the method that actually changes the time filter.
        /// </summary>
        /// <param name="o"></param>
        public void FilterStatisticsCustom(object o)
        {
            if (!_suggestedFilterStartDate.HasValue)
                _suggestedFilterStartDate = Runs.OrderBy(r => r.Start).Select(r => r.Start).DefaultIfEmpty(DateTime.Now).First();

            if (!_suggestedFilterEndDate.HasValue)
                _suggestedFilterEndDate = Runs.OrderBy(r => r.Start).Select(r => r.Start).DefaultIfEmpty(DateTime.Now.AddYears(2)).Last();

            _selectedFilter = o as string;

            // These setters raise the statistic notifications themselves, so the statistics below
            // are raised a second time.
            CustomFilterStartDate = _suggestedFilterStartDate.Value;
            CustomFilterEndDate = _suggestedFilterEndDate.Value;
            
            RaisePropertyChanged(() => TotalRuns);
            RaisePropertyChanged(() => TotalTime);
            RaisePropertyChanged(() => TotalSteps);
            RaisePropertyChanged(() => AverageStrideRate);
            RaisePropertyChanged(() => TotalDistance);
            RaisePropertyChanged(() => FurthestRunDistance);
            RaisePropertyChanged(() => TotalCalories);
            RaisePropertyChanged(() => AverageHR);

            RaisePropertyChanged(() => LongestRunTime);
            RaisePropertyChanged(() => AverageTime);
            RaisePropertyChanged(() => AverageRunDistance);
            RaisePropertyChanged(() => HighestCaloriesSingleRun);

            RaisePropertyChanged(()=>IsFilteredByTotal);
            RaisePropertyChanged(()=>IsFilteredByWeek);
            RaisePropertyChanged(()=>IsFilteredByMonth);
            RaisePropertyChanged(()=>IsFilteredByYear);
            RaisePropertyChanged(()=>IsFilteredByCustom);
        }

        public bool IsFilteredByTotal { get { return _selectedFilter == FILTER_BY_TOTAL; } }
        public bool IsFilteredByWeek { get { return _selectedFilter == FILTER_BY_WEEK; } }
        public bool IsFilteredByMonth { get { return _selectedFilter == FILTER_BY_MONTH; } }
        public bool IsFilteredByYear { get { return _selectedFilter == FILTER_BY_YEAR; } }
        public bool IsFilteredByCustom { get { return _selectedFilter == FILTER_BY_CUSTOM; } }

        /// <summary>
        /// Replaces the whole list. The Runs setter then queues a notification pass.
        /// </summary>
        public async Task FindRuns()
	    {
	        Runs = await _azureService.GetSyncedTableListAsync<Run>();
	    }

	    public bool ShowDetailedStatsButton
	    {
	        // The only statistic-related getter that tolerates a null Runs.
	        get { return Runs != null && Runs.Count > 0; }
	    }

        public bool SettingsChanged
		{
			get
			{
				return _settingsChanged;
			}
			set
			{
				_settingsChanged = value;
				RaisePropertyChanged (() => SettingsChanged);
			}
		}
			

		public ObservableCollection<AchievementViewModel> Achievements 
		{  
			get
			{
				return _latestAchievements;
			}
		}

        public int Zoom { 
                get { return 0; }
            }

        public Point PanOffset { 
                get { return new Point(-1e7, 1); }
            }

		/// <summary>
		/// Counts without the Runs.Count guard the other statistics use, which gives 0 for an empty
		/// list anyway.
		/// </summary>
		public int TotalRuns
		{ get {
                return Runs.Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate).Count();
		    }
		}

		public double TotalCalories
		{ get {
                if (Runs.Count > 0)
                {
                    // With UnitSetting 0 the weight is used as stored. Otherwise it is scaled:
                    // WeightSetting 160 gives (int)72.64 = 72, truncated rather than rounded.
                    // SexSetting 0 is treated as male.
                    var weight = Globals.Settings.UnitSetting==0? (int)Globals.Settings.WeightSetting:(int)(Globals.Settings.WeightSetting*0.454);
                    var height = Globals.Settings.HeightSetting;
                    var age = Globals.Settings.AgeSetting;
                    var isMale = Globals.Settings.SexSetting == 0;

                    // DefaultIfEmpty(0) yields a sum of 0 when no run falls inside the window.
                    return Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Calories(weight, height, age, isMale))
                        .DefaultIfEmpty(0)
                        .Sum();
                }
                return 0.0;
		    }

		}

		public double HighestCaloriesSingleRun
		{ get {
                if (Runs.Count > 0)
			    {
                    var weight = Globals.Settings.UnitSetting==0? (int)Globals.Settings.WeightSetting:(int)(Globals.Settings.WeightSetting*0.454);
                    var height = Globals.Settings.HeightSetting;
                    var age = Globals.Settings.AgeSetting;
                    var isMale = Globals.Settings.SexSetting == 0;

                    // DefaultIfEmpty(0) keeps Max from throwing InvalidOperationException when the
                    // window holds no runs.
                    return Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Calories(weight, height, age, isMale))
                        .DefaultIfEmpty(0)
                        .Max();
			    }
                return 0.0;
		    }
		}

		/// <summary>
		/// Sums Run.Length in whatever unit it is stored in; no unit conversion happens here.
		/// </summary>
		public double TotalDistance
		{ get {
                if (Runs.Count > 0)
			    {
                    return Runs
                        .Where(r=>r.Start>=FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Length)
                        .DefaultIfEmpty(0)
                        .Sum();
			    }
                return 0;
		    }
		}

		/// <summary>
		/// Runs without a StepCount are skipped rather than counted as zero.
		/// </summary>
		public int TotalSteps
		{ get {
                if (Runs.Count > 0)
			    {
			        return Runs
			            .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate && r.StepCount!=null)
                        .Select(r => r.StepCount.Value)
                        .DefaultIfEmpty(0)
                        .Sum();
			    }
                return 0;
		    }
		}

		/// <summary>
		/// Steps per minute over runs that have a step count and are not interval training. Both
		/// sums use the same predicate, so steps and time cover the same runs. For example, 3000
		/// steps over a Duration total of 1200 gives 60 * 3000 / 1200 = 150. A zero total returns 0
		/// instead of dividing.
		/// </summary>
		public double AverageStrideRate
		{get 
            { 
                if (Runs.Count > 0)
                {
                    var totalStrideLocal = Runs
                        .Where(
                            r => r.Start >= FilterStartDate && r.Start <= FilterEndDate && r.StepCount != null &&
                                 !r.IsIntervalTrainingRun)
                        .Select(r => r.StepCount.Value)
                        .DefaultIfEmpty(0)
                        .Sum();

                    var totalSecondsLocal = Runs
                        .Where(
                            r => r.Start >= FilterStartDate && r.Start <= FilterEndDate && r.StepCount != null &&
                                 !r.IsIntervalTrainingRun)
                        .Select(r => r.Duration)
                        .DefaultIfEmpty(0)
                        .Sum();

                    return totalSecondsLocal > 0 ? (double)(60 * totalStrideLocal) / totalSecondsLocal : 0;
                }
                return 0;
            } }

		public double TotalTime
		{ get {
                if (Runs.Count > 0)
                {
                    return Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Duration)
                        .DefaultIfEmpty(0)
                        .Sum();
                }
                return 0.0;
		    }
		}

		/// <summary>
		/// Max over an empty window would throw, so DefaultIfEmpty(0) makes it 0.
		/// </summary>
		public double LongestRunTime
		{get 
            { 
                if (Runs.Count > 0) 
                {
                    return Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Duration)
                        .DefaultIfEmpty(0)
                        .Max();
                    }
                return 0.0;
            } }

		/// <summary>
		/// Averages over every run in the window. DefaultIfEmpty(0) turns an empty window into 0
		/// instead of an exception.
		/// </summary>
		public double AverageTime
		{get 
            {
                if (Runs.Count > 0)
                {
                    return Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Duration)
                        .DefaultIfEmpty(0)
                        .Average();
                }
                return 0.0;
            } }

		public double FurthestRunDistance
		{ get { 
                if (Runs.Count > 0)
                {
                    return Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Length)
                        .DefaultIfEmpty(0)
                        .Max();
                }
                return 0.0;
            }
		}

		/// <summary>
		/// Shorter runs lower this average; only runs outside the window are left out.
		/// </summary>
		public double AverageRunDistance
		{ get { 
                if (Runs.Count > 0)
                {
                    return Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate)
                        .Select(r => r.Length)
                        .DefaultIfEmpty(0)
                        .Average();
                }
                return 0.0;
            } 
		}

		/// <summary>
		/// Only runs with a positive AverageHeartrate count, so runs without heart-rate data do not
		/// drag the mean down. Math.Round rounds halves to even: a mean of 142.5 gives 142 and
		/// 143.5 gives 144.
		/// </summary>
		public int AverageHR
		{ get { 
                if (Runs.Count > 0)
                {
                    var averageHeartrate = Runs
                        .Where(r => r.Start >= FilterStartDate && r.Start <= FilterEndDate && r.AverageHeartrate > 0)
                        .Select(r => r.AverageHeartrate)
                        .DefaultIfEmpty(0)
                        .Average();
                    return (int)System.Math.Round(averageHeartrate);
                }
                return 0;
            }
		}

		/// <summary>
		/// Ignores the date filter and depends only on whether any runs exist.
		/// </summary>
		public bool DetailedStatistics
		{
			get
			{
				return Runs.Count > 0;
			}
		}

		public bool ShowAchievments
		{
			get
			{
				return _latestAchievements.Count > 0;
			}
		}

		/// <summary>
		/// Also ignores the filter, so a window with no runs does not show the empty-diary warning.
		/// </summary>
		public bool ShowEmptyDiaryWarning
		{
			get
			{
				return Runs.Count == 0;
			}
		}

		/// <summary>
		/// The snapshot is updated before notifying, so repeated calls after a single change react
		/// only once.
		/// </summary>
		public void UpdateIfUnitsChanged()
		{
			if (Globals.Settings.UnitSetting != _oldUnitsSetting) 
			{
				_oldUnitsSetting = Globals.Settings.UnitSetting;
				Settings_PropertyChanged (this, new PropertyChangedEventArgs ("UnitSetting"));
			}
		}

        public void FireLoadDataEvent()
        {
            if (LoadDataEvent != null)
            {
                LoadDataEvent(this, null);
            }
        }

        /// <summary>
        /// Set in the constructor; the public setter lets a caller replace it.
        /// </summary>
        public MvxCommand ShowDetailedStatsCommand { get; set; }
    }

}
