namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Rating service interface is implemented on iOS and Android and rates the app in the appstore / google play.
    /// </summary>
    public interface IRatingService
    {
        void RateApp();
        /// <summary>
        /// Returns void, so callers get no result on whether a reminder was shown.
        /// </summary>
        void CheckRateReminder();
    }
}
