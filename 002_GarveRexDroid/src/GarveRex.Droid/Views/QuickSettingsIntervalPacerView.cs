/*
 * Shows the interval-pacer quick settings as a portrait preference activity with its own toolbar.
 * After creation, OnPostCreate inserts an inflated toolbar above the preference list, makes it the
 * support action bar and loads the preferences from XML. When a nested preference screen is
 * tapped, its dialog gets a matching toolbar tagged with that dialog. OnClick uses the tag to
 * close only that dialog rather than the whole activity.
 */
using Android.Content.PM;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GarveRex.Droid.Views.Utilities;
using Android.App;
using Android.Graphics;
using Android.Preferences;
using Android.OS;
using GarveRex.Droid.Utilities;

namespace GarveRex.Droid.Views
{
    /// <summary>
    /// ConfigurationChanges makes Android hand orientation and screen-size changes to the running
    /// activity instead of recreating it.
    /// </summary>
    [Android.App.Activity(
	Label = "quick settings",
	Theme = "@style/MainTheme.Settings",
	ScreenOrientation = ScreenOrientation.Portrait,
	ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | 
	Android.Content.PM.ConfigChanges.ScreenSize)]
	public class QuickSettingsIntervalPacerView : AppCompatPreferenceActivity, View.IOnClickListener
    {
		Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        protected override void OnPostCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Takes the list view's third ancestor as the root and casts it to LinearLayout; the
            // cast throws if the layout nests the list differently. The toolbar is inflated
            // against this root only for layout parameters (attach is false) and is attached later
            // by AddView.
            LinearLayout root = (LinearLayout)FindViewById(Android.Resource.Id.List).Parent.Parent.Parent;
            Toolbar = (Android.Support.V7.Widget.Toolbar)LayoutInflater.From(this).Inflate(Resource.Layout.settings_toolbar, root, false);
			// change the title font to bauhaus
			TextView title = Toolbar.FindViewById<TextView>(Resource.Id.toolbar_title);
			Typeface myFont = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
			title.SetTypeface(myFont, TypefaceStyle.Normal);
			// Title is the activity label from the attribute; it goes into the custom TextView
			// because the action bar's own title is switched off below.
			title.Text = Title;
			SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.row_checked);
            SupportActionBar.SetHomeButtonEnabled(false);
            // Index 0 puts the toolbar above the list.
            root.AddView(Toolbar, 0);
            SetupSimplePreferencesScreen();
        }

        private void SetupSimplePreferencesScreen()
        {
            AddPreferencesFromResource(Resource.Xml.quicksettings_intervalpacer);
        }

        /// <summary>
        /// Returns false whatever the base call reports, after a tapped nested screen has been
        /// given its toolbar.
        /// </summary>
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
            // The dialog stored in Tag is what OnClick reads to know which dialog to dismiss.
            bar.Tag = dialog;
            root.AddView(bar, 0);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    this.Finish();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        public void OnClick(View v)
        {
            // A tap on a bar's navigation button arrives here with the toolbar as its parent. If
            // that toolbar's tag holds a Dialog, only the dialog is dismissed. Any other click
            // finishes the activity.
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
    }
}
