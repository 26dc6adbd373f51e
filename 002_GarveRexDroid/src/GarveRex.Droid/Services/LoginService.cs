/*
 * Android login support built on the Facebook SDK and an Azure mobile client service. LoginService
 * opens the Facebook login, then exchanges a Facebook access token for an Azure login and records
 * whether that login succeeded. FacebookCallback turns the SDK's cancel, error and success
 * callbacks into settable delegates. TokenTracker watches the Facebook access token and logs the
 * main view model out when the token becomes null.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Java.Lang;
using Java.Util.Logging;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Newtonsoft.Json.Linq;
using GarveRex.Portable.Model;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Services
{
	public class LoginService : Java.Lang.Object, ILoginService
	{
        string _token;
        bool _isAzureLoggedIn;
        IAzureMobileClientService _azureClientService;

		public string Token {
            get { return _token; }
        }

        public bool IsFbLoggedIn{
            // Based only on the SDK's current access token, independent of the Azure login state.
            get { return Xamarin.Facebook.AccessToken.CurrentAccessToken != null; }
        }

        public bool IsAzureLoggedIn{
            get { return _isAzureLoggedIn; }
        }

        public string FirstName{
			// Empty when there is no Facebook token; otherwise read from the SDK's current
			// profile.
			get { return IsFbLoggedIn ? Xamarin.Facebook.Profile.CurrentProfile.FirstName : string.Empty; }
        }

        public LoginService(IAzureMobileClientService azureClientService){
            _azureClientService = azureClientService;
        }

		/// <summary>
		/// Any existing Facebook session is logged out first so the login screen is shown again
		/// with these read permissions. The result arrives through the SDK callback, not as a
		/// return value.
		/// </summary>
		public void ShowFacebookLogin()
        {
			var top = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
			if (top == null)
                return;
            
			if (IsFbLoggedIn)
				LoginManager.Instance.LogOut ();

			LoginManager.Instance.LogInWithReadPermissions (top.Activity, new System.Collections.Generic.List<string> { "public_profile", "email", "user_birthday" });
            
        }
     
        public async Task<bool> Login(string accessToken = null)
        {
            // If no token is passed, the current Facebook token is used. With neither, it returns
            // false without contacting Azure.
            if (string.IsNullOrEmpty(accessToken))
            {
                if (IsFbLoggedIn)
                {
                    accessToken = Xamarin.Facebook.AccessToken.CurrentAccessToken.Token;
                }
                else
                    return false;
            }
            // The sync context is initialized before logging in, on every call.
            await _azureClientService.InitializeSyncContext();
            var validToken = await _azureClientService.LoginAsync(accessToken);
			// Token and login state change only on success, so a failed attempt leaves the
			// previous state unchanged.
			if (validToken)
            {
                _token = accessToken;
                _isAzureLoggedIn = true;
            }
			return validToken;
		}

        /// <summary>
        /// Ends the Facebook session, then the Azure one, and then clears the stored token and
        /// flag.
        /// </summary>
        public async Task Logout()
        {
            LoginManager.Instance.LogOut();
            await _azureClientService.LogoutAsync();
            _isAzureLoggedIn = false;
            _token = string.Empty;
        }
    }

	/// <summary>
	/// Each handler is optional; when a handler is unset, its callback does nothing. Copying the
	/// delegate to a local before the null check means a handler replaced in between is not invoked
	/// as null.
	/// </summary>
	public class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback
		where TResult : Java.Lang.Object
	{
		public Action HandleCancel { get; set; }

		public Action<FacebookException> HandleError { get; set; }

		public Action<TResult> HandleSuccess { get; set; }

		public void OnCancel()
		{
			var c = HandleCancel;
			if (c != null)
				c();
		}

		public void OnError(FacebookException error)
		{
			var c = HandleError;
			if (c != null)
				c(error);
		}

		public void OnSuccess(Java.Lang.Object result)
		{
			var c = HandleSuccess;
			if (c != null)
				c(result.JavaCast<TResult>());
		}
	}

    public class TokenTracker : Xamarin.Facebook.AccessTokenTracker
    {
        MainViewModel _viewModel;

        public TokenTracker(MainViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Reacts only when the token becomes null, which logs out through the view model; token
        /// refreshes are ignored.
        /// </summary>
        protected async override void OnCurrentAccessTokenChanged(Xamarin.Facebook.AccessToken oldAccessToken, Xamarin.Facebook.AccessToken currentAccessToken)
        {
            if (currentAccessToken == null)
                await _viewModel.Logout();
        }
    }
}
