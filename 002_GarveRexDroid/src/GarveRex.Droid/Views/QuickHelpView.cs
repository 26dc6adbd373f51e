/*
 * Shows the quick help screen, which NoHistory removes once the user leaves. The layout is set
 * when the view model is assigned. OnCreate then gives the header the bauhaus font, installs the
 * toolbar as the action bar and shows an up arrow in place of the title. Pressing that arrow
 * returns through the view model.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using GarveRex.Portable.ViewModel;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GarveRex.Droid.Views
{
    [Activity(Label = "quick help", Icon = "@drawable/icon",Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true )]
    public class QuickHelpView : MvxAppCompatActivity
    {
        public new QuickHelpViewModel ViewModel
        {
            get { return (QuickHelpViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        

        public Toolbar Toolbar { get; set; }

        /// <summary>
        /// MvvmCross calls this from within base.OnCreate, so the FindViewById calls that follow
        /// base.OnCreate find the inflated layout.
        /// </summary>
        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.QuickHelpView);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            var header = FindViewById<TextView>(Resource.Id.QuickHelpHeader);
            var headerTypeface = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            header.SetTypeface(headerTypeface, TypefaceStyle.Normal);

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                // The toolbar's header text shows the activity title, and the action bar's own
                // title is hidden below.
                Toolbar.FindViewById<TextView>(Resource.Id.QuickHelpHeader).Text = Title;
                SetSupportActionBar(Toolbar);
            }

            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.left_arrow_small_large);
            SupportActionBar.SetHomeButtonEnabled(false);
        }


        /// <summary>
        /// The up arrow maps to ViewModel.GoBack. Any other item returns false and is left to
        /// default handling.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.GoBack();
                    return true;
            }
            return false;
        }

    }
}
