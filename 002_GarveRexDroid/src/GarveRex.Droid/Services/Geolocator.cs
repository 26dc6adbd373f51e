/*
 * Provides positions from Android's LocationManager, using the GPS provider alone.
 * OnLocationChanged stores each fix, then raises a private NextPosition event, which pending
 * GetPositionAsync calls wait on, and then the public PositionChanged. StartListening and
 * StopListening set IsListening. That flag decides whether GetPositionAsync can answer from the
 * stored fix and whether it must stop the updates it started itself. A disabled provider and an
 * out-of-service status are raised as PositionError. Every GetPositionAsync overload passes on to
 * the three-argument version.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Droid.Services
{
    public class Geolocator : Java.Lang.Object, IGeolocator, ILocationListener
    {
        /// <summary>
        /// Null until the first fix arrives, and kept after StopListening.
        /// </summary>
        private Position _lastPosition;
        /// <summary>
        /// Serves only the pending GetPositionAsync calls; each call adds its own handler and
        /// removes it again.
        /// </summary>
        private event EventHandler<PositionEventArgs> NextPosition;

        /// <summary>
        /// Fetched from the application context on each access rather than cached.
        /// </summary>
        private LocationManager Manager
        {
            get { return (LocationManager)Application.Context.GetSystemService(Context.LocationService); }
        }

        public double DesiredAccuracy { get; set; } = 50;

        public bool IsListening { get; private set; }

        public bool SupportsHeading
        {
            get { return false; }
        }

        public bool IsGeolocationAvailable
        {
            get { return Manager != null; }
        }

        public bool IsGeolocationEnabled
        {
            // Reports only the GPS provider, because that is the only provider this class requests
            // updates from.
            get { return Manager.IsProviderEnabled(LocationManager.GpsProvider); }
        }

        public event EventHandler<PositionErrorEventArgs> PositionError;

        public event EventHandler<PositionEventArgs> PositionChanged;

        public Task<Position> GetPositionAsync(int timeout)
        {
            return GetPositionAsync(timeout, CancellationToken.None, false);
        }

        public Task<Position> GetPositionAsync(int timeout, bool includeHeading)
        {
            return GetPositionAsync(timeout, CancellationToken.None, includeHeading);
        }

        public Task<Position> GetPositionAsync(CancellationToken cancelToken)
        {
            // Timeout.Infinite (-1) makes the CancellationTokenSource below never time out, so
            // only the caller's token can end the wait.
            return GetPositionAsync(Timeout.Infinite, cancelToken, false);
        }

        public Task<Position> GetPositionAsync(CancellationToken cancelToken, bool includeHeading)
        {
            return GetPositionAsync(Timeout.Infinite, cancelToken, includeHeading);
        }

        public Task<Position> GetPositionAsync(int timeout, CancellationToken cancelToken)
        {
            return GetPositionAsync(timeout, cancelToken, false);
        }

        // While listening the last fix answers at once; else the next fix does, cancelled after the timeout.
        public async Task<Position> GetPositionAsync(int timeout, CancellationToken cancelToken, bool includeHeading)
        {
            // Answers at once with a new Position built from the stored fix rather than handing
            // out the stored object.
            if (IsListening && _lastPosition != null)
                return new Position(_lastPosition);

            var next = new TaskCompletionSource<Position>();
            // TrySetResult ignores any fix that arrives after the task has already completed or
            // been cancelled.
            EventHandler<PositionEventArgs> handler = (s, e) => next.TrySetResult(e.Position);
            NextPosition += handler;
            // With no listener running, this starts one with zero minimum time and distance so
            // that the next fix comes as soon as possible.
            if (!IsListening)
                RequestUpdates(0, 0);

            try
            {
                // The timeout is in milliseconds. The linked source cancels when either the
                // caller's token or the timeout fires, and the registration then cancels the task,
                // so the await throws TaskCanceledException.
                using (var timeoutSource = new CancellationTokenSource(timeout))
                using (var cancelled = CancellationTokenSource.CreateLinkedTokenSource(cancelToken, timeoutSource.Token))
                using (cancelled.Token.Register(() => next.TrySetCanceled()))
                {
                    return await next.Task;
                }
            }
            finally
            {
                // Runs on success, timeout and cancellation alike. Updates are stopped only if
                // StartListening has not been called in the meantime.
                NextPosition -= handler;
                if (!IsListening)
                    Manager.RemoveUpdates(this);
            }
        }

        public void StartListening(uint minTime, double minDistance)
        {
            StartListening(minTime, minDistance, false);
        }

        public void StartListening(uint minTime, double minDistance, bool includeHeading)
        {
            // RequestUpdates first removes any earlier registration, so repeated calls replace the
            // old interval rather than adding a second one.
            RequestUpdates(minTime, minDistance);
            IsListening = true;
        }

        public void StopListening()
        {
            Manager.RemoveUpdates(this);
            IsListening = false;
        }

        private void RequestUpdates(uint minTime, double minDistance)
        {
            Manager.RemoveUpdates(this);
            Manager.RequestLocationUpdates(LocationManager.GpsProvider, minTime, (float)minDistance, this);
        }

        public void OnLocationChanged(Location location)
        {
            // Only latitude, longitude, accuracy and speed are copied from the Android location.
            _lastPosition = new Position(location.Latitude, location.Longitude)
            {
                Accuracy = location.Accuracy,
                Speed = location.Speed
            };

            // Waiting GetPositionAsync calls are completed before the public subscribers hear of
            // the fix.
            NextPosition?.Invoke(this, new PositionEventArgs(_lastPosition));
            PositionChanged?.Invoke(this, new PositionEventArgs(_lastPosition));
        }

        public void OnProviderDisabled(string provider)
        {
            // A disabled GPS provider is reported as Unauthorized.
            PositionError?.Invoke(this, new PositionErrorEventArgs(GeolocationError.Unauthorized));
        }

        public void OnProviderEnabled(string provider)
        {
        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {
            // Only OutOfService raises an error; a temporarily unavailable status is ignored.
            if (status == Availability.OutOfService)
                PositionError?.Invoke(this, new PositionErrorEventArgs(GeolocationError.PositionUnavailable));
        }
    }
}
