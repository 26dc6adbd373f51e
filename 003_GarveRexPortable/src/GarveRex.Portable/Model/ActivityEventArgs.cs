/*
 * Event arguments that carry the ActivityType of the activity being reported.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class ActivityEventArgs : EventArgs
    {
        public ActivityType Type { get; set; }
    }
}
