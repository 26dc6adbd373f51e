/*
 * Backs the gear screens: it holds an observable list of gear and runs the add-gear flow, from
 * type selection and heart-rate monitor pairing over a Bluetooth scan to save or cancel. It also
 * raises the events that views handle for menu, edit, delete and share actions. Dialog fields such
 * as name, mileage, default flag and image are filled from a Gear by
 * SetGearDialogDataAccordingToGear or cleared by ResetGearDialogData. InsertOrUpdateGear writes
 * them back to a Gear and persists it through the synced Azure table service. GearForEditing is
 * the shared state: when it is null a save inserts new gear, and otherwise it updates that item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Model;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GarveRex.Portable.Resources;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel.Utilities;
using GarveRex.Portable.Services;

namespace GarveRex.Portable.ViewModel
{
    [Preserve(AllMembers = true)]
    public class GearViewModel : MvxViewModel, ITableActions
    {
        /// <summary>
        /// Services come from the constructor; the HRM service is used for Bluetooth state,
        /// scanning and connection events.
        /// </summary>
        private IAzureMobileClientService _azureService;
        private IHRMService _hrmService;
        private IAnalyticsLogger _analyticsLogger;

        #region events

        public event EventHandler RefreshGearEvent;

        #endregion

        #region Constructors

        public GearViewModel(IAzureMobileClientService azureService, IHRMService hrmService, IAnalyticsLogger analyticsLogger)
        {
            _azureService = azureService;
            _hrmService = hrmService;
            _analyticsLogger = analyticsLogger;
            // GearItems has no setter, so this is the one collection instance that views bind to;
            // later refreshes clear and refill it rather than replace it.
            _gearItems = new ObservableCollection<Gear>();

        AddGearCommand = new MvxCommand(() =>
        {
            if (AddGearClickedEvent != null)
                AddGearClickedEvent(this, null);
        });

        // Raises the menu-clicked event first, then passes GearForEditing, which ShowMenuCommand
        // must already have set when the item's menu was opened.
        DeleteGearCommand = new MvxCommand(() =>
        {
            FireGearMenuItemClickedEvent();
            if (DeleteGearClickedEvent != null)
            {
                DeleteGearClickedEvent(this, new EditGearEventArgs() {Gear = GearForEditing});
            }
        });

        ShareGearCommand = new MvxCommand(() =>
         {
             FireGearMenuItemClickedEvent();
             if (ShareGearClickedEvent != null)
             {
                 ShareGearClickedEvent(this, new EditGearEventArgs() { Gear = GearForEditing });
             }
         });

        // The async lambda awaits saveGear, whose isSaving flag ignores repeat taps while a save
        // is still pending.
        SaveGearCommand = new MvxCommand(async () => await saveGear());
        CancelSaveGearCommand = new MvxCommand(cancelGear);
        GoToBluetoothSettingsCommand = new MvxCommand(goToBluetoothSettings);
        SetTypeToShoeCommand = new MvxCommand(() => GearIsShoe = true);
        }

        #endregion

        #region Service Methods

        /// <summary>
        /// Does nothing until Initialized is true. The new list is fetched before Clear, so the
        /// bound list is emptied only once its replacement is ready.
        /// </summary>
        public async Task RefreshGearItems()
        {
            if(!Initialized)
                return;

            if(GearItems == null) return;

            List<Gear> gears = await Gear.GetCalculatedGearItems();
            GearItems.Clear();

            foreach (Gear item in gears)
            {
                GearItems.Add(item);
            }
        }

        #endregion

        #region Initialization Methods

        private bool _initialized;
        public bool Initialized
        {
            get { return _initialized; }
            set
            {
                // An unchanged value returns early; no property-change notification is raised in
                // either case.
                if(Initialized == value) return;
                _initialized = value;
            }
        }

        private ObservableCollection<Gear> _gearItems;
        public ObservableCollection<Gear> GearItems
        {
            get
            {
                return _gearItems;
            }
            }

        #endregion



        #region Bound Properties

        #region Add new gear options

        public event EventHandler NewGearTypeSelectedEvent;

        /// <summary>
        /// Starts true while _showAddGearLayout starts false, so AlternateAddGearVisibiliity swaps
        /// between showing the button and showing the add layout; each call flips both, so calls
        /// must stay paired.
        /// </summary>
        private bool _showAddGearButton = true;

        private MvxCommand _shoesSelectedCommand;

        public MvxCommand ShoesSelectedCommand
        {
            get
            {
                // Created lazily on first read and then reused. Selecting shoes sets the type
                // flags and image, notifies listeners and opens or closes the add layout in one
                // step.
                return _shoesSelectedCommand ?? (_shoesSelectedCommand = new MvxCommand(() =>
                {
                    GearIsShoe = true;
                    GearIsHeartRateMonitor = false;
                    GearImage = "res:gear_shoes";
                    AddNewGearType = GearType.SHOES;
                    FireNewGearTypeSelectedEvent();
                    AlternateAddGearVisibiliity();
                }));
            }
        }

        private MvxCommand _hrmSelectedCommand;

        public MvxCommand HrmSelectedCommand
        {
            get
            {
                // Unlike the other type commands, this one does not set the type or switch
                // visibility here; that happens in OnHeartRateMonitorConnected once a device
                // connects. If Bluetooth is off, it only prompts, and the user must select again.
                return _hrmSelectedCommand ?? (_hrmSelectedCommand = new MvxCommand(() =>
                {
                    GearImage = "res:gear_hmr";

                    FireNewGearTypeSelectedEvent();

                    if(!_hrmService.IsBluetoothEnabled)
                    {
                        _hrmService.PromptToEnableBluetooth();
                    }
                    else
                    {
                        _hrmService.StartScanning(15, true);
                        // Removing the handler before adding it keeps repeated selections from
                        // attaching it several times.
                        _hrmService.HeartRateMonitorConnected -= OnHeartRateMonitorConnected;
                        _hrmService.HeartRateMonitorConnected += OnHeartRateMonitorConnected;
                    }
                }));
            }
        }

        private void OnHeartRateMonitorConnected(object sender, HeartRateMonitorConnectionChangedArgs e)
        {
            // Detaches itself so only the first connection after a scan fills the dialog with that
            // device's name and id.
            _hrmService.HeartRateMonitorConnected -= OnHeartRateMonitorConnected;

            GearIsHeartRateMonitor = true;
            GearIsShoe = false;
            GearName = e.DeviceName;
            HrmDeviceId = e.DeviceId;
            AddNewGearType = GearType.HEARTRATEMONITOR;

            AlternateAddGearVisibiliity();
        }

        private MvxCommand _otherSelectedCommand;

        public MvxCommand OtherSelectedCommand
        {
            get
            {
                return _otherSelectedCommand ?? (_otherSelectedCommand = new MvxCommand(() =>
                {
                    GearIsShoe = false;
                    GearIsHeartRateMonitor = false;
                    AddNewGearType = GearType.OTHER;
                    GearImage = "res:gear_other";
                    FireNewGearTypeSelectedEvent();
                    AlternateAddGearVisibiliity();
                }));
            }
        }

        #endregion

        #region Edit or Delete Options

        private MvxCommand<Gear> _showMenuCommand;

        public MvxCommand<Gear> ShowMenuCommand
        {
            get
            {
                // The event is raised before GearForEditing is set, so handlers get the clicked
                // gear in the event args while GearForEditing still holds the previous value.
                return _showMenuCommand ?? (_showMenuCommand = new MvxCommand<Gear>((g) =>
                {
                    if (GearListItemClicked != null)
                        GearListItemClicked(this, new EditGearEventArgs() { Gear = g });
                    GearForEditing = g;
                }));
            }
        }

        public event EventHandler GearListItemClicked;

        public event EventHandler GearMenuItemClicked;

        private void FireGearMenuItemClickedEvent()
        {
            if(GearMenuItemClicked != null)
                GearMenuItemClicked(this, null);
        }


        public event EventHandler AddGearClickedEvent;

        public MvxCommand AddGearCommand { get; set; }

        public event EventHandler<EditGearEventArgs> EditGearClickedEvent;

        public event EventHandler<EditGearEventArgs> DeleteGearClickedEvent;

        private MvxCommand _editGearCommand;

        public MvxCommand EditGearCommand
        {
            get
            {
                return _editGearCommand ?? (_editGearCommand = new MvxCommand(() =>
                {
                    FireGearMenuItemClickedEvent();
                    if (EditGearClickedEvent != null)
                        EditGearClickedEvent(this, new EditGearEventArgs() {Gear = GearForEditing});
                }));
            }
        }

        private MvxCommand<Gear> _editGeariOSCommand;

        public MvxCommand<Gear> EditGeariOSCommand
        {
            get
            {
                // Unlike EditGearCommand, this sets GearForEditing from its argument before
                // raising the edit event, and it does not raise GearMenuItemClicked.
                return _editGeariOSCommand ?? (_editGeariOSCommand = new MvxCommand<Gear>((g) =>
                {
                    GearForEditing = g;

                    if (EditGearClickedEvent != null)
                        EditGearClickedEvent(this, new EditGearEventArgs() { Gear = GearForEditing });
                }));
            }
        }

        public MvxCommand DeleteGearCommand { get; set; }

        public ICommand RemoveRowCommand
        {
            get
            {
                // ElementAtOrDefault yields null for an index outside the list; DeleteGear then
                // removes nothing, clears GearForEditing and returns before touching the table.
                return _removeRowCommand ?? (_removeRowCommand = new MvxCommand<int>(new Action<int>(async (int i) => { GearForEditing = GearItems.ElementAtOrDefault(i); await DeleteGear(GearForEditing); })));
            }
        }

        private MvxCommand<int> _removeRowCommand;

        public ICommand EditRowCommand
        {
            get
            {
                // Forwards the row's gear, or null for an out-of-range index, to
                // EditGeariOSCommand, which makes it the gear being edited.
                return _editRowCommand ?? (_editRowCommand = new MvxCommand<int>(new Action<int>(async (int i) => { EditGeariOSCommand.Execute(GearItems.ElementAtOrDefault(i)); })));
            }
        }

        private MvxCommand<int> _editRowCommand;

        public ICommand ShareRowCommand
        {
            get
            {
                // Raises the share event with the row's gear directly and leaves GearForEditing
                // unchanged.
                return _shareRowCommand ?? (_shareRowCommand = new MvxCommand<int>(new Action<int>(i =>
                {
                    if(ShareGearClickedEvent != null)
                        ShareGearClickedEvent(this, new EditGearEventArgs() { Gear = GearItems.ElementAtOrDefault(i) });
                })));
            }
        }

        private MvxCommand<int> _shareRowCommand;

        public event EventHandler<EditGearEventArgs> ShareGearClickedEvent;

        public MvxCommand ShareGearCommand { get; set; }

        public MvxCommand SaveGearCommand { get; set; }

        public MvxCommand CancelSaveGearCommand { get; set; }

        public MvxCommand GoToBluetoothSettingsCommand { get; set; }

        public MvxCommand SetTypeToShoeCommand { get; set; }

        #endregion


        public bool ShowEditInsteadOfSelection { get; set; }

        public Gear GearForEditing { get; set; }
        private bool isSaving;
        /// <summary>
        /// The flag makes a second call return at once while an insert or update is still being
        /// awaited.
        /// </summary>
        private async Task saveGear()
        {
            if(isSaving) return;
            isSaving = true;

            await InsertOrUpdateGear(GearForEditing);

            // Only a new gear, with GearForEditing still null, closes the add layout again; saving
            // an edit leaves visibility as it is.
            if(GearForEditing == null)
                AlternateAddGearVisibiliity();

            isSaving = false;
        }

        private void cancelGear()
        {
            AlternateAddGearVisibiliity();
        }

        #endregion

        #region private and helper methods

        private void AlternateAddGearVisibiliity()
        {
            ShowAddGearLayout = !ShowAddGearLayout;
            ShowAddGearButton = !ShowAddGearButton;
        }

        private void FireNewGearTypeSelectedEvent()
        {
            if(NewGearTypeSelectedEvent != null) NewGearTypeSelectedEvent(this, null);

        }

        private void goToBluetoothSettings()
        {
        }

        public AppSettings Settings
        {
            get { return Globals.Settings; }
        }

        private double? _gearMileage;
        public double? GearMileage
        {
            get { return _gearMileage; }
            set
            {
                _gearMileage = value;
                RaisePropertyChanged(() => GearMileage);
            }
        }

        private string _gearName;
        public string GearName
        {
            get { return _gearName; }
            set
            {
                _gearName = value;
                RaisePropertyChanged(() => GearName);
            }
        }

        private bool _gearDefault;
        public bool GearDefault
        {
            get { return _gearDefault; }
            set
            {
                _gearDefault = value;
                RaisePropertyChanged(() => GearDefault);
            }
        }

        public bool GearIsShoe { get; set; }

        public string HrmDeviceId { get; set; }

        public bool GearIsDefaultHeartRateMonitor { get; set; }

        public bool GearIsHeartRateMonitor { get; set; }


        private string _gearImage;
        public string GearImage
        {
            get { return _gearImage; }
            set
            {
                _gearImage = value;
                RaisePropertyChanged(() => GearImage);
            }
        }

        public bool GearImageUpdated { get; set; }

        /// <summary>
        /// Computed on each read; no property-change notification is raised when the collection
        /// changes.
        /// </summary>
        public bool GearItemsEmpty { get { return _gearItems.Count == 0; } }

        #region Show add Gear List view

        public bool ShowAddGearButton
        {
            get { return _showAddGearButton; }
            set
            {
                _showAddGearButton = value;
                RaisePropertyChanged(() => ShowAddGearButton);
            }
        }

        private bool _showAddGearLayout;
        public bool ShowAddGearLayout
        {
            get { return _showAddGearLayout; }
            set
            {
                _showAddGearLayout = value;
                RaisePropertyChanged(() => ShowAddGearLayout);
            }
        }

        private GearType _addNewGearType;
        public GearType AddNewGearType
        {
            get { return _addNewGearType; }
            set
            {
                _addNewGearType = value;
                RaisePropertyChanged(() => AddNewGearType);
            }
        }

        #endregion

        /// <summary>
        /// Clears the dialog for a new entry; with GearForEditing set to null, the next save
        /// inserts a new gear.
        /// </summary>
        public void ResetGearDialogData()
        {
            GearMileage = null;
            GearIsHeartRateMonitor = false;
            GearName = null;
            GearDefault = false;
            GearImageUpdated = false;
            GearIsDefaultHeartRateMonitor = false;
            GearImage = "res:gear_photo";
            GearForEditing = null;
            ShowEditInsteadOfSelection = false;
        }

        public void SetGearDialogDataAccordingToGear(Gear gear)
        {
            // A UnitSetting of 0 means kilometres (1000 m); any other value means miles (1609.344
            // m). For example, 42195 m stored with setting 0 shows as 42.195, rounded to 42.2.
            var unitConversion = Settings.UnitSetting == 0 ? 1000.0 : 1609.344;
            GearImageUpdated = false;

            GearIsHeartRateMonitor = gear.IsHeartRateMonitor;
            // True only when the gear is a heart-rate monitor and its device id matches the stored
            // default-monitor setting.
            GearIsDefaultHeartRateMonitor = this.GearIsHeartRateMonitor && Settings.DefaultHeartRateMonitorSetting == gear.HrmDeviceId;
            GearMileage = Math.Round(gear.Mileage / unitConversion, 1);

            // A gear without a device id leaves the previously held HrmDeviceId in place.
            if(!string.IsNullOrEmpty(gear.HrmDeviceId))
            {
                HrmDeviceId = gear.HrmDeviceId;
            }

                GearName = gear.Name;
                GearDefault = gear.IsDefault;
                GearImage = gear.ImagePath;
                GearForEditing = gear;
                GearIsShoe = gear.IsShoe;
                ShowEditInsteadOfSelection = true;
        }

        public async Task InsertOrUpdateGear(Gear gearForEditing)
        {
            var unitConversion = Settings.UnitSetting == 0 ? 1000.0 : 1609.344;
            var gear = gearForEditing ?? new Gear();

            // If the shown mileage equals the rounded stored value, the difference is 0, so
            // rounding never shifts the total. Example with setting 0: stored 42195 m and entry 50
            // gives 50000 − 42195 = 7805 m. Entry 42.2 gives 0, not +5 m. A cleared entry (null)
            // gives 0 − 42195, which brings the gear back to 0.
            var difference = GearMileage == Math.Round(gear.Mileage / unitConversion, 1) ? 0 : (GearMileage ?? 0) * unitConversion - gear.Mileage; // in meters, depends on current meters-mile setting

            gear.Name = GearName;
            gear.IsDefault = GearDefault;
            // Shoe takes precedence over heart-rate monitor; anything else becomes OTHER.
            gear.Type = GearIsShoe ?  GearType.SHOES : (GearIsHeartRateMonitor ? GearType.HEARTRATEMONITOR : GearType.OTHER);

            if(gear.IsHeartRateMonitor)
            {
				// Only fills a missing device id, so editing keeps an existing pairing.
				if (string.IsNullOrEmpty(gear.HrmDeviceId))
				{
					gear.HrmDeviceId = HrmDeviceId;
				}

                if (gear.IsDefault)
				{
	                // Must run before the setting is written below, because ResetDefaultHrms
	                // clears DefaultHeartRateMonitorSetting; in the opposite order the new default
	                // would be wiped.
	                await ResetDefaultHrms(gear);

	                if (!string.IsNullOrEmpty(gear.HrmDeviceId))
	                {
	                    Settings.DefaultHeartRateMonitorSetting = gear.HrmDeviceId;
	                }
				}
            }

            gear.ImagePath = GearImage;

            // Base and current mileage move by the same meter difference, so the gap between them
            // stays the same.
            gear.BaseMileage += difference;
            gear.Mileage += difference;

            // New gear is inserted, appended to the bound list and logged. Edited gear is updated
            // in place, since it is already the object being edited.
            if(gearForEditing == null)
            {
                await _azureService.InsertSyncedTableAsync(gear);
                GearItems.Add(gear);
                LogToAnalytics(gear.Name, gear.Type);
            }
            else
            {
                await _azureService.UpdateSyncedTableAsync(gear);
            }
        }

        private async Task ResetDefaultHrms(Gear newDefaultHrm)
        {
            // Loads every heart-rate monitor from the synced table so its default flag can be
            // cleared.
            var hrms = await _azureService.GetSyncedTableListAsync<Gear>(g => (int)g.Type == (int)GearType.HEARTRATEMONITOR);
            if(hrms != null && hrms.Count > 0)
            {
                // When editing, the gear being made default is dropped from the list so its own
                // flag stays true; a new gear is not stored yet, so there is nothing to drop.
                if (GearForEditing != null)
                {
                    hrms.RemoveAll(g => g.Id == newDefaultHrm.Id);
                }
                foreach (var hrm in hrms)
                {
                    hrm.IsDefault = false;
                    await _azureService.UpdateSyncedTableAsync(hrm);

                    // Applies the same change to the matching in-memory list item, so the
                    // displayed list agrees with the table.
                    var gear = GearItems.FirstOrDefault(g => g.Id == hrm.Id);
                    if (gear != null) gear.IsDefault = false;
                }

                // Cleared only when at least one monitor was found; InsertOrUpdateGear then stores
                // the new device id.
                Settings.DefaultHeartRateMonitorSetting = string.Empty;
            }
        }

        private void LogToAnalytics(string name, GearType type)
        {
            // A type outside the three cases below leaves only the name in the event data.
            var insightsParams = new Dictionary<string, string> {{"Gear_Name", name}};

            switch (type)
            {
                case GearType.HEARTRATEMONITOR:
                    insightsParams.Add("Gear_Type", "HRM");
                    break;
                case GearType.SHOES:
                    insightsParams.Add("Gear_Type", "Shoes");
                    break;
                case GearType.OTHER:
                    insightsParams.Add("Gear_Type", "Other");
                    break;
            }

            _analyticsLogger.LogEvent("Gear_Added", insightsParams);
        }

        public async Task DeleteGear(Gear gear)
        {
            // The list removal and the clearing of GearForEditing happen before the null check, so
            // a null argument still clears the selection.
            GearItems.Remove(gear);
            GearForEditing = null;
            if (gear == null)
                return;
            await _azureService.DeleteFromSyncedTable(gear);
            // After the gear row is deleted, every Gear2Run row with its id is removed as well.
            var gearRuns = await _azureService.GetSyncedTableListAsync<Gear2Run>(gearRun => gearRun.GearId == gear.Id);
            await _azureService.DeleteAllFromSyncedTable(gearRuns);
        }

        /// <summary>
        /// Raises RefreshGearEvent with null args; this class does not subscribe to it itself.
        /// </summary>
        public void FireRefreshGearEvent()
        {
            if (RefreshGearEvent != null)
                RefreshGearEvent(this, null);
        }



        #endregion
    }

}
