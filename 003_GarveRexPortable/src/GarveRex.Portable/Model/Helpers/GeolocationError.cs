using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using GarveRex.Portable.Services.Interfaces;
using MvvmCross.Platform.Platform;

namespace GarveRex.Portable.Model.Helpers
{
    /// <summary>
    /// Error types for Geolocator
    /// </summary>
    public enum GeolocationError
    {
        /// <summary>
        /// Couldn't fix position
        /// </summary>
        PositionUnavailable,

        /// <summary>
        /// Geolocation services are disabled
        /// </summary>
        Unauthorized
    }

}
