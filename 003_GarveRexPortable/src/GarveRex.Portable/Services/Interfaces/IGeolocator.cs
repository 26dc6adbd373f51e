/*
 * Defines a location source with one-shot and continuous modes. The GetPositionAsync overloads
 * combine an int timeout, a cancellation token and a heading flag. StartListening and
 * StopListening control continuous updates, which arrive through the PositionChanged and
 * PositionError events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Cross geolocator interface with cancallable event positional processor.
    /// </summary>
    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }

        bool IsListening { get; }

        bool SupportsHeading { get; }

        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        event EventHandler<PositionErrorEventArgs> PositionError;

        event EventHandler<PositionEventArgs> PositionChanged;

        Task<Position> GetPositionAsync(int timeout);

        Task<Position> GetPositionAsync(int timeout, bool includeHeading);

        Task<Position> GetPositionAsync(CancellationToken cancelToken);

        Task<Position> GetPositionAsync(CancellationToken cancelToken, bool includeHeading);

        Task<Position> GetPositionAsync(int timeout, CancellationToken cancelToken);

        Task<Position> GetPositionAsync(int timeout, CancellationToken cancelToken, bool includeHeading);

        /// <summary>
        /// minTime is unsigned, so a negative interval cannot be passed. The overload below adds
        /// the heading flag.
        /// </summary>
        void StartListening(uint minTime, double minDistance);

        void StartListening(uint minTime, double minDistance, bool includeHeading);

        void StopListening();
    }
}
