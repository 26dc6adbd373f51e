/*
 * Android login screen that runs Facebook sign-in and passes the resulting access token to the
 * view model. OnCreate styles the recent-apps entry on API 21 and up, inflates the layout, then
 * creates a callback manager and registers a callback on the login button. OnActivityResult
 * forwards each activity result to that same manager, which is how the callback's success, cancel
 * or error handler gets triggered.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Content;
using MvvmCross.Droid.Support.V7.AppCompat;
using GarveRex.Portable.ViewModel;
using static Android.Graphics.Bitmap;
using static Android.Graphics.Color;
using ActivityManager = Android.App.ActivityManager;
using Build = Android.OS.Build;
using Bundle = Android.OS.Bundle;
using Result = Android.App.Result;
using Intent = Android.Content.Intent;
using Android.Graphics;
using GarveRex.Droid.Services;
using Xamarin.Facebook.Login;
using Xamarin.Facebook;
using Xamarin.Facebook.Login.Widget;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Views
{
	[Activity(Label = "GarveRex", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
	public class LoginView : MvxAppCompatActivity
	{
		/// <summary>
		/// Set in OnCreate and read in OnActivityResult, so it links the button's callback to the
		/// results that come back to this activity.
		/// </summary>
		ICallbackManager _callbackManager;

		public new LoginViewModel ViewModel
		{
			get { return (LoginViewModel)base.ViewModel; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// ActivityManager.TaskDescription and SetTaskDescription need API 21, so older devices
			// keep the default recents look.
			if ((int)Build.VERSION.SdkInt >= 21)
			{
				var taskImage = BitmapFactory.DecodeResource(Resources, Resource.Drawable.unnamed);
				var taskColor = new Color(ContextCompat.GetColor(this, Resource.Color.myPrimaryDark));
				SetTaskDescription(new ActivityManager.TaskDescription(null, taskImage, taskColor));
			}

			SetContentView(Resource.Layout.Login);

			var loginButton = FindViewById<LoginButton>(Resource.Id.login_button);

	        // Must exist before RegisterCallback below, and before any result reaches
	        // OnActivityResult.
	        _callbackManager = CallbackManagerFactory.Create();

			var loginCallback = new FacebookCallback<LoginResult>
			{
				HandleSuccess = async result =>
				{
					// The token comes from the SDK's current token, not from result; if it is null
					// nothing happens and no message is shown.
					if (AccessToken.CurrentAccessToken != null)
						await ViewModel.Login(AccessToken.CurrentAccessToken.Token);
				},
				HandleCancel = () =>
				{
				},
				HandleError = exception =>
				{
					ViewModel.ShowLoginFailedMessage();
					Globals.FireLogExceptionEvent(exception);
				}
			};

			loginButton.SetReadPermissions(new List<string> { "public_profile", "email", "user_birthday" });
			loginButton.RegisterCallback(_callbackManager, loginCallback);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Without this hand-off to the callback manager the handlers in OnCreate would not
			// run.
			_callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
		}
	}
}
