// Stand-in for android.preference.PreferenceActivity: shows its PreferenceScreen, built from the preference XML of the
// app's resources, as a list (android:id/list) inside LinearLayouts, as Android's own layout nests it.
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using StandIn.Droid;

namespace Android.Preferences
{
    public class PreferenceActivity : ListActivity
    {
        PreferenceListView _list;

        public PreferenceScreen PreferenceScreen { get; private set; }

        /// <summary>
        /// Builds its list layout in code, unlike Android, which inflates its own layout resource;
        /// the screen starts empty, with no attributes.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var root = new LinearLayout(this);
            var frame = new LinearLayout(this);
            var listFrame = new FrameLayout(this);
            root.AddView(frame);
            frame.AddView(listFrame);
            PreferenceScreen = new PreferenceScreen(this, new XmlAttributeSet(new System.Collections.Generic.Dictionary<string, string>()));
            _list = new PreferenceListView(this, PreferenceScreen);
            listFrame.AddView(_list);
            SetContentViewInternal(root);
        }

        public void AddPreferencesFromResource(int preferencesResId)
        {
            foreach (var element in AppResources.Xml(preferencesResId).Elements())
            {
                PreferenceScreen.AddPreference(Create(element));
            }
        }

        Preference Create(XElement element)
        {
            var type = ViewTypes.Find(element.Name.LocalName) ?? throw new InflateException("Error inflating preference " + element.Name.LocalName);
            var preference = (Preference)System.Activator.CreateInstance(type, this, new XmlAttributeSet(Inflation.Attributes(element)));
            if (preference is PreferenceGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddPreference(Create(child));
                }
            }
            return preference;
        }

        public Preference FindPreference(string key) => PreferenceScreen.FindPreference(key);

        public virtual bool OnPreferenceTreeClick(PreferenceScreen preferenceScreen, Preference preference) => false;
    }
}
