// Stand-in for the Battery plugin (Battery.Plugin): the phone's charge, StandIn.Device.BatteryPercent.
using Battery.Plugin.Abstractions;
using StandIn;

namespace Battery.Plugin.Abstractions
{
    /// <summary>
    /// Only the charge percent; the plugin's interface also reports status and a change event.
    /// </summary>
    public interface IBattery
    {
        int RemainingChargePercent { get; }
    }
}

namespace Battery.Plugin
{
    public static class CrossBattery
    {
        public static IBattery Current { get; } = new BatteryImplementation();

        class BatteryImplementation : IBattery
        {
            public int RemainingChargePercent => Device.BatteryPercent;
        }
    }
}
