// Stand-in for android.app.Activity: one screen. StandIn.Droid.Activities drives its lifecycle in Android's order;
// its content is the view tree inflated from the layout XML, its options menu is inflated from the menu XML.
using System;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using StandIn.Droid;

namespace Android.App
{
    public class Activity : ContextThemeWrapper
    {
        FragmentManager _fragmentManager;
        Menu _optionsMenu;
        string _title;

        public Activity()
        {
            Decor = new LinearLayout(this);
            Content = new FrameLayout(this) { Id = Android.Resource.Id.Content };
            Decor.AddView(Content);
            _title = AppResources.Resolve(GetType().GetCustomAttribute<ActivityAttribute>()?.Label);
        }

        internal LinearLayout Decor { get; }

        internal FrameLayout Content { get; }

        internal ActivityState State { get; set; }

        internal Activity Caller { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        internal ActionMode ActionMode { get; set; }

        // The AppCompat action bar (a Toolbar the activity set), whose up button selects Android.Resource.Id.Home.
        internal Support.V7.App.ActionBar AppCompatBar { get; set; }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; internal set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnTitleChanged(new Java.Lang.String(value), Graphics.Color.Black);
            }
        }

        public FragmentManager FragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

        public virtual LayoutInflater LayoutInflater => new LayoutInflater(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            new LayoutInflater(this).Inflate(layoutResID, Content, true);
        }

        public virtual void SetContentView(View view)
        {
            SetContentViewInternal(view);
        }

        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            SetContentViewInternal(view);
        }

        internal void SetContentViewInternal(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            Content.AddView(view, @params);
        }

        public View FindViewById(int id) => Decor.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Decor.FindViewById<T>(id);

        public override void StartActivity(Intent intent)
        {
            Activities.Start(intent, this, -1);
        }

        public virtual void Finish()
        {
            Activities.Finish(this);
        }

        public void RunOnUiThread(Action action)
        {
            StandIn.MainLoop.Run(action);
        }

        /// <summary>
        /// Ignores the description, where Android uses its label, icon and colour for the task's
        /// entry on the recent-apps screen.
        /// </summary>
        public void SetTaskDescription(ActivityManager.TaskDescription taskDescription)
        {
        }

        public void RegisterForContextMenu(View view)
        {
            view.HasContextMenu = true;
        }

        public void OpenContextMenu(View view)
        {
            AndroidDevice.OpenContextMenu(this, view);
        }

        public ActionMode StartActionMode(ActionMode.ICallback callback)
        {
            ActionMode?.Finish();
            var mode = new ActionMode(this, callback);
            if (!callback.OnCreateActionMode(mode, mode.Menu))
            {
                return null;
            }
            callback.OnPrepareActionMode(mode, mode.Menu);
            ActionMode = mode;
            return mode;
        }

        public virtual void InvalidateOptionsMenu()
        {
            ResetOptionsMenu();
        }

        internal void ResetOptionsMenu()
        {
            _optionsMenu = null;
        }

        // The options menu as the user would open it: created once (until invalidated), prepared each time.
        internal Menu PrepareOptionsMenu()
        {
            if (_optionsMenu == null)
            {
                var menu = new Menu(this);
                _optionsMenu = OnCreateOptionsMenu(menu) ? menu : new Menu(this);
            }
            OnPrepareOptionsPanel(null, _optionsMenu);
            return _optionsMenu;
        }

        /// <summary>
        /// Returns false, where Android's default returns true. Either way no items are added, and
        /// PrepareOptionsMenu then keeps an empty menu.
        /// </summary>
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        protected virtual bool OnPrepareOptionsPanel(View view, IMenu menu) => OnPrepareOptionsMenu(menu);

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item) => false;

        /// <summary>
        /// Only finishes the activity. Android first collapses an expanded action view and pops the
        /// fragment back stack, finishing only when neither applies.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnTitleChanged(ICharSequence title, Graphics.Color color)
        {
        }

        // The lifecycle as StandIn.Droid.Activities drives it; fragments follow their host.
        internal virtual void PerformCreate(Bundle state)
        {
            State = ActivityState.Created;
            OnCreate(state);
            MoveFragments(ActivityState.Created);
            OnPostCreate(state);
        }

        internal void PerformStart(bool restart)
        {
            if (restart)
            {
                OnRestart();
            }
            OnStart();
            State = ActivityState.Started;
            MoveFragments(ActivityState.Started);
        }

        internal void PerformResume()
        {
            OnResume();
            State = ActivityState.Resumed;
            MoveFragments(ActivityState.Resumed);
            OnPostResume();
            if (_optionsMenu == null)
            {
                PrepareOptionsMenu();
            }
        }

        internal virtual void MoveFragments(ActivityState state)
        {
            _fragmentManager?.Move(state);
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void PerformPause()
        {
            MoveFragments(ActivityState.Started);
            OnPause();
            State = ActivityState.Paused;
        }

        internal void PerformStop()
        {
            MoveFragments(ActivityState.Created);
            OnStop();
            State = ActivityState.Stopped;
        }

        internal void PerformDestroy()
        {
            MoveFragments(ActivityState.Destroyed);
            OnDestroy();
            State = ActivityState.Destroyed;
        }
    }

    /// <summary>
    /// Only Canceled is defined here. Android's Result also has Ok (-1) and FirstUser (1), so those
    /// results cannot be named through this enum.
    /// </summary>
    public enum Result
    {
        Canceled = 0,
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class TaskDescription : Java.Lang.Object
        {
            public TaskDescription(string label, Graphics.Bitmap icon, int colorPrimary)
            {
            }
        }
    }

    public class ListActivity : Activity
    {
    }
}
