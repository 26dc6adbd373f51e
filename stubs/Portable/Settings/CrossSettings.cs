// Stand-in for the Settings plugin (Refractored.Xam.Settings): the app's settings in the phone's shared preferences.
using System.Globalization;
using Refractored.Xam.Settings.Abstractions;
using StandIn;

namespace Refractored.Xam.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default(T));
        bool AddOrUpdateValue(string key, object value);
    }
}

namespace Refractored.Xam.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();

        class SettingsImplementation : ISettings
        {
            public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
            {
                return Preferences.Get(key, defaultValue);
            }

            // True when the stored value changed.
            public bool AddOrUpdateValue(string key, object value)
            {
                object old;
                var changed = !Preferences.All.TryGetValue(key, out old)
                    || System.Convert.ToString(old, CultureInfo.InvariantCulture) != System.Convert.ToString(value, CultureInfo.InvariantCulture);
                Preferences.Set(key, value);
                return changed;
            }
        }
    }
}
