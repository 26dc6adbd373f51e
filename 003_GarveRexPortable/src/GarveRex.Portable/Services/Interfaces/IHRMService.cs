using System;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Heart rate monitor interface service which is implemented differently on iOS and Android, when searching for bluetooth low energy devices we check if the device has an HR profile.
    /// We then connect to the heart rate monitor and begin collecting data publishing it to the garverex app for capture when running.
    /// </summary>
    public interface IHRMService
    {
		bool IsBluetoothEnabled { get; }
        string Name { get; }
		/// <summary>
		/// The current heart rate and the connected flag both have public setters, so code outside
		/// the implementation can change them.
		/// </summary>
		HeartRateMeasurement CurrentHeartRate { get; set; }
        event EventHandler<HeartRateDataUpdatedArgs> HeartRateUpdated;
        event EventHandler<HeartRateMonitorConnectionChangedArgs> HeartRateMonitorConnected;
        event EventHandler<HeartRateMonitorConnectionChangedArgs> HeartRateMonitorDisconnected;
	    event EventHandler HeartRateMonitorConnecting;
        event EventHandler HeartRateMonitorSearching;
        event EventHandler<HeartRateMonitorConnectionChangedArgs> HRMConnectionChangedEvent;
		bool IsHeartRateMonitorConnected { get; set; }
		/// <summary>
		/// The timeout is in seconds; gearRegistering defaults to false, so callers that omit it
		/// scan without gear registration.
		/// </summary>
		void StartScanning(int timeoutSeconds, bool gearRegistering = false);
		void Disconnect();
		void PromptToEnableBluetooth();
    }
}
