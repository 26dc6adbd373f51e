/*
 * Shows a run being tracked: a Google map with the route drawn as polylines, a start marker, a
 * marker for the current position, and a pause dialog. OnCreate requests the map asynchronously.
 * OnMapReady sets up the camera and the bound markers, and OnMapLoaded marks the map as usable so
 * later location updates redraw it. OnResume subscribes to view-model events, stops background
 * recording and clears RunningInBackground; OnPause undoes each subscription and starts background
 * recording. Back executes the pause command, the view model's pause event shows the dialog, and
 * cancelling or dismissing the dialog resumes the run.
 */
using System;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;
using MvvmCross.Droid.Views;
using GarveRex.Portable.ViewModel;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using System.Collections.Generic;
using static GarveRex.Portable.Utilities.Globals;
using MvvmCross.Binding.BindingContext;
using GarveRex.Droid.Converters;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Model.Helpers;
using MvvmCross.Platform;
using Xamarin;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Droid.Views.Fragments;
using Clans.Fab;
using System.Linq;
using Plugin.CurrentActivity;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;

namespace GarveRex.Droid.Views
{
    [Activity(Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class StandardRunview : BaseRunView, IDialogInterface
    {
        #region Public Properties

        /// <summary>
        /// Narrows the base view model to TrackNewRunViewModel; the cast throws if the base holds
        /// any other view-model type.
        /// </summary>
        public new TrackNewRunViewModel ViewModel
        {
            get { return (TrackNewRunViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        #endregion

        #region Private Variables

        private const string PauseDialogTag = "Pause Menu Dialog";

        /// <summary>
        /// Null until OnMapReady runs, and _isMapReady becomes true only in OnMapLoaded; location
        /// updates redraw the map only when both are set.
        /// </summary>
        private GoogleMap _mapControl;
        private MapUtility _mapUtility;
        private bool _isMapReady;

        private PauseDialogFragment _pausePopup;

        /// <summary>
        /// Holds one polyline per path segment, in the same order, so index i draws element i of
        /// ViewModel.PathSegments; UpdateMap relies on this to add only new segments.
        /// </summary>
        private List<Polyline> _mapPolylines = new List<Polyline>();

        private FloatingActionButton _quickSettingsFab;
        #endregion

        #region Xamarin Page Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.StandardRunview);

            // set map element
            _mapUtility = new MapUtility();
            // Both handlers unsubscribe themselves on their first call, so each map setup step
            // runs once.
            _mapUtility.MapReadyEvent += OnMapReady;
            _mapUtility.MapLoadedEvent += OnMapLoaded;
            ((MapFragment)FragmentManager.FindFragmentById(Resource.Id.map_run_w_ver)).GetMapAsync(_mapUtility);

            _quickSettingsFab = FindViewById<FloatingActionButton>(Resource.Id.fab_quicksettings_standard);
            _quickSettingsFab.Click += (sender, args) => StartActivity(typeof(QuickSettingsStandardView));
        }

        /// <summary>
        /// The pause dialog shares this activity's view model, so its commands act on the same run.
        /// </summary>
        protected override async void OnViewModelSet()
        {
            // create pause popup
            _pausePopup = new PauseDialogFragment
            {
                ViewModel = ViewModel
            };
        }

        #region Event Handlers

        private void LocationDataProcessed(object sender, System.EventArgs e)
        {
            // Skips redraws while the activity is paused or before the map is both handed over and
            // loaded; OnResume and OnMapLoaded call this directly to draw points that arrived in
            // the meantime.
            if (!RunningInBackground && ViewModel != null && _mapControl != null && _isMapReady)
                UpdateMap();
        }

        private void ShowPausePopup(object sender, System.EventArgs e)
        {
            _pausePopup.Show(SupportFragmentManager, PauseDialogTag);
        }

        /// <summary>
        /// Base is not called, so Back never closes the activity; it pauses the run when the
        /// command allows and otherwise does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            if (ViewModel.PauseRunCommand.CanExecute())
                ViewModel.PauseRunCommand.Execute();
        }

        #endregion

        protected override void OnResume()
        {
            // subscribe to viewmodel events
            ViewModel.LocationDataProcessedEvent += LocationDataProcessed;
            // Every subscription here has a matching removal in OnPause, so handlers do not pile
            // up across resume cycles.
            ViewModel.PauseCommandExecutedEvent += ShowPausePopup;

            // A connected monitor sets both heart-rate texts to the text_header_nohr size, and a
            // disconnect sets them back to text_header_hr.
            ViewModel.HeartRateMonitorConnectedEvent += DecreaseFontSize;
            ViewModel.HeartRateMonitorDisconnectedEvent += IncreaseFontSize;

            // stop background recording if running
            if (!ViewModel.IsDiscardingOrSaving)
                ViewModel.StopBackgroundRecording();

            // Cleared before the LocationDataProcessed call at the end, which would otherwise skip
            // the redraw.
            RunningInBackground = false;

            ViewModel.SetupAfterSettingsChange();


            // switch map type
            if (_mapControl != null)
                _mapControl.MapType = Settings.MapStyleSetting == 1 ? GoogleMap.MapTypeSatellite : GoogleMap.MapTypeNormal;

            ViewModel.RestoreUI();

            base.OnResume();

            // restore pause menu if needed
            if (ViewModel.isPaused && _pausePopup != null && _pausePopup.Dialog == null)
                _pausePopup?.Show(SupportFragmentManager, PauseDialogTag);

            // update display
            LocationDataProcessed(null, null);
        }

        private void IncreaseFontSize(object sender, EventArgs eventArgs)
        {
            // Posted to the UI thread so the views can be changed whichever thread raises the
            // event; sizes are applied in pixels read from dimension resources.
            RunOnUiThread(() => {
                FindViewById<TextView>(Resource.Id.text_heartrate_standard).SetTextSize(Android.Util.ComplexUnitType.Px,
                    Resources.GetDimension(Resource.Dimension.text_header_hr));

                FindViewById<TextView>(Resource.Id.text_currenthr_standard).SetTextSize(Android.Util.ComplexUnitType.Px,
                    Resources.GetDimension(Resource.Dimension.text_header_hr));
            });
        }

        private void DecreaseFontSize(object sender, EventArgs eventArgs)
        {
            RunOnUiThread(() => {
                FindViewById<TextView>(Resource.Id.text_heartrate_standard).SetTextSize(Android.Util.ComplexUnitType.Px,
                    Resources.GetDimension(Resource.Dimension.text_header_nohr));

                FindViewById<TextView>(Resource.Id.text_currenthr_standard).SetTextSize(Android.Util.ComplexUnitType.Px,
                    Resources.GetDimension(Resource.Dimension.text_header_nohr));
            });
        }

        protected override void OnPause()
        {
            // unsubscribe from viewmodel events
            ViewModel.LocationDataProcessedEvent -= LocationDataProcessed;
            ViewModel.PauseCommandExecutedEvent -= ShowPausePopup;

            ViewModel.HeartRateMonitorConnectedEvent -= DecreaseFontSize;
            ViewModel.HeartRateMonitorDisconnectedEvent -= IncreaseFontSize;

            // start background recording
            if (!ViewModel.IsDiscardingOrSaving)
                ViewModel.StartBackgroundRecording();

            // While this is set, location updates skip UpdateMap; OnResume clears it and then
            // redraws.
            RunningInBackground = true;

            base.OnPause();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs once: hides the my-location and toolbar buttons, applies the map style, centres on
        /// the current position at zoom 19 and adds the two bound markers. If the position lookup
        /// throws, the error is only logged as a warning, the camera stays where it was, and marker
        /// setup still runs.
        /// </summary>
        private async void OnMapReady(object sender, MapEventArgs mapEventArgs)
        {
            _mapUtility.MapReadyEvent -= OnMapReady;

            _mapControl = mapEventArgs.Map;
            _mapControl.UiSettings.MyLocationButtonEnabled = false;
            _mapControl.UiSettings.MapToolbarEnabled = false;

            // A MapStyleSetting of 1 selects satellite imagery; every other value gives the normal
            // map.
            _mapControl.MapType = Settings.MapStyleSetting == 1 ? GoogleMap.MapTypeSatellite : GoogleMap.MapTypeNormal;

            try
            {
                var position =
                    await Mvx.Resolve<IGeolocator>().GetPositionAsync(3000);

                _mapControl.MoveCamera(
                    CameraUpdateFactory.NewLatLngZoom(new LatLng(position.Latitude, position.Longitude), 19));

            }
            catch (Exception ex)
            {
                FireLogExceptionEvent(ex, null, Insights.Severity.Warning);
            }


            // add start marker 
            var options = new MarkerOptions();
            options.SetTitle("Start");
            options.SetPosition(new LatLng(ViewModel.StartCoordinate.Latitude, ViewModel.StartCoordinate.Longitude));

            var markerStart = _mapControl.AddMarker(options);

            // Add position marker
            var markerOptions = new MarkerOptions()
                .SetPosition(markerStart.Position)
                .InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.markerYou))
                .Anchor(.5f, .5f);

            // Starts at the start marker's position and is anchored at the centre of its image, so
            // the icon sits centred on the coordinate.
            var markerPosition = _mapControl.AddMarker(markerOptions);

            // set up binding to start and end markers
            var set = this.CreateBindingSet<StandardRunview, TrackNewRunViewModel>();

            // These bindings move the markers whenever StartCoordinate or LastCoordinate changes,
            // converting each view-model position to a map LatLng.
            set.Bind(markerStart).For(m => m.Position).To(vm => vm.StartCoordinate).WithConversion(new PositionToLatLngValueConverter(), null);

            set.Bind(markerPosition).For(m => m.Position).To(vm => vm.LastCoordinate).WithConversion(new PositionToLatLngValueConverter(), null);
            set.Apply();
        }

        private void OnMapLoaded(object sender, MapEventArgs mapEventArgs)
        {
            _mapUtility.MapLoadedEvent -= OnMapLoaded;

            _isMapReady = true;
            LocationDataProcessed(null, null);
        }

        /// <summary>
        /// Draws the path incrementally without clearing the map. Each segment beyond the existing
        /// polyline count gets a new polyline, and then the last polyline that existed before this
        /// call is rebuilt, because its segment may have grown. Example: 2 polylines and 3 segments
        /// add a polyline for segment 2 and rebuild polyline 1 from segment 1; 2 and 2 only rebuild
        /// polyline 1. The camera then fits every coordinate with 50 pixels of padding, and it does
        /// not move when there are none.
        /// </summary>
        protected virtual void UpdateMap()
        {

            var pathSegs = ViewModel.PathSegments;

            var polylinesCount = _mapPolylines.Count;

            for (var i = polylinesCount; i < pathSegs.Count(); i++)
            {
                {
                    _mapPolylines.Add(_mapControl.AddPolyline((GeneratePiecewiseLinearCurve(
                        CopyPositionList(pathSegs.ElementAt(i))))));
                }
            }

            if (polylinesCount > 0)
            {
                var polyline = _mapPolylines[polylinesCount - 1];

                var points = new List<LatLng>();
                CopyPositionList(pathSegs.ElementAt(polylinesCount - 1)).ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));

                polyline.Points = points;
            }

            var pathCoords = pathSegs.SelectMany(l => l);

            if (pathCoords.Any())
            {
                var latLngBuilder = new LatLngBounds.Builder();

                foreach (var pos in pathCoords)
                    latLngBuilder.Include(new LatLng(pos.Latitude, pos.Longitude));

                var latLngBounds = latLngBuilder.Build();
                _mapControl.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(latLngBounds, 50));
            }
        }

        /// <summary>
        /// Returns a new list with the non-null positions in their original order, since inserting
        /// at a counter that rises from 0 appends. The Position objects themselves are shared.
        /// </summary>
        public List<Position> CopyPositionList(List<Position> path)
        {
            var newPoints = new List<Position>();

            var i = 0;
            path.Where(c => c != null).ToList().ForEach(c => newPoints.Insert(i++, c));

            return newPoints;
        }

        /// <summary>
        /// Builds a visible polyline of fixed colour and width 13 through the points in order; a
        /// null entry would throw, so callers pass the list through CopyPositionList first.
        /// </summary>
        protected PolylineOptions GeneratePiecewiseLinearCurve(List<Position> path)
        {
            var lineOptions = new PolylineOptions()
                .Visible(true)
                .InvokeColor(Color.ParseColor("#00bcd3"))
                .InvokeWidth(13);

            var gmsLatLngs = new List<LatLng>();

            path.ForEach(c => gmsLatLngs.Add(new LatLng(c.Latitude, c.Longitude)));

            lineOptions.Add(gmsLatLngs.ToArray());

            return lineOptions;
        }

        #region Implementation of IDialogInterface

        // IDialogInterface
        public void Cancel()
        {
            // Both dialog callbacks resume the run when the command allows, so closing the pause
            // dialog either way continues tracking.
            if (ViewModel.ResumeRunCommand.CanExecute())
                ViewModel.ResumeRunCommand.Execute();
        }

        // IDialogInterface
        public void Dismiss()
        {
            if (ViewModel.ResumeRunCommand.CanExecute())
                ViewModel.ResumeRunCommand.Execute();
        }

        #endregion

        #endregion
    }
}
