/*
 * Event payload carrying a step count to subscribers.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class StepCounterEventArgs : EventArgs
    {
        public int StepCount  { get; set; }
    }
}
