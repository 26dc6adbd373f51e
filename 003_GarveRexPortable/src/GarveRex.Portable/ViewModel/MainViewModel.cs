using Microsoft.WindowsAzure.MobileServices.Sync;
using MvvmCross.Core.ViewModels;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using GarveRex.Portable.Model;
using System.Threading.Tasks;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel.Utilities;
using Microsoft.WindowsAzure.MobileServices;

namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    ///     The main view model.
    /// </summary>
    [Preserve(AllMembers=true)]
    public class MainViewModel
        : MvxViewModel
    {
        #region singletons

        /// <summary>
        ///     The azure service.
        /// </summary>
        private IAzureMobileClientService _azureService;

        /// <summary>
        ///     The azure storage service.
        /// </summary>
        private IAzureStorageService _azureStorageService;

        /// <summary>
        ///     The login service.
        /// </summary>
        private ILoginService _loginService;

        /// <summary>
        ///     The utility service.
        /// </summary>
        private IUtilityService _utilityService;

        /// <summary>
        ///     The rating service.
        /// </summary>
        private IRatingService _ratingService;

        /// <summary>
        ///     The popup service.
        /// </summary>
        private IPopupService _popupService;

        /// <summary>
        ///     The analytics logger.
        /// </summary>
        private IAnalyticsLogger _analyticsLogger;

        #endregion

        #region child viewmodels

        /// <summary>
        ///     The home view model.
        /// </summary>
        private HomeViewModel _homeViewModel;

        /// <summary>
        ///     The diary list view model.
        /// </summary>
        private DiaryListViewModel _diaryListViewModel;

        /// <summary>
        ///     The stats view model.
        /// </summary>
        private StatsViewModel _statsViewModel;

        /// <summary>
        ///     The gear view model.
        /// </summary>
        private GearViewModel _gearViewModel;

        #endregion

        #region others

        /// <summary>
        ///     The runs.
        /// </summary>
        private List<Run> _runs;

        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="MainViewModel" /> class.
        /// </summary>
        /// <param name="azureService">
        ///     The azure service.
        /// </param>
        /// <param name="azureStorage">
        ///     The azure storage.
        /// </param>
        /// <param name="loginService">
        ///     The login service.
        /// </param>
        /// <param name="utilityService">
        ///     The utility service.
        /// </param>
        /// <param name="popupService">
        ///     The popup service.
        /// </param>
        public MainViewModel(IAzureMobileClientService azureService,
            IAzureStorageService azureStorage,
            ILoginService loginService,
            IUtilityService utilityService,
            IHRMService hrmService,
            IRatingService ratingService,
            IPopupService popupService,
            IAnalyticsLogger analyticsLogger)
        {
            _azureService = azureService;
            _azureStorageService = azureStorage;
            _loginService = loginService;
            _utilityService = utilityService;
            _ratingService = ratingService;
            _popupService = popupService;
            _analyticsLogger = analyticsLogger;

            // init child view models
            HomeViewModel = new HomeViewModel(utilityService, azureService, popupService);
            HomeViewModel.Start();

            // The callback passes manual = true, so a sync after a delete runs even when
            // BackupSetting is off.
            DiaryListViewModel = new DiaryListViewModel(azureService, azureStorage, popupService, analyticsLogger, async () =>
            {
                // sync after delete
                await SyncData(true, true);
            });
            DiaryListViewModel.Start();

            StatsViewModel = new StatsViewModel(azureService, analyticsLogger);
            StatsViewModel.Start();

            // The hrm service is not stored here. Only GearViewModel receives it.
            GearViewModel = new GearViewModel(azureService, hrmService, analyticsLogger);
            GearViewModel.Start();


            // unsubscribe if there are existing subscriptions (in case we were hidden and re-create and subscribe)
            Globals.AddedRunEvent -= this.AddedRunEvent;
            // Removing a handler that is not attached does nothing, so this is harmless on first
            // construction. Only handlers of this same instance are matched. Globals holds a
            // reference to this instance through these handlers until UnsubscribeEvents runs.
            Globals.DeletedRunEvent -= this.DeletedRunEvent;
            Globals.ChangedRunEvent -= this.ChangedRunEvent;

            // subscribe to events
            Globals.AddedRunEvent += this.AddedRunEvent;
            Globals.DeletedRunEvent += this.DeletedRunEvent;
            Globals.ChangedRunEvent += this.ChangedRunEvent;
        }

        /// <summary>
        ///     The start.
        /// </summary>
        public override void Start()
        {
            // NotifyTaskCompletion wraps the task so that bindings can observe completion and
            // failure. Exceptions from InitializeAsync surface there rather than being thrown from
            // Start.
            InitNotification = NotifyTaskCompletion.Create(InitializeAsync);

            // Show introduction
            if (!Globals.Settings.HasBeenLaunchedSetting)
            {
                // The flag is set before navigating, so the introduction is not shown again even
                // if the app closes while it is open.
                Globals.Settings.HasBeenLaunchedSetting = true; // only show once

                ShowViewModel<UserDetailsViewModel>();

            }
        }

        /// <summary>
        ///     The initialize async.
        /// </summary>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        private async Task InitializeAsync()
        {
            HomeViewModel.FirstName = _loginService.FirstName;

            // initialize sync context if neccessary
            await _azureService.InitializeSyncContext();

            // LoadRuns runs after the sync context is initialized and before any sync. This gives
            // the Runs list a value before SyncData replaces it.
            await LoadRuns();

            GearViewModel.Initialized = true;
            await GearViewModel.RefreshGearItems();

            // load log in details to view model
            if (_loginService.IsFbLoggedIn)
            {
                HomeViewModel.FirstName = _loginService.FirstName;
            }

            // login to azure if not currently logged in
            if (!_loginService.IsAzureLoggedIn)
            {
                // The result of this login is ignored. SyncData checks IsAzureLoggedIn again,
                // tries once more, and reports failure.
                await _loginService.Login(null);
            }

            // Sync data changes
            await SyncData(true, false);
        }

        #region association

        /// <summary>
        ///     Gets or sets the home view model.
        /// </summary>
        public HomeViewModel HomeViewModel {
            get
            {
                return _homeViewModel;
            }

            set
            {
                _homeViewModel = value;
                RaisePropertyChanged(() => HomeViewModel);
            }
        }

        /// <summary>
        ///     Gets or sets the diary list view model.
        /// </summary>
        public DiaryListViewModel DiaryListViewModel {
            get
            {
                return _diaryListViewModel;
            }

            set
            {
                _diaryListViewModel = value;
                RaisePropertyChanged(() => DiaryListViewModel);
            }
        }

        /// <summary>
        ///     Gets or sets the stats view model.
        /// </summary>
        public StatsViewModel StatsViewModel {
            get
            {
                return _statsViewModel;
            }

            set
            {
                _statsViewModel = value;
                RaisePropertyChanged(() => StatsViewModel);
            }
        }

        /// <summary>
        ///     Gets or sets the gear view model.
        /// </summary>
        public GearViewModel GearViewModel {
            get { return _gearViewModel; }
            set
            {
                _gearViewModel = value;
                this.RaisePropertyChanged(() => this.GearViewModel);
            }
        }

        /// <summary>
        ///     Gets or sets the init notification.
        /// </summary>
        public INotifyTaskCompletion InitNotification { get; set; }

        /// <summary>
        ///     Gets a value indicating whether is logged in.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                // This reflects the Facebook login only, not the Azure login, and raises no change
                // notification.
                return _loginService.IsFbLoggedIn;
            }
        }

        #endregion

        #region runs

        /// <summary>
        ///     Gets or sets the runs.
        /// </summary>
        public List<Run> Runs
        {
            get
            {
                return _runs;
            }

            set
            {
                // This is a reference comparison. Add and Remove change the list in place and
                // never pass through this setter, so the event handlers call UpdateChildVMRuns
                // themselves. No property change is raised for Runs.
                if (_runs != value)
                {
                    _runs = value;

                    UpdateChildVMRuns();
                }
            }
        }
        #endregion

        #region commands 

        /// <summary>
        ///     The _begin run command.
        /// </summary>
        private MvxCommand<int> _beginRunCommand;

        /// <summary>
        ///     The _pacer run command.
        /// </summary>
        private MvxCommand<int> _pacerRunCommand;

        /// <summary>
        ///     The _interval run command.
        /// </summary>
        private MvxCommand<int> _intervalRunCommand;

        /// <summary>
        ///     The _log run command.
        /// </summary>
        private MvxCommand<int> _logRunCommand;

        /// <summary>
        ///     Gets the begin run command.
        /// </summary>
        public MvxCommand<int> BeginRunCommand
        {
            get
            {
                // The command is created once per instance and reused on later reads.
                return _beginRunCommand ?? (_beginRunCommand = new MvxCommand<int>(async delay =>
                {
                    // If location permission is not granted, the command does nothing and logs no
                    // event.
                    if (await Permissions.IsLocationPermissionGranted())
                    {
                        // The delay is in milliseconds, taken from the command parameter. Zero
                        // navigates without waiting.
                        await Task.Delay(delay); // workaround for animation
                        _analyticsLogger.LogEvent("Standard_Run_Started");
                        ShowViewModel<TrackNewRunViewModel>(null, NavigationHelper.CreatePresentationBundle("SelectedView", "StandardRunView"));

                    }
                }));
            }
        }

        /// <summary>
        ///     Gets the pacer run command.
        /// </summary>
        public MvxCommand<int> PacerRunCommand
        {
            get
            {
                return _pacerRunCommand ?? (_pacerRunCommand = new MvxCommand<int>(async delay =>
                {
                    await Task.Delay(delay); // workaround for animation
                    _analyticsLogger.LogEvent("Pacer_Setup_Opened");
                    ShowViewModel<PacerSetupViewModel>();
                }));
            }
        }

        /// <summary>
        ///     Gets the interval run command.
        /// </summary>
        public MvxCommand<int> IntervalRunCommand
        {
            get
            {
                return _intervalRunCommand ?? (_intervalRunCommand = new MvxCommand<int>(async delay =>
                {
                    await Task.Delay(delay); // workaround for animation
                    _analyticsLogger.LogEvent("Interval_Selection_Opened");
                    ShowViewModel<IntervalTrainingSelectionViewModel>();
                }));
            }
        }

        /// <summary>
        ///     Gets the log run command.
        /// </summary>
        public MvxCommand<int> LogRunCommand
        {
            get
            {
                return _logRunCommand ?? (_logRunCommand = new MvxCommand<int>(async delay =>
                {
                    await Task.Delay(delay); // workaround for animation
                    _analyticsLogger.LogEvent("Untracked_Run_Opened");
                    ShowViewModel<LogRunViewModel>();
                }));
            }
        }
        #endregion

        #region events

        /// <summary>
        ///     Changed run event.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="runChangedEventArgs">
        ///     The run changed event args.
        /// </param>
        private void ChangedRunEvent(object sender, RunChangedEventArgs runChangedEventArgs)
        {
            // The run must already be in Runs. FindIndex returns -1 when no Id matches, and the
            // indexer then throws ArgumentOutOfRangeException. Runs is also null until LoadRuns
            // completes, so these handlers rely on it having been loaded.
            int indexOfChangedItem = Runs.FindIndex(r => r.Id == runChangedEventArgs.RunId);
            Runs[indexOfChangedItem].Trackname = runChangedEventArgs.NewTrackName;

            UpdateChildVMRuns();
        }

        /// <summary>
        ///     Deleted run event.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="runDeletedArgs">
        ///     The run deleted args.
        /// </param>
        private void DeletedRunEvent(object sender, RunDeletedArgs runDeletedArgs)
        {
            // Runs are matched by Id, so the event may carry a different Run instance.
            // SingleOrDefault throws if two entries share the Id. An unknown Id is ignored and the
            // child view models are left untouched.
            Run removedRun = Runs.SingleOrDefault(r => r.Id == runDeletedArgs.DeletedRun.Id);
            if (removedRun != null)
            {
                Runs.Remove(removedRun);
                UpdateChildVMRuns();
            }
        }

        /// <summary>
        ///     Added run event.
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="runAddedEventArgs">
        ///     The run added event args.
        /// </param>
        private void AddedRunEvent(object sender, RunAddedEventArgs runAddedEventArgs)
        {
            // Nothing checks for duplicates, so raising the event twice for one run lists it twice
            // until the next sync replaces the list.
            Runs.Add(runAddedEventArgs.Run);
            UpdateChildVMRuns();
        }
        #endregion 

        #region others

        /// <summary>
        ///     Loads all Run rows.
        /// </summary>
        private async Task LoadRuns()
        {
            Runs = await _azureService.GetSyncedTableListAsync<Run>();
        }


        /// <summary>
        ///     The update child vm runs.
        /// </summary>
        private void UpdateChildVMRuns()
        {
            // The diary receives groups ordered newest first by Start, built with the current UI
            // culture. Stats receives the same list reference, unsorted.
            DiaryListViewModel.Runs = RunKeyGroup<Run>.CreateGroups(Runs.OrderByDescending(r => r.Start),
                CultureInfo.CurrentUICulture);
            StatsViewModel.Runs = Runs;
        }
        #endregion

        #region synching

        /// <summary>
        ///     The _sync in progress.
        /// </summary>
        private bool _syncInProgress;

        /// <summary>
        ///     Gets or sets a value indicating whether sync in progress.
        /// </summary>
        public bool SyncInProgress
        {
            get
            {
                return _syncInProgress;
            }

            set
            {
                _syncInProgress = value;
                // The value is mirrored to the diary list. No property change is raised for this
                // property.
                DiaryListViewModel.SyncInProgress = value;
            }
        }

        /// <summary>
        ///     The _skip first silent sync.
        /// </summary>
        private bool _skipFirstSilentSync = true;

        /// <summary>
        ///     The sync data.
        /// </summary>
        /// <param name="showStatusNotification">
        ///     The show status notification.
        /// </param>
        /// <param name="manual">
        ///     The manual.
        /// </param>
        private async Task<bool> SyncData(bool showStatusNotification = true, bool manual = false)
        {
            // if checkbox is off, dont attempt auto sync
		    if (!Globals.Settings.BackupSetting && !manual)
            {
                // When backup is off, an automatic sync returns false silently and shows no
                // notification. Manual syncs bypass this check.
                return false;
            }

            bool syncComplete = false;

            // No await lies between this check and setting SyncInProgress to true, so two calls on
            // the same thread cannot both get past it. This is a flag, not a lock.
            if (SyncInProgress)
            {
                return syncComplete;
            }


            if (!_loginService.IsFbLoggedIn)
            {
                if (manual)
                {
                    // SyncInProgress has not been set by this point. The popup appears only for
                    // manual syncs; automatic ones fail silently.
                    SyncInProgress = false;
                    _popupService.ShowPopup("Sync", "To use the sync feature, you need to be logged in.", "OK");
                }
                return syncComplete;
            }

            // start sync
            SyncInProgress = true;

            // login to azure
            if (!_loginService.IsAzureLoggedIn)
            {
                var loginSuccessful = await _loginService.Login(null);
                if (!loginSuccessful)
                {
                    SyncInProgress = false;
                    if (showStatusNotification)
                    {
                        _popupService.ShowSimpleNotification("Sync failed.");
                    }
                    // This path returns before SyncInProgress is reset below, so it resets the
                    // flag itself.
                    return syncComplete;
                }
            }

            // runs
            syncComplete = await SyncRuns();

            // intervals
            if(syncComplete) syncComplete = await SyncIntervals();

            if (syncComplete) syncComplete = await SyncGear();

            if (syncComplete)
            {
                // Gear items are refreshed only after all three stages succeed.
                await GearViewModel.RefreshGearItems();
            }

            if (showStatusNotification)
            {
                // pop sync is complete
                _popupService.ShowSimpleNotification(syncComplete ? "Sync complete." : "Sync failed.");
            }

            // Reset back to default
            SyncInProgress = false;
            // SyncNowSetting is cleared after every attempt that reaches this point, including
            // failed ones, so SyncWhenForegrounded will not retry until something sets the flag
            // again. The early returns above leave it unchanged.
            Globals.Settings.SyncNowSetting = false;

            return syncComplete;
        }

        /// <summary>
        ///     The sync when foregrounded.
        /// </summary>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        public async Task SyncWhenForegrounded()
        {
            // Don't sync when we first load the app
            if (_skipFirstSilentSync)
            {
                _skipFirstSilentSync = false;
                return;
            }

            // Don't sync if currently syncing
            if (SyncInProgress)
            {
                return;
            }

            // Don't sync if syncNow is set to false by an action (sync, or new run)
            if (!Globals.Settings.SyncNowSetting)
            {
                return;
            }

            await this.SyncData(false, false);
        }

        /// <summary>
        ///     The sync runs.
        /// </summary>
        private async Task<bool> SyncRuns()
        {
            try
            {
                // Local changes are pushed before any pull. A push failure arrives as
                // MobileServicePushFailedException and is logged with its push status by the first
                // catch.
                await _azureService.PushChanges();
                await _azureService.PullChanges<Run>("runs");

                // download tracks of missing remote runs
                var ids = (await _azureService.GetSyncedTableListAsync<Run>())
                    .Where(run => run.Length > 0 || run.Length == -2)
                    .Select(run => run.Id)
                    .ToList();

                // With no qualifying runs, the download call is not made at all.
                if (ids.Count > 0)
                {
                    await _azureStorageService.DownloadRunsAsync(ids);
                }

                // update viewmodel with current synced records
                Runs = await _azureService.GetSyncedTableListAsync<Run>();

                Globals.Settings.SyncNowSetting = false;

                return true;

            }
            catch (MobileServicePushFailedException exc)
            {
                var extraInfo = new Dictionary<string, string>
                {
                    { "PushResultStatus", exc.PushResult.Status.ToString() }
                };

                Globals.FireLogExceptionEvent(exc, extraInfo);
            }
            catch (Exception exc)
            {
                Globals.FireLogExceptionEvent(exc);
            }

            return false;
        }

        /// <summary>
        ///     The sync intervals.
        /// </summary>
        private async Task<bool> SyncIntervals()
        {
            try
            {
                // The pulls run in this order. An exception stops the remaining pulls, is logged,
                // and the method returns false.
                await _azureService.PullChanges<RunInterval>("runinterval");
                await _azureService.PullChanges<IntervalTraining>("intervaltraining");
                await _azureService.PullChanges<IntervalTrainingSessionInterval>("intervaltrainingsessioninterval");
                
                return true;
            }
            catch (Exception exc)
            {
                Globals.FireLogExceptionEvent(exc);
            }

            return false;
        }

        private async Task<bool> SyncGear()
        {
            try
            {
                // If the gear pull throws, gear2run is not pulled.
                await _azureService.PullChanges<Gear>("gear");
                await _azureService.PullChanges<Gear2Run>("gear2run");
                return true;
            }
            catch (Exception exc)
            {
                Globals.FireLogExceptionEvent(exc);
            }

            return false;
        }

        #endregion

        #region account

        /// <summary>
        ///     The show facebook login.
        /// </summary>
        public void ShowFacebookLogin()
        {
            _loginService.ShowFacebookLogin();
        }

        /// <summary>
        ///     The show login failed message.
        /// </summary>
        public void ShowLoginFailedMessage()
        {
            _popupService.ShowPopup("Log in failed",
                "Failed to log in to Facebook. Please check your internet connection and try again.", "OK");
        }

        /// <summary>
        ///     The login.
        /// </summary>
        /// <param name="accessToken">
        ///     The access token.
        /// </param>
        public async Task Login(string accessToken)
        {
            // The event is logged before the login result is known, so it is recorded even when
            // the login fails.
            _analyticsLogger.LogEvent("User_Login_From_Mainview_Complete");

            bool loginSuccessful = await _loginService.Login(accessToken);

            if (loginSuccessful)
            {
                // Only a successful login triggers a sync, and its notification is shown.
                await SyncData(true, false);
            }
        }
        #endregion

        #region help

        /// <summary>
        ///     The show help.
        /// </summary>
        public void ShowHelp()
        {
            ShowViewModel<HelpViewModel>();
        }

        /// <summary>
        ///     The send email.
        /// </summary>
        public void SendEmail()
        {
            _utilityService.SendEmail("support@example.com", "GarveRex Feedback");
        }

        /// <summary>
        ///     The rate app.
        /// </summary>
        public void RateApp()
        {
            _popupService.ShowPopup("Enjoying GarveRex?", "Over the moon with your new running companion? Please leave a 5 - star rating!\n\nTrouble in paradise? Please help us improve the app by reporting bugs or providing feedback.",
                "rate 5 stars", "send feedback", () =>
                {
                    _ratingService.RateApp();
                }, () =>
                {
                    _utilityService.SendEmail("support@example.com", "Feedback");
                }, true);
        }

        /// <summary>
        /// The _logout command.
        /// </summary>
        private MvxCommand _logoutCommand;

        /// <summary>
        ///     Gets the logout command.
        /// </summary>
        public MvxCommand LogoutCommand
        {
            get
            {
                return _logoutCommand ?? (_logoutCommand = new MvxCommand(async () =>
                {
                    _popupService.ShowProgressPopup("Sync", "syncing before logout...");

                    // A manual sync runs even with backup off. No status notification is shown,
                    // because the outcome is handled by the popups below. If the user is not
                    // logged in to Facebook, SyncData shows its own popup and returns false, so
                    // the logout confirmation follows it.
                    var syncSuccess = await SyncData(false, true);

                    _popupService.HideProgressPopup();

                    if (syncSuccess)
                    {
                        await Logout();
                    }
                    else
                    {
                        // Logout happens only if the user chooses "logout". Cancel leaves the
                        // session unchanged.
                        _popupService.ShowPopup("Logout", "Last sync attempt failed, if you logout, data that was not synced might be lost. Are you sure you want to logout?", "logout", "cancel", async () =>
                        {
                            await Logout();
                        });
                    }
                }));
            }
        }

        /// <summary>
        ///     The logout.
        /// </summary>
        public async Task Logout()
        {
            _analyticsLogger.LogEvent("User_Logged_Out");

            // The login view is shown only after the login service has finished logging out. This
            // view model is then closed.
            await _loginService.Logout();
            ShowViewModel<LoginViewModel>();
            this.Close(this);
        }

        /// <summary>
        /// Unsubscribe from all events
        /// </summary>
        public void UnsubscribeEvents()
        {
            // unsubscribe events
            Globals.AddedRunEvent -= this.AddedRunEvent;
            Globals.DeletedRunEvent -= this.DeletedRunEvent;
            Globals.ChangedRunEvent -= this.ChangedRunEvent;
        }
        #endregion
    }
}
