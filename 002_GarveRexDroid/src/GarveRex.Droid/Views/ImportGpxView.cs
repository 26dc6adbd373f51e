/*
 * Opens GPX files handed to the app by other apps or links and passes their text to
 * ImportGpxViewModel. The intent filters match .gpx paths over http, https and file, plus content
 * and file URIs with the GPX MIME type. NoHistory keeps this activity off the back stack. Before
 * the app's first launch it sends the user to login instead of importing.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using MvvmCross.Droid.Support.V7.AppCompat;
using System;
using Android.Locations;
using System.IO;
using GarveRex.Portable.ViewModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using GarveRex.Droid.Services;
using GarveRex.Portable.Utilities;
using Environment = Android.OS.Environment;
using Android.Provider;
using Android.Graphics;
using Android.Net;
using GarveRex.Portable.Services;

namespace GarveRex.Droid.Views
{
	[Activity(Label = "GarveRex", Theme="@style/MainTheme.SplashScreen", LaunchMode = LaunchMode.SingleTop, NoHistory = true)]
	[IntentFilter(new string[] { Android.Content.Intent.ActionView },
		DataScheme = "http",
 		DataPathPattern = ".*\\\\.gpx",
 		DataHost = "*",
 		Categories = new string[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
 		Icon = "@mipmap/ic_launcher")]

	[IntentFilter(new string[] { Android.Content.Intent.ActionView },
 		DataScheme = "https",
 		DataPathPattern = ".*\\\\.gpx",
 		DataHost = "*",
 		Categories = new string[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
 		Icon = "@mipmap/ic_launcher")]

	[IntentFilter(new string[] { Android.Content.Intent.ActionView },
 		DataScheme = "file",
 		DataPathPattern = ".*\\\\.gpx",
 		DataHost = "*",
 		Categories = new string[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
 		Icon = "@mipmap/ic_launcher")]

	[IntentFilter(new string[] { Android.Content.Intent.ActionView },
		DataScheme = "content",
		DataMimeType = "application/gpx+xml",
		Categories = new string[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
		Icon = "@mipmap/ic_launcher")]

	[IntentFilter(new string[] { Android.Content.Intent.ActionView },
		DataScheme = "file",
		DataMimeType = "application/gpx+xml",
		Categories = new string[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
		Icon = "@mipmap/ic_launcher")]

	public class ImportGpxView : MvxAppCompatActivity
	{
		protected override void OnCreate (Bundle bundle)
		{
			// The activity can be started directly by an outside intent, so the MvvmCross setup is
			// made ready before base.OnCreate attaches the view model.
			MvvmCross.Droid.Platform.MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
			base.OnCreate (bundle);

			if (Globals.Settings.HasBeenLaunchedSetting) {
				HandleIntent ();
			} else {
				((ImportGpxViewModel)ViewModel).NavigateToLogin ();
			}
		}

		// Fills gpxText according to the URI scheme. Read errors are logged, not thrown. For a
		// failed read, an unknown scheme or a non-View action, gpxText stays empty and is still
		// passed to ImportGpxFile.
		private async void HandleIntent() {
			string action = Intent.Action;
			string gpxText = string.Empty;
			Android.Net.Uri data = null;

			if (Intent.ActionView.Equals (action)) {
				try {
					data = Intent.Data;

					// Content URIs can only be opened through the ContentResolver, not by file
					// path.
					if (data.Scheme == "content") {
						var stream = ContentResolver.OpenInputStream (data);
						using (var contentReader = new StreamReader(stream)) {
							gpxText = contentReader.ReadToEnd ();
							stream.Close ();
						}
					} 

				} catch (Exception ex) {
					Globals.FireLogExceptionEvent (ex);
				}
			}

			// A file URI is read straight from its path. This check runs only when data was set
			// inside the View branch above.
			if (data != null && data.Scheme == "file") {
				try {
					gpxText = System.IO.File.ReadAllText (data.Path);
				} catch (Exception ex) {
					Globals.FireLogExceptionEvent (ex);
				}
			}

			// Downloads the file text. Because of the await, ImportGpxFile runs only after the
			// download finishes or fails.
			if (data != null && (data.Scheme == "http" || data.Scheme == "https")) {
				try {
					using (var client = new System.Net.Http.HttpClient ()) {
						gpxText = await client.GetStringAsync (data.ToString ());
					}
				} catch (Exception ex) {
					Globals.FireLogExceptionEvent (ex);
				}
			}

			(ViewModel as ImportGpxViewModel).ImportGpxFile(gpxText);
		}
	}
}
