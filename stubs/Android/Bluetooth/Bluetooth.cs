// Stand-in for android.bluetooth LE (adapter, scans, GATT), fed by StandIn.Droid.BluetoothWorld on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Java.Util;
using StandIn;
using StandIn.Droid;

namespace Android.Bluetooth
{
    /// <summary>
    /// This stub has only Disconnected and Connected. Android's profile states also include
    /// Connecting and Disconnecting, which are never reported here.
    /// </summary>
    public enum ProfileState
    {
        Disconnected = 0,
        Connected = 2,
    }

    public enum GattStatus
    {
        Success = 0,
        Failure = 257
    }

    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.Instance;
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        internal static readonly BluetoothAdapter Instance = new BluetoothAdapter();

        readonly List<ILeScanCallback> _scans = new List<ILeScanCallback>();

        public bool IsEnabled => BluetoothWorld.IsOn;

        public bool StartLeScan(ILeScanCallback callback)
        {
            if (!IsEnabled)
            {
                return false;
            }
            lock (_scans)
            {
                _scans.Add(callback);
            }
            foreach (var device in BluetoothWorld.Monitors)
            {
                Advertise(device, callback);
            }
            return true;
        }

        public void StopLeScan(ILeScanCallback callback)
        {
            lock (_scans)
            {
                _scans.Remove(callback);
            }
        }

        internal void StopScans()
        {
            lock (_scans)
            {
                _scans.Clear();
            }
        }

        // A monitor's advertisement heard by every running scan (or by one that just started).
        internal void Advertise(BluetoothDevice device, ILeScanCallback only = null)
        {
            ILeScanCallback[] scans;
            lock (_scans)
            {
                scans = _scans.Where(s => only == null || s == only).ToArray();
            }
            foreach (var scan in scans)
            {
                MainLoop.Post(() =>
                {
                    lock (_scans)
                    {
                        if (!_scans.Contains(scan))
                        {
                            return;
                        }
                    }
                    // Every advertisement here has the same signal strength and scan record,
                    // whatever the device; on Android both come from what the device sends.
                    scan.OnLeScan(device, -60, new byte[] { 0x02, 0x01, 0x06, 0x03, 0x03, 0x0d, 0x18 });
                });
            }
        }

        public interface ILeScanCallback : IJavaObject
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }

        public string Address { get; }

        /// <summary>
        /// Context and autoConnect are ignored, so the stub tries to connect once, at once. On
        /// Android, autoConnect set to true waits and connects whenever the device becomes
        /// available.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            var gatt = new BluetoothGatt(this, callback);
            gatt.Connect();
            return gatt;
        }
    }

    public class BluetoothGatt : Java.Lang.Object
    {
        readonly BluetoothGattCallback _callback;
        bool _closed;

        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            _callback = callback;
        }

        internal BluetoothDevice Device { get; }

        internal bool IsConnected { get; private set; }

        public IList<BluetoothGattService> Services { get; private set; } = new List<BluetoothGattService>();

        // Reaches the monitor if the radio is on and the monitor is in range; else the attempt fails, as Android's does.
        public bool Connect()
        {
            if (_closed || !BluetoothWorld.IsOn)
            {
                return false;
            }
            BluetoothWorld.Track(this);
            Deliver(() =>
            {
                IsConnected = BluetoothWorld.IsOn && BluetoothWorld.Monitors.Contains(Device);
                _callback.OnConnectionStateChange(this, IsConnected ? GattStatus.Success : GattStatus.Failure, IsConnected ? ProfileState.Connected : ProfileState.Disconnected);
            });
            return true;
        }

        public void Disconnect()
        {
            Deliver(() => Drop(GattStatus.Success));
        }

        // Android forgets the app's callback on close: nothing more is heard of this connection.
        public void Close()
        {
            _closed = true;
            IsConnected = false;
            BluetoothWorld.Forget(this);
        }

        public bool DiscoverServices()
        {
            if (!IsConnected)
            {
                return false;
            }
            Deliver(() =>
            {
                // Discovery here always finds one heart rate service with one measurement
                // characteristic, while Android lists the services the device actually has.
                Services = new List<BluetoothGattService> { BluetoothGattService.HeartRate() };
                _callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            characteristic.Notifying = enable;
            return true;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            if (!IsConnected)
            {
                return false;
            }
            // The stub stores the value at once and raises no callback. Android writes it to the
            // device and reports the result through OnDescriptorWrite, which this callback class
            // lacks.
            descriptor.Written = descriptor.GetValue();
            return true;
        }

        internal void Drop(GattStatus status)
        {
            if (IsConnected)
            {
                IsConnected = false;
                _callback.OnConnectionStateChange(this, status, ProfileState.Disconnected);
            }
        }

        // A notification from the monitor, heard when the app enabled it on both ends.
        internal void Notify(Guid characteristicUuid, byte[] value)
        {
            var characteristic = Services.SelectMany(s => s.Characteristics).FirstOrDefault(c => c.Id == characteristicUuid);
            if (!IsConnected || characteristic == null || !characteristic.Notifying
                || !characteristic.Descriptors.Any(d => d.Written != null && d.Written.SequenceEqual(BluetoothGattDescriptor.EnableNotificationValue)))
            {
                return;
            }
            Deliver(() =>
            {
                characteristic.Value = value;
                _callback.OnCharacteristicChanged(this, characteristic);
            });
        }

        internal void Deliver(Action action)
        {
            MainLoop.Post(() =>
            {
                if (!_closed)
                {
                    action();
                }
            });
        }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
        }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
        }

        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
        }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        internal const int HeartRateService = 0x180D;
        internal const int HeartRateMeasurement = 0x2A37;
        const int ClientCharacteristicConfiguration = 0x2902;

        BluetoothGattService(int assignedNumber)
        {
            Uuid = BluetoothWorld.Uuid(assignedNumber);
        }

        public UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();

        internal static BluetoothGattService HeartRate()
        {
            var service = new BluetoothGattService(HeartRateService);
            var measurement = new BluetoothGattCharacteristic(HeartRateMeasurement);
            measurement.Descriptors.Add(new BluetoothGattDescriptor(ClientCharacteristicConfiguration));
            service.Characteristics.Add(measurement);
            return service;
        }
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        internal BluetoothGattCharacteristic(int assignedNumber)
        {
            Uuid = BluetoothWorld.Uuid(assignedNumber);
            Id = BluetoothWorld.Guid(assignedNumber);
        }

        public UUID Uuid { get; }

        internal Guid Id { get; }

        internal bool Notifying { get; set; }

        internal byte[] Value { get; set; }

        public IList<BluetoothGattDescriptor> Descriptors { get; } = new List<BluetoothGattDescriptor>();

        public byte[] GetValue() => Value;
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        byte[] _value;

        internal BluetoothGattDescriptor(int assignedNumber)
        {
            Uuid = BluetoothWorld.Uuid(assignedNumber);
        }

        public static IList<byte> EnableNotificationValue => new byte[] { 0x01, 0x00 };

        public UUID Uuid { get; }

        internal byte[] Written { get; set; }

        public bool SetValue(byte[] value)
        {
            _value = value;
            return true;
        }

        public byte[] GetValue() => _value;
    }
}
