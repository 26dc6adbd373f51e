// Stand-in for the AppCompat library (Android.Support.V7.App): AppCompatActivity, its action bar (a Toolbar the
// activity sets; its up button selects Android.Resource.Id.Home), AppCompatDelegate for other activities, and the
// AppCompat AlertDialog.
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Java.Lang;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar => AppCompatBar ?? (AppCompatBar = new ActionBar(this, null));

        public void SetSupportActionBar(Toolbar toolbar)
        {
            AppCompatBar = new ActionBar(this, toolbar);
        }
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _activity;

        internal ActionBar(Activity activity, Toolbar toolbar)
        {
            _activity = activity;
            Toolbar = toolbar;
            if (toolbar != null)
            {
                toolbar.Title = activity.Title;
            }
        }

        internal Toolbar Toolbar { get; }

        // The up button is shown: the device can select "home".
        internal bool HomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            HomeAsUp = showHomeAsUp;
            Toolbar?.ShowUp(showHomeAsUp ? _activity : null);
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
            if (Toolbar != null)
            {
                Toolbar.Title = showTitle ? _activity.Title : null;
            }
        }

        /// <summary>
        /// Does nothing in this stub, while the real SetHomeAsUpIndicator replaces the up button's
        /// icon with the given drawable.
        /// </summary>
        public void SetHomeAsUpIndicator(int resId)
        {
        }

        public void SetHomeButtonEnabled(bool enabled)
        {
        }
    }

    public interface IAppCompatCallback : Runtime.IJavaObject
    {
    }

    public class AppCompatDelegate : Java.Lang.Object
    {
        readonly Activity _activity;

        AppCompatDelegate(Activity activity)
        {
            _activity = activity;
        }

        public static AppCompatDelegate Create(Activity activity, IAppCompatCallback callback) => new AppCompatDelegate(activity);

        public ActionBar SupportActionBar => _activity.AppCompatBar;

        public void SetSupportActionBar(Toolbar toolbar)
        {
            _activity.AppCompatBar = new ActionBar(_activity, toolbar);
        }

        public MenuInflater MenuInflater => new MenuInflater(_activity);

        public void SetContentView(int resId)
        {
            _activity.SetContentViewInternal(new LayoutInflater(_activity).Inflate(resId, null));
        }

        public void SetContentView(View view)
        {
            _activity.SetContentViewInternal(view);
        }

        public void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            _activity.SetContentViewInternal(view);
        }

        public void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            _activity.Content.AddView(view, @params);
        }

        public void SetTitle(ICharSequence title)
        {
            if (_activity.AppCompatBar?.Toolbar?.Title != null)
            {
                _activity.AppCompatBar.Toolbar.Title = title?.ToString();
            }
        }

        public void InvalidateOptionsMenu()
        {
            _activity.ResetOptionsMenu();
        }

        /// <summary>
        /// Does nothing in this stub; the real InstallViewFactory installs an inflater factory that
        /// swaps framework widgets for their AppCompat versions.
        /// </summary>
        public void InstallViewFactory()
        {
        }

        /// <summary>
        /// This and the lifecycle forwards below do nothing in this stub, whereas the real delegate
        /// does its own setup and teardown in them.
        /// </summary>
        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnPostCreate(Bundle savedInstanceState)
        {
        }

        public void OnPostResume()
        {
        }

        public void OnStop()
        {
        }

        public void OnDestroy()
        {
        }

        public void OnConfigurationChanged(Configuration newConfig)
        {
        }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        internal AlertDialog(Context context) : base(context)
        {
        }

        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(new AlertDialog(context))
            {
            }

            /// <summary>
            /// The theme resource is ignored in this stub; the real builder styles the dialog with
            /// it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public new Builder SetTitle(string title) => (Builder)base.SetTitle(title);

            public new Builder SetMessage(string message) => (Builder)base.SetMessage(message);

            public new Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetPositiveButton(text, handler);

            public new Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => (Builder)base.SetNegativeButton(text, handler);

            public new Builder SetView(View view) => (Builder)base.SetView(view);

            public new Builder SetCancelable(bool cancelable) => (Builder)base.SetCancelable(cancelable);

            /// <summary>
            /// Gives back the same dialog on every call in this stub, while the real Create builds
            /// a new dialog each time.
            /// </summary>
            public new AlertDialog Create() => (AlertDialog)Dialog;

            public AlertDialog Show()
            {
                Dialog.Show();
                return (AlertDialog)Dialog;
            }
        }
    }
}
