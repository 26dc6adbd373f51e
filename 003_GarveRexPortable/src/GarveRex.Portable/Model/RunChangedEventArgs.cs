/*
 * Identifies a changed run by id and carries its new track name.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class RunChangedEventArgs : EventArgs
    {
        public string RunId { get; set; }
        public string NewTrackName { get; set; }
    }
}
