/*
 * Describes a heart rate monitor's state in one event: whether it is connected, connecting or
 * searching, plus the device's name, id and battery level.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class HeartRateMonitorConnectionChangedArgs : EventArgs
    {
        public bool IsConnected { get; set; }
        public bool IsConnecting { get; set; }
        public bool IsSearching { get; set; }
        public string DeviceName { get; set; }
        public string DeviceId { get; set; }
        // in percent, null while unknown
        public double? BatteryLevel { get; set; }
    }
}
