/*
 * Shows the help layout under a toolbar with a back arrow that returns through the view model. The
 * layout is set in OnViewModelSet. The view lookups in OnCreate run after base.OnCreate and depend
 * on that layout already being in place.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using Android.Graphics;
using MvvmCross.Droid.Support.V7.AppCompat;
using GarveRex.Portable.ViewModel;
using Android.Widget;
using Android.Support.V7.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GarveRex.Droid.Views
{
	[Activity(Label = "help", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class HelpView : MvxAppCompatActivity
	{
		public new HelpViewModel ViewModel
		{
			get { return (HelpViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}
		public Toolbar Toolbar { get; set; }

		protected override void OnViewModelSet ()
		{
			this.SetContentView(Resource.Layout.Help);
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			var tvTitle = FindViewById<TextView> (Resource.Id.tvTitle);
			var Typeface = Android.Graphics.Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
			tvTitle.SetTypeface(Typeface, Android.Graphics.TypefaceStyle.Normal);

			// This layout's toolbar uses the webviewToolbar id, not the toolbar id used on other
			// screens.
			Toolbar = FindViewById<Toolbar> (Resource.Id.webviewToolbar);

			if (Toolbar != null) {
				Toolbar.FindViewById<TextView>(Resource.Id.tvTitle).Text = Title;
				SetSupportActionBar (Toolbar);
			}

			SupportActionBar.SetDisplayShowTitleEnabled (false);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.SetHomeAsUpIndicator (Resource.Drawable.Toolbar_BackArrow);
			SupportActionBar.SetHomeButtonEnabled (false);
		}
	

		/// <summary>
		/// Only the toolbar's home arrow is handled, and it navigates back through the view model;
		/// every other item returns false.
		/// </summary>
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
				case Android.Resource.Id.Home:
					ViewModel.GoBack ();
					return true;
			}
			return false;
		}
	}
}
