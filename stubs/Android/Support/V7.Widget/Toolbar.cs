// Stand-in for AppCompat's widgets: Toolbar (a title and a navigation button, named "navigation" on the device's
// screen), CardView, AppCompatImageButton, SwitchCompat and ShareActionProvider (its share intent goes to another app).
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn.Droid;

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        View.IOnClickListener _navigationListener;
        Activity _upActivity;

        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public string Title { get; set; }

        internal AppCompatImageButton NavigationButton { get; private set; }

        public void SetNavigationIcon(int resId)
        {
            EnsureNavigationButton().SetImageResource(resId);
        }

        public void SetNavigationOnClickListener(View.IOnClickListener listener)
        {
            EnsureNavigationButton();
            _navigationListener = listener;
        }

        // The action bar's up button: without a listener of its own, it selects "home" in the activity's options.
        internal void ShowUp(Activity activity)
        {
            _upActivity = activity;
            if (activity != null)
            {
                EnsureNavigationButton();
            }
        }

        AppCompatImageButton EnsureNavigationButton()
        {
            if (NavigationButton == null)
            {
                NavigationButton = new AppCompatImageButton(Context) { Id = AppResources.Id("id", "navigation") };
                NavigationButton.Click += (sender, e) =>
                {
                    if (_navigationListener != null)
                    {
                        _navigationListener.OnClick(NavigationButton);
                    }
                    else
                    {
                        _upActivity?.OnOptionsItemSelected(StandIn.Droid.Menu.Home);
                    }
                };
                AddView(NavigationButton, 0);
            }
            return NavigationButton;
        }

        public override string DescribeState() => Title == null ? "" : "\"" + Title + "\"";
    }

    public class CardView : FrameLayout
    {
        public CardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CardView(Context context) : base(context)
        {
        }

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Sets a plain view background in this stub; the real CardView keeps its rounded card
        /// background and changes only its color.
        /// </summary>
        public void SetCardBackgroundColor(int color)
        {
            SetBackgroundColor(new Graphics.Color(color));
        }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context)
        {
        }

        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ShareActionProvider : V4.View.ActionProvider
    {
        Intent _shareIntent;

        public ShareActionProvider(Context context) : base(context)
        {
        }

        public void SetShareIntent(Intent shareIntent)
        {
            _shareIntent = shareIntent;
        }

        // The user picks a target app from the share menu.
        public override bool OnPerformDefaultAction()
        {
            if (_shareIntent == null)
            {
                return false;
            }
            Context.StartActivity(_shareIntent);
            return true;
        }
    }
}
