/*
 * Starts other apps through intents: an email composer, a viewer for a URL and a share chooser.
 * Every launch goes through Start, which adds NewTask because it starts from the application
 * context. It also tells whether the device locale's country is one of the imperial-unit
 * countries.
 */
using Android.App;
using Android.Content;
using GarveRex.Portable.Services.Interfaces;
using Uri = Android.Net.Uri;

namespace GarveRex.Droid.Services
{
    public class UtilityService : IUtilityService
    {
        // Countries that measure in miles and pounds.
        private static readonly string[] ImperialCountryCodes = { "US", "LR", "MM" };

        public void SendEmail(string emailAddress, string subject)
        {
            SendEmail(emailAddress, subject, null);
        }

        public void SendEmail(string emailAddress, string subject, string body)
        {
            // ActionSendto with a mailto: URI lets only email apps handle it, and the chooser lets
            // the user pick one each time.
            var email = new Intent(Intent.ActionSendto).SetData(Uri.Parse("mailto:" + emailAddress));
            email.PutExtra(Intent.ExtraSubject, subject);
            // With no body given, the composer opens with just the address and subject.
            if (body != null)
                email.PutExtra(Intent.ExtraText, body);

            Start(Intent.CreateChooser(email, "Send email"));
        }

        public bool IsImperialCountryCode()
        {
            // IndexOf returns -1 when no entry matches. The match is on the device's default
            // locale country code and is case-sensitive, so "US" gives true and "GB" gives false.
            return System.Array.IndexOf(ImperialCountryCodes, Java.Util.Locale.Default.Country) >= 0;
        }

        public void OpenUrl(string url)
        {
            Start(new Intent(Intent.ActionView).SetData(Uri.Parse(url)));
        }

        public void ShareTask(string text, string title, string shareType = "text/plain")
        {
            // The MIME type defaults to "text/plain" and decides which apps the chooser offers.
            var share = new Intent(Intent.ActionSend).SetType(shareType);
            share.PutExtra(Intent.ExtraText, text);

            Start(Intent.CreateChooser(share, title));
        }

        private static void Start(Intent intent)
        {
            // Required because Application.Context is not an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
