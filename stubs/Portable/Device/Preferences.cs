// Stand-in for the phone's shared preferences file: the one store that both the Settings plugin (CrossSettings)
// and Android's SharedPreferences/PreferenceActivity read and write, kept as JSON in the app's data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn
{
    public static class Preferences
    {
        static readonly object _lock = new object();
        static string _loadedFrom;
        static JObject _values;

        public static event Action<string> Changed;

        static string FilePath => Path.Combine(Device.DataFolder, "shared_prefs.json");

        static JObject Values
        {
            get
            {
                if (_values == null || _loadedFrom != FilePath)
                {
                    _loadedFrom = FilePath;
                    _values = File.Exists(_loadedFrom) ? JObject.Parse(File.ReadAllText(_loadedFrom)) : new JObject();
                }
                return _values;
            }
        }

        public static bool Contains(string key)
        {
            lock (_lock)
            {
                return Values[key] != null;
            }
        }

        public static IDictionary<string, object> All
        {
            get
            {
                lock (_lock)
                {
                    var all = new Dictionary<string, object>();
                    foreach (var p in Values.Properties())
                    {
                        all[p.Name] = ((JValue)p.Value).Value;
                    }
                    return all;
                }
            }
        }

        // The stored value converted to T; a value stored as text ("1", "72.5", "true") converts too, as the
        // preference screens store text.
        public static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                var token = Values[key];
                if (token == null || token.Type == JTokenType.Null)
                {
                    return defaultValue;
                }
                try
                {
                    var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                    if (token.Type == JTokenType.String && type != typeof(string))
                    {
                        var text = (string)token;
                        if (type == typeof(DateTime))
                        {
                            return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                        }
                        if (type == typeof(Guid))
                        {
                            return (T)(object)Guid.Parse(text);
                        }
                        return (T)System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                    }
                    return token.ToObject<T>();
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
        }

        public static void Set(string key, object value)
        {
            lock (_lock)
            {
                // Changed fires even when the value is unchanged, whereas Android's
                // SharedPreferences notifies its listeners only for a value that actually changed.
                Values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save();
            }
            Changed?.Invoke(key);
        }

        public static void Remove(string key)
        {
            lock (_lock)
            {
                Values.Remove(key);
                Save();
            }
            Changed?.Invoke(key);
        }

        static void Save()
        {
            File.WriteAllText(FilePath, Values.ToString(Formatting.Indented));
        }
    }
}
