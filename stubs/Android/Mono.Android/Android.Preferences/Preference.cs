// Stand-in for android.preference's preferences: each keeps its key, title and summary, and reads and writes its value
// in the default shared preferences (StandIn.Preferences); a tap does what Android's does (toggle, or open a dialog).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn.Droid;

namespace Android.Preferences
{
    /// <summary>
    /// Values are persisted and read back as Android does, but no change listener, ordering or
    /// enabled state is modelled.
    /// </summary>
    public class Preference : Java.Lang.Object
    {
        public Preference(Context context)
        {
            Context = context;
        }

        public Preference(Context context, IAttributeSet attrs) : this(context)
        {
            Key = attrs.GetAttributeValue(null, "key");
            Title = AppResources.Resolve(attrs.GetAttributeValue(null, "title"));
            Summary = AppResources.Resolve(attrs.GetAttributeValue(null, "summary"));
            DefaultValue = AppResources.Resolve(attrs.GetAttributeValue(null, "defaultValue"));
            Persistent = attrs.GetAttributeValue(null, "persistent") != "false";
        }

        public Preference(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs)
        {
        }

        public Context Context { get; }

        public string Key { get; set; }

        public string Title { get; set; }

        public virtual string Summary { get; set; }

        public bool Persistent { get; set; } = true;

        internal string DefaultValue { get; set; }

        internal PreferenceGroup Parent { get; set; }

        public ISharedPreferences SharedPreferences => Content.SharedPreferences.Default;

        protected bool ShouldPersist() => Persistent && Key != null;

        /// <summary>
        /// Always true here; Android asks the OnPreferenceChangeListener, which this stub gives no
        /// way to set.
        /// </summary>
        protected bool CallChangeListener(Java.Lang.Object newValue) => true;

        protected virtual void OnClick()
        {
        }

        protected virtual void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
        }

        // Like Android, a value equal to the stored one is not written again (so no change is heard).
        protected virtual bool PersistString(string value) => ShouldPersist() && (value == GetPersistedString(null) || SharedPreferences.Edit().PutString(Key, value).Commit());

        protected virtual string GetPersistedString(string defaultReturnValue) => ShouldPersist() ? SharedPreferences.GetString(Key, defaultReturnValue) : defaultReturnValue;

        protected bool PersistInt(int value) => ShouldPersist() && (value == GetPersistedInt(~value) || SharedPreferences.Edit().PutInt(Key, value).Commit());

        protected int GetPersistedInt(int defaultReturnValue) => ShouldPersist() ? SharedPreferences.GetInt(Key, defaultReturnValue) : defaultReturnValue;

        protected bool PersistBoolean(bool value) => ShouldPersist() && (value == GetPersistedBoolean(!value) || SharedPreferences.Edit().PutBoolean(Key, value).Commit());

        protected bool GetPersistedBoolean(bool defaultReturnValue) => ShouldPersist() ? SharedPreferences.GetBoolean(Key, defaultReturnValue) : defaultReturnValue;

        // Joined to its screen: like Android, it takes its persisted value, else its XML default.
        internal void Attach()
        {
            var persisted = ShouldPersist() && SharedPreferences.Contains(Key);
            if (persisted || DefaultValue != null)
            {
                OnSetInitialValue(persisted, persisted ? null : DefaultValue);
            }
        }

        // The device taps the preference on its screen.
        internal void PerformClick(PreferenceActivity activity)
        {
            OnClick();
            var screen = Parent;
            while (screen != null && !(screen is PreferenceScreen))
            {
                screen = screen.Parent;
            }
            activity?.OnPreferenceTreeClick((PreferenceScreen)screen, this);
        }

        internal virtual string Describe() => "\"" + Title + "\"" + (string.IsNullOrEmpty(Summary) ? "" : " - " + Summary);
    }

    public class PreferenceGroup : Preference
    {
        readonly List<Preference> _preferences = new List<Preference>();

        public PreferenceGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int PreferenceCount => _preferences.Count;

        public Preference GetPreference(int index) => _preferences[index];

        public bool AddPreference(Preference preference)
        {
            // Android returns early when the preference is already in the group; here it is added
            // again and attached a second time.
            _preferences.Add(preference);
            preference.Parent = this;
            preference.Attach();
            return true;
        }

        public Preference FindPreference(string key)
        {
            foreach (var preference in _preferences)
            {
                if (preference.Key == key)
                {
                    return preference;
                }
                var found = (preference as PreferenceGroup)?.FindPreference(key);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class PreferenceCategory : PreferenceGroup
    {
        public PreferenceCategory(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class PreferenceScreen : PreferenceGroup
    {
        public PreferenceScreen(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        // A nested screen opens as a dialog holding its list (android:id/list), as on Android.
        public Dialog Dialog { get; private set; }

        /// <summary>
        /// Android opens no dialog for a screen with no preferences; here the dialog opens whatever
        /// the count.
        /// </summary>
        protected override void OnClick()
        {
            Dialog = new Dialog(Context);
            Dialog.SetTitle(Title);
            var outer = new LinearLayout(Context);
            var inner = new LinearLayout(Context);
            outer.AddView(inner);
            inner.AddView(new PreferenceListView(Context, this));
            Dialog.SetContentView(outer);
            Dialog.Show();
        }
    }

    public class TwoStatePreference : Preference
    {
        bool _checked;

        public TwoStatePreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                PersistBoolean(value);
            }
        }

        protected override void OnClick()
        {
            if (CallChangeListener(!Checked))
            {
                Checked = !Checked;
            }
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            Checked = restorePersistedValue ? GetPersistedBoolean(_checked) : defaultValue?.ToString() == "true";
        }

        internal override string Describe() => base.Describe() + (Checked ? " checked" : " unchecked");
    }

    public class CheckBoxPreference : TwoStatePreference
    {
        public CheckBoxPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
