/*
 * Carries one flag, ActuallyCompleted, to handlers of an interval training's completion.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class IntervalTrainingCompletedEventArgs : EventArgs
    {
        public bool ActuallyCompleted { get; set; }
    }
}
