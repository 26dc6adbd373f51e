// Stand-in for android.content.SharedPreferences: a view of the device's one preferences store (StandIn.Preferences);
// registered listeners hear every change made through an editor or a preference screen.
using System.Collections.Generic;

namespace Android.Content
{
    public interface ISharedPreferences : Runtime.IJavaObject
    {
        bool Contains(string key);

        string GetString(string key, string defValue);

        int GetInt(string key, int defValue);

        long GetLong(string key, long defValue);

        float GetFloat(string key, float defValue);

        bool GetBoolean(string key, bool defValue);

        ISharedPreferencesEditor Edit();

        void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);

        void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
    }

    public interface ISharedPreferencesEditor : Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutLong(string key, long value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor Remove(string key);

        bool Commit();

        void Apply();
    }

    public interface ISharedPreferencesOnSharedPreferenceChangeListener : Runtime.IJavaObject
    {
        void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
    }

    public class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        internal static readonly SharedPreferences Default = new SharedPreferences();

        /// <summary>
        /// Listeners are held by strong references here, whereas Android keeps them only weakly, so
        /// on Android an unreferenced listener can stop hearing changes.
        /// </summary>
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        SharedPreferences()
        {
            StandIn.Preferences.Changed += key =>
            {
                foreach (var listener in _listeners.ToArray())
                {
                    StandIn.MainLoop.Run(() => listener.OnSharedPreferenceChanged(this, key));
                }
            };
        }

        public bool Contains(string key) => StandIn.Preferences.Contains(key);

        public string GetString(string key, string defValue) => StandIn.Preferences.Get(key, defValue);

        public int GetInt(string key, int defValue) => StandIn.Preferences.Get(key, defValue);

        public long GetLong(string key, long defValue) => StandIn.Preferences.Get(key, defValue);

        public float GetFloat(string key, float defValue) => StandIn.Preferences.Get(key, defValue);

        public bool GetBoolean(string key, bool defValue) => StandIn.Preferences.Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor();

        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            _listeners.Remove(listener);
        }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            readonly HashSet<string> _removals = new HashSet<string>();

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);

            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                _removals.Add(key);
                return this;
            }

            public bool Commit()
            {
                // All removals run before all puts, so a key both removed and put ends with the
                // put value whatever the call order; on Android the later call wins. Android's
                // Commit can also return false when writing fails.
                foreach (var key in _removals)
                {
                    StandIn.Preferences.Remove(key);
                }
                foreach (var change in _changes)
                {
                    StandIn.Preferences.Set(change.Key, change.Value);
                }
                _removals.Clear();
                _changes.Clear();
                return true;
            }

            public void Apply()
            {
                Commit();
            }
        }
    }
}
