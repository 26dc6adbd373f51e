namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    /// Type of announcement to give to inform the user of their progress for a run.
    /// </summary>
    public enum Progress
    {
        /// <summary>
        /// Analyzed a quarter of the way through a run.
        /// </summary>
        ONE_QUARTER,

        /// <summary>
        /// Analyzed halfway through a run.
        /// </summary>
        HALFWAY,

        /// <summary>
        /// Analyzed three quarters of the way through a run.
        /// </summary>
        THREE_QUARTER,

        /// <summary>
        /// Announced the next split to come.
        /// </summary>
        NEXT_SPLIT_ANNOUNCED
    }
}
