/*
 * Shows the diary list screen: when the activity is created it loads the DiaryList layout, and its
 * resume and pause overrides only pass through to the base activity.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using MvvmCross.Droid.Views;

namespace GarveRex.Droid.Views {
    [Activity(Label = "GarveRex", Icon = "@drawable/icon")]
    public class DiaryListView : MvxActivity {
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.DiaryList);
        }

        protected override void OnResume() {
            base.OnResume();
        }

        protected override void OnPause() {
            base.OnPause();
        }
    }
}
