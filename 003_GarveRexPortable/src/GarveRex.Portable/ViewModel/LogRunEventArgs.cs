/*
 * Event arguments holding a settable, free-form Description string.
 */
using System;

namespace GarveRex.Portable.ViewModel
{
    public class LogRunEventArgs : EventArgs
    {
        public string Description { get; set; }
    }
}
