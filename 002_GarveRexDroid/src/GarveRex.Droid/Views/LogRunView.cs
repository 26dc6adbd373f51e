/*
 * Portrait screen for logging a run, bound to a LogRunViewModel. The view model raises events for
 * the date and time buttons and for an invalid entry, and this activity answers them with a date
 * picker, a time picker or an alert. On creation it applies a custom font to the title label and
 * turns the toolbar into the action bar with an up arrow. Pressing that arrow asks the view model
 * to go back.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using GarveRex.Droid.Views.Fragments;
using GarveRex.Portable.Services;
using GarveRex.Portable.ViewModel;
using PickerType = GarveRex.Droid.Views.Fragments.PickerType;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views
{
	[Activity(Label = "log run", Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class LogRunView : MvxAppCompatActivity
	{
		public new LogRunViewModel ViewModel
		{
			get { return (LogRunViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

        public Toolbar Toolbar { get; set; }

		protected override async void OnViewModelSet()
		{
		    SetContentView (Resource.Layout.Log_Run_Layout);

		    // These handlers are attached once, when the view model is set, and are not detached
		    // anywhere in this class.
		    ViewModel.ChangeDateClicked += ChangeDateClicked;
		    ViewModel.ChangeTimeClicked += ChangeTimeClicked;
		    ViewModel.InvalidEntryEvent += ShowInvalidEntryPopup;
		}

	    private void ShowInvalidEntryPopup(object sender, LogRunEventArgs logRunEventArgs)
	    {
	        var builder = new AlertDialog.Builder(this);
	        builder.SetMessage(logRunEventArgs.Description);
	        // The button handler is empty: tapping ok only closes the alert.
	        builder.SetPositiveButton("ok", (object o, DialogClickEventArgs args) => { });
	        var alertDialog = builder.Create();
	        alertDialog.Show();
	    }

	    private void ChangeDateClicked(object sender, EventArgs eventArgs)
	    {
	        // RunDate is nullable, so .Value is read only after the null check; with no date set,
	        // the picker opens on today.
	        var datePickerDialogFragment = ViewModel.RunDate != null ?
                // ReSharper disable once PossibleInvalidOperationException
                new DatePickerDialogFragment(this, ViewModel.RunDate.Value, PickerType.LogRun) :
	            new DatePickerDialogFragment(this, DateTime.Today, PickerType.LogRun);
	        // The picker shares this view model so it can act on it; the date and time pickers use
	        // different tags.
	        datePickerDialogFragment.ViewModel = ViewModel;
	        datePickerDialogFragment.Show(SupportFragmentManager, "logrundatepicker");
	    }

	    private void ChangeTimeClicked(object sender, EventArgs eventArgs)
	    {
	        // RunTime is nullable as well; with no time set, the picker opens at the current time
	        // of day, for example 14:30 when it is 14:30 now.
	        var timerPickerDialogFragment = ViewModel.RunTime != null ? 
                // ReSharper disable once PossibleInvalidOperationException
                new TimePickerDialogFragment(this, ViewModel.RunTime.Value) :
                new TimePickerDialogFragment(this, DateTime.Now.TimeOfDay);
            timerPickerDialogFragment.ViewModel = ViewModel;
            timerPickerDialogFragment.Show(SupportFragmentManager, "logruntimepicker");
	    }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // load custom font
            var lblLogRun = FindViewById<TextView>(Resource.Id.lblLogRun);
            // The font file is loaded from the app assets each time the activity is created.
            var customFont = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/bauhaus.ttf");
            lblLogRun.SetTypeface(customFont, TypefaceStyle.Normal);

            // The toolbar is optional in the layout; when it is present, its label shows the
            // activity title and the toolbar becomes the action bar.
            Toolbar = FindViewById<Toolbar>(Resource.Id.details_toolbar);
            if (Toolbar != null)
            {
                Toolbar.FindViewById<TextView>(Resource.Id.lblLogRun).Text = Title;
                SetSupportActionBar(Toolbar);
            }
            // The built-in title is hidden because the label inside the toolbar already shows it;
            // the up arrow uses the back icon.
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_back_material);
            SupportActionBar.SetHomeButtonEnabled(false);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var menuItemId = item.ItemId;
            // The up arrow goes back through the view model; every other item returns false, and
            // the base class is not called.
            if (menuItemId == Android.Resource.Id.Home)
            {
                ViewModel.GoBack();
                return true;
            }
            return false;
        }

	    protected override void OnPause() { base.OnPause(); }
    }
}
