namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    /// Enum type to represent the quality of a GPS lock prior to running on how accurate any recording maybe.
    /// </summary>
    public enum GPS_QUALITY
    {
        /// <summary>
        /// Members rise from NONE to GOOD, so a higher integer value means better quality.
        /// </summary>
        NONE,
        BAD,
        FAIR,
        GOOD
    }
}
