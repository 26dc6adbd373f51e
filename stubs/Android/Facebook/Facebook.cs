// Stand-in for the Facebook SDK's sign-in: the user the device names signs in; the token stays in the preferences.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using StandIn;

namespace Xamarin.Facebook
{
    public class AccessToken : Java.Lang.Object
    {
        const string TokenKey = "com.facebook.AccessTokenManager.CachedAccessToken";
        const string NameKey = "com.facebook.ProfileManager.CachedProfile";

        AccessToken(string token, string name)
        {
            Token = token;
            Name = name;
        }

        public string Token { get; }

        internal string Name { get; }

        public static AccessToken CurrentAccessToken
        {
            get
            {
                var token = Preferences.Get<string>(TokenKey, null);
                return token == null ? null : new AccessToken(token, Preferences.Get(NameKey, ""));
            }
        }

        internal static void SignIn(string name)
        {
            var old = CurrentAccessToken;
            Preferences.Set(NameKey, name);
            // The token is built from the user's name and kept in the preferences, whereas the
            // SDK's token is issued by Facebook's servers.
            Preferences.Set(TokenKey, "fb-token-" + name);
            AccessTokenTracker.Notify(old, CurrentAccessToken);
        }

        internal static void SignOut()
        {
            var old = CurrentAccessToken;
            Preferences.Remove(TokenKey);
            Preferences.Remove(NameKey);
            if (old != null)
            {
                AccessTokenTracker.Notify(old, null);
            }
        }
    }

    public class Profile : Java.Lang.Object
    {
        Profile(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The first name is just the name's first word here; the SDK takes the first name the
        /// profile carries.
        /// </summary>
        public string FirstName => Name.Split(' ')[0];

        public static Profile CurrentProfile
        {
            get
            {
                var token = AccessToken.CurrentAccessToken;
                // The profile comes straight from the cached token, while the SDK keeps the
                // current profile apart from the token and can load it after sign-in.
                return token == null ? null : new Profile(token.Name);
            }
        }
    }

    // Hears every change of the current access token from the moment it is made, as the SDK's tracker does.
    public abstract class AccessTokenTracker : Java.Lang.Object
    {
        static readonly List<AccessTokenTracker> Trackers = new List<AccessTokenTracker>();

        protected AccessTokenTracker()
        {
            lock (Trackers)
            {
                Trackers.Add(this);
            }
        }

        protected abstract void OnCurrentAccessTokenChanged(AccessToken oldAccessToken, AccessToken currentAccessToken);

        internal static void Notify(AccessToken oldAccessToken, AccessToken currentAccessToken)
        {
            AccessTokenTracker[] trackers;
            lock (Trackers)
            {
                trackers = Trackers.ToArray();
            }
            foreach (var tracker in trackers)
            {
                MainLoop.Post(() => tracker.OnCurrentAccessTokenChanged(oldAccessToken, currentAccessToken));
            }
        }
    }

    public class FacebookException : Exception
    {
        public FacebookException(string message) : base(message)
        {
        }
    }

    public interface IFacebookCallback : IJavaObject
    {
        void OnCancel();

        void OnError(FacebookException error);

        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager : IJavaObject
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    // Holds the callback that hears how a sign-in ended; the stand-in's sign-in answers it directly, not through an
    // activity result, so OnActivityResult has nothing to hand on.
    class CallbackManager : Java.Lang.Object, ICallbackManager
    {
        internal IFacebookCallback Callback { get; set; }

        public bool OnActivityResult(int requestCode, int resultCode, Intent data) => false;
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();
    }
}

namespace Xamarin.Facebook.Login
{
    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken accessToken)
        {
            AccessToken = accessToken;
        }

        public AccessToken AccessToken { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        ICallbackManager _callbackManager;

        public static LoginManager Instance { get; } = new LoginManager();

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            ((CallbackManager)callbackManager).Callback = callback;
            _callbackManager = callbackManager;
        }

        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions)
        {
            // The activity and the permissions are ignored; the SDK opens its login screen from
            // that activity and asks for those permissions.
            LogIn(_callbackManager);
        }

        public void LogOut()
        {
            AccessToken.SignOut();
        }

        // The user the device named signs in; with none named, sign-in fails as it would without an account.
        internal void LogIn(ICallbackManager callbackManager)
        {
            var callback = (callbackManager as CallbackManager)?.Callback;
            MainLoop.Post(() =>
            {
                var name = StandIn.Droid.FacebookAccounts.NextUser;
                if (string.IsNullOrEmpty(name))
                {
                    callback?.OnError(new FacebookException("No Facebook account signed in on this phone"));
                    return;
                }
                AccessToken.SignIn(name);
                callback?.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
            });
        }
    }
}

namespace StandIn.Droid
{
    public static class FacebookAccounts
    {
        // Who signs in to Facebook on this phone (the device's `facebook <name>`); null: nobody, sign-in fails.
        public static string NextUser { get; set; }
    }
}
