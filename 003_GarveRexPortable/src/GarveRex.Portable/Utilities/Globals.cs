/*
 * Holds app-wide state and constants through static members. The static constructor subscribes to
 * connectivity changes, and each change recomputes a cached Wi-Fi flag that ConnectionAvailable
 * exposes. Static events let code that changes runs, navigation or error logging notify
 * subscribers without holding a reference to them. Each raise method does nothing when no handler
 * is attached and passes a null sender. The remaining members are split and goal distance tables,
 * a lazily created settings object, and string names for events, keys and image resources.
 */
using System;
using System.Collections.Generic;
using GarveRex.Portable.Model;
using Connectivity.Plugin;
using Connectivity.Plugin.Abstractions;
using System.Linq;
using Xamarin;

namespace GarveRex.Portable.Utilities
{
	public class Globals
    {
	    /// <summary>
	    /// Only UpdateNetworkInformation writes this field. It stays false until the static
	    /// constructor calls that method.
	    /// </summary>
	    private static bool _connectionAvailable = false;

	    public const string VERSION_STRING = @"v1.08b";

	    //files to store all the data collected while running in locked device/app
	    public const string TEMP_FILE_NAME = @"TempCoords";
	    public const string TEMP_FOLDER_NAME = @"TRTemp";
	    public const string RUNS_FOLDER_NAME = @"TRRuns";
	    public const string TRACK_COORDS_FOLDER_NAME = @"TrackCoords";
	    public const string SHARED_IMAGES_FOLDER_NAME = @"images";
		public const string SHARED_IMAGE_FILE_NAME = @"tr_shared_map.png";
		public const string UNKNOWN_TRACKNAME = @"Unknown track";

        public const int MIN_FOR_DETAILED_DISPLAY = 1000;
	    /// <summary>
	    /// The six SPLIT_DISTANCES_* collections are parallel, with six entries each, and are read
	    /// by the same index. Distances are in metres: 1609.344 is one mile and 21097.494 is a half
	    /// marathon.
	    /// </summary>
	    public static readonly List<double> SPLIT_DISTANCES = new List<double>() { 500, 1000, 1609.344, 5000, 10000, 21097.494 }; //km,mile, 5k, 10k
	    /// <summary>
	    /// MIN and MAX are also in metres and pair by index with SPLIT_DISTANCES. For example,
	    /// index 0 pairs the 500 m split with 1000 and 5000.
	    /// </summary>
	    public static readonly List<double> SPLIT_DISTANCES_MIN = new List<double>() { 1000, 2000, 1609.344, 10000, 20000, 42194.988 }; //km,mile, 5k, 10k
	    public static readonly List<double> SPLIT_DISTANCES_MAX = new List<double>() { 5000, 50000, 100000, 50000, 100000, 100000 };
        public static readonly string[] SPLIT_DISTANCES_NAMES = new string[] { @"500 m", @"1 km", @"1 mi", @"5 km", @"10 km", @"13.1 mi" };
	    public static readonly string[] SPLIT_DISTANCES_TITLES = new string[] { @"m", @"km", @"mile", @"km", @"km", @"mile" };
	    /// <summary>
	    /// Each factor converts metres into the unit named in SPLIT_DISTANCES_TITLES at the same
	    /// index. For example, 1609.344 × 0.000621371… gives 1 mile, and 5000 × 0.001 gives 5 km.
	    /// </summary>
	    public static readonly double[] SPLIT_DISTANCES_INDEX_FACTOR = new double[] { 1, 0.001, 0.0006213711922373339, 0.001, 0.001, 0.0006213711922373339 };

        /// <summary>
        /// Each entry here has a matching key in FASTEST_DISTANCES_TEXT, so adding a distance means
        /// updating both. Values are whole metres.
        /// </summary>
        public static readonly List<int> FASTEST_DISTANCES = new List<int>() { 1000, 1500, 1609, 3000, 5000, 8047, 10000, 21097, 25000, 42195 };
        public static readonly Dictionary<int,string> FASTEST_DISTANCES_TEXT = new Dictionary<int, string>() { { 1000, @"1k" }, { 1500, @"1.5k" }, { 1609, @"1mi" }, { 3000, @"3k" }, { 5000, @"5k" }, { 8047, @"5mi" }, { 10000, @"10k" }, { 21097, @"21.1k" }, { 25000, @"25k" }, { 42195, @"42.2k" } };
        public static readonly Dictionary<int, string> GOAL_TRAINER_DISTANCES = new Dictionary<int, string>() { { 1000, @"1000m" }, { 1609, @"1 mile" }, { 3000, @"3000m" }, { 5000, @"5K" }, { 10000, @"10K" }, { 21097, @"Half Marathon" }, { 42195, @"Marathon" } };
        /// <summary>
        /// Target times in seconds, keyed by the same distances as GOAL_TRAINER_DISTANCES. For
        /// example, 5000 maps to 30 minutes, which is 1800 s.
        /// </summary>
        public static readonly Dictionary<int, double> GOAL_TRAINER_TIMES = new Dictionary<int, double>() { { 1000, TimeSpan.FromMinutes(5).TotalSeconds }, { 1609, TimeSpan.FromMinutes(8).TotalSeconds }, { 3000, TimeSpan.FromMinutes(17.5).TotalSeconds }, { 5000, TimeSpan.FromMinutes(30).TotalSeconds }, { 10000, TimeSpan.FromMinutes(60).TotalSeconds }, { 21097, TimeSpan.FromMinutes(120).TotalSeconds }, { 42195, TimeSpan.FromMinutes(240).TotalSeconds } };

        /// <summary>
        /// Runs once, before the first use of any Globals member, so ConnectionAvailable already
        /// holds a computed value when it is first read.
        /// </summary>
        static Globals()
	    {
		    // register for network changes.
		    CrossConnectivity.Current.ConnectivityChanged += OnNetworkStatusChange;
		    // and update the network info now.
		    UpdateNetworkInformation();
		}

	    public static void UpdateNetworkInformation()
	    {
		    // Only a connected state that includes Wi-Fi counts. A cellular-only connection sets
		    // the flag to false.
		    if (CrossConnectivity.Current.IsConnected && CrossConnectivity.Current.ConnectionTypes.Contains(ConnectionType.WiFi))
		    {
			    _connectionAvailable = true;
		    }
		    else
		    {
			    _connectionAvailable = false;
		    }
		}

		static void OnNetworkStatusChange(object sender, ConnectivityChangedEventArgs args)
		{
			// Ignores the event arguments and re-reads the current connectivity state instead.
			UpdateNetworkInformation();
		}

		public static bool ConnectionAvailable => _connectionAvailable;

        /// <summary>
        /// These static events keep their handlers until they are removed, so subscribers stay
        /// reachable for the app's lifetime unless they unsubscribe.
        /// </summary>
        public static event EventHandler<RunDeletedArgs> DeletedRunEvent;
		public static event EventHandler<RunChangedEventArgs> ChangedRunEvent;
		public static event EventHandler<RunAddedEventArgs> AddedRunEvent;

        public static void changedRun(string id, string Trackname)
        {
            // The null check skips raising the event when no handler is attached. The sender is
            // null because the class has no instance.
            if (ChangedRunEvent != null)
                ChangedRunEvent(null, new RunChangedEventArgs { RunId= id, NewTrackName= Trackname});
        }

        /// <summary>
        /// records and trackrecord default to null, so handlers receive args where those values may
        /// be absent.
        /// </summary>
        public static void addedRun(Run run, List<Record> records = null, TrackRecord trackrecord = null)
        {
            if (AddedRunEvent != null)
                AddedRunEvent(null, new RunAddedEventArgs { Run = run, Records = records, Trackrecord = trackrecord });
        }

        public static void DeletedRun(Run run)
        {
            if (DeletedRunEvent != null)
                DeletedRunEvent(null, new RunDeletedArgs() { DeletedRun = run });
        }

        /// <summary>
        /// Because this type is nested, outside code refers to it as
        /// Globals.RemoveFromBackStackEventArgs.
        /// </summary>
        public class RemoveFromBackStackEventArgs : EventArgs
        {
            public int NumberOfPages { get; set; }
        }

        public static event EventHandler<RemoveFromBackStackEventArgs> RemoveFromBackstackRequestedEvent;

        /// <summary>
        /// numberOfPages is passed through unchanged, and the handler decides how many pages it
        /// actually removes.
        /// </summary>
        public static void RemoveFromBackStack(int numberOfPages = 1)
        {
            if (RemoveFromBackstackRequestedEvent != null)
                RemoveFromBackstackRequestedEvent(null, new RemoveFromBackStackEventArgs {NumberOfPages = numberOfPages}); 
        }


        private static AppSettings _settings;

        /// <summary>
        /// Created on first read and then reused, so every caller shares one AppSettings instance.
        /// </summary>
        public static AppSettings Settings
        {
            get
            {
                if(_settings == null)
                {
                    _settings = new AppSettings();
                }

                return _settings;
            }
        }

        public static bool RunningInBackground;

        public static event EventHandler<XamarinInsightsEventArgs> LogExceptionEvent;

        /// <summary>
        /// Logging is left to whichever handler is attached; with no handler, the exception is
        /// dropped silently. additionalData may be null, and reportSeverity defaults to the enum's
        /// default value.
        /// </summary>
        public static void FireLogExceptionEvent(Exception exception, Dictionary<string, string> additionalData = null, Insights.Severity reportSeverity = default(Insights.Severity))
        {
            if (LogExceptionEvent != null)//If handler is registered
            {
                LogExceptionEvent(null, new XamarinInsightsEventArgs { Exception = exception , Details = additionalData, ReportSeverity = reportSeverity }); //fire event
            }
        }

        /// <summary>
        /// Fixed event names. Anything that matches on these strings depends on their exact text,
        /// so renaming a constant is harmless but changing its value is not.
        /// </summary>
        public const string DiaryOpenedEvent = "DiaryOpened";
        public const string DiaryFullScreenMapEvent = "Diary_Full_Screen_Map_Opened";

        public const string RunRecordsExcludedEvent = "Run_Records_Excluded";
        public const string RunRecordsIncludedEvent = "Run_Records_Included";
        public const string RunSavedEvent = "Run_Saved";
        public const string RunDiscardedEvent = "Run_Discarded";

        public const string StandardRunEvent = "Standard_Run_Started";
        public const string PacerRunEvent = "Pacer_Run_Started";
        public const string IntervalRunEvent = "Interval_Run_Started";

        public const string PacerSetupOpenedEvent = "Pacer_Setup_Opened";

        public const string IntervalSelectionOpenedEvent = "Interval_Selection_Opened";
        public const string IntervalSetupOpenedEvent = "Interval_Setup_Opened";

        public const string IntervalTrainingDeletedEvent = "Interval_Training_Deleted";
        public const string IntervalTrainingCreatedEvent = "Interval_Training_Created";
        public const string IntervalTrainingUpdatedEvent = "Interval_Training_Updated";

        public const string UntrackedRunOpenedEvent = "Untracked_Run_Opened";
        public const string UntrackedRunSavaedEvent = "Untracked_Run_Saved";

        public const string DetailedStatsOpenedEvent = "Detailed_Stats_Opened";
        public const string GearAddedEvent = "Gear_Added";

        public const string RestingHrUpdatedEvent = "Resting_Heartrate_Updated";
        public const string MaxHrUpdatedEvent = "Max_Heartrate_Updated";
        public const string ProfileDetailsUpdatedEvent = "Profile_Details_Updated";

        public const string LoginSkippedEvent = "User_Login_Skipped";
        public const string LoggedInEvent = "User_Login_Complete";
        public const string LoggedInFromMainViewEvent = "User_Login_From_Mainview_Complete";
        public const string LoggedOutEvent = "User_Logged_Out";
        public const string UserDetailsSubmittedEvent = "User_Details_Submitted";
        public const string UserDetailsSkippedEvent = "User_Details_Skipped";

        public const string IntervalIntensityChangedEvent = "Interval_Intensity_Changed";

        public const string GPXExportRunsEvent = "GPX_Export_Runs";
        public const string GPXImportRunEvent = "GPX_Import_Run";

        public const string EnglishLanguageNotFound = "English_Language_Not_Found";

        /// <summary>
        /// Each key name is followed by its possible values grouped below it, such as RunTypeKey
        /// followed by RunTypeStandard, RunTypePacer and RunTypeInterval.
        /// </summary>
        public const string RunDistanceKey = "Run_Distance_km";

        // constants for StartRun
        public const string RunTypeKey = "Run_Type";

        public const string RunTypeStandard = "Standard";
        public const string RunTypePacer = "Pacer";
        public const string RunTypeInterval = "Interval";

        public const string IntervalSetupActionKey = "Interval_Setup_Action";

        public const string IntervalSetupActionAdd = "Add";
        public const string IntervalSetupActionEdit = "Edit";

        public const string IntervalTrainingTypeKey = "Interval_Training_Type";

        public const string IntervalTrainingTypePreset = "Preset";
        public const string IntervalTrainingTypeCustom = "Custom";

        public const string IntervalIntensityKeyName = "Intensity";
        public const string IntervalIntensityIncreased = "Increased";
        public const string IntervalIntensityDecreased = "Decreased";

        // Gear
        public const string GearNameKey = "Gear_Name";
        public const string GearTypeKey = "Gear_Type";

        public const string GearTypeShoes = "Shoes";
        public const string GearTypeHrm = "HRM";
        public const string GearTypeOther = "Other";

        public const string GpxExportNumberOfRunsKey = "Runs_Exported";

        //Images
        public const string PauseImage = "res:ic_FAB_pause.png";
        public const string StartImage = "res:ic_FAB_play.png";
        
        public const string ExpanderExpand = "res:ic_home_feedback_expand";
        public const string ExpanderCollapse = "res:ic_home_feedback_collapse";

        public const string GearShoesImage = "res:gear_shoes";
        public const string GearHrmImage = "res:gear_hmr";
        public const string GearOtherImage = "res:gear_other";
    }

    /// <summary>
    /// Carries one exception report to LogExceptionEvent handlers: the exception, optional string
    /// details and a severity.
    /// </summary>
    public class XamarinInsightsEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
        public Dictionary<string,string> Details { set; get; }
        public Insights.Severity ReportSeverity { set; get; }
    }
}
