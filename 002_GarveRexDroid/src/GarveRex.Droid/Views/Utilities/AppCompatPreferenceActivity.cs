/*
 * Lets a PreferenceActivity use AppCompat features such as a support toolbar, action bar and menu
 * inflater. Content, menu, title and lifecycle calls are routed to an AppCompatDelegate that is
 * created the first time it is needed. OnCreate reaches the delegate before the base class.
 * Post-create, post-resume, configuration, stop and destroy reach it after the base class has run.
 */
using System;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace GarveRex.Droid.Views.Utilities
{
    public abstract class AppCompatPreferenceActivity : PreferenceActivity
    {
        private AppCompatDelegate _delegate;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The view factory has to be installed before base.OnCreate, so that views inflated
            // later get the AppCompat versions.
            Delegate.InstallViewFactory();
            Delegate.OnCreate(savedInstanceState);
            base.OnCreate(savedInstanceState);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            Delegate.OnPostCreate(savedInstanceState);
        }

        public ActionBar SupportActionBar => Delegate.SupportActionBar;

        public void SetSupportActionBar(Toolbar toolbar)
        {
            Delegate.SetSupportActionBar(toolbar);
        }

        public override MenuInflater MenuInflater => Delegate.MenuInflater;

        /// <summary>
        /// Content goes through the delegate rather than the framework, so the layout sits inside
        /// the AppCompat decor that holds the support action bar.
        /// </summary>
        public override void SetContentView(int layoutResID)
        {
            Delegate.SetContentView(layoutResID);
        }

        public override void SetContentView(View view)
        {
            Delegate.SetContentView(view);
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            Delegate.SetContentView(view, @params);
        }

        public override void AddContentView(View view, ViewGroup.LayoutParams @params)
        {
            Delegate.AddContentView(view, @params);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            Delegate.OnPostResume();
        }

        protected override void OnTitleChanged(ICharSequence title, Color color)
        {
            base.OnTitleChanged(title, color);
            Delegate.SetTitle(title);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            Delegate.OnConfigurationChanged(newConfig);
        }

        protected override void OnStop()
        {
            base.OnStop();
            Delegate.OnStop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Delegate.OnDestroy();
        }

        public override void InvalidateOptionsMenu()
        {
            Delegate.InvalidateOptionsMenu();
        }

        /// <summary>
        /// Created on first access and then reused; the null argument attaches no extra callback.
        /// </summary>
        private AppCompatDelegate Delegate
        {
            get
            {
                if (_delegate == null)
                {
                    _delegate = AppCompatDelegate.Create(this, null);
                }
                return _delegate;
            }
        }
    }
}
