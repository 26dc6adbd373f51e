// Stand-in for the Facebook SDK's LoginButton: a tap signs the device's Facebook user in, or out when signed in.
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Xamarin.Facebook.Login.Widget
{
    public class LoginButton : Button
    {
        ICallbackManager _callbackManager;

        public LoginButton(Context context) : base(context)
        {
        }

        public LoginButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override string Text
        {
            get => AccessToken.CurrentAccessToken == null ? "Log in with Facebook" : "Log out";
            set { }
        }

        /// <summary>
        /// The permissions are dropped here; the SDK's button asks for them at sign-in.
        /// </summary>
        public void SetReadPermissions(IList<string> permissions)
        {
        }

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).Callback = callback;
            _callbackManager = callbackManager;
        }

        public override bool PerformClick()
        {
            if (AccessToken.CurrentAccessToken == null)
            {
                LoginManager.Instance.LogIn(_callbackManager);
            }
            else
            {
                LoginManager.Instance.LogOut();
            }
            base.PerformClick();
            return true;
        }
    }
}
