// Stand-in for the radio world the device drives: the Bluetooth switch and the heart-rate monitors in range.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Bluetooth;
using Android.Content;
using Java.Util;

namespace StandIn.Droid
{
    public static class BluetoothWorld
    {
        static readonly object _lock = new object();
        static readonly List<BluetoothDevice> _monitors = new List<BluetoothDevice> { new BluetoothDevice("HRM Strap", "C4:7C:8D:6A:2F:01") };
        static readonly List<BluetoothGatt> _gatts = new List<BluetoothGatt>();

        public static bool IsOn { get; private set; } = true;

#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void RegisterService()
        {
            SystemServices.Register(Context.BluetoothService, context => new BluetoothManager());
        }

        internal static IReadOnlyList<BluetoothDevice> Monitors
        {
            get
            {
                lock (_lock)
                {
                    return _monitors.ToList();
                }
            }
        }

        // Turning the radio off ends scans and drops every connection.
        public static void SetBluetooth(bool on)
        {
            IsOn = on;
            if (!on)
            {
                BluetoothAdapter.Instance.StopScans();
                foreach (var gatt in Gatts())
                {
                    gatt.Deliver(() => gatt.Drop(GattStatus.Success));
                }
            }
        }

        // A Heart Rate Measurement (0x2A37) notification: flags, then the value in 8 bits, or 16 bits above 255.
        public static void HeartRate(int bpm)
        {
            var value = bpm <= 255 ? new byte[] { 0x00, (byte)bpm } : new byte[] { 0x01, (byte)bpm, (byte)(bpm >> 8) };
            foreach (var gatt in Gatts())
            {
                gatt.Notify(Guid(BluetoothGattService.HeartRateMeasurement), value);
            }
        }

        static BluetoothGatt[] Gatts()
        {
            lock (_lock)
            {
                return _gatts.ToArray();
            }
        }

        internal static void Track(BluetoothGatt gatt)
        {
            lock (_lock)
            {
                if (!_gatts.Contains(gatt))
                {
                    _gatts.Add(gatt);
                }
            }
        }

        internal static void Forget(BluetoothGatt gatt)
        {
            lock (_lock)
            {
                _gatts.Remove(gatt);
            }
        }

        // A 16-bit assigned number on the Bluetooth base UUID 0000xxxx-0000-1000-8000-00805f9b34fb.
        internal static UUID Uuid(int assignedNumber) => new UUID(Guid(assignedNumber));

        internal static Guid Guid(int assignedNumber) => new Guid(assignedNumber.ToString("x8") + "-0000-1000-8000-00805f9b34fb");
    }
}
