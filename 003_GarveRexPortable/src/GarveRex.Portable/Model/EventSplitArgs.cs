/*
 * Event data carrying one split, set in the constructor and read-only afterwards.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class EventSplitArgs : EventArgs
    {
        public EventSplitArgs(ISplit split)
        {
            Split = split;
        }

        public ISplit Split { get; private set; }
    }
}
