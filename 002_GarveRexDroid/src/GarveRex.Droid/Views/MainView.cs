/*
 * Builds the main screen: a four-page ViewPager of fragments, each bound to a child view model of
 * MainViewModel, with a TabLayout whose icons follow the selected page. A floating action menu
 * with a white overlay starts the different run types, and back presses close it before leaving.
 * The options menu shows login or logout from ViewModel.IsLoggedIn. Facebook login results come
 * back through OnActivityResult into a callback manager registered in OnCreate, which then logs in
 * through the view model. On resume the view model syncs without blocking, and on destroy its
 * events are unsubscribed.
 */
using System;
using System.Collections.Generic;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.Content.Res;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Clans.Fab;

using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Support.V7.AppCompat;

using Nito.AsyncEx;

using Plugin.Permissions;

using GarveRex.Droid.Services;
using GarveRex.Droid.Views.Fragments;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;

using Xamarin.Facebook;
using Xamarin.Facebook.Login;

using static Xamarin.Insights;

using ActionBarDrawerToggle = Android.Support.V7.App.ActionBarDrawerToggle;
using FloatingActionButton = Clans.Fab.FloatingActionButton;
using Fragment = Android.Support.V4.App.Fragment;
using LaunchMode = Android.Content.PM.LaunchMode;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GarveRex.Droid.Views
{
    /// <summary>
    /// SingleTask keeps one instance of this activity in its task, and AdjustNothing leaves the
    /// layout unchanged when the soft keyboard opens.
    /// </summary>
    [Activity(Label = "GarveRex", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTask, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustNothing)]
    public class MainView : MvxAppCompatActivity, ViewPager.IOnPageChangeListener, View.IOnClickListener
    {
        private TabLayout _pageIndicator;
        private MainViewPagerAdapter _adapter;

        private View _whiteOverlayView;

        private FloatingActionMenu _fabMenu;

        private FloatingActionButton _pacerFab;
        private FloatingActionButton _intervalsFab;
        private FloatingActionButton _logRunFab;

        private TokenTracker _tokenTracker;

        /// <summary>
        /// Created in SetupLoginManager and fed by OnActivityResult, so Facebook login results
        /// reach the registered callback.
        /// </summary>
        private ICallbackManager _callbackManager;

        /// <summary>
        /// The explicit cast throws if the framework attached a view model of another type.
        /// </summary>
        public MainViewModel ViewModel
        {
            get { return (MainViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

		public ViewPager ViewPager { get; set; }

		public Toolbar Toolbar { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            // Makes sure MvvmCross setup has run before base.OnCreate, where the framework
            // attaches the view model that the fragment list below reads.
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();

			base.OnCreate(bundle);

            // SetTaskDescription exists only from Lollipop on; it gives the recents entry this
            // bitmap and the window background colour.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Bitmap bm = BitmapFactory.DecodeResource(Resources, Resource.Drawable.comet_rat);
                SetTaskDescription(new ActivityManager.TaskDescription(null, bm, new Color(ContextCompat.GetColor(this, Resource.Color.windowBackgroundColor))));
            }

            SetContentView(Resource.Layout.view_main);
            SetupLoginManager();

            // List order is page order, so index 0, the home page, is also the tab first drawn as
            // selected.
            var fragments = new List<FragmentInfo>()
            {
                new MainPageFragmentInfo()
                {
                    FragmentType = typeof(HomeFragment),
                    ViewModel = ViewModel.HomeViewModel,
                },
                new MainPageFragmentInfo()
                {
                    FragmentType = typeof(DiaryListFragment),
                    ViewModel = ViewModel.DiaryListViewModel,
                },
                new MainPageFragmentInfo()
                {
                    FragmentType = typeof(StatsFragment),
                    ViewModel = ViewModel.StatsViewModel,
                },
                new MainPageFragmentInfo()
                {
                    FragmentType = typeof(GearFragment),
                    ViewModel = ViewModel.GearViewModel,
                }
            };

            ViewPager = FindViewById<ViewPager>(Resource.Id.pager);
            ViewPager.AddOnPageChangeListener(this);
            _adapter = new MainViewPagerAdapter(this, SupportFragmentManager, fragments);

            // A limit of 5 is above the four pages, so every fragment stays alive off screen
            // instead of being destroyed and rebuilt on swipe.
            ViewPager.OffscreenPageLimit = 5;
            ViewPager.Adapter = _adapter;

            _pageIndicator = FindViewById<TabLayout>(Resource.Id.whale);
            // SetupWithViewPager creates one tab per adapter page, and the loop then sets each
            // tab's icon, passing true only for tab 0, the page shown at start.
            _pageIndicator.SetupWithViewPager(ViewPager);
            for (int i = 0; i < _pageIndicator.TabCount; ++i)
            {
                _pageIndicator.GetTabAt(i).SetIcon(_adapter.GetTabIcon(i, (i == 0)));
            }

            var logo = FindViewById<TextView>(Resource.Id.title_GarveRex);
            // The logo text uses a typeface read from the bundled asset Fonts/bauhaus.ttf.
            var bauhaus = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/bauhaus.ttf");
            logo.SetTypeface(bauhaus, TypefaceStyle.Normal);

            Toolbar = FindViewById<Toolbar>(Resource.Id.main_toolbar);
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
            }

            // Title and home/up are turned off, and the logo TextView above stands in for the
            // title.
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            SupportActionBar.SetHomeButtonEnabled(false);

            _whiteOverlayView = FindViewById<View>(Resource.Id.lightleak_view);

            _fabMenu = FindViewById<FloatingActionMenu>(Resource.Id.fab_menu);
            _fabMenu.MenuIconView.SetImageDrawable(ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_arrow_down_white_24dp, null));
            // The menu's own icon animation is off because OpenFabMenu and CloseFabMenu swap the
            // icon drawable themselves.
            _fabMenu.IconAnimated = false;

            // Sends menu-button taps to OnClick, which chooses between opening the menu and
            // starting a run.
            _fabMenu.SetOnMenuButtonClickListener(this);

            _pacerFab = FindViewById<FloatingActionButton>(Resource.Id.fab_menu_pacer);
            _intervalsFab = FindViewById<FloatingActionButton>(Resource.Id.fab_menu_intervals);
            _logRunFab = FindViewById<FloatingActionButton>(Resource.Id.fab_menu_log);

            _pacerFab.Click += PacerFabOnClick;
            _intervalsFab.Click += IntervalsFabOnClick;
            _logRunFab.Click += LogRunFabOnClick;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.principal, menu);
            return true;
        }

        /// <summary>
        /// Looks up setOptionalIconsVisible(boolean) on the menu's Java class through JNI and calls
        /// it with true, so overflow items show their icons; if the lookup or call fails, the error
        /// is only logged and preparation goes on.
        /// </summary>
        protected override bool OnPrepareOptionsPanel(View view, IMenu menu)
        {
            if (menu != null)
            {
                try
                {
                    var methodId = JNIEnv.GetMethodID(JNIEnv.GetObjectClass(menu.Handle), "setOptionalIconsVisible", "(Z)V");
                    JNIEnv.CallVoidMethod(menu.Handle, methodId, new JValue(true));
                }
                catch (Exception e)
                {
                    Log.Error("MainActivity", "Something went wrong calling setOptionalIconsVisible(Z), exception: {0}", e.Message);
                }
            }

            // Exactly one of the login and logout items is visible, chosen from IsLoggedIn each
            // time the panel is prepared.
            if (ViewModel.IsLoggedIn)
            {
                menu.FindItem(Resource.Id.menu_item_login).SetVisible(false);
                menu.FindItem(Resource.Id.menu_item_logout).SetVisible(true);
            }
            else
            {
                menu.FindItem(Resource.Id.menu_item_login).SetVisible(true);
                menu.FindItem(Resource.Id.menu_item_logout).SetVisible(false);
            }

			return base.OnPrepareOptionsPanel(view, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Settings opens SettingsView directly, and every other known item is handed to the
            // view model. An unknown id returns false, so the item counts as not handled here.
            switch (item.ItemId)
            {
                case Resource.Id.menu_item_settings:
                    StartActivity(typeof(SettingsView));
                    break;
                case Resource.Id.menu_item_help:
                    ViewModel.ShowHelp();
                    break;
                case Resource.Id.menu_item_email:
                    ViewModel.SendEmail();
                    break;
                case Resource.Id.menu_item_rateme:
                    ViewModel.RateApp();
                    break;
                case Resource.Id.menu_item_logout:
                    ViewModel.LogoutCommand.Execute();
                    break;
                case Resource.Id.menu_item_login:
                    ViewModel.ShowFacebookLogin();
                    break;
                default:
                    return false;
            }

            return true;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // NotifyTaskCompletion starts the view model's foreground sync as a task, so OnResume
            // returns without waiting for it; the wrapper is not kept.
            NotifyTaskCompletion.Create(ViewModel.SyncWhenForegrounded);
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // Drops the view model's event subscriptions before the activity is torn down.
            ViewModel.UnsubscribeEvents();
            base.OnDestroy();
        }

        private void CreateLocationTurnedOffDialog()
        {
            // Display a dialog asking the user to go to settings to turn on GPS
            var alert = new AlertDialog.Builder(this);
            alert.SetMessage(Resources.GetString(Resource.String.dialog_text_locationsettings));
            alert.SetTitle(Resources.GetString(Resource.String.dialog_title_locationsettings));
            alert.SetPositiveButton(Resources.GetString(Resource.String.dialog_action_positive), (o, args) =>
            {
                // The positive button opens the system location settings screen, and the negative
                // button only dismisses the dialog.
                var intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                StartActivity(intent);
            });
            alert.SetNegativeButton(Resources.GetString(Resource.String.dialog_action_negative), (o, args) => { });
            alert.Create().Show();
        }

        public void OnPageScrollStateChanged(int state) { }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

        public void OnPageSelected(int position)
        {
            // The page listener is added in OnCreate before _pageIndicator is assigned, so a page
            // event in that gap returns here.
            if (_pageIndicator == null)
            {
                return;
            }

            // Resets every tab icon and uses the selected variant only for the tab at position;
            // for example, selecting page 2 gives tabs 0, 1 and 3 their unselected icons.
            for (int i = 0; i < _pageIndicator.TabCount; ++i)
            {
                _pageIndicator.GetTabAt(i).SetIcon(_adapter.GetTabIcon(i, (i == position)));
            }
        }

        private void LogRunFabOnClick(object sender, EventArgs eventArgs)
        {
            // Each sub-button runs its view-model command and then closes the menu, which also
            // hides the overlay and restores the arrow icon.
            ViewModel.LogRunCommand.Execute(200);
            CloseFabMenu();
        }

        private void IntervalsFabOnClick(object sender, EventArgs e)
        {
            ViewModel.IntervalRunCommand.Execute(200);
            CloseFabMenu();
        }

        private void PacerFabOnClick(object sender, EventArgs eventArgs)
        {
            ViewModel.PacerRunCommand.Execute(200);
            CloseFabMenu();
        }

        public void OnClick(View v)
        {
            // The first tap opens the menu, and a second tap while it is open starts a run through
            // BeginRunCommand and closes it.
            if (_fabMenu.IsOpened)
            {
                ViewModel.BeginRunCommand.Execute(200);
                CloseFabMenu();
            }
            else
            {
                OpenFabMenu();
            }
        }

        private void OpenFabMenu()
        {
            // While the menu is open, the white overlay shows and the menu icon switches to a
            // close icon; CloseFabMenu reverses both.
            _whiteOverlayView.Visibility = ViewStates.Visible;
            _fabMenu.Open(true);
            _fabMenu.MenuIconView.SetImageDrawable(ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_close_white_24dp, null));
        }

        private void CloseFabMenu()
        {
            _fabMenu.Close(true);
            _whiteOverlayView.Visibility = ViewStates.Gone;
            _fabMenu.MenuIconView.SetImageDrawable(ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_arrow_down_white_24dp, null));
        }

        private void SetupLoginManager()
        {
            // The callback manager has to exist before LoginManager registers the callback against
            // it.
            _callbackManager = CallbackManagerFactory.Create();

            var facebookCallback = new FacebookCallback<LoginResult>
            {
                HandleSuccess = async result =>
                {
                    // On success, the view model logs in with the current access token's token
                    // string, and nothing happens if there is no current token.
                    if (AccessToken.CurrentAccessToken != null)
                    {
                        await ViewModel.Login(Xamarin.Facebook.AccessToken.CurrentAccessToken.Token);
                    }
                },
                HandleCancel = () =>
                {
                    return;
                },
                HandleError = (exception) =>
                {
                    // A login error shows a failure message and raises the global exception-log
                    // event at Warning severity, with null as its second argument.
                    ViewModel.ShowLoginFailedMessage();
                    Globals.FireLogExceptionEvent(exception, null, Severity.Warning);
                }
            };

            LoginManager.Instance.RegisterCallback(_callbackManager, facebookCallback);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Forwards every activity result to the Facebook callback manager, which is how login
            // results reach the callback set up in SetupLoginManager.
            _callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Hands permission results to Plugin.Permissions so its pending permission requests
			// can complete.
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

        public override void OnBackPressed()
        {
            // Back closes an open action menu first, and the activity handles back normally only
            // when the menu is closed.
            if (_fabMenu != null && _fabMenu.IsOpened)
            {
                CloseFabMenu();
            }
            else
            {
                base.OnBackPressed();
            }
        }
    }
}
