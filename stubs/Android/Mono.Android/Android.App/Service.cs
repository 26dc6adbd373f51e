// Stand-in for android.app.Application, Service, Notification and PendingIntent: the app's process context, its
// in-process services (driven by StandIn.Droid.Services) and the notifications they post, which go to the device log.
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        static Application _context;

        public static Context Context => _context ?? (_context = new Application());
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Only logs the notification's title and text, where Android also makes the service
        /// foreground and shows the notification.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            StandIn.Device.Log("Notification", notification.ToString());
        }
    }

    public enum StartCommandFlags
    {
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
    }

    public class Notification : Java.Lang.Object
    {
        string _title;
        string _text;

        public override string ToString() => _title + ": " + _text;

        public class Builder : Java.Lang.Object
        {
            readonly Notification _notification = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetContentTitle(string title)
            {
                _notification._title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification._text = text;
                return this;
            }

            public Builder SetSmallIcon(int icon) => this;

            public Builder SetTicker(string tickerText) => this;

            public Builder SetContentIntent(PendingIntent intent) => this;

            public Notification Build() => _notification;
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        internal Intent Intent { get; }

        /// <summary>
        /// Ignores requestCode and flags, which Android uses to match and replace existing pending
        /// intents.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    [System.Flags]
    public enum PendingIntentFlags
    {
        CancelCurrent = 0x10000000,
    }
}
