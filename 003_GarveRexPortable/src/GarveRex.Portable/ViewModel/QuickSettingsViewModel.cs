/*
 * Backs a quick-settings screen that reads and writes the shared Globals.Settings object directly,
 * so changes take effect app-wide without a save step. Composite properties pack several settings
 * into one picker value: VoiceNotification encodes the speech and periodic notification settings
 * as 0 to 3, and MapSettings packs layout and map style into one integer. The show flags are local
 * view state; Init sets the speed-up/slow-down flag, and the auto-pause option appears only when
 * sensor support is also set.
 */
using System;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
    [Microsoft.WindowsAzure.MobileServices.Preserve(AllMembers = true)]
    public class QuickSettingsViewModel : MvxViewModel
    {
        private bool _showMapInQuickSetting;
        private bool _showSpeedUpSlowDownInQuickSetting;

        public AppSettings Settings => Globals.Settings;

        public bool ShowMapInQuickSettings
        {
            get { return _showMapInQuickSetting; }
            set
            {
                _showMapInQuickSetting = value;
                RaisePropertyChanged(() => ShowMapInQuickSettings);
            }
        }

        public bool ShowSpeedUpSlowDownInQuickSettings
        {
            get { return _showSpeedUpSlowDownInQuickSetting; }
            set
            {
                _showSpeedUpSlowDownInQuickSetting = value;
                RaisePropertyChanged(() => ShowSpeedUpSlowDownInQuickSettings);
            }
        }

        public Int32 VoiceNotification
        {
            get
            {
                // 1 means split speech only, 2 means split speech plus a periodic setting of 300,
                // and 3 means split speech plus 60. Any other combination, including speech off,
                // reads as 0.
                if (Settings.SpeechSplitNotificationSetting && Settings.PeriodicNotificationSetting == 0)
                {
                    return 1;
                }
                if (Settings.SpeechSplitNotificationSetting && Settings.PeriodicNotificationSetting == 5 * 60)
                {
                    return 2;
                }
                if (Settings.SpeechSplitNotificationSetting && Settings.PeriodicNotificationSetting == 60)
                {
                    return 3;
                }
                return 0;
            }
            set
            {
                // Values outside 0 to 3 change nothing.
                switch (value)
                {
                    case 0:
                        Settings.SpeechSplitNotificationSetting = false;
                        Settings.PeriodicNotificationSetting = 0;
                        break;
                    case 1:
                        Settings.SpeechSplitNotificationSetting = true;
                        Settings.PeriodicNotificationSetting = 0;
                        break;
                    case 2:
                        Settings.SpeechSplitNotificationSetting = true;
                        Settings.PeriodicNotificationSetting = 5 * 60;
                        break;
                    case 3:
                        Settings.SpeechSplitNotificationSetting = true;
                        Settings.PeriodicNotificationSetting = 60;
                        break;
                }
            }
        }

        private bool _showAutoPauseInQuickSettings;
        public bool ShowAutoPauseInQuickSettings { get
        {
                // The option is shown only when sensor support is also reported, which is why the
                // SensorCoreSupported setter raises this property too.
                return _showAutoPauseInQuickSettings && SensorCoreSupported;
        }
            set
            {
                _showAutoPauseInQuickSettings = value;
                RaisePropertyChanged(()=>ShowAutoPauseInQuickSettings);
            }
        }

        private bool _SensorCoreSupported;
        public bool SensorCoreSupported
        {
            get
            {
                return _SensorCoreSupported;
            }
            set
            {
                _SensorCoreSupported = value;
                RaisePropertyChanged(() => SensorCoreSupported);
                RaisePropertyChanged(() => ShowAutoPauseInQuickSettings);
            }
        }

        public Int32 MapSettings {
            get
            {
               // Layout times two plus style: style 1 with layout 2 reads as 5. The setter takes
               // value % 2 as the style and halves the rest as the layout, so 5 splits back into
               // style 1 and layout 2.
               return 2*Settings.NewRunLayoutSetting + Settings.MapStyleSetting;
            }
            set
            {
                Settings.MapStyleSetting = value%2;
                Settings.NewRunLayoutSetting = (value - Settings.MapStyleSetting)/2;
            }
        }

        public bool AutoPause
        {
            get { return Settings.AutoPauseEnabledSetting; }
            // Enabling auto-pause always enables auto-resume, and disabling it turns both off.
            set
            {
                Settings.AutoPauseEnabledSetting = value;
                Settings.AutoResumeEnabledSetting = value;
            }
        }

        /// <summary>
        /// Navigation parameter that decides whether the speed-up/slow-down option is shown.
        /// </summary>
        public void Init(bool speedUpSlowDownSettingVisibility)
        {
            ShowSpeedUpSlowDownInQuickSettings = speedUpSlowDownSettingVisibility;
        }

        public virtual void GoBack()
        {
            Close(this);
        }
    }
}
