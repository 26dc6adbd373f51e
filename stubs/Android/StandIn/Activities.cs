// Stand-in for Android's activity manager: the app's back stack of activities, started from intents (by component
// type, or by action/data/mime type against the app's [IntentFilter]s) and moved through their lifecycle in the order
// Android uses. Intents no activity of the app takes are for other apps: they go to the device log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace StandIn.Droid
{
    public enum ActivityState
    {
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    public static class Activities
    {
        static readonly List<Activity> _stack = new List<Activity>();
        static readonly Queue<Action> _pending = new Queue<Action>();
        static bool _busy;

        public static IReadOnlyList<Activity> Stack => _stack;

        public static Activity Top => _stack.LastOrDefault(a => !a.IsFinishing);

        // True while the app is in the background (after `home`).
        public static bool InBackground { get; private set; }

        // Lifecycle work started from inside a lifecycle callback runs after that callback, as Android queues it.
        static void Run(Action operation)
        {
            _pending.Enqueue(operation);
            if (_busy)
            {
                return;
            }
            _busy = true;
            try
            {
                while (_pending.Count > 0)
                {
                    _pending.Dequeue()();
                }
            }
            finally
            {
                _pending.Clear();
                _busy = false;
            }
        }

        public static void Start(Intent intent, Activity caller, int requestCode)
        {
            MainLoop.Run(() => Run(() => DoStart(intent, caller, requestCode)));
        }

        public static void Finish(Activity activity)
        {
            activity.IsFinishing = true;
            MainLoop.Run(() => Run(() => DoFinish(activity)));
        }

        static void DoStart(Intent intent, Activity caller, int requestCode)
        {
            var type = intent.Component?.Type ?? Resolve(intent);
            if (type == null)
            {
                var target = intent.Action == Intent.ActionChooser ? intent.Extras.GetParcelable(Intent.ExtraIntent) : intent;
                Device.Log("Intent", target.ToString());
                return;
            }
            var attribute = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            var top = Top;
            var existing = _stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            if ((intent.Flags & ActivityFlags.ClearTask) != 0 && (intent.Flags & ActivityFlags.NewTask) != 0)
            {
                foreach (var activity in _stack.ToArray())
                {
                    Destroy(activity);
                }
                existing = top = null;
            }
            var singleTop = attribute.LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
            // singleInstance is handled like singleTask: the activity is reused in this one stack
            // and the activities above it are cleared. Android gives a singleInstance activity a
            // task of its own.
            var reuse = existing != null && (attribute.LaunchMode == LaunchMode.SingleTask || attribute.LaunchMode == LaunchMode.SingleInstance
                || (existing == top && singleTop) || ((intent.Flags & ActivityFlags.ClearTop) != 0 && singleTop));
            if (existing != null && (reuse || (intent.Flags & ActivityFlags.ClearTop) != 0))
            {
                foreach (var above in _stack.Skip(_stack.IndexOf(existing) + 1).ToArray())
                {
                    Destroy(above);
                }
                if (reuse)
                {
                    Pause(existing);
                    existing.PerformNewIntent(intent);
                    Bring(existing);
                    return;
                }
                Destroy(existing);
                top = Top;
            }
            var created = (Activity)Activator.CreateInstance(type);
            created.Intent = intent;
            created.Caller = caller;
            created.RequestCode = requestCode;
            Pause(top);
            _stack.Add(created);
            created.PerformCreate(null);
            if (created.IsFinishing)
            {
                Destroy(created);
                Bring(Top);
                return;
            }
            created.PerformStart(false);
            created.PerformResume();
            InBackground = false;
            if (top != null && top != created)
            {
                if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    Destroy(top);
                }
                else
                {
                    Stop(top);
                }
            }
        }

        static void DoFinish(Activity activity)
        {
            if (!_stack.Contains(activity))
            {
                return;
            }
            var wasTop = activity == _stack.Last();
            Pause(activity);
            if (wasTop)
            {
                var below = _stack.Take(_stack.Count - 1).LastOrDefault(a => !a.IsFinishing);
                if (below != null && activity.Caller == below && activity.RequestCode >= 0)
                {
                    Bring(below, () => below.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData));
                }
                else
                {
                    Bring(below);
                }
            }
            Destroy(activity);
        }

        // Makes the activity the resumed one again (restarting it if it was stopped).
        static void Bring(Activity activity, Action beforeResume = null)
        {
            if (activity == null || activity.State == ActivityState.Resumed || InBackground)
            {
                return;
            }
            if (activity.State == ActivityState.Stopped)
            {
                activity.PerformStart(true);
            }
            beforeResume?.Invoke();
            activity.PerformResume();
        }

        static void Pause(Activity activity)
        {
            if (activity?.State == ActivityState.Resumed)
            {
                activity.ActionMode?.Finish();
                activity.PerformPause();
            }
        }

        static void Stop(Activity activity)
        {
            Pause(activity);
            if (activity?.State == ActivityState.Paused || activity?.State == ActivityState.Started)
            {
                activity.PerformStop();
            }
        }

        static void Destroy(Activity activity)
        {
            activity.IsFinishing = true;
            Stop(activity);
            if (activity.State != ActivityState.Destroyed)
            {
                activity.PerformDestroy();
            }
            _stack.Remove(activity);
            Dialog.Showing.RemoveAll(d => d.Context == activity);
        }

        // The device's home button: the app goes to the background; `resume` brings it back.
        public static void Home()
        {
            Run(() =>
            {
                Stop(Top);
                InBackground = true;
            });
        }

        public static void Resume()
        {
            Run(() =>
            {
                InBackground = false;
                Bring(Top);
            });
        }

        // The app's activity whose [IntentFilter] takes the intent, as Android resolves implicit intents.
        static Type Resolve(Intent intent)
        {
            var app = AppResources.App;
            if (app == null)
            {
                return null;
            }
            var type = intent.Type ?? (intent.Data == null ? null : ContentResolver.Instance.GetType(intent.Data));
            // The first matching type is taken. Android asks the user to choose when several
            // activities match.
            return AppResources.Types(app).FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Matches(f, intent, type)));
        }

        /// <summary>
        /// Filter categories are never checked here. Android adds the DEFAULT category to implicit
        /// intents and matches only filters that declare it.
        /// </summary>
        static bool Matches(IntentFilterAttribute filter, Intent intent, string type)
        {
            if (!filter.Actions.Contains(intent.Action))
            {
                return false;
            }
            var data = intent.Data;
            if (filter.DataScheme != null && data?.Scheme != filter.DataScheme)
            {
                return false;
            }
            if (filter.DataHost != null && filter.DataHost != "*" && data?.Host != filter.DataHost)
            {
                return false;
            }
            // The pattern is read as a .NET regular expression. Android's pathPattern is a simple
            // glob in which only '.', '*' and backslash escapes are special.
            if (filter.DataPathPattern != null && (data?.Path == null || !Regex.IsMatch(data.Path, "^" + filter.DataPathPattern.Replace(@"\\", @"\") + "$")))
            {
                return false;
            }
            if (filter.DataMimeType != null)
            {
                var wanted = filter.DataMimeType;
                return type != null && (wanted == type || wanted == "*/*" || (wanted.EndsWith("/*") && type.StartsWith(wanted.Substring(0, wanted.Length - 1))));
            }
            return true;
        }
    }
}
