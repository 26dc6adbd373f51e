/*
 * Runs the main settings screen as a preference activity with a custom toolbar, and keeps each
 * preference's summary text in step with the stored settings. OnPostCreate builds the toolbar,
 * resolves the analytics logger and loads the XML. InitSummary then walks the tree so every leaf
 * gets a summary. While the activity is resumed, it listens for shared-preference changes. Each
 * change refreshes the affected summaries from Globals.Settings and logs an analytics event for
 * profile and heart-rate keys. Nested screens get their own toolbar, whose button closes the
 * screen's dialog.
 */
using System;
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarveRex.Droid.Views.Utilities;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Content;
using GarveRex.Droid.Utilities;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Droid.Views
{
	[Activity(
	Label = "settings",
	Theme = "@style/MainTheme.Settings",
	ScreenOrientation = ScreenOrientation.Portrait,
	ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | 
	Android.Content.PM.ConfigChanges.ScreenSize)]
	public class SettingsView : AppCompatPreferenceActivity, View.IOnClickListener, ISharedPreferencesOnSharedPreferenceChangeListener
	{
		private IAnalyticsLogger _analyticsLogger;
		Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        protected override void OnPostCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // The list's third ancestor must be a LinearLayout, or this cast throws. The toolbar
            // is inflated without attaching and is inserted at index 0 below, so it sits above the
            // list.
            LinearLayout root = (LinearLayout)FindViewById(Android.Resource.Id.List).Parent.Parent.Parent;
            Toolbar = (Android.Support.V7.Widget.Toolbar)LayoutInflater.From(this).Inflate(Resource.Layout.settings_toolbar, root, false);
			// change the title font to bauhaus
			TextView title = Toolbar.FindViewById<TextView>(Resource.Id.toolbar_title);
			Typeface myFont = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
			title.SetTypeface(myFont, TypefaceStyle.Normal);
			title.Text = Title;
			SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.row_checked);
            SupportActionBar.SetHomeButtonEnabled(false);
            root.AddView(Toolbar, 0);
			// The logger is resolved here, and OnPostCreate runs before OnResume registers the
			// change listener, so LogAnalyticsEvent has a logger by the time any change arrives.
			_analyticsLogger = MvvmCross.Platform.Mvx.Resolve<IAnalyticsLogger>();
            SetupSimplePreferencesScreen();
        }

        private void SetupSimplePreferencesScreen()
        {
			AddPreferencesFromResource(Resource.Xml.settings);
			// Summaries are filled once after loading, because the change listener only reports
			// keys that change later.
			InitSummary(PreferenceScreen);
        }

        public override bool OnPreferenceTreeClick(PreferenceScreen preferenceScreen, Preference preference)
        {
            base.OnPreferenceTreeClick(preferenceScreen, preference);
            if (preference != null)
			{
				if (preference is PreferenceScreen)
				{
					SetupNestedPreferenceScreen((PreferenceScreen)preference);
					var dialog = ((PreferenceScreen)preference).Dialog;
				}
			}

            // Always returns false; the base result is ignored.
            return false;
        }

        private void SetupNestedPreferenceScreen(PreferenceScreen screen)
        {
            var dialog = screen.Dialog;
            var androidMajorVersion = (int)Build.VERSION.SdkInt;
			// On API levels above 23 the list's grandparent is taken as the root, otherwise its
			// parent. Either way it must be a LinearLayout for the cast to succeed, and the bar is
			// added at index 0 of it.
			LinearLayout root = androidMajorVersion > 23 ? 
				(LinearLayout)dialog.FindViewById(Android.Resource.Id.List).Parent.Parent : 
                (LinearLayout)dialog.FindViewById(Android.Resource.Id.List).Parent;
			Android.Support.V7.Widget.Toolbar bar = (Android.Support.V7.Widget.Toolbar)LayoutInflater.From(this).Inflate(Resource.Layout.settings_toolbar, root, false);
			TextView title = bar.FindViewById<TextView>(Resource.Id.toolbar_title);
			Typeface myFont = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
			title.SetTypeface(myFont, TypefaceStyle.Normal);
			title.Text = Title;
			bar.SetNavigationIcon(Resource.Drawable.row_checked);
            bar.SetNavigationOnClickListener(this);
            // Tagging the bar with its dialog lets OnClick dismiss that dialog instead of
            // finishing the activity.
            bar.Tag = dialog;
            root.AddView(bar, 0);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The home-as-up arrow finishes the activity, and the base handler still runs
                // afterwards.
                case Android.Resource.Id.Home:
                    this.Finish();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void OnClick(View v)
        {
            // Only a click from a toolbar tagged with a Dialog closes that dialog. Every other
            // click finishes the activity.
            if (v is AppCompatImageButton)
            {
                var parent = v.Parent as Android.Support.V7.Widget.Toolbar;
                if (parent != null)
                {
                    Dialog dialog = parent.Tag as Dialog;
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                        return;
                    }
                }
            }
            this.Finish();
		}

		protected override void OnResume()
        {
			base.OnResume();
			// Registering in OnResume and unregistering in OnPause keep the listener active only
			// while the screen is in front, so summaries and analytics are not touched while
			// paused.
			PreferenceScreen.SharedPreferences
						  .RegisterOnSharedPreferenceChangeListener(this);
		}

		protected override void OnPause()
		{
			base.OnPause();
			PreferenceScreen.SharedPreferences
						  .UnregisterOnSharedPreferenceChangeListener(this);
		}


		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
		{
			// Summaries are refreshed before the event is logged. The sharedPreferences argument
			// is not read; values come from Globals.Settings or from the preference itself.
			UpdatePrefSummary(key);
            LogAnalyticsEvent(key);
        }

        private void LogAnalyticsEvent(string key)
        {
            // The four profile keys all map to one event, while each heart-rate key has its own
            // event. Any other key logs nothing.
            switch (key)
            {
                case ("HeightSetting"):
                case ("WeightSetting"):
                case ("AgeSetting"):
                case ("SexSetting"):
                    _analyticsLogger.LogEvent("Profile_Details_Updated");
                    break;
                case ("RestingHeartRateSetting"):
                    _analyticsLogger.LogEvent("Resting_Heartrate_Updated");
                    break;
                case ("MaxHeartRateSetting"):
                    _analyticsLogger.LogEvent("Max_Heartrate_Updated");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Walks the tree depth-first. Groups, including nested screens, recurse into each child,
        /// and leaves pass their key to UpdatePrefSummary. Keys without a case there fall to the
        /// default branch and keep their XML summary.
        /// </summary>
        private void InitSummary(Preference p)
		{
			if (p is PreferenceGroup)
			{
				var pGrp = (PreferenceGroup)p;
				for (int i = 0; i < pGrp.PreferenceCount; i++)
				{
					InitSummary(pGrp.GetPreference(i));
				}
			}
			else
			{
				UpdatePrefSummary(p.Key);
			}
		}

		/// <summary>
		/// Each case casts FindPreference to the type it expects, so the XML must declare that key
		/// with that preference type.
		/// </summary>
		private void UpdatePrefSummary(string key)
		{
			switch (key)
			{
				// A unit change rewrites the weight, height and food summaries, because all three
				// show units. For example, UnitSetting 1 with WeightSetting 150 gives "150 lbs".
				// Text is also set so the edit field shows the plain number.
				case ("UnitSetting"):
                    var weightPref = (DoubleEditTextPreference)FindPreference("WeightSetting");
					string units = Portable.Utilities.Globals.Settings.UnitSetting == 0 ? "kg" : "lbs";
                    weightPref.Summary = string.Format("{0} {1}", Portable.Utilities.Globals.Settings.WeightSetting, units);
					weightPref.Text = string.Format("{0}", Portable.Utilities.Globals.Settings.WeightSetting);

					Preference pref = FindPreference("HeightSetting");
					if (Portable.Utilities.Globals.Settings.UnitSetting == 0)
					{
						pref.Summary = string.Format("{0} cm", Portable.Utilities.Globals.Settings.HeightSetting);
					}
					else
					{
						Int32 heightInFeet, heightInInches;
						// In imperial mode the stored height is split into feet and inches by
						// HeightToFeetInches and shown as, for example, 5' 10".
						Portable.Utilities.MathStatic.HeightToFeetInches(Portable.Utilities.Globals.Settings.HeightSetting, out heightInFeet, out heightInInches);
						pref.Summary = string.Format("{0}\' {1}\"", heightInFeet, heightInInches);
					}

                    Preference foodPref = FindPreference("FoodStringSetting");
                    // The explainer text comes from the metric table when UnitSetting is 0 and
                    // from the imperial table otherwise. In both cases it is keyed by the current
                    // food string, which is upper-cased in the summary.
                    string foodExplainer = Portable.Utilities.Globals.Settings.UnitSetting == 0 ? Portable.Utilities.Globals.Settings.FoodOptionExplainerMetric[Portable.Utilities.Globals.Settings.FoodSettingString] : Portable.Utilities.Globals.Settings.FoodOptionExplainerImperial[Portable.Utilities.Globals.Settings.FoodSettingString];
                    foodPref.Summary = string.Format("{0} - {1}", Portable.Utilities.Globals.Settings.FoodSettingString.ToUpper(), foodExplainer);
                    break;
				
				case ("WalkingSpeedStringSetting"):
					ListPreference listPreference = (ListPreference)FindPreference(key);
					// The summary shows the selected list value in upper case, read from the
					// preference rather than from Globals.Settings.
					listPreference.Summary = string.Format("{0} - A new run starts once you have exceeded a %s walking speed for a few seconds", listPreference.Value.ToUpper());
					break;
				
				case ("FoodStringSetting"):
					Preference fPref = FindPreference(key);
					string fExplainer = Portable.Utilities.Globals.Settings.UnitSetting == 0 ? Portable.Utilities.Globals.Settings.FoodOptionExplainerMetric[Portable.Utilities.Globals.Settings.FoodSettingString] : Portable.Utilities.Globals.Settings.FoodOptionExplainerImperial[Portable.Utilities.Globals.Settings.FoodSettingString];
					fPref.Summary = string.Format("{0} - {1}", Portable.Utilities.Globals.Settings.FoodSettingString.ToUpper(), fExplainer);
					break;

				case ("AgeSetting"):
                    NumberPickerPreference np2 = (NumberPickerPreference)FindPreference(key);
                    // The age and heart-rate summaries take the picker's own Value. For example,
                    // an age of 34 shows "34 yrs" and a rate of 60 shows "60 bpm".
                    np2.Summary = string.Format("{0} yrs", np2.Value);
                    break;
				
				case ("WeightSetting"):
                    DoubleEditTextPreference etp = (DoubleEditTextPreference)FindPreference(key);
                    string units2 = Portable.Utilities.Globals.Settings.UnitSetting == 0 ? "kg" : "lbs";
                    etp.Summary = string.Format("{0} {1}", Portable.Utilities.Globals.Settings.WeightSetting, units2);
                    etp.Text = string.Format("{0}", Portable.Utilities.Globals.Settings.WeightSetting);
                    break;
				
				case ("HeightSetting"):
					HeightEditTextPreference etp2 = (HeightEditTextPreference)FindPreference(key);
					if (Portable.Utilities.Globals.Settings.UnitSetting == 0)
					{
						etp2.Summary = string.Format("{0} cm", Portable.Utilities.Globals.Settings.HeightSetting);
					}
					else
					{
						Int32 heightInFeet, heightInInches;
						Portable.Utilities.MathStatic.HeightToFeetInches(Portable.Utilities.Globals.Settings.HeightSetting, out heightInFeet, out heightInInches);
						etp2.Summary = string.Format("{0}\' {1}\"", heightInFeet, heightInInches);
					}
					break;

                case ("RestingHeartRateSetting"):
                case ("MaxHeartRateSetting"):
                    NumberPickerPreference np = (NumberPickerPreference)FindPreference(key);
                    np.Summary = string.Format("{0} bpm", np.Value);

                    // need to also update zone preferences
					string[] zones = { "RecoveryZoneSetting", "LightZoneSetting", "ModerateZoneSetting", "HardZoneSetting", "SpeedZoneSetting" };
					foreach (string s in zones)
					{
						HeartrateZonePreference hrZone = (HeartrateZonePreference)FindPreference(s);
						hrZone.UpdateZone();
					}
                    break;
                case ("EmailGPXSetting"):
                    EditTextPreference ep = (EditTextPreference)FindPreference(key);
                    string email = Portable.Utilities.Globals.Settings.EmailGPXSetting;
                    
					// A valid stored address is shown as the summary. Anything else, including an
					// empty value, shows the prompt instead.
					if (Helpers.IsValidEmail(email))
					{
						ep.Summary = email;
                    }
					else
					{
                        ep.Summary = "Tap to enter email";
					}

					break;
				default:
					break;
			}
		}
	}
}
