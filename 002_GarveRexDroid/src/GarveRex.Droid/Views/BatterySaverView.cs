/*
 * Hosts the battery saver screen as an MvvmCross activity over a TrackNewRunViewModel, and keeps
 * Globals.RunningInBackground in step with pause and resume.
 */
using Android.App;
using MvvmCross.Droid.Views;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views
{
    [Activity(Label = "BatterySaver", LaunchMode = Android.Content.PM.LaunchMode.SingleTask, Icon = "@drawable/icon")]
    public class BatterySaverView : MvxActivity
    {
        public TrackNewRunViewModel ViewModel
        {
            get { return (TrackNewRunViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.view_battery_saver);
        }

        public override void OnBackPressed()
        {
            // Back runs the view model's start/stop command instead of leaving the screen, because
            // base.OnBackPressed is never called.
            ViewModel.StartStopCommand.Execute();
        }

        protected override void OnResume()
        {
            Globals.RunningInBackground = false;
            ViewModel.RestoreUI();
            base.OnResume();
        }

        protected override void OnPause()
        {
            Globals.RunningInBackground = true;
            base.OnPause();
        }
    }
}
