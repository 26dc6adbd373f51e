/*
 * Opens the app's store page and, until the user agrees to rate, offers a reminder on every tenth
 * diary page view. Both the choice and the count live in Globals.Settings, so they persist across
 * runs of the app.
 */
using Android.App;
using Android.Content;
using MvvmCross.Platform;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using Uri = Android.Net.Uri;

namespace GarveRex.Droid.Services
{
    public class RatingService : IRatingService
    {
        // Every so many diary pages opened, the user who has not rated yet is asked to.
        private const int DiaryPageviewsBetweenReminders = 10;

        public void RateApp()
        {
            // Set before the store opens, so the reminders stop even if the user leaves the store
            // without rating.
            Globals.Settings.IsGoingToRateSetting = true;

            var market = new Intent(Intent.ActionView).SetData(Uri.Parse("market://details?id=" + Application.Context.PackageName));
            // The application context is not an activity, so starting an activity from it needs
            // NewTask.
            market.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(market);
        }

        public void CheckRateReminder()
        {
            if (Globals.Settings.IsGoingToRateSetting)
                return;

            Globals.Settings.NumberOfDiaryPageviewsNotBeingForwarded++;
            // Only counts that are multiples of 10 go on (10, 20, 30…); counts like 11 return here
            // with no popup.
            if (Globals.Settings.NumberOfDiaryPageviewsNotBeingForwarded % DiaryPageviewsBetweenReminders != 0)
                return;

            Mvx.Resolve<IPopupService>().ShowPopup("Enjoying GarveRex?", "Please take a moment to rate the app.", "rate", "later", RateApp);
        }
    }
}
