/*
 * Carries one GeolocationError, set when constructed and fixed after, to event handlers.
 */
using System;

namespace GarveRex.Portable.Model.Helpers
{
    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            Error = error;
        }

        public GeolocationError Error { get; private set; }
    }
}
