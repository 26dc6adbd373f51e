// Stand-in for android.location: every fix the device sends (StandIn.Droid.Sensors.Gps) goes to the listeners.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using StandIn.Droid;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        double? _altitude;
        float? _accuracy;
        float? _speed;
        float? _bearing;

        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude
        {
            get => _altitude ?? 0;
            set => _altitude = value;
        }

        public float Accuracy
        {
            get => _accuracy ?? 0;
            set => _accuracy = value;
        }

        public float Speed
        {
            get => _speed ?? 0;
            set => _speed = value;
        }

        public float Bearing
        {
            get => _bearing ?? 0;
            set => _bearing = value;
        }

        // Milliseconds since 1970 (UTC).
        public long Time { get; set; }
    }

    public enum Availability
    {
        OutOfService = 0,
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        /// <summary>
        /// Both providers are always reported enabled; on Android this follows the device's
        /// location settings.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == NetworkProvider;

        /// <summary>
        /// The provider, minimum time and minimum distance are ignored, so the listener hears every
        /// fix; Android filters by provider and throttles updates.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            Sensors.AddLocationListener(listener);
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            Sensors.RemoveLocationListener(listener);
        }
    }
}
