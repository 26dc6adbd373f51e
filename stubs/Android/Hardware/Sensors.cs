// Stand-in for the phone's GPS receiver and step counter, driven by the device; listeners hear on the UI thread.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Hardware;
using Android.Locations;

namespace StandIn.Droid
{
    public static class Sensors
    {
        static readonly List<ILocationListener> LocationListeners = new List<ILocationListener>();
        static readonly List<ISensorEventListener> StepListeners = new List<ISensorEventListener>();
        static long _steps;

        internal static Location LastLocation { get; private set; }

#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void RegisterServices()
        {
            SystemServices.Register(Context.LocationService, context => new LocationManager());
            SystemServices.Register(Context.SensorService, context => new SensorManager());
        }

        // One GPS fix at the present time.
        public static void Gps(double latitude, double longitude, double? altitude = null, float? accuracy = null, float? speed = null, float? bearing = null)
        {
            var location = new Location(LocationManager.GpsProvider)
            {
                Latitude = latitude,
                Longitude = longitude,
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            };
            if (altitude.HasValue)
            {
                location.Altitude = altitude.Value;
            }
            if (accuracy.HasValue)
            {
                location.Accuracy = accuracy.Value;
            }
            if (speed.HasValue)
            {
                location.Speed = speed.Value;
            }
            if (bearing.HasValue)
            {
                location.Bearing = bearing.Value;
            }
            LastLocation = location;
            foreach (var listener in Copy(LocationListeners))
            {
                MainLoop.Post(() => listener.OnLocationChanged(location));
            }
        }

        // The phone takes n more steps; the step counter reports its total since the device started.
        public static void Steps(int n)
        {
            // The total starts from zero on each run, whereas Android's step counter counts from
            // the last reboot.
            var total = _steps += n;
            var e = new SensorEvent(Sensor.StepCounter, total, Environment.TickCount64 * 1_000_000);
            foreach (var listener in Copy(StepListeners))
            {
                MainLoop.Post(() => listener.OnSensorChanged(e));
            }
        }

        internal static void AddLocationListener(ILocationListener listener) => Add(LocationListeners, listener);

        internal static void RemoveLocationListener(ILocationListener listener) => Remove(LocationListeners, listener);

        internal static void AddStepListener(ISensorEventListener listener) => Add(StepListeners, listener);

        internal static void RemoveStepListener(ISensorEventListener listener) => Remove(StepListeners, listener);

        static void Add<T>(List<T> listeners, T listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        static void Remove<T>(List<T> listeners, T listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        static T[] Copy<T>(List<T> listeners)
        {
            lock (listeners)
            {
                return listeners.ToArray();
            }
        }
    }
}
