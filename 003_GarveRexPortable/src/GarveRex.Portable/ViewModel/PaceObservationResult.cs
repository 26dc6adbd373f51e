namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    /// PaceObservationResult different forms of observations of the pace related to target pace
    /// </summary>
    public class PaceObservationResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PaceObservationResult"/> class.
        /// </summary>
        public PaceObservationResult()
        {
        }


        /// <summary>
        /// Gets or sets a value indicating whether TooSlow
        /// </summary>
        public bool TooSlow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether WayTooSlow
        /// </summary>
        public bool WayTooSlow { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether TooFast
        /// </summary>
        public bool TooFast { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether WayTooFast
        /// </summary>
        public bool WayTooFast { get; set; }
    }
}
