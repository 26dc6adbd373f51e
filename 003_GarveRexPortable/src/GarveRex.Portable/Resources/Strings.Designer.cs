namespace GarveRex.Portable.Resources {
    /// <summary>
    ///  Strongly-typed and parameterized string resources, used for localization.
    /// </summary>
    public static class Strings {
        /// <summary>
        ///  Looks up a localized string similar to Activate Auto-Pause / Resume.
        /// </summary>
        public static string ActivateAutoPauseResumeText = "ActivateAutoPauseResumeText";

        /// <summary>
        ///  Looks up a localized string similar to Average pace.
        /// </summary>
        public static string AveragePaceText = "AveragePaceText";

        /// <summary>
        ///  Looks up a localized string similar to Low battery warning.
        /// </summary>
        public static string BatteryLowVoice = "BatteryLowVoice";

        /// <summary>
        ///  Looks up a localized string similar to Get Running.
        /// </summary>
        public static string BeginRunText = "BeginRunText";

        /// <summary>
        ///  Looks up a localized string similar to Cancel.
        /// </summary>
        public static string CancelText = "CancelText";

        /// <summary>
        ///  Looks up a localized string similar to Delete Run.
        /// </summary>
        public static string DeleteRunText = "DeleteRunText";

        /// <summary>
        ///  Looks up a localized string similar to distance.
        /// </summary>
        public static string DistanceLowercaseText = "DistanceLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to Distance.
        /// </summary>
        public static string DistanceText = "DistanceText";

        /// <summary>
        ///  Looks up a localized string similar to Duration.
        /// </summary>
        public static string DurationText = "DurationText";

        /// <summary>
        ///  Looks up a localized string similar to Fast Walk.
        /// </summary>
        public static string FastWalkText = "FastWalkText";

        /// <summary>
        ///  Looks up a localized string similar to FindingLocationText.
        /// </summary>
        public static string FindingLocationText = "FindingLocationText";

        /// <summary>
        ///  Looks up a localized string similar to Approximately {0:0}% complete.
        /// </summary>
        public static string FullProgressText = "FullProgressText";

        /// <summary>
        ///  Looks up a localized string similar to GetRunningText.
        /// </summary>
        public static string GetRunningText = "GetRunningText";

        /// <summary>
        ///  Looks up a localized string similar to High heartrate warning.
        /// </summary>
        public static string HardZoneVoice = "HardZoneVoice";

        /// <summary>
        ///  Looks up a localized string similar to Miles/mi.
        /// </summary>
        public static string ImperialUnitsText = "ImperialUnitsText";

        /// <summary>
        ///  Looks up a localized string similar to last split.
        /// </summary>
        public static string LastSplitLowercaseText = "LastSplitLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to Low heartrate warning.
        /// </summary>
        public static string LightZoneVoice = "LightZoneVoice";

        /// <summary>
        ///  Looks up a localized string similar to Live Tracking on.
        /// </summary>
        public static string LiveTrackingStartVoice = "LiveTrackingStartVoice";

        /// <summary>
        ///  Looks up a localized string similar to Live tracking off.
        /// </summary>
        public static string LiveTrackingStopVoice = "LiveTrackingStopVoice";

        /// <summary>
        ///  Looks up a localized string similar to Enable location services.
        /// </summary>
        public static string LocationDisabledMessageEnaableText = "LocationDisabledMessageEnaableText";

        /// <summary>
        ///  Looks up a localized string similar to 
        ///Please enable your location in your
        ///device settings to be able to track
        ///your runs.
        ///.
        /// </summary>
        public static string LocationDisabledMessageText = "LocationDisabledMessageText";

        /// <summary>
        ///  Looks up a localized string similar to Location Disabled.
        /// </summary>
        public static string LocationDisabledMessageTitle = "LocationDisabledMessageTitle";

        /// <summary>
        ///  Looks up a localized string similar to Long run over.
        /// </summary>
        public static string LongRunVoice = "LongRunVoice";

        /// <summary>
        ///  Looks up a localized string similar to Km/h.
        /// </summary>
        public static string MetriUnitsText = "MetriUnitsText";

        /// <summary>
        ///  Looks up a localized string similar to min/km.
        /// </summary>
        public static string MinPerKmText = "MinPerKmText";

        /// <summary>
        ///  Looks up a localized string similar to min/mile.
        /// </summary>
        public static string MinPerMileText = "MinPerMileText";

        /// <summary>
        ///  Looks up a localized string similar to Moderate cardio warning.
        /// </summary>
        public static string ModerateZoneVoice = "ModerateZoneVoice";

        /// <summary>
        ///  Looks up a localized string similar to No voice feedback.
        /// </summary>
        public static string NoneVoiceOption = "NoneVoiceOption";

        /// <summary>
        ///  Looks up a localized string similar to Normal Walk-Run.
        /// </summary>
        public static string NormalWalkText = "NormalWalkText";

        /// <summary>
        ///  Looks up a localized string similar to pace.
        /// </summary>
        public static string PaceLowercaseText = "PaceLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to Cheer.
        /// </summary>
        public static string ProgessCheerText = "ProgessCheerText";

        /// <summary>
        ///  Looks up a localized string similar to Cheering During Runs.
        /// </summary>
        public static string ProgressDuringRunText = "ProgressDuringRunText";

        /// <summary>
        ///  Looks up a localized string similar to Progress every 60 secs.
        /// </summary>
        public static string ProgressVoice = "ProgressVoice";

        /// <summary>
        ///  Looks up a localized string similar to Recovery cardio zone warning.
        /// </summary>
        public static string RecoveryZoneVoice = "RecoveryZoneVoice";

        /// <summary>
        ///  Looks up a localized string similar to Run auto paused.
        /// </summary>
        public static string RunAutoPauseVoice = "RunAutoPauseVoice";

        /// <summary>
        ///  Looks up a localized string similar to Run auto resumed.
        /// </summary>
        public static string RunAutoResumeVoice = "RunAutoResumeVoice";

        /// <summary>
        ///  Looks up a localized string similar to Auto start on.
        /// </summary>
        public static string RunAutoStartVoice = "RunAutoStartVoice";

        /// <summary>
        ///  Looks up a localized string similar to Run paused.
        /// </summary>
        public static string RunPausedVoice = "RunPausedVoice";

        /// <summary>
        ///  Looks up a localized string similar to Run resumed.
        /// </summary>
        public static string RunResumedVoice = "RunResumedVoice";

        /// <summary>
        ///  Looks up a localized string similar to Run started.
        /// </summary>
        public static string RunStartedVoice = "RunStartedVoice";

        /// <summary>
        ///  Looks up a localized string similar to Runs.
        /// </summary>
        public static string RunsText = "RunsText";

        /// <summary>
        ///  Looks up a localized string similar to Settings.
        /// </summary>
        public static string SettingsLowercaseText = "SettingsLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to Slow Walk.
        /// </summary>
        public static string SlowWalkText = "SlowWalkText";

        /// <summary>
        ///  Looks up a localized string similar to 10% speed increase warning.
        /// </summary>
        public static string SpeedExceededVoice = "SpeedExceededVoice";

        /// <summary>
        ///  Looks up a localized string similar to Notifications based on speed above.
        /// </summary>
        public static string SpeedUpSlowDownNotificationsText = "SpeedUpSlowDownNotificationsText";

        /// <summary>
        ///  Looks up a localized string similar to Speed zone warning.
        /// </summary>
        public static string SpeedZoneVoice = "SpeedZoneVoice";

        /// <summary>
        ///  Looks up a localized string similar to Split heartrate.
        /// </summary>
        public static string SplitHeartrateVoice = "SplitHeartrateVoice";

        /// <summary>
        ///  Looks up a localized string similar to split.
        /// </summary>
        public static string SplitLowercaseText = "SplitLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to Each split and every minute since run started.
        /// </summary>
        public static string SplitsAnd1MinVoiceOption = "SplitsAnd1MinVoiceOption";

        /// <summary>
        ///  Looks up a localized string similar to Each split and every 5 minutes since run started.
        /// </summary>
        public static string SplitsAnd5MinVoiceOption = "SplitsAnd5MinVoiceOption";

        /// <summary>
        ///  Looks up a localized string similar to Each split.
        /// </summary>
        public static string SplitsVoiceOption = "SplitsVoiceOption";

        /// <summary>
        ///  Looks up a localized string similar to Split time.
        /// </summary>
        public static string SplitTimeVoice = "SplitTimeVoice";

        /// <summary>
        ///  Looks up a localized string similar to start/pause.
        /// </summary>
        public static string StartPauseLowercaseText = "StartPauseLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to Notifications for Start, Stop and Pause of the run.
        /// </summary>
        public static string StartStopPauseNotificationsText = "StartStopPauseNotificationsText";

        /// <summary>
        ///  Looks up a localized string similar to stop/save.
        /// </summary>
        public static string StopSaveLowercaseText = "StopSaveLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to time.
        /// </summary>
        public static string TimeLowercaseText = "TimeLowercaseText";

        /// <summary>
        ///  Looks up a localized string similar to Distance milestone.
        /// </summary>
        public static string TotalDistanceVoice = "TotalDistanceVoice";

        /// <summary>
        ///  Looks up a localized string similar to Track.
        /// </summary>
        public static string TrackText = "TrackText";

        /// <summary>
        ///  Looks up a localized string similar to km/kilometer unit.
        /// </summary>
        public static string UnitKilometerText = "UnitKilometerText";

        /// <summary>
        ///  Looks up a localized string similar to Kilometers.
        /// </summary>
        public static string UnitKmText = "UnitKmText";

        /// <summary>
        ///  Looks up a localized string similar to Miles.
        /// </summary>
        public static string UnitMileText = "UnitMileText";

        /// <summary>
        ///  Looks up a localized string similar to Miles/Mi.
        /// </summary>
        public static string UnitMiText = "UnitMiText";

        /// <summary>
        ///  Looks up a localized string similar to Units.
        /// </summary>
        public static string UnitsText = "UnitsText";

        /// <summary>
        ///  Looks up a localized string similar to Voice Notifications.
        /// </summary>
        public static string VoiceNotificationsText = "VoiceNotificationsText";
        
        /// <summary>
        ///  Looks up a localized string similar to km.
        /// </summary>
        public static string UnitKmShortText = "UnitKmShortText";

        /// <summary>
        ///   Looks up a localized string similar to Female.
        /// </summary>
        public static string FemaleText = "FemaleText";

        /// <summary>
        ///   Looks up a localized string similar to Male.
        /// </summary>
        public static string MaleText = "MaleText";

        /// <summary>
        ///   Looks up a localized string similar to Aerial.
        /// </summary>
        public static string MapStyleAerialText = "MapStyleAerialText";

        /// <summary>
        ///   Looks up a localized string similar to Road.
        /// </summary>
        public static string MapStyleRoadText = "MapStyleRoadText";

        /// <summary>
        ///   Looks up a localized string similar to Map.
        /// </summary>
        public static string MapStyleText = "MapStyleText";

        /// <summary>
        ///   Looks up a localized string similar to Add a piece of gear to track mileage..
        /// </summary>
        public static string AddGearsToTrackText = "AddGearsToTrackText";

        /// <summary>
        ///   Looks up a localized string similar to Add.
        /// </summary>
        public static string AddText = "AddText";

        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string DeleteText = "DeleteText";

        /// <summary>
        ///   Looks up a localized string similar to Gear.
        /// </summary>
        public static string GearText = "GearText";

        /// <summary>
        ///   Looks up a localized string similar to Mileage.
        /// </summary>
        public static string MileageInputText = "MileageInputText";

        /// <summary>
        ///   Looks up a localized string similar to Mileage.
        /// </summary>
        public static string MileageText = "MileageText";

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string NameText = "NameText";

        /// <summary>
        ///   Looks up a localized string similar to Unnamed Item.
        /// </summary>
        public static string UnnamedItemText = "UnnamedItemText";

        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string SaveText = "SaveText";

        /// <summary>
        /// Looks up a localized string similar to TRScreens.Identity.Login.CancelButtonText.
        /// </summary>
        public static string String1 = "String1";

        /// <summary>
        ///   Looks up a localized string similar to Name&apos;s Hint.
        /// </summary>
        public static string GearNameHintText = "GearNameHintText";

        /// <summary>
        ///   Looks up a localized string similar to Equivalent to 500 miles.
        /// </summary>
        public static string ImperialMileageText = "ImperialMileageText";

        /// <summary>
        ///   Looks up a localized string similar to Equivalent to 800 km.
        /// </summary>
        public static string MetricMileageText = "MetricMileageText";

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete this piece of gear?.
        /// </summary>
        public static string DeletePromptText = "DeletePromptText";

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string NoText = "NoText";

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string YesText = "YesText";

        /// <summary>
        ///   Looks up a localized string similar to Send Feedback.
        /// </summary>
        public static string SendFeedbackText = "SendFeedbackText";

        /// <summary>
        ///   Looks up a localized string similar to Projection.
        /// </summary>
        public static string ProjectionLowercaseText = "ProjectionLowercaseText";
    }
}
