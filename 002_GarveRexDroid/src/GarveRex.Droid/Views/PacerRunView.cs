/*
 * Android activity for a pacer run that shows the recorded path on a Google map and reacts to view
 * model events with pause and surrender dialogs. OnCreate requests the map through MapUtility.
 * OnMapReady sets up the map and its start and current-position markers, and OnMapLoaded marks the
 * map as drawable. OnResume subscribes to view model events, stops background recording and
 * redraws, while OnPause undoes those subscriptions and starts background recording, toggling
 * Globals.RunningInBackground. UpdateMap redraws incrementally, with one polyline per path
 * segment, and then fits the camera to every point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platform;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.ViewModel;
using GarveRex.Droid.Converters;
using GarveRex.Droid.Views.Fragments;
using GarveRex.Droid.Views.Utilities;
using Xamarin;
using Fragment = Android.Support.V4.App.Fragment;
using Fab = Clans.Fab.FloatingActionButton;
using MvvmCross.Droid.Support.V4;

namespace GarveRex.Droid.Views
{
	[Activity(Theme = "@style/MainTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class PacerRunView : BaseRunView, IDialogInterface
	{
		private const string PauseDialogTag = "Pacer Pause Menu Dialog";
		private GoogleMap _mapControl;
		/// <summary>
		/// Parallel to ViewModel.PathSegments: the polyline at index i draws segment i, which is
		/// what lets UpdateMap add only the missing ones.
		/// </summary>
		private List<Polyline> _mapPolylines = new List<Polyline>();
		private MapUtility _mapUtility;
		/// <summary>
		/// Set only in OnMapLoaded, so drawing waits until the map is both obtained and loaded.
		/// </summary>
		private bool _isMapReady;
        private PauseDialogFragment _pausePopup;
        private Fab _quickSettingsFab;

        public new PacerRunViewModel ViewModel
        {
			get { return (PacerRunViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override void OnCreate (Bundle bundle)
		{	
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.view_pacer_run);
				
			_mapUtility = new MapUtility();
			_mapUtility.MapReadyEvent += OnMapReady;
			_mapUtility.MapLoadedEvent += OnMapLoaded;
			((MapFragment)FragmentManager.FindFragmentById(Resource.Id.GeoMap)).GetMapAsync(_mapUtility);

            _quickSettingsFab = FindViewById<Fab>(Resource.Id.fab_quick_settings);
            _quickSettingsFab.Click += (sender, args) => StartActivity(typeof(QuickSettingsIntervalPacerView));
        }

        protected override async void OnViewModelSet ()
		{
            // The pause dialog shares this activity's view model, so its buttons act on the same
            // run.
            _pausePopup = new PauseDialogFragment();
            _pausePopup.ViewModel = ViewModel;
        }

        private void LocationDataProcessed(object sender, EventArgs e)
        {
            // Skips drawing while backgrounded or before the map exists and has loaded;
            // OnMapLoaded and OnResume call this again to catch up.
            if (!Globals.RunningInBackground && ViewModel != null && _mapControl != null && _isMapReady)
            {
                UpdateMap();
            }
        }

        private void ShowSurrenderPopup(object sender, EventArgs e)
		{
			var alert = new AlertDialog.Builder(this);
			alert.SetMessage("Do you want to abort your record attempt?");
			alert.SetTitle("Surrender?");
			// Choosing No does nothing, so the run continues unchanged.
			alert.SetNegativeButton("No", (senderAlert, args) =>
			{

			});
			alert.SetPositiveButton("Yes", (senderAlert, args) =>
			{
				ViewModel.SurrenderGoalTraining();
			});

            alert.Create().Show();
        }

		private void ShowPausePopup(object sender, EventArgs e)
		{
            _pausePopup.Show(SupportFragmentManager, PauseDialogTag);
		}

        public override void OnBackPressed()
        {
            // Back never calls the base method, so it cannot leave the activity; it only pauses
            // the run when the command allows.
            if (ViewModel.PauseRunCommand.CanExecute())
                ViewModel.PauseRunCommand.Execute();
        }

        protected override void OnResume ()
		{
			// Handlers are attached here and removed in OnPause, so they only fire while the
			// activity is in the foreground; each pair must stay matched.
			ViewModel.LocationDataProcessedEvent += LocationDataProcessed;
			ViewModel.PauseCommandExecutedEvent += ShowPausePopup;
			ViewModel.SurrenderCommandExecutedEvent += ShowSurrenderPopup;
			ViewModel.HeartRateMonitorConnectedEvent += DecreaseFontSize;
			ViewModel.HeartRateMonitorDisconnectedEvent += IncreaseFontSize;

			// While the run is being discarded or saved, background recording is left alone here
			// and in OnPause.
			if (!ViewModel.IsDiscardingOrSaving)
				ViewModel.StopBackgroundRecording();

			Globals.RunningInBackground = false;
			ViewModel.SetupAfterSettingsChange();

			if (_mapControl != null)
				_mapControl.MapType = Globals.Settings.MapStyleSetting == 1 ? GoogleMap.MapTypeSatellite : GoogleMap.MapTypeNormal;

			ViewModel.RestoreUI();

			base.OnResume();

			// Shows the pause dialog again when the run is paused but the fragment has no dialog,
			// as can happen after the activity returns.
			if(ViewModel.isPaused && _pausePopup != null && _pausePopup.Dialog == null)
            {
                _pausePopup?.Show(SupportFragmentManager, PauseDialogTag);
            }

			// Redraws at once with whatever path was collected while the activity was away.
			LocationDataProcessed(null, null);
		}

		private void IncreaseFontSize (object sender, EventArgs eventArgs)
		{
			// These events may be raised off the UI thread, so the view changes are marshalled;
			// GetDimension returns pixels, which is why the unit is Px.
			RunOnUiThread(() =>
			{
				FindViewById<TextView>(Resource.Id.text_veiw).SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.normal_text_size));
				FindViewById<TextView>(Resource.Id.text_view_2).SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.normal_text_size));
			});
		}

		private void DecreaseFontSize (object sender, EventArgs eventArgs)
		{
			RunOnUiThread(() =>
			{
				FindViewById<TextView>(Resource.Id.text_veiw).SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.small_text_size));
				FindViewById<TextView>(Resource.Id.text_view_2).SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.small_text_size));
			});
		}

		protected override void OnPause ()
		{
			ViewModel.LocationDataProcessedEvent -= LocationDataProcessed;
			ViewModel.PauseCommandExecutedEvent -= ShowPausePopup;
			ViewModel.SurrenderCommandExecutedEvent -= ShowSurrenderPopup;
			ViewModel.HeartRateMonitorConnectedEvent -= DecreaseFontSize;
			ViewModel.HeartRateMonitorDisconnectedEvent -= IncreaseFontSize;

			if (!ViewModel.IsDiscardingOrSaving)
				ViewModel.StartBackgroundRecording();

			Globals.RunningInBackground = true;

			base.OnPause();
		}

		private async void OnMapReady(object sender, MapEventArgs mapEventArgs)
		{
			// Unsubscribing makes this setup run only once.
			_mapUtility.MapReadyEvent -= OnMapReady;
			_mapControl = mapEventArgs.Map;
            _mapControl.UiSettings.MyLocationButtonEnabled = false;
            _mapControl.UiSettings.MapToolbarEnabled = false;
			_mapControl.MapType = Globals.Settings.MapStyleSetting == 1 ? GoogleMap.MapTypeSatellite : GoogleMap.MapTypeNormal;

			try
			{
				// A failed or slow position lookup is logged as a warning, and the camera keeps
				// its default view.
				var currentPosition = await Mvx.Resolve<IGeolocator>().GetPositionAsync(3000);
				_mapControl.MoveCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(currentPosition.Latitude, currentPosition.Longitude), 19));
			}
			catch (Exception ex)
			{
				Globals.FireLogExceptionEvent(ex, null, Insights.Severity.Warning);
			}

			var startMarkerOptions = new MarkerOptions();
			startMarkerOptions.SetTitle("Start");
			startMarkerOptions.SetPosition(new LatLng(ViewModel.StartCoordinate.Latitude, ViewModel.StartCoordinate.Longitude));
			var startMarker = _mapControl.AddMarker(startMarkerOptions);

			// The marker starts on the start position with its icon centred on the point; the
			// binding below then moves it.
			var currentPositionOptions = new MarkerOptions()
				.SetPosition(startMarker.Position)
				.InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.current_position_icon))
				.Anchor(0.5f, 0.5f);

            var currentPositionMarker = _mapControl.AddMarker(currentPositionOptions);

            // These bindings move both markers whenever StartCoordinate or LastCoordinate change
            // in the view model.
            var set = this.CreateBindingSet<PacerRunView, PacerRunViewModel>();
            set.Bind(startMarker).For(m => m.Position).To(vm => vm.StartCoordinate).WithConversion<PositionToLatLngValueConverter>();
            set.Bind(currentPositionMarker).For(m => m.Position).To(vm => vm.LastCoordinate).WithConversion<PositionToLatLngValueConverter>();
            set.Apply();
        }

		private void OnMapLoaded(object sender, MapEventArgs mapEventArgs)
		{
			_mapUtility.MapLoadedEvent -= OnMapLoaded;
			_isMapReady = true;
			LocationDataProcessed(null, null);
		}

		protected virtual void UpdateMap()
		{
			var segments = ViewModel.PathSegments;

			// Example: 2 polylines and 3 segments means segment 2 gets a new polyline, and then
			// polyline 1 is refreshed because segment 1 may have grown since it was drawn.
			var count = _mapPolylines.Count;
			for (var i = count; i < segments.Count; i++)
			{
				_mapPolylines.Add(_mapControl.AddPolyline(GeneratePiecewiseLinearCurve(CopyPositionList(segments[i]))));
			}

			if (count > 0)
			{
				var line = _mapPolylines[count - 1];
				var points = new List<LatLng>();
				CopyPositionList(segments[count - 1]).ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
				line.Points = points;
			}

			// Camera fitting is skipped when no segment has any point, since building bounds needs
			// at least one.
			var allPaths = segments.SelectMany(l => l);
			if (allPaths.Any())
			{
				var boundsBuilder = new LatLngBounds.Builder();

				foreach (var c in allPaths)
				{
					boundsBuilder.Include(new LatLng(c.Latitude, c.Longitude));
				}

				var bounds = boundsBuilder.Build();
				// The bounds are padded by 50 pixels on each side.
				_mapControl.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, 50));
			}
		}

		public List<Position> CopyPositionList(List<Position> path)
		{
			var pathCopy = new List<Position>();
			var i = 0;
			// Returns a new list of the non-null positions in their original order; inserting at
			// i++ into an empty list appends each one.
			path.Where(c => c != null).ToList().ForEach(c => pathCopy.Insert(i++, c));
			return pathCopy;
		}


		protected PolylineOptions GeneratePiecewiseLinearCurve(List<Position> path)
		{
			// Every segment is drawn in the same visible cyan style with width 13.
			var newPoly = new PolylineOptions().Visible(true).InvokeColor(Color.ParseColor("#00bcd3")).InvokeWidth(13);

			var points = new List<LatLng>();
			path.ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
			newPoly.Add(points.ToArray());

			return newPoly;
		}

		public void Cancel()
		{
			// Cancel and Dismiss both resume the run when the command allows, so closing the pause
			// dialog either way continues recording.
			if (ViewModel.ResumeRunCommand.CanExecute())
				ViewModel.ResumeRunCommand.Execute();
		}

		public void Dismiss()
		{
			if (ViewModel.ResumeRunCommand.CanExecute())
				ViewModel.ResumeRunCommand.Execute();
		}
	}
}
