/*
 * Pairs a Position with a text label; it has no other behaviour.
 */
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Model
{
    public class RunPushpin
    {
        public Position Coordinate { get; set; }
        public string Label { get; set; }
    }
}
