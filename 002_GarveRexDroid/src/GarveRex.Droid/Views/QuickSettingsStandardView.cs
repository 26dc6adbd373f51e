/*
 * Shows the pref_data_sync preferences in a portrait-only preference activity topped by a custom
 * toolbar whose title uses the bauhaus font. The same kind of toolbar is added to the dialog of
 * each nested preference screen when it is opened. OnPostCreate inserts the main toolbar, makes it
 * the support action bar and then loads the preferences. Tapping a nested screen goes through
 * OnPreferenceTreeClick, which tags the new toolbar with that screen's dialog. OnClick reads the
 * tag to dismiss that dialog. The action bar's home item instead finishes the whole activity.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Graphics;
using Android.Content.PM;

namespace GarveRex.Droid.Views
{
    [Activity(Label = "quick settings", Theme = "@style/MainTheme.Settings", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class QuickSettingsStandardView : Utilities.AppCompatPreferenceActivity, View.IOnClickListener
    {
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // Climbs three parents up from the list view to reach the LinearLayout that hosts it;
            // a different layout hierarchy would make this cast fail.
            LinearLayout root = (LinearLayout)FindViewById(Android.Resource.Id.List).Parent.Parent.Parent;
            // Inflating with attachToRoot false uses root's layout params without adding the view;
            // it is added at index 0 further down.
            Toolbar = (Android.Support.V7.Widget.Toolbar)LayoutInflater.From(this).Inflate(Resource.Layout.toolbar, root, false);

            TextView toolbarTitle = Toolbar.FindViewById<TextView>(Resource.Id.toolbarTitle);

            Typeface font = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            toolbarTitle.SetTypeface(font, TypefaceStyle.Normal);
            toolbarTitle.Text = Title;

            SetSupportActionBar(Toolbar);
            // The built-in title is hidden because the toolbar's own TextView already shows Title
            // in the custom font.
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_white_arrow_back);


            SupportActionBar.SetHomeButtonEnabled(false); // show or hide the default home button
            root.AddView(Toolbar, 0);
            SetupSimplePreferencesScreen();

        }

        private Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        private void SetupSimplePreferencesScreen()
        {
            AddPreferencesFromResource(Resource.Xml.pref_data_sync);

        }

        public override bool OnPreferenceTreeClick(PreferenceScreen preferenceScreen, Preference preference)
        {
            base.OnPreferenceTreeClick(preferenceScreen, preference);

            if (preference != null && preference is PreferenceScreen)
            {
                SetupNestedPreferenceScreen((PreferenceScreen)preference);
                var dialog = (preference as PreferenceScreen).Dialog;
            }


            return false;
        }

        private void SetupNestedPreferenceScreen(PreferenceScreen screen)
        {

            Dialog dialog = screen.Dialog;

            // A nested screen's dialog needs only one parent step from its list, unlike the three
            // in OnPostCreate.
            LinearLayout root = (LinearLayout)dialog.FindViewById(Android.Resource.Id.List).Parent;
            Android.Support.V7.Widget.Toolbar bar = (Android.Support.V7.Widget.Toolbar)LayoutInflater.From(this).Inflate(Resource.Layout.toolbar, root, false);


            TextView toolbarTitle = bar.FindViewById<TextView>(Resource.Id.toolbarTitle);

            Typeface font = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            toolbarTitle.SetTypeface(font, TypefaceStyle.Normal);
            toolbarTitle.Text = Title;


            bar.SetNavigationIcon(Resource.Drawable.ic_white_arrow_back);
            // Routes the navigation icon tap to this activity's OnClick.
            bar.SetNavigationOnClickListener(this);


            // Storing the dialog in Tag lets OnClick find which dialog to dismiss from the tapped
            // toolbar.
            bar.Tag = dialog;
            root.AddView(bar, 0); // insert at top
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                // Finish is called, but the item is still passed to the base handler below.
                Finish();
            }
                        
            return base.OnOptionsItemSelected(item);
        }


        public void OnClick(View v)
        {
            // The toolbar's navigation icon is an AppCompatImageButton whose parent is the
            // toolbar. Any other view, or a toolbar without a Dialog tag, falls through to Finish.
            if (v is Android.Support.V7.Widget.AppCompatImageButton)
            { // Close Icon is image button
                var bar = (v.Parent) as Android.Support.V7.Widget.Toolbar;

                if (bar != null)
                {
                    var dialog = bar.Tag as Dialog;
                    if (dialog != null)
                    {
                        dialog.Dismiss();
                        return;
                    }
                }
            }

            Finish();

        }
    }
}
