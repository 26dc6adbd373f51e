/*
 * Runs the profile setup screen as a preference activity showing age, weight and height, with
 * Submit and Skip buttons added below the list. Before loading the XML, it chooses metric or
 * imperial units from the country code if none are stored. Summaries are filled on load and
 * refreshed on each change while the screen is resumed. Submit keeps the entered values. Skip and
 * the back key both restore the profile defaults through ResetSettings before finishing.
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
    Label = "my profile",
    Theme = "@style/MainTheme.Settings",
    ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation |
    Android.Content.PM.ConfigChanges.ScreenSize)]
    public class UserDetailsSettingsView : AppCompatPreferenceActivity, View.IOnClickListener, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        private IAnalyticsLogger _analyticsLogger;
        Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        protected override void OnPostCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            LinearLayout root = (LinearLayout) FindViewById(Android.Resource.Id.List).Parent.Parent.Parent;
            Toolbar = (Android.Support.V7.Widget.Toolbar)LayoutInflater.From(this).Inflate(Resource.Layout.settings_toolbar, root, false);
            // change the title font to bauhaus
            TextView title = Toolbar.FindViewById<TextView>(Resource.Id.toolbar_title);
            Typeface myFont = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            title.SetTypeface(myFont, TypefaceStyle.Normal);
            title.Text = Title;
            SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            // Home-as-up is disabled, so this screen is left only through Submit, Skip, the back
            // key or a dialog bar's button.
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            SupportActionBar.SetHomeButtonEnabled(false);
            root.AddView(Toolbar, 0);
			SetupSimplePreferencesScreen();
			// The choice layout is appended after the list, and its buttons are found through the
			// same root.
			var choice = LayoutInflater.From(this).Inflate(Resource.Layout.userdetails_choice, root, false);
			root.AddView(choice);
            var submit = (Button)root.FindViewById(Resource.Id.submit);
			submit.Click += (object sender, EventArgs args) =>
			{
				// Submit only logs and finishes; the values entered stay as saved.
				_analyticsLogger.LogEvent("User_Details_Submitted");
				Finish();
			};
			var skip = (Button)root.FindViewById(Resource.Id.skip);
			skip.Click += (object sender, EventArgs args) =>
			{
                ResetSettings();
				Finish();
			};
            // The logger is resolved after the click handlers are attached. This is safe because
            // the handlers run only on a later tap, by which time it is set.
            _analyticsLogger = MvvmCross.Platform.Mvx.Resolve<IAnalyticsLogger>();
        }

        void ResetSettings()
        {
            _analyticsLogger.LogEvent("User_Details_Skipped");
            // The default weight is kept as is for metric (UnitSetting 0). For imperial it is
            // divided by 0.454 kg per pound and rounded, so a default of 70 would become 154.
            Portable.Utilities.Globals.Settings.WeightSetting =  (Portable.Utilities.Globals.Settings.UnitSetting == 0 ? Portable.Model.AppSettings.WeightSettingDefault : Math.Round(Portable.Model.AppSettings.WeightSettingDefault / 0.454));
            Portable.Utilities.Globals.Settings.HeightSetting = Portable.Model.AppSettings.HeightSettingDefault;
            Portable.Utilities.Globals.Settings.AgeSetting = Portable.Model.AppSettings.AgeSettingDefault;
            Portable.Utilities.Globals.Settings.SexSetting = Portable.Model.AppSettings.SexSettingDefault;

        }

		private void SetupSimplePreferencesScreen()
		{
            var unitService = MvvmCross.Platform.Mvx.Resolve<IUtilityService>();
            // A stored unit value is read with a default of -1, so a negative result means none
            // has been saved yet. Units are then picked as 1 for imperial countries and 0
            // otherwise. This must happen before the XML loads so the first summaries use the
            // right units.
            if (Portable.Utilities.Globals.Settings.GetValueOrDefault(Portable.Model.AppSettings.UnitSettingKeyName, -1) < 0)
                Portable.Utilities.Globals.Settings.UnitSetting = unitService.IsImperialCountryCode() ? 1 : 0;

			AddPreferencesFromResource(Resource.Xml.userdetails_settings);
			InitSummary(PreferenceScreen);
		}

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

		private void UpdatePrefSummary(string key)
		{
			// Only age, weight and height get summaries here; any other key leaves the preference
			// unchanged.
			switch (key)
			{
				case ("AgeSetting"):
					NumberPickerPreference np2 = (NumberPickerPreference)FindPreference(key);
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
					if(Portable.Utilities.Globals.Settings.UnitSetting == 0)
					{
						etp2.Summary = string.Format("{0} cm", Portable.Utilities.Globals.Settings.HeightSetting);
					}
					else
					{
						Int32 heightInFeet, heightInInches;
						Portable.Utilities.MathStatic.HeightToFeetInches(Portable.Utilities.Globals.Settings.HeightSetting, out heightInFeet, out heightInInches);
						// Imperial heights are split by HeightToFeetInches and shown in feet and
						// inches, for example 5' 10".
						etp2.Summary = string.Format("{0}\' {1}\"", heightInFeet, heightInInches);                        
					}
					break;

				default:
					break;
			}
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

			return false;
		}

		private void SetupNestedPreferenceScreen(PreferenceScreen screen)
		{
			var dialog = screen.Dialog;
			LinearLayout root = (LinearLayout)dialog.FindViewById(Android.Resource.Id.List).Parent;
			Android.Support.V7.Widget.Toolbar bar = (Android.Support.V7.Widget.Toolbar)LayoutInflater.From(this).Inflate(Resource.Layout.settings_toolbar, root, false);
			TextView title = bar.FindViewById<TextView>(Resource.Id.toolbar_title);
			Typeface myFont = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
			title.SetTypeface(myFont, TypefaceStyle.Normal);
			title.Text = Title;
			bar.SetNavigationIcon(Resource.Drawable.row_checked);
			bar.SetNavigationOnClickListener(this);
			bar.Tag = dialog;
			root.AddView(bar, 0);
		}
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// No items are handled here; every selection goes to the base.
			return base.OnOptionsItemSelected(item);
		}

		public void OnClick(View v)
		{
			// A dialog bar's button dismisses only its tagged dialog. Any other click finishes the
			// activity without resetting the profile.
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
			Finish();
		}

		public void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
			UpdatePrefSummary(key);
		}

		protected override void OnResume()
		{
			base.OnResume();
			// The listener is registered only while the screen is resumed and removed in OnPause,
			// so summary updates stop while paused.
			PreferenceScreen.SharedPreferences
						  .RegisterOnSharedPreferenceChangeListener(this);
		}

		protected override void OnPause()
		{
			base.OnPause();
			PreferenceScreen.SharedPreferences
						  .UnregisterOnSharedPreferenceChangeListener(this);
		}

		public override void OnBackPressed()
		{
            // Treats the back key like Skip: it logs the skip and restores the defaults before the
            // base call finishes the activity.
            ResetSettings();
			base.OnBackPressed();
		}

	}
}
