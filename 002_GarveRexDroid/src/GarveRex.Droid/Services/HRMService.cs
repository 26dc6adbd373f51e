/*
 * Android implementation of IHRMService that finds a Bluetooth LE heart rate monitor, connects to
 * it, and reports connection and heart rate changes through events. StartScanning begins an LE
 * scan that uses this object as the callback and collects named devices into a queue. After the
 * timeout, a one-shot timer stops the scan and runs one of two connect methods. One picks a device
 * not yet stored as gear, for registering; the other picks a device matching stored heart rate
 * gear, preferring the default. Connecting opens a GATT with a new GattCallback, which calls back
 * into the Fire methods, GetAssignedNumber, CurrentHeartRate and OnHeartRateUpdated. Dialogs are
 * shown on the current top activity's UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using System.Runtime.CompilerServices;
using GarveRex.Portable.Utilities;
using static Xamarin.Insights;

namespace GarveRex.Droid.Services
{
    public class HRMService : Java.Lang.Object, IHRMService, BluetoothAdapter.ILeScanCallback
    {

        BluetoothManager _manager;
        BluetoothAdapter _adapter;
        BluetoothDevice _device;
        BluetoothGatt _bluetoothGatt;
        /// <summary>
        /// Set by FireConnectedEventHandler and cleared by Disconnect; TryReconnectToHRM reconnects
        /// only while it is true.
        /// </summary>
        public bool _shouldReconnect;
        /// <summary>
        /// A one-shot timer; whichever connect method it fires disposes it and sets it to null.
        /// </summary>
        System.Threading.Timer _connectTimer;
        bool _isScanning;
        bool disposed;
        /// <summary>
        /// Replaced at every StartScanning, filled by OnLeScan and read by the timer callbacks;
        /// null until the first scan.
        /// </summary>
        Queue<BluetoothDevice> Devices;
        ProgressDialog _scanningDialog;
        IAzureMobileClientService _azureService;

        /// <summary>
        /// These are 16-bit Bluetooth assigned numbers, compared against GetAssignedNumber results
        /// rather than against full UUIDs.
        /// </summary>
        public static readonly int HeartRateServiceUUID = 0x180D;
        public static readonly int BatteryServiceUUID = 0x180F;
        public static readonly int HeartRateMeasurementCharacteristicUUID = 0x2A37;
        public static readonly int BatteryLevelCharacteriisticUUID = 0x2A19;
        public static readonly int HeartRateControlPointCharacteristicUUID = 0x2A39;
        public static readonly int DescriptorUUID = 0x2902;

        public event EventHandler<HeartRateDataUpdatedArgs> HeartRateUpdated;
        public event EventHandler<BatteryLevelUpdatedArgs> BatteryLevelUpdated;
        public event EventHandler<HeartRateMonitorConnectionChangedArgs> HeartRateMonitorConnected;
        public event EventHandler<HeartRateMonitorConnectionChangedArgs> HeartRateMonitorDisconnected;
        public event EventHandler HeartRateMonitorConnecting;
        public event EventHandler HeartRateMonitorSearching;
        public event EventHandler<HeartRateMonitorConnectionChangedArgs> HRMConnectionChangedEvent;


        public bool IsBluetoothEnabled
        {
            // False when no adapter was found in the constructor.
            get { return _adapter != null && _adapter.IsEnabled; }
        }

        public bool IsHeartRateMonitorConnected { get; set; }

        /// <summary>
        /// Set by StartScanning and read by GattCallback, which skips service discovery while it is
        /// true.
        /// </summary>
        public bool GearForRegistering { get; set; }

        public HeartRateMeasurement CurrentHeartRate { get; set; }

        public string Name
        {
            // Empty until a connect method has chosen a device.
            get { return _device != null ? _device.Name : string.Empty; }
        }

        /// <summary>
        /// If the Bluetooth manager or adapter is missing, only a warning is logged and _adapter
        /// stays null; StartScanning and IsBluetoothEnabled check for that.
        /// </summary>
        public HRMService(IAzureMobileClientService azureService)
        {
            _azureService = azureService;
            _manager = Application.Context.GetSystemService(Context.BluetoothService) as BluetoothManager;
            if (_manager == null)
            {
                Globals.FireLogExceptionEvent (new ArgumentNullException("_manager", "Bluetooth manager cannot be null."), null, Severity.Warning);
                return;
            }

            _adapter = _manager.Adapter;
            if (_adapter == null)
                Globals.FireLogExceptionEvent (new ArgumentNullException("_adapter", "Bluetooth adapter cannot be null."), null, Severity.Warning);
        }
            
        /// <summary>
        /// Hiding dismisses and clears any current dialog and otherwise does nothing. Showing posts
        /// the dialog's creation to the UI thread, so _scanningDialog is set only after that runs.
        /// </summary>
        void UpdateScanningIndicator(bool visible){
            if (_scanningDialog != null && !visible)
            {
                _scanningDialog.Dismiss();
                _scanningDialog = null;
                return;
            }

            if (!visible)
                return;

            var top = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (top != null)
            {
                try
                {
                    top.RunOnUiThread(() => {
                        _scanningDialog = ProgressDialog.Show(top, "heart rate monitor", "scanning...", true);
                    });
                }
                catch (Exception ex)
                {
                    Globals.FireLogExceptionEvent(ex, null, Severity.Warning);
                }
            }
        }
            
        public void StartScanning(int timeoutSeconds, bool gearRegistering = false)
        {
            // Returns without action if there is no adapter, Bluetooth is off, or a scan is
            // already running.
            if (_adapter == null || !_adapter.IsEnabled || _isScanning)
                return;

            // An open connection is dropped first, which also clears _shouldReconnect so it is not
            // re-established.
            if (IsHeartRateMonitorConnected)
                Disconnect();

            Devices = new Queue<BluetoothDevice>();
            GearForRegistering = gearRegistering;

            _isScanning = true;
            _adapter.StartLeScan(this);

            if (gearRegistering)
            {
                UpdateScanningIndicator(true);
                // With timeoutSeconds = 10, the callback fires once after 10 s; the infinite
                // period means it never repeats.
                _connectTimer = new Timer(ConnectToHrmForRegistering, null, TimeSpan.FromSeconds(timeoutSeconds), Timeout.InfiniteTimeSpan);
            }
            else
            {
                _connectTimer = new Timer(ConnectToRegisteredHrm, null, TimeSpan.FromSeconds(timeoutSeconds), Timeout.InfiniteTimeSpan);
            }
        }

        public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            // A scan reports the same device many times, so duplicates are skipped by equality or
            // by address, and devices without a name are ignored.
            if (Devices.Contains(device) || Devices.Any(d => d.Address == device.Address) || device.Name == null)
                return;
            
            Devices.Enqueue(device);
        }

        /// <summary>
        /// Runs on a timer thread once the scan window ends. It first stops the timer and the scan
        /// and hides the scanning dialog.
        /// </summary>
        public async void ConnectToHrmForRegistering(object state)
        {
            if (disposed)
                return;

            if (_connectTimer != null)
            {
                _connectTimer.Dispose();
                _connectTimer = null;
            }
            if (_isScanning)
            {
                _adapter.StopLeScan(this);
                _isScanning = false;
            }
            UpdateScanningIndicator(false);               

            if (Devices.Count < 1)
            {
                NoDevicesFound();
                return;
            }

            // All gear is fetched here, not only heart rate monitors, so an address used by any
            // gear counts as already added.
            var gear = await _azureService.GetSyncedTableListAsync<Gear>();
            var filteredDevices = new Queue<BluetoothDevice>();
            foreach(var device in Devices)
            {
                if(gear.All(g => g.HrmDeviceId != device.Address))
                    filteredDevices.Enqueue (device);
            }

            // Devices were found but every one is already registered, so the duplicate message is
            // shown instead of the not-found message.
            if (filteredDevices.Count < 1)
            {
                NoDevicesFound(true);
                return;
            }

            // The break means only the first unregistered device, in discovery order, is
            // connected.
            while (filteredDevices.Count > 0)
            {
                var device = filteredDevices.Dequeue();
                _device = device;
                // Any earlier GATT is closed before its reference is replaced, so it is not left
                // open.
                _bluetoothGatt?.Close();
                _bluetoothGatt = _device.ConnectGatt(Application.Context, false, new GattCallback());
                break;
            }
        }

        /// <summary>
        /// Shows a one-button alert on the UI thread. addingDuplicate chooses the already-added
        /// message over the not-found one.
        /// </summary>
        void NoDevicesFound(bool addingDuplicate = false) 
        {
            var message = addingDuplicate ? "The heart rate monitor you are trying to pair has already been added." : "No heart rate monitors found. Please try again.";

            var top = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (top != null)
            {
                try
                {                    
                    top.RunOnUiThread(() => {
                        var builder = new Android.Support.V7.App.AlertDialog.Builder(top);
                        builder.SetTitle("heart rate monitor");
                        builder.SetMessage(message);
                        builder.SetPositiveButton("ok", (sender, args) => { });
                        builder.Create().Show();
                    });
                }
                catch (Exception ex)
                {
                    Globals.FireLogExceptionEvent(ex, null, Severity.Warning);
                }
            }            
        }

        /// <summary>
        /// Connects to a scanned device that matches a stored heart rate gear entry. If none
        /// matches, nothing is connected and no message is shown.
        /// </summary>
        public async void ConnectToRegisteredHrm(object state)
        {
            if (disposed)
                return;

            if (_connectTimer != null)
            {
                _connectTimer.Dispose();
                _connectTimer = null;
            }
            if (_isScanning)
            {
                _adapter.StopLeScan(this);
                _isScanning = false;
            }
            string hrmDeviceId = null;

            // Only heart rate monitor gear is considered, compared by the numeric value of its
            // type.
            var gear = await _azureService.GetSyncedTableListAsync<Gear>(g => (int)g.Type == (int)GearType.HEARTRATEMONITOR);
            if(gear.Any(g => g.IsDefault))
            {
                var defaultGear = gear.FirstOrDefault (g => g.IsDefault);
                if (defaultGear != null) {
                     hrmDeviceId = defaultGear.HrmDeviceId;
                }
            }
           
            var filteredDevices = new Queue<BluetoothDevice>();
            foreach(var device in Devices)
            {
                if(gear.Any(g => g?.HrmDeviceId != null && device?.Address != null && g.HrmDeviceId == device.Address))
                   filteredDevices.Enqueue (device);
            }

            // The default is preferred only when more than one candidate was found; a single
            // candidate is used directly.
            var useDefault = hrmDeviceId != null && filteredDevices.Count > 1;
            var i = 0;
            var n = filteredDevices.Count;
            // The queue rotates until the default is found. With candidates A, B, C and default C,
            // A and B are re-enqueued and C is chosen at i = 3. If the default is absent, then
            // after n passes i = n + 1 turns useDefault off, and the first candidate is taken. The
            // loop therefore ends within n + 1 passes.
            while (filteredDevices.Count > 0)
            {
                i++;
                useDefault = useDefault && !(i > n);
                var device = filteredDevices.Dequeue();

                if (!useDefault || device.Address == hrmDeviceId)
                {
                    _device = device;
                    _bluetoothGatt?.Close();
                    _bluetoothGatt = _device.ConnectGatt(Application.Context, false, new GattCallback());
                    break;
                }

                filteredDevices.Enqueue(device);
            }
        }

        /// <summary>
        /// Standard 16-bit UUIDs sit in bits 32–47 of the high half of the Bluetooth base UUID. For
        /// 0000180d-0000-1000-…, the high half is 0x0000180D00001000; masking gives
        /// 0x0000180D00000000, and shifting by 32 gives 0x180D.
        /// </summary>
        public int GetAssignedNumber(Java.Util.UUID uuid)
        {
            return (int)((uuid.MostSignificantBits & 0x0000FFFF00000000L) >> 32);
        }

        public void FireDisconnectedEvent()
        {
            // The flag is cleared before subscribers run, so they see the disconnected state.
            IsHeartRateMonitorConnected = false; 

            if (HeartRateMonitorDisconnected != null)
            {
                HeartRateMonitorDisconnected(this, new HeartRateMonitorConnectionChangedArgs {
                    DeviceName = string.Empty,
                    IsConnected = false,
                    IsConnecting = false,
                    IsSearching = false
                });
            }
        }
            
        public void FireConnectedEventHandler()
        {
            // Arms automatic reconnect, so a later unexpected disconnect triggers
            // TryReconnectToHRM.
            _shouldReconnect = true; 
            IsHeartRateMonitorConnected = true;

            if (HeartRateMonitorConnected != null)
            {
                HeartRateMonitorConnected (this, new HeartRateMonitorConnectionChangedArgs {
                    DeviceName = Name,
                    DeviceId = _device.Address,
                    IsConnected = true,
                    IsConnecting = false,
                    IsSearching = false
                });
            }
        }

        public void FireConnectionChangedEventHandler(bool isConnecting = false, bool isSearching = false)
        {
            if (HRMConnectionChangedEvent != null)
            {
                // Never reports connecting while already connected, whatever the caller passed.
                isConnecting = !IsHeartRateMonitorConnected && isConnecting;
                HRMConnectionChangedEvent (this, new HeartRateMonitorConnectionChangedArgs {
                    IsSearching = isSearching,
                    IsConnected = IsHeartRateMonitorConnected,
                    IsConnecting = isConnecting,
                    DeviceName = Name
                });
            }
        }

        public void OnHeartRateUpdated()
        {
            if (HeartRateUpdated != null)
            {
                HeartRateUpdated(this, new HeartRateDataUpdatedArgs { HeartRateMeasurement = CurrentHeartRate });
            }
        }

        public void TryReconnectToHRM()
        {
            if (_shouldReconnect && _bluetoothGatt != null)
            {
                // Reuses the existing GATT object rather than starting a new scan.
                _bluetoothGatt.Connect();
            }
        }

        public void Disconnect()
        {
            if (_bluetoothGatt != null)
            {
                // The flag is cleared before disconnecting so the disconnect callback's reconnect
                // attempt does nothing.
                _shouldReconnect = false;
                _bluetoothGatt.Disconnect();
                _bluetoothGatt.Close();
            }
        }

        /// <summary>
        /// Does nothing if Bluetooth is already on. Otherwise it asks the user and, on "yes", opens
        /// the system Bluetooth settings instead of turning Bluetooth on itself.
        /// </summary>
        public void PromptToEnableBluetooth()
        {
            if (IsBluetoothEnabled)
                return;

            var top = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (top != null)
            {
                try
                {                    
                    top.RunOnUiThread(() => {
                        var builder = new Android.Support.V7.App.AlertDialog.Builder(top);
                        builder.SetTitle("Bluetooth");
                        builder.SetMessage("In order to use a heart rate monitor, you need to enable Bluetooth. Would you like to do that now?");
                        builder.SetPositiveButton("yes", (sender, args) => {
                            Intent intent = new Intent();
                            intent.SetAction(Android.Provider.Settings.ActionBluetoothSettings);
                            top.StartActivity(intent);
                        });
                        builder.SetNegativeButton("no", (sender, args) => { });
                        builder.Create().Show();
                    });
                }
                catch (Exception ex)
                {
                    Globals.FireLogExceptionEvent(ex, null, Severity.Warning);
                }
            }            
        }
    }
}
