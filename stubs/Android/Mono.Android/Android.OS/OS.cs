// Stand-in for android.os: Bundle (a key/value map), Parcelable, Binder, Build, and Handler (posting to the stand-in's
// UI thread, StandIn.MainLoop).
using System;
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>
    /// Build.VERSION.SdkInt is fixed at API level 25 here, where Android reports the device's own
    /// level.
    /// </summary>
    public interface IParcelable : Runtime.IJavaObject
    {
    }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public ICollection<string> KeySet() => _values.Keys;

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        T Get<T>(string key, T defaultValue) => _values.TryGetValue(key, out var value) && value is T t ? t : defaultValue;

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => Get<string>(key, null);

        public void PutParcelable(string key, IParcelable value) => _values[key] = value;

        public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
    }

    public interface IBinder : Runtime.IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        NMr1 = 25
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.NMr1;
        }
    }

    public static class Environment
    {
    }
}
