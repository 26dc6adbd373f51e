using GarveRex.Portable.Model;

namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    /// One segment of the coloured interval bar: its intensity, width and offset on screen.
    /// </summary>
    public class IntervalViewModel
    {
        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
        public bool IsActive { get; set; }
        public IntervalIntesity Intensity { get; set; }
        /// <summary>
        /// Width and LeftXOffset share the same screen units; the offset places the segment's left
        /// edge.
        /// </summary>
        public double Width { get; set; }
        public double LeftXOffset { get; set; }
    }
}
