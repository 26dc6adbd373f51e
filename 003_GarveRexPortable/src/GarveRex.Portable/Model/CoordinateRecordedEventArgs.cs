/*
 * Event arguments that carry one Position and one Coordinate, both settable.
 */
using System;

using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Model
{
    public class CoordinateRecordedEventArgs : EventArgs
    {
        public Position Position { get; set; }
        public Coordinate Coordinate { get; set; }
    }
}
