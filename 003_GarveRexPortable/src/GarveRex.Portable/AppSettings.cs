using System;
using System.Collections.Generic;
using Refractored.Xam.Settings;
using Refractored.Xam.Settings.Abstractions;
using GarveRex.Portable.Resources;
using GarveRex.Portable.Services;
using System.ComponentModel;
using Newtonsoft.Json;

namespace GarveRex.Portable.Model
{
    /// <summary>
    /// Typed wrapper over the platform settings store. Each property reads and writes one key.
    /// Reads go through GetValueOrDefault, so a missing or unreadable value gives the property's
    /// default instead of an exception.
    /// </summary>
    public class AppSettings : INotifyPropertyChanged
    {
        readonly object _lock;

        public AppSettings()
        {
            _lock = new object();
        }

        /// <summary>
        /// Resolved from CrossSettings.Current on every access; this class keeps no reference to
        /// the store.
        /// </summary>
        private static ISettings settings {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// Hands the value to the settings plugin unchanged and returns whatever bool the plugin
        /// reports.
        /// </summary>
        public bool AddOrUpdateValue (String Key, object value)
        {
            return settings.AddOrUpdateValue (Key, value);
        }

        /// <summary>
        /// Any exception from the store gives defaultValue, for example a value saved under this
        /// key with a different type. Callers therefore never see a read failure from here.
        /// </summary>
        public valueType GetValueOrDefault<valueType> (String Key, valueType defaultValue)
        {
            try {
                return settings.GetValueOrDefault (Key, defaultValue);
            } catch (Exception) {
                return defaultValue;
            }
        }

        #region Our settings

        /// <summary>
        /// Key strings are the names saved on the device, so renaming one leaves values saved under
        /// the old name unreachable. For the notifying properties the key also serves as the
        /// PropertyChanged name, so it has to equal the property name.
        /// </summary>
        public const string AzureUserIdSettingKeyName = "AzureUserIdSetting";
        public string AzureUserIdSettingDefault = string.Empty;
        public string AzureUserIdSetting {
            get {
                return GetValueOrDefault<string> (AzureUserIdSettingKeyName, AzureUserIdSettingDefault);
            }
            set {
                AddOrUpdateValue (AzureUserIdSettingKeyName, value);
                NotifyPropertyChanged (AzureUserIdSettingKeyName);
            }
        }

        public const string BackendUrlSettingKeyName = "BackendUrlSetting";
        /// <summary>
        /// The literal contains no "a", so the default is APP_URL. APP_URL_ALPHA is chosen only
        /// when this literal contains an "a".
        /// </summary>
        public string BackendUrlSettingDefault = "v1.08b".Contains("a") ? AzureMobileClientService.APP_URL_ALPHA : AzureMobileClientService.APP_URL;
        public string BackendUrlSetting {
            get {
                return GetValueOrDefault<string> (BackendUrlSettingKeyName, BackendUrlSettingDefault);
            }
            set {
                AddOrUpdateValue (BackendUrlSettingKeyName, value);
                NotifyPropertyChanged (BackendUrlSettingKeyName);
            }
        }

        public const string TrackNumberSettingKeyName = "TrackNumberSetting";
        private const int TrackNumberSettingDefault = 1;
        public int TrackNumberSetting {
            get {
                return GetValueOrDefault<int> (
                    TrackNumberSettingKeyName,
                    TrackNumberSettingDefault);
            }
            set {
                AddOrUpdateValue (TrackNumberSettingKeyName, value);
                NotifyPropertyChanged (TrackNumberSettingKeyName);
            }
        }

        public const string UnitSettingKeyName = "UnitSetting";
        private const int UnitSettingDefault = 0; //metric
        /// <summary>
        /// UnitSetting indexes this array: 0 is metric (the first entry) and 1 is imperial.
        /// WeightSetting treats every value other than 0 as imperial.
        /// </summary>
        private readonly string[] UnitSettingValueOptions =
            new string[]{
                AppResources.MetriUnitsText,
                AppResources.ImperialUnitsText
            };
        public int UnitSetting {
            get {
                return GetValueOrDefault<int> (UnitSettingKeyName, UnitSettingDefault);
            }
            set {
                AddOrUpdateValue (UnitSettingKeyName, value);
                NotifyPropertyChanged (UnitSettingKeyName);
            }
        }

        /// <summary>
        /// NewRunLayoutSetting indexes this array, so the default of 1 selects the aerial entry.
        /// </summary>
        private readonly string[] NewRunLayoutOptions =
            new string[] {
                AppResources.MapStyleRoadText,
                AppResources.MapStyleAerialText
            };
        private const string NewRunLayoutSettingKeyName = "NewRunLayoutSetting";
        private const int NewRunLayoutDefault = 1;
        public int NewRunLayoutSetting {
            get { return GetValueOrDefault<int>(NewRunLayoutSettingKeyName, NewRunLayoutDefault); }
            set {
                AddOrUpdateValue (NewRunLayoutSettingKeyName, value);
                NotifyPropertyChanged (NewRunLayoutSettingKeyName);
            }
        }

        private const string MapStyleSettingKeyName = "MapStyleSetting";
        private const int MapStyleDefault = 0;
        public int MapStyleSetting {
            get { return GetValueOrDefault<int>(MapStyleSettingKeyName, MapStyleDefault); }
            set {
                AddOrUpdateValue (MapStyleSettingKeyName, value);
                NotifyPropertyChanged (MapStyleSettingKeyName);
            }
        }

        public const string LocationConsentSettingKeyName = "LocationConsentSetting";
        private const bool LocationConsentDefault = true;
        public bool LocationConsentSetting {
            get { return GetValueOrDefault<bool>(LocationConsentSettingKeyName, LocationConsentDefault); }
            set {
                AddOrUpdateValue(LocationConsentSettingKeyName, value);
                NotifyPropertyChanged(LocationConsentSettingKeyName);
            }
        }

        private const string WalkingSpeedSettingKeyName = "WalkingSpeedSetting";
        public const string WalkingSpeedSettingStringKeyName = "WalkingSpeedStringSetting";
        /// <summary>
        /// Speeds are km/h divided by 3.6, which gives m/s; 4 km/h is about 1.11 m/s.
        /// </summary>
        private const double WalkingSpeedDefault = 4.0 / 3.6;
        public double WalkingSpeedSetting {
            get {
                // Only "slow", "normal" and "fast" are recognised. Any other stored string,
                // including the localized default text if it differs from these, falls through to
                // WalkingSpeedDefault.
                string string_value = GetValueOrDefault<string> (WalkingSpeedSettingStringKeyName, WalkingSpeedSettingValues[0]);

                double double_val = WalkingSpeedDefault;
                switch (string_value) {
                    case "slow":
                        double_val = 4.0 / 3.6;
                        break;
                    case "normal":
                        double_val = 6.0 / 3.6;
                        break;
                    case "fast":
                        double_val = 8.0 / 3.6;
                        break;
                }

                return double_val;
            }
            set {
                // Stores a bucket, not the number: 2.22 m/s or more is "fast", 1.67 m/s or more is
                // "normal", anything lower is "slow". A read returns the bucket's speed, so
                // setting 2.0 reads back as 1.67.
                AddOrUpdateValue(WalkingSpeedSettingStringKeyName, value >= 8.0 / 3.6 ? "fast" : (value >= 6.0 / 3.6 ? "normal" : "slow"));
                // Raised under the property's own name; the value itself is saved under
                // WalkingSpeedSettingStringKeyName.
                NotifyPropertyChanged(WalkingSpeedSettingKeyName);
            }

        }

        private readonly string[] WalkingSpeedValueOptions =
               new string[] {
                AppResources.SlowWalkText,
                AppResources.NormalWalkText,
                AppResources.FastWalkText
        };

        public const string FoodSettingKeyName = "FoodSetting";
        public const string FoodSettingStringKeyName = "FoodStringSetting";
        private const double FoodSettingDefault = 40.0;
        /// <summary>
        /// FoodSettingString must be a key of FoodOptions, otherwise the dictionary indexer throws
        /// KeyNotFoundException. This property raises no change event of its own.
        /// </summary>
        public float FoodSetting {
            get {
                return FoodOptions[FoodSettingString];
            }
        }

        public string FoodSettingString {
            get {
                // "bacon slices" matches the FoodOptions key whose value equals FoodSettingDefault
                // (40).
                return GetValueOrDefault<string>(
                    FoodSettingStringKeyName,
                    "bacon slices");
            }
            // Raises no PropertyChanged, neither for this property nor for FoodSetting.
            set {
                AddOrUpdateValue(FoodSettingStringKeyName, value);
            }
        }

        private const string LiveCheeringSettingKeyName = "LiveCheeringSetting";
        private const bool LiveCheeringDefault = true;
        public bool LiveCheeringSetting {
            get {
                return GetValueOrDefault<bool>(
                    LiveCheeringSettingKeyName,
                    LiveCheeringDefault);
            }
            set {
                AddOrUpdateValue(LiveCheeringSettingKeyName, value);
                NotifyPropertyChanged(LiveCheeringSettingKeyName);
            }
        }

        /// <summary>
        /// The keys must stay identical to those of FoodOptionExplainerMetric,
        /// FoodOptionExplainerImperial and the FoodSettingString default, so a new food needs an
        /// entry in all of them.
        /// </summary>
        private readonly Dictionary<string, float> FoodOptions =
                new Dictionary<string, float> {
                {"bacon slices" ,  40.0f},
                {"dark chocolate bars" ,  550.0f},
                {"small bananas" ,  90.0f},
                {"peanut butter" ,  94.0f},
                {"cheese pizza slices" ,  339.0f},
                {"avocados" ,  240.0f}
        };
        
        public string[] UnitSettingValues { get { return UnitSettingValueOptions; } }

        public string[] WalkingSpeedSettingValues { get { return WalkingSpeedValueOptions; } }

        public string[] NewRunLayoutValues { get { return NewRunLayoutOptions; } }

        public string[] VoiceNotificationValues { get { return VoiceNotificationOptions; } }

        public readonly Dictionary<string, string> FoodOptionExplainerMetric =
            new Dictionary<string, string>()
            {
                {"bacon slices" ,  "1 slice"},
                {"dark chocolate bars" ,  "1 bar = 100g"},
                {"small bananas" ,  "1 small banana = 100g"},
                {"peanut butter" ,  "1 tbsp = 15g"},
                {"cheese pizza slices" ,  "1 slice = 113g"},
                {"avocados" ,  "1 medium = 150g"}
            };
        public readonly Dictionary<string, string> FoodOptionExplainerImperial =
            new Dictionary<string, string>() {
                {"bacon slices" ,  "1 slice"},
                {"dark chocolate bars" ,  "1 bar = 3.5oz"},
                {"small bananas" ,  "1 small banana = 6\" to 6-7/8\" long"},
                {"peanut butter" ,  "1 tbsp"},
                {"cheese pizza slices" ,  "1 slice = 4oz"},
                {"avocados" ,  "1 medium = 5.3oz"}
            };
        #endregion

        #region Our settings for menu-cals

        public const string WeightSettingKeyName = "WeightSetting";
        public const string HeightSettingKeyName = "HeightSetting";
        public const string SexSettingKeyName = "SexSetting";
        public const string AgeSettingKeyName = "AgeSetting";
        public const string MaxHeartRateSettingKeyName = "MaxHeartRateSetting";
        public const string RestingHeartRateSettingKeyName = "RestingHeartRateSetting";

        public const double WeightSettingDefault = 75.0;
        public const int HeightSettingDefault = 175;
        public const int SexSettingDefault = 0;
        public const int AgeSettingDefault = 30;
        public const int RestingHeartRateDefault = 0;

        /// <summary>
        /// Weight is always stored in kilograms. In imperial mode it is read and written in pounds
        /// at 0.454 kg per pound. Switching UnitSetting changes only the unit of the returned
        /// value; the stored kilograms stay the same.
        /// </summary>
        public double WeightSetting {
            get {
                if (this.UnitSetting == 0) { //metric
                    return GetValueOrDefault<double> (WeightSettingKeyName, WeightSettingDefault);
                } else {
                    // Only the imperial read is rounded to whole pounds. With the 75 kg default:
                    // 75 / 0.454 = 165.2, which reads as 165.
                    return Math.Round (GetValueOrDefault<double> (WeightSettingKeyName, WeightSettingDefault) / 0.454);
                }
            }
            set {
                if (this.UnitSetting == 0) { //metric
                    AddOrUpdateValue (WeightSettingKeyName, (value));
                } else {
                    // 165 lb is stored as 74.91 kg, so a metric read afterwards returns 74.91
                    // rather than 75.
                    AddOrUpdateValue (WeightSettingKeyName, (value * 0.454));
                }
                NotifyPropertyChanged (WeightSettingKeyName);
            }
        }

        public int HeightSetting {
            get {
                return GetValueOrDefault<int>(
                    HeightSettingKeyName,
                    HeightSettingDefault);
            }
            set {
                AddOrUpdateValue(HeightSettingKeyName, value);
                NotifyPropertyChanged(HeightSettingKeyName);
            }
        }

        public int SexSetting {
            get { return GetValueOrDefault<int>(SexSettingKeyName, SexSettingDefault); }
            set {
                AddOrUpdateValue (SexSettingKeyName, value);
                NotifyPropertyChanged (SexSettingKeyName);
                // The computed MaxHeartRateSetting default depends on sex, so bindings are told to
                // re-read it.
                NotifyPropertyChanged (MaxHeartRateSettingKeyName);
            }
        }
        private readonly string[] SexSettingValueOptions =
            new string[]{
                AppResources.MaleText,
                AppResources.FemaleText
            };
        public string[] SexSettingValues { get { return SexSettingValueOptions; } }

        public int AgeSetting {
            get { return GetValueOrDefault<int>(AgeSettingKeyName, AgeSettingDefault); }
            set {
                AddOrUpdateValue (AgeSettingKeyName, value);
                NotifyPropertyChanged (AgeSettingKeyName);
                // The computed MaxHeartRateSetting default depends on age, so bindings are told to
                // re-read it.
                NotifyPropertyChanged (MaxHeartRateSettingKeyName);
            }
        }

        public int MaxHeartRateSetting {
            get {
                double defaultMax;
                // SexSetting 0 is the first entry of SexSettingValueOptions (male); every other
                // value uses the second formula.
                if (this.SexSetting == 0) { //male
                    // At the default age of 30: male 205.8 − 18.75 = 187.05, which rounds to 187;
                    // female 206 − 26.4 = 179.6, which rounds to 180.
                    defaultMax = 205.8 - (0.625 * this.AgeSetting);
                } else {
                    defaultMax = 206.0 - (0.88 * this.AgeSetting);
                }

                // The computed value is used only while nothing is stored. Once this property has
                // been set, later age or sex changes no longer affect it.
                return GetValueOrDefault<int>(MaxHeartRateSettingKeyName, (int)Math.Round(defaultMax));
            }
            set {
                AddOrUpdateValue (MaxHeartRateSettingKeyName, value);
                NotifyPropertyChanged (MaxHeartRateSettingKeyName);
            }
        }

        public int RestingHeartRateSetting {
            get { return GetValueOrDefault<int>(RestingHeartRateSettingKeyName, RestingHeartRateDefault); }
            set {
                AddOrUpdateValue(RestingHeartRateSettingKeyName, value);
                NotifyPropertyChanged(RestingHeartRateSettingKeyName);
            }
        }

        #endregion



        #region settings for voice notification


        private const string SpeechSplitNotificationSettingKeyName = "SpeechSplitNotificationSetting";
        private const bool SpeechSplitNotificationSettingDefault = true;
        public bool SpeechSplitNotificationSetting {
            get {
                return GetValueOrDefault<bool>(
                    SpeechSplitNotificationSettingKeyName,
                    SpeechSplitNotificationSettingDefault);
            }
            set {
                AddOrUpdateValue(SpeechSplitNotificationSettingKeyName, value);
                NotifyPropertyChanged(SpeechSplitNotificationSettingKeyName);
            }
        }

       
        private const string AnnounceAveragePaceVoiceNotificationSettingKeyName = "AnnounceAveragePaceSetting";
        private const bool AnnounceAveragePaceSettingDefault = false;

        private readonly string[] VoiceNotificationOptions =
            new string[] {
                AppResources.NoneVoiceOption,
                AppResources.SplitsVoiceOption,
                AppResources.SplitsAnd5MinVoiceOption,
                AppResources.SplitsAnd1MinVoiceOption
           };

        private const string PeriodicNotificationSettingKeyName = "PeriodicNotificationSetting";
        private const int PeriodicNotificationDefault = 0;
        public int PeriodicNotificationSetting {
            get { return GetValueOrDefault<int>(
                    PeriodicNotificationSettingKeyName,
                    PeriodicNotificationDefault);
            }
            set {
                AddOrUpdateValue(PeriodicNotificationSettingKeyName, value);
                NotifyPropertyChanged(PeriodicNotificationSettingKeyName);
            }
        }

        private const string WarningVoiceNotificationSettingKeyName = "WarningVoiceNotificationSetting";
        private const bool WarningVoiceNotificationDefault = true;
        public bool WarningVoiceNotificationSetting {
            get { return GetValueOrDefault<bool>(WarningVoiceNotificationSettingKeyName, WarningVoiceNotificationDefault); }
            set {
                AddOrUpdateValue(WarningVoiceNotificationSettingKeyName, value);
                NotifyPropertyChanged(WarningVoiceNotificationSettingKeyName);
            }
        }

        private const string IntervalTrainerVoiceNotificationSettingKeyName = "IntervalTrainerVoiceNotificationSetting";
        private const bool IntervalTrainerVoiceNotificationDefault = true;
        public bool IntervalTrainerVoiceNotificationSetting {
            get { return GetValueOrDefault<bool>(
                    IntervalTrainerVoiceNotificationSettingKeyName,
                    IntervalTrainerVoiceNotificationDefault); }
            set {
                AddOrUpdateValue(IntervalTrainerVoiceNotificationSettingKeyName, value);
                NotifyPropertyChanged(IntervalTrainerVoiceNotificationSettingKeyName);
            }
        }

        private const string SpeedUpSlowDownVoiceNotificationSettingKeyName = "SpeedUpSlowDownVoiceNotificationSetting";
        private const bool SpeedUpSlowDownVoiceNotificationDefault = true;
        public bool SpeedUpSlowDownVoiceNotificationSetting {
            get {
                return GetValueOrDefault<bool>(
                    SpeedUpSlowDownVoiceNotificationSettingKeyName,
                    SpeedUpSlowDownVoiceNotificationDefault);
            }
            set {
                AddOrUpdateValue(
                    SpeedUpSlowDownVoiceNotificationSettingKeyName,
                    value);
                NotifyPropertyChanged(SpeedUpSlowDownVoiceNotificationSettingKeyName);
            }
        }

        private const string StartStopPauseResumeVoiceNotificationSettingKeyName = "StartStopPauseVoiceNotificationSetting";
        private const bool StartStopPauseVoiceNotificationDefault = true;
        public bool StartStopPauseResumeVoiceNotificationSetting {
            get { return GetValueOrDefault<bool>(StartStopPauseResumeVoiceNotificationSettingKeyName, StartStopPauseVoiceNotificationDefault); }
            set {
                AddOrUpdateValue(StartStopPauseResumeVoiceNotificationSettingKeyName, value);
                // The storage key differs from the property name, so the property name is passed
                // as a literal.
                NotifyPropertyChanged("StartStopPauseResumeVoiceNotificationSetting");
            }
        }

        public bool AnnounceAveragePaceVoiceNotificationSetting {
            get { return GetValueOrDefault<bool>(AnnounceAveragePaceVoiceNotificationSettingKeyName, AnnounceAveragePaceSettingDefault); }
            set {
                AddOrUpdateValue(AnnounceAveragePaceVoiceNotificationSettingKeyName, value);
                // The storage key differs from the property name, so the property name is passed
                // as a literal.
                NotifyPropertyChanged("AnnounceAveragePaceVoiceNotificationSetting");
            }
        }

        private const string HeartRateZoneVoiceNotificationSettingKeyName = "HeartRateZoneVoiceNotificationSetting";
        private const bool HeartRateZoneVoiceNotificationDefault = true;
        public bool HeartRateZoneVoiceNotificationSetting {
            get {
                return GetValueOrDefault<bool>(
                    HeartRateZoneVoiceNotificationSettingKeyName,
                    HeartRateZoneVoiceNotificationDefault);
            }
            set {
                AddOrUpdateValue(
                    HeartRateZoneVoiceNotificationSettingKeyName,
                    value);
                NotifyPropertyChanged(
                    HeartRateZoneVoiceNotificationSettingKeyName);
            }
        }
        #endregion

        #region backup and allowlocation settings
        private const string BackupSettingKeyName = "BackupSetting";
        private const bool BackupDefault = true;

        public const string EmailGPXSettingKeyName = "EmailGPXSetting";
        private const string EmailGPXDefault = "";

        public const string HasBeenLaunchedSettingKeyName = "HasBeenLaunchedSetting";
        private const bool HasBeenLaunchedDefault = false;

        public bool BackupSetting {
            get { return GetValueOrDefault<bool>(BackupSettingKeyName, BackupDefault); }
            set {
                AddOrUpdateValue(BackupSettingKeyName, value);
                NotifyPropertyChanged(BackupSettingKeyName);
            }
        }

        public string EmailGPXSetting {
            get {
                return GetValueOrDefault<string>(
                    EmailGPXSettingKeyName,
                    EmailGPXDefault);
            }
            set {
                AddOrUpdateValue(EmailGPXSettingKeyName, value);
                NotifyPropertyChanged(EmailGPXSettingKeyName);
            }
        }

        public bool HasBeenLaunchedSetting {
            get {
                return GetValueOrDefault<bool>(
                    HasBeenLaunchedSettingKeyName,
                    HasBeenLaunchedDefault);
            }
            set {
                AddOrUpdateValue(HasBeenLaunchedSettingKeyName, value);
                NotifyPropertyChanged(HasBeenLaunchedSettingKeyName);
            }
        }
        #endregion

        #region our settings for sensor data uploading and coordinator reuploading
        /// <summary>
        /// Setters from here on raise no PropertyChanged, so bound views see new values only when
        /// they read again.
        /// </summary>
        private const string BuddyUserTokenSettingKeyName = "BuddyUserTokenSetting";
        public string BuddyUserTokenSetting {
            // Null, not an empty string, stands for "no token stored".
            get { return GetValueOrDefault<string>(BuddyUserTokenSettingKeyName, null); }
            set {
                AddOrUpdateValue(BuddyUserTokenSettingKeyName, value);
                NotifyPropertyChanged(BuddyUserTokenSettingKeyName);
            }
        }

        private const string DeletedButNotYetSynchronisedRunsSettingKeyName = "DeletedButNotYetSynchronisedRunsSetting";
        public List<string> DeletedButNotYetSynchronisedRunsSetting {
            get {
                // Goes through the plugin's generic read. A missing or unreadable value gives a
                // new empty list on every read. Edited contents are persisted by assigning the
                // list back through the setter.
                return GetValueOrDefault<List<string>>(
                    DeletedButNotYetSynchronisedRunsSettingKeyName,
                    new List<string>());
            }
            set {
                AddOrUpdateValue(DeletedButNotYetSynchronisedRunsSettingKeyName, value);
            }
        }

        private const string UpdatedButNotYetSynchronisedRunsSettingKeyName = "UpdatedButNotYetSynchronisedRunsSetting";
        public List<string> UpdatedButNotYetSynchronisedRunsSetting {
            get {
                return GetValueOrDefault<List<string>>(
                    UpdatedButNotYetSynchronisedRunsSettingKeyName,
                    new List<string>());
            }
            set {
                AddOrUpdateValue(UpdatedButNotYetSynchronisedRunsSettingKeyName, value);
            }
        }

        private const string LastSyncSettingKeyName = "LastSync";
        public DateTime LastSyncDateSetting {
            // DateTime.MinValue stands for "never synchronised".
            get { return GetValueOrDefault<DateTime>(LastSyncSettingKeyName, DateTime.MinValue); }
            set {
                AddOrUpdateValue(LastSyncSettingKeyName, value);
            }
        }

        private const string LastSASTokenAquiredDateSettingKeyName = "LastSASTokenAquiredDate";
        public DateTime LastSASTokenAquiredDateSetting {
            // DateTime.MinValue stands for "no SAS token acquired yet".
            get { return GetValueOrDefault<DateTime>(LastSASTokenAquiredDateSettingKeyName, DateTime.MinValue); }
            set {
                AddOrUpdateValue(LastSASTokenAquiredDateSettingKeyName, value);
            }
        }

        private const string SynchroniseNowSettingKeyName = "SynchroniseNow";
        private const bool SynchroniseNowDefault = false;
        public bool SyncNowSetting {
            get { return GetValueOrDefault<bool>(SynchroniseNowSettingKeyName, SynchroniseNowDefault); }
            set {
                AddOrUpdateValue(SynchroniseNowSettingKeyName, value);
            }
        }

        private const string LastRunUnexpectedlyTerminatedSettingKeyName = "LastRunUnexpectedlyTerminated";
        private const bool LastRunUnexpectedlyTerminatedDefault = false;
        public bool LastRunUnexpectedlyTerminatedSetting {
            get {
                return GetValueOrDefault<bool>(
                    LastRunUnexpectedlyTerminatedSettingKeyName,
                    LastRunUnexpectedlyTerminatedDefault);
            }
            set {
                AddOrUpdateValue(LastRunUnexpectedlyTerminatedSettingKeyName, value);
            }
        }

        private const string NumberOfDiaryPageviewsNotBeingForwardedSettingKeyName = "NumberOfDiaryPageViewsNotBeingForwarded";
        public int NumberOfDiaryPageviewsNotBeingForwarded {
            get {
                return GetValueOrDefault<int>(NumberOfDiaryPageviewsNotBeingForwardedSettingKeyName, 0);
            }
            set {
                AddOrUpdateValue(NumberOfDiaryPageviewsNotBeingForwardedSettingKeyName, value);
            }
        }


        private const string IsGoingToRateSettinggKeyName = "IsGoingToRate";
        public Boolean IsGoingToRateSetting {
            get { return GetValueOrDefault<Boolean>(IsGoingToRateSettinggKeyName, false); }
            set {
                AddOrUpdateValue(IsGoingToRateSettinggKeyName, value);
            }
        }


        private const string SASTokenSettingKeyName = "SASToken";
        public string SASTokenSetting {
            get { return GetValueOrDefault<string>(SASTokenSettingKeyName, null); }
            set {
                AddOrUpdateValue(SASTokenSettingKeyName, value);
            }
        }

        private const string FullscreenMapLayoutSettingKeyName = "FullscreenMapLayout";
        private const int FullscreenMapLayoutDefault = 1;
        public int FullScreenMapLayoutSetting {
            get { return GetValueOrDefault<int>(FullscreenMapLayoutSettingKeyName, FullscreenMapLayoutDefault); }
            set {
                AddOrUpdateValue(FullscreenMapLayoutSettingKeyName, value);
            }
        }

        private const string GoalDistanceSettingKeyname = "GoalDistance";
        public int? PacerTime {
            // Stored under "GoalTime". The constant is declared further down, which is allowed
            // because it is a const. Null means no pace goal has been set.
            get { return GetValueOrDefault<int?>(GoalTimeSettingKeyname, null); }
            set {
                AddOrUpdateValue(GoalTimeSettingKeyname, value);
            }
        }
        private const string GoalTimeSettingKeyname = "GoalTime";

        public int? PacerDistance {
            // Stored under "GoalDistance"; null when unset.
            get { return GetValueOrDefault<int?>(GoalDistanceSettingKeyname, null); }
            set {
                AddOrUpdateValue(GoalDistanceSettingKeyname, value);
            }
        }
        private const string GoalNegativeSplitsSettingKeyname = "GoalNegativeSplits";
        public Boolean PacerNegativeSplits {
            get { return GetValueOrDefault<Boolean>(GoalNegativeSplitsSettingKeyname, false); }
            set {
                AddOrUpdateValue(GoalNegativeSplitsSettingKeyname, value);
            }
        }  

        private const string DeactivateTimeSettingKeyName = "DeactivateTime";
        public DateTime DeactivateTimeSetting {
            // With nothing stored, each read returns the current time, so two reads give different
            // values.
            get { return GetValueOrDefault<DateTime>(DeactivateTimeSettingKeyName, DateTime.Now); }
            set {
                AddOrUpdateValue(DeactivateTimeSettingKeyName, value);
            }
        }

        private const string DefaultHeartRateMonitorSettingKeyName = "DefaultHRM";
        public string DefaultHeartRateMonitorSetting {
            get { return GetValueOrDefault<string>(DefaultHeartRateMonitorSettingKeyName, null); }
            set {
                AddOrUpdateValue(DefaultHeartRateMonitorSettingKeyName, value);
            }
        }

        private const string AutoPauseEnabledSettingKeyName = "AutoPauseEnabledSetting";
        private const bool AutoPauseEnabledDefault = false;
        public bool AutoPauseEnabledSetting {
            get {
                return GetValueOrDefault<bool>(
                    AutoPauseEnabledSettingKeyName,
                    AutoPauseEnabledDefault);
            }
            set {
                AddOrUpdateValue(AutoPauseEnabledSettingKeyName, value);
            }
        }

        private const string AutoResumeEnabledSettingKeyName = "AutoResumeEnabledSetting";
        private const bool AutoResumeEnabledDefault = false;
        public bool AutoResumeEnabledSetting {
            get {
                return GetValueOrDefault<bool>(
                    AutoResumeEnabledSettingKeyName,
                    AutoResumeEnabledDefault);
            }
            set {
                AddOrUpdateValue(AutoResumeEnabledSettingKeyName, value);
            }
        }

        private const string ActivateSensorCorePromptSettingKeyName = "ActivateSensorCore";
        private const bool ActivateSensorCorePromptDefault = false;
        public bool ActivateSensorCorePromptSetting {
            get { return GetValueOrDefault<bool>(ActivateSensorCorePromptSettingKeyName, ActivateSensorCorePromptDefault); }
            set { AddOrUpdateValue(ActivateSensorCorePromptSettingKeyName, value); }
        }

        private const string LastRunCrashedWhenSavingSettingKeyName = "LastRunCrash";
        private const bool LastRunCrashedWhenSavingDefault = false;
        public bool LastRunCrashedWhenSavingSetting {
            get { return GetValueOrDefault<bool>(LastRunCrashedWhenSavingSettingKeyName, LastRunCrashedWhenSavingDefault); }
            set { AddOrUpdateValue(LastRunCrashedWhenSavingSettingKeyName, value); }
        }

        private const string ActivateSensorCorePromptCountSettingKeyName = "SensorCorePromptCount";
        public int ActivateSensorCorePromptCountSetting {
            get { return GetValueOrDefault<int>(ActivateSensorCorePromptCountSettingKeyName, 0); }
            set { AddOrUpdateValue(ActivateSensorCorePromptCountSettingKeyName, value); }
        }

        private const string AuthUserNameKey = "AuthUserName";
        public string AuthUserName {
            get { return GetValueOrDefault<string>(AuthUserNameKey, string.Empty); }
            set { AddOrUpdateValue(AuthUserNameKey, value); }
        }

        private const string AuthTokenKey = "AuthToken";
        public string AuthToken {
            get { return GetValueOrDefault<string>(AuthTokenKey, string.Empty); }
            set { AddOrUpdateValue(AuthTokenKey, value); }
        }

        private const string RunIdsForCoordReuploadKeyName = "RunIdsForReupload";
        /// <summary>
        /// Saved as a JSON string, not through the plugin's list handling. A missing or empty value
        /// returns null, unlike the two lists above, which return empty lists.
        /// </summary>
        public List<string> RunIdsForReupload {
            get {
                var serialized = GetValueOrDefault<string>(RunIdsForCoordReuploadKeyName, string.Empty);
                if (string.IsNullOrEmpty(serialized)) {
                    return null;
                }

                // This call sits outside GetValueOrDefault's catch, so a malformed stored string
                // throws from this getter.
                return JsonConvert.DeserializeObject<List<string>>(serialized);
            }
            set {
                // Assigning null serializes to "null", and that string reads back as null.
                var serialized = JsonConvert.SerializeObject(value);
                AddOrUpdateValue(AppSettings.RunIdsForCoordReuploadKeyName, serialized);
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Fires only when a handler is attached. The name passed must be the property name for
        /// bindings to react.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
