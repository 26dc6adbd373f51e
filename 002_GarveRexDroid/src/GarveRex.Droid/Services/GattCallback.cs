/*
 * Receives Android GATT callbacks for the heart rate monitor and forwards them to the HRMService
 * resolved from MvvmCross. On connect it raises the service's connected event and, unless gear is
 * being registered, starts service discovery. Discovery looks for the heart rate measurement
 * characteristic and turns on its notifications. Each notification is parsed into a
 * HeartRateMeasurement that is stored on the service before its update event is raised. On
 * disconnect it raises the disconnected event and asks the service to reconnect.
 */
using System;
using System.Linq;
using Android.Bluetooth;
using Android.OS;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Services
{
    public class GattCallback : BluetoothGattCallback
    {
        /// <summary>
        /// Resolved through IHRMService and cast with "as", so this is null if the registered
        /// implementation is not HRMService.
        /// </summary>
        HRMService _hrmService;
        public GattCallback(){
            _hrmService = Mvx.Resolve<IHRMService>() as HRMService;
        }

        public override void OnConnectionStateChange (BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            if (newState == ProfileState.Connected) {
                _hrmService.FireConnectedEventHandler ();

                // While registering gear, discovery is skipped, so notifications are never enabled
                // and the connection only confirms the chosen device.
                if (!_hrmService.GearForRegistering) 
                    gatt.DiscoverServices ();
            } else if (newState == ProfileState.Disconnected) {
                _hrmService.FireDisconnectedEvent ();
                // This reconnects only if _shouldReconnect is still set; HRMService.Disconnect
                // clears it, so an intended disconnect stays disconnected.
                _hrmService.TryReconnectToHRM ();
            }
        }

        public override void OnServicesDiscovered (BluetoothGatt gatt, GattStatus status)
        {
            if (status == GattStatus.Success) {
                foreach (BluetoothGattService service in gatt.Services) {
                    // GetAssignedNumber reduces each full 128-bit UUID to its 16-bit assigned
                    // number so it can be compared with the service's integer constants.
                    if (_hrmService.GetAssignedNumber (service.Uuid) == HRMService.HeartRateServiceUUID) {
                        foreach (BluetoothGattCharacteristic characteristic in service.Characteristics) {
                            if (_hrmService.GetAssignedNumber (characteristic.Uuid) == HRMService.HeartRateMeasurementCharacteristicUUID) {
                                foreach (var descriptor in characteristic.Descriptors) {
                                    if (_hrmService.GetAssignedNumber (descriptor.Uuid) == HRMService.DescriptorUUID) {
                                        // Writing the enable value to the configuration descriptor
                                        // tells the monitor to send notifications, and
                                        // SetCharacteristicNotification lets them reach
                                        // OnCharacteristicChanged.
                                        descriptor.SetValue (BluetoothGattDescriptor.EnableNotificationValue.ToArray ());
                                        gatt.WriteDescriptor (descriptor);
                                        gatt.SetCharacteristicNotification (characteristic, true);
                                    }
                                }
                            }
                        }
                    }
                }
            } else {
                global::Android.Util.Log.Debug ("ServiceDiscovery", "Service discovery failed.");
            }
        }

        public override void OnCharacteristicRead (BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
        }

        public override void OnCharacteristicChanged (BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            if (_hrmService.GetAssignedNumber(characteristic.Uuid) == HRMService.HeartRateMeasurementCharacteristicUUID)
            {
                UpdateHeartRate(characteristic.GetValue());
            }
        }
            
        void UpdateHeartRate(byte[] data)
        {            
            // The timestamp is local time taken on arrival, before the payload is checked.
            var now = DateTime.Now;

            // Heart Rate Data Format
            // Byte 0: flags
            // byte 1: HR value 8-bit / else first byte of 16-bit HR value
            // byte 2: second byte of 16-bit HR value

            ushort value = 0;                

            // Without a second byte there is no heart rate value, so the packet is dropped and
            // CurrentHeartRate keeps its previous value.
            if (data == null || data.Length < 2)
                return;

            // Flag bit 0 clear means an 8-bit value, e.g. {0x00, 72} gives 72.
            if ((data[0] & 0x01) == 0)
            {
                value = data[1];                
            }
            else
            {                    
                if (data.Length < 3)
                    return;

                value = data[1];                
                // Flag bit 0 set means a little-endian 16-bit value, e.g. {0x01, 0x2C, 0x01} gives
                // 0x012C = 300.
                value = (ushort)(value | data[2] << 8);                
            }                               
            
            _hrmService.CurrentHeartRate = new HeartRateMeasurement { Timestamp = now, HeartRateValue = value };
            _hrmService.OnHeartRateUpdated();                
        }
    }
}
