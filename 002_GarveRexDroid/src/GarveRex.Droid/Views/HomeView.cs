/*
 * Home screen bound to a HomeViewModel. Once the view model is attached it loads the Home layout;
 * the resume and pause overrides only call the base activity.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using MvvmCross.Droid.Views;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views {
    [Activity(Label = "GarveRex", Icon = "@drawable/icon")]
    public class HomeView : MvxActivity
    {
        public new HomeViewModel ViewModel
        {
            get { return (HomeViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        protected override void OnViewModelSet()
        {
            // The layout is set here rather than in OnCreate, so bindings have a view model when
            // they are built.
            SetContentView(Resource.Layout.Home_Layout);
        }

        protected override void OnResume() {
            base.OnResume();
        }

        protected override void OnPause() {
            base.OnPause();
        }
    }
}
