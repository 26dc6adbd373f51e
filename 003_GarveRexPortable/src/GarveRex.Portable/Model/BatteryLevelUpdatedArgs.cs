/*
 * Event data for a battery level change; it carries no values.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class BatteryLevelUpdatedArgs : EventArgs
    {
    }
}
