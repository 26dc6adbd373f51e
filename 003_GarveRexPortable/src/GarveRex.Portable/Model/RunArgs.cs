/*
 * Event arguments that carry a single Run to event handlers.
 */
using System;

namespace GarveRex.Portable.Model
{
    public class RunArgs : EventArgs
    {
        public Run Run { get; set; }
    }
}
