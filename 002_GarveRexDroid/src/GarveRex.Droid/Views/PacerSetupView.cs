/*
 * Pacer setup screen that shows a custom toolbar, a distance slider and an optional splits-table
 * menu item, all driven by PacerSetupViewModel. The layout is set in OnViewModelSet, which runs
 * inside base.OnCreate, so the FindViewById calls after it find the inflated views. OnCreate
 * styles the toolbar and action bar, then binds the slider to GoalSliderIndex and
 * IsSplitsButtonVisible to a view property. The menu item only exists once OnCreateOptionsMenu has
 * run, so visibility is applied both there and through the bound setter. The home arrow and the
 * table item call into the view model, and permission results go to the Permissions plugin.
 */
using System;
using Android.App;
using Android.Content.PM;
using MvvmCross.Droid.Support.V7.AppCompat;
using GarveRex.Portable.ViewModel;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using System.Timers;
using Android.OS;
using Android.Runtime;
using Link = Android.Text.Util.Linkify;
using Color = Android.Graphics.Color;
using Android.Graphics;
using Android.Provider;

using Android.Support.V4.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using GarveRex.Droid.Services;
using Plugin.Permissions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Binding.BindingContext;

namespace GarveRex.Droid.Views
{
	[Activity(Icon = "@drawable/icon", Label = "pacer", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class PacerSetupView : MvxAppCompatActivity
	{
		Button _distancebutton;
		Button _timeButton;
		IMenuItem _splitsButton;
		SeekBar _slider;

		public new PacerSetupViewModel ViewModel
		{
			get { return (PacerSetupViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
		}

		/// <summary>
		/// Binding target only: the getter returns true whatever the state, and the setter shows or
		/// hides the menu item, doing nothing while the menu is not yet inflated.
		/// </summary>
		public bool UpdateSplitsButtonVisibility
		{
			get { return true; }
            set { _splitsButton?.SetVisible(value); }
		}

		public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

		protected override void OnViewModelSet()
		{
			SetContentView(Resource.Layout.PacerSetup);
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			var title = FindViewById<TextView>(Resource.Id.toolbar_title);
			var titleTypeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
			title.SetTypeface(titleTypeface, TypefaceStyle.Normal);

			Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

			if (Toolbar != null)
			{
				// The toolbar's own title view shows the activity title, and the built-in title is
				// turned off below so it is not drawn twice.
				Toolbar.FindViewById<TextView>(Resource.Id.toolbar_title).Text = base.Title;
				SetSupportActionBar(Toolbar);
			}

			SupportActionBar.SetDisplayShowTitleEnabled(false);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_backarrow);
			SupportActionBar.SetHomeButtonEnabled(false);

			SetupDistanceSlider();

			// Whenever IsSplitsButtonVisible changes, the setter of UpdateSplitsButtonVisibility
			// runs.
			var set = this.CreateBindingSet<PacerSetupView, PacerSetupViewModel>();
			set.Bind(this).For(p => p.UpdateSplitsButtonVisibility).To(vm => vm.IsSplitsButtonVisible);
			set.Apply();
		}

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.pacer_setup, menu);

			_splitsButton = menu.FindItem(Resource.Id.menu_table);
			// Applies the current value here because a binding update before the menu existed was
			// dropped by the null check in the setter.
			_splitsButton.SetVisible(ViewModel.IsSplitsButtonVisible);

			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					ViewModel.GoBack();
					return true;

				case Resource.Id.menu_table:
					ViewModel.ShowSplitsTablePopup();
					return true;

				default:
					// Returning false leaves unhandled items to other handlers.
					return false;
			}
		}

		void SetupDistanceSlider()
		{
			_slider = FindViewById<SeekBar>(Resource.Id.pacerSlider);

			var set = this.CreateBindingSet<PacerSetupView, PacerSetupViewModel>();
			// OneWay means dragging the thumb does not write back to GoalSliderIndex through this
			// binding.
			set.Bind(_slider).For(p => p.Progress).To(vm => vm.GoalSliderIndex).Mode(MvvmCross.Binding.MvxBindingMode.OneWay);
			// Progress runs from 0 to 7, giving eight positions: GoalSliderIndex 3 puts the thumb
			// at 3 of 7.
			_slider.Max = 7;
			set.Apply();
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Lets the Permissions plugin finish the request it is waiting on; the base
			// implementation is not called.
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
	}
}
