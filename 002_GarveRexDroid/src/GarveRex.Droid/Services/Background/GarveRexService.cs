/*
 * Android service that holds the current RunRecorder. Once started, it runs in the foreground with
 * a notification that reopens the tracking screen. Binding hands out a binder that points back at
 * this instance, and that binder is how the recorder is reached from outside the service.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.ViewModel;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using Android.Content.PM;

namespace GarveRex.Droid.Services.Background
{
    [Service]
	public class GarveRexService : Service
	{
        IBinder _binder;

		object _activity;

        public override IBinder OnBind(Intent intent)
        {
            // A fresh binder is made on each bind, but it only wraps this instance, so every
            // binder reaches the same RunRecorder.
            _binder = new GarveRexServiceBinder(this);
            return _binder;
        }

		// Use start command here instead of inside Activity
	  public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			// Tapping the notification opens the activity that MvvmCross maps to the tracking view
			// model's type.
			MvxViewModelRequest request = MvxViewModelRequest.GetDefaultRequest(SingletonViewModelLocator.TrackingViewModel.GetType());

			Intent viewModelIntent = Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>().GetIntentFor(request);

			// CancelCurrent cancels any earlier pending intent with the same request code before
			// this one is created.
			PendingIntent pendingContentIntent = PendingIntent.GetActivity(
				ApplicationContext, 1, viewModelIntent, PendingIntentFlags.CancelCurrent);

			Notification.Builder builder = new Notification.Builder(ApplicationContext)
				 .SetContentTitle("GarveRex")
				 .SetSmallIcon(Resource.Drawable.ic_notification)
				 .SetContentText("GarveRex is tracking your run.")
				 .SetTicker("Tracking in background.")
				.SetContentIntent(pendingContentIntent);

			// Foreground status ties the service's lifetime to this notification staying shown.
			StartForeground(64, builder.Build());

			// the run lives in this process: a service the system started again after killing it has none to track
			return Android.App.StartCommandResult.NotSticky;
		}

        public RunRecorder RunRecorder { get; set; }
	}
}
