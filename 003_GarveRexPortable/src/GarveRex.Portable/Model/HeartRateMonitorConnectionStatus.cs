/*
 * Monitor connection states; the default value zero means SEARCHING.
 */
namespace GarveRex.Portable.Model
{
	public enum HeartRateMonitorConnectionStatus
	{
		SEARCHING = 0,
		DISCONNECTED = 1,
		CONNECTING = 2,
		CONNECTED = 3,
	}
}
