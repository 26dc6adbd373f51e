/*
 * Launcher splash activity that starts the MvvmCross setup and then decides where the app opens.
 * OnCreate initializes the setup singleton before the base call. When initialization completes, a
 * run recorder that is still recording sends the user straight to the tracking screen. Otherwise
 * the normal app start runs. NoHistory keeps the splash out of the back stack.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Droid.Services.Background;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views
{
    [Activity(
    Label = "GarveRex",
    MainLauncher = true,
    Theme = "@style/MainTheme.SplashScreen",
    NoHistory = true)]
    public class SplashScreenActivity : MvxSplashScreenActivity
    {
        public SplashScreenActivity()
        : base(
            0)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The setup must exist and be bound to this splash before base.OnCreate runs.
            var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(this.ApplicationContext);
            setup.InitializeFromSplashScreen(this);

            base.OnCreate(savedInstanceState);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override void InitializationComplete()
        {
            IBackgroundRunRecorder backgroundRunRecorder = null;
            // TryResolve leaves the recorder null when none is registered, which leads to the
            // normal start. A registered recorder must be a BackgroundRunRecorder for the
            // IsRunning cast.
            MvvmCross.Platform.Mvx.TryResolve<IBackgroundRunRecorder>(out backgroundRunRecorder);
            if(backgroundRunRecorder != null && ((BackgroundRunRecorder)backgroundRunRecorder).IsRunning)
            {
                var startupRequest = MvxViewModelRequest.GetDefaultRequest(SingletonViewModelLocator.TrackingViewModel.GetType());
                var intent = MvvmCross.Platform.Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(startupRequest);
                // ClearTop makes Android remove activities above an existing tracking activity
                // instead of stacking a second one.
                intent.SetFlags(ActivityFlags.ClearTop);
                this.StartActivity(intent);
			}
			else
			{
                var startup = MvvmCross.Platform.Mvx.Resolve<IMvxAppStart>();
                startup.Start();
            }
        }
    }
}
