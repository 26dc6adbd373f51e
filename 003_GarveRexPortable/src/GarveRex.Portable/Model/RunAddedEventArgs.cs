/*
 * Hands handlers a newly added run together with its distance records and track record.
 */
using System;
using System.Collections.Generic;

namespace GarveRex.Portable.Model
{
    public class RunAddedEventArgs : EventArgs
    {
        public Run Run { get; set; }
        public List<Record> Records { get; set; }
        public TrackRecord Trackrecord { get; set; } 
    }
}
