// Stand-in for android.content.Intent: what to start (a component type, or an action with data and a mime type that
// the device resolves against the app's [IntentFilter]s) and the extras handed to it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public string Action { get; set; }

        public Net.Uri Data { get; set; }

        public string Type { get; set; }

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public Bundle Extras { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetDataAndType(Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        Bundle Bundle => Extras ?? (Extras = new Bundle());

        public Intent PutExtra(string name, string value)
        {
            Bundle.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, IParcelable value)
        {
            Bundle.PutParcelable(name, value);
            return this;
        }

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        /// <summary>
        /// The form differs from Android's Intent.ToString: the component's class name or else the
        /// action comes first, then data, type and each extra as key=value, all joined by spaces.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            parts.Add(Component != null ? Component.ClassName : Action);
            if (Data != null)
            {
                parts.Add(Data.ToString());
            }
            if (Type != null)
            {
                parts.Add(Type);
            }
            if (Extras != null)
            {
                parts.AddRange(Extras.KeySet().Select(k => k + "=" + Extras.Get(k)));
            }
            return string.Join(" ", parts);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        ClearTask = 0x8000
    }
}
