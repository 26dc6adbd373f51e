namespace GarveRex.Portable.Services.Interfaces
{
 /// <summary>
    /// Used for creating popups in the app which show on top of other views and can capture input if required.
    /// </summary>
    public enum CustomPopup
    {
        /// <summary>
        /// Members take implicit values from zero, so reordering them changes each member's integer
        /// value.
        /// </summary>
        UserDetails,
        PacerSetupSplits,
        SelectGearPopup
    }
}
