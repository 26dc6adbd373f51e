namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Screen service interface is implemented on iOS and Android and provides the screen width to the viewmodel.
    /// </summary>
    public interface IScreenService
    {
        /// <summary>
        /// Both widths are double, so callers that need whole pixels must round them.
        /// </summary>
        double GetScreenWidth();
        double GetScreenWidthWithStandardMargins();
    }
}
