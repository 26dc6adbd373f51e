/*
 * Carries one Position, set when constructed and fixed after, to event handlers.
 */
using System;

namespace GarveRex.Portable.Model.Helpers
{
    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; private set; }
    }
}
