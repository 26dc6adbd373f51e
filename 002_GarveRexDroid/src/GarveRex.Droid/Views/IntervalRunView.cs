/*
 * Runs the live screen for an interval run. It colours the interval progress bar by the view
 * model's current intensity, draws the recorded route on a Google map and shows a pause dialog.
 * OnResume subscribes to the view model's events, stops background recording and clears
 * Globals.RunningInBackground. OnPause reverses each of those steps, so the pair must stay
 * symmetric. Map drawing goes through LocationDataProcessed, which draws only in the foreground
 * and only after both the map-ready and the map-loaded callbacks have fired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using GarveRex.Droid.Converters;
using GarveRex.Droid.Views.Fragments;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid.Views
{
    [Preserve(AllMembers = true)]
    [Activity(Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class IntervalRunView : BaseRunView, IDialogInterfaceOnCancelListener
    {
        private const string PauseDialogTag = "Pacer Pause Menu Dialog";
        private View _intervalIndicator;
        private ProgressBar _intervalProgressBar;
        private GoogleMap _mapControl;
        private MapUtility _mapUtility;
        /// <summary>
        /// Set only by OnMapLoaded, not OnMapReady, so polylines and camera moves wait until the
        /// map has finished loading as well as being obtained.
        /// </summary>
        private bool _isMapReady = false;

        private PauseDialogFragment _pausePopup;

        private Clans.Fab.FloatingActionButton _quickSettingsFab;

        /// <summary>
        /// Holds one polyline per entry of ViewModel.PathSegments, at the same index. UpdateMap
        /// uses its count to tell which segments are already drawn.
        /// </summary>
        private List<Polyline> _mapPolylines = new List<Polyline>();

        public new IntervalRunViewModel ViewModel
        {
            get { return (IntervalRunViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }

        /// <summary>
        /// Serves only as a binding target for CurrentIntensity, so the getter is never meaningful.
        /// Low and min share the slow drawable, mid gets the intermediate one, and every other
        /// intensity gets the fast one.
        /// </summary>
        public IntervalIntesity IntervalIntensity
        {
            get { return null; }
            set
            {
                if (value.IsLow || value.IsMin)
                {
                    _intervalProgressBar.ProgressDrawable = Resources.GetDrawable(Resource.Drawable.custom_progress_bar_horizontal_slow);
                }
                else if (value.IsMid)
                {
                    _intervalProgressBar.ProgressDrawable = Resources.GetDrawable(Resource.Drawable.custom_progress_bar_horizontal_intermediate);
                }
                else
                {
                    _intervalProgressBar.ProgressDrawable = Resources.GetDrawable(Resource.Drawable.custom_progress_bar_horizontal_fast);
                }
            }
        }

        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.IntervalRunView);

            
            // MapUtility is the callback handed to GetMapAsync, and it reports readiness and
            // loading through these two events.
            _mapUtility = new MapUtility();
            _mapUtility.MapReadyEvent += OnMapReady;
            _mapUtility.MapLoadedEvent += OnMapLoaded;
            ((MapFragment)FragmentManager.FindFragmentById(Resource.Id.map)).GetMapAsync(_mapUtility);

            _intervalProgressBar = FindViewById<ProgressBar>(Resource.Id.IntervalAmountLeft);

            // Must follow the lookup of _intervalProgressBar, because applying the binding can
            // invoke the IntervalIntensity setter at once.
            var set = this.CreateBindingSet<IntervalRunView, IntervalRunViewModel>();
            set.Bind(this).For(p => p.IntervalIntensity).To(vm => vm.CurrentIntensity);
            set.Apply();

            _quickSettingsFab = FindViewById<Clans.Fab.FloatingActionButton>(Resource.Id.QuickSettings);

            _quickSettingsFab.Click += delegate
            {
                StartActivity(typeof(QuickSettingsIntervalPacerView));
            };
        }

        
        protected override async void OnViewModelSet()
        {
            // The dialog shares this activity's view model, so its buttons act on the same run.
            _pausePopup = new PauseDialogFragment();

            _pausePopup.ViewModel = ViewModel;
        }

        
        private void LocationDataProcessed(object sender, EventArgs e)
        {
            if (!Globals.RunningInBackground && ViewModel != null && _mapControl != null && _isMapReady)
            {
                UpdateMap();
            }
        }

        
        private void ShowPausePopup(object sender, EventArgs e)
        {
            _pausePopup.Show(SupportFragmentManager, PauseDialogTag);
        }

        
        /// <summary>
        /// Back does not leave the screen, because base.OnBackPressed is never called. It only
        /// pauses the run, and does nothing when pausing is not allowed.
        /// </summary>
        public override void OnBackPressed()
        {
            if (ViewModel.PauseRunCommand.CanExecute())
            {
                ViewModel.PauseRunCommand.Execute();
            }
        }

        
        protected override void OnResume()
        {
            ViewModel.LocationDataProcessedEvent += LocationDataProcessed;
            ViewModel.PauseCommandExecutedEvent += ShowPausePopup;

            ViewModel.HeartRateMonitorConnectedEvent += DecreaseFontSize;
            ViewModel.HeartRateMonitorDisconnectedEvent += IncreaseFontSize;

            // While the run is being discarded or saved, the recording mode is left alone.
            if (!ViewModel.IsDiscardingOrSaving)
            {
                ViewModel.StopBackgroundRecording();
            }
            Globals.RunningInBackground = false;

            // Settings may have changed in the quick settings screen, so the map type is
            // re-applied here too. A MapStyleSetting of 1 selects satellite, and any other value
            // selects normal.
            ViewModel.SetupAfterSettingsChange();

            if (_mapControl != null)
            {
                _mapControl.MapType = Globals.Settings.MapStyleSetting == 1
                    ? GoogleMap.MapTypeSatellite
                    : GoogleMap.MapTypeNormal;
            }
            ViewModel.RestoreUI();
            base.OnResume();

            // Re-shows the pause dialog after returning to a paused run, but only when it is not
            // already showing (Dialog is null).
            if(ViewModel.isPaused && _pausePopup != null && _pausePopup.Dialog == null)
                _pausePopup?.Show(SupportFragmentManager, PauseDialogTag);

            // Redraws at once, since location updates were not drawn while in the background.
            LocationDataProcessed(null, null);
        }

        
        protected override void OnPause()
        {
            ViewModel.LocationDataProcessedEvent -= LocationDataProcessed;
            ViewModel.PauseCommandExecutedEvent -= ShowPausePopup;

            ViewModel.HeartRateMonitorConnectedEvent -= DecreaseFontSize;
            ViewModel.HeartRateMonitorDisconnectedEvent -= IncreaseFontSize;

            if (!ViewModel.IsDiscardingOrSaving)
            {
                ViewModel.StartBackgroundRecording();
            }
            Globals.RunningInBackground = true;

            base.OnPause();
        }

        
        private void IncreaseFontSize(object sender, EventArgs eventArgs)
        {
            // The work is marshalled to the UI thread so that the heart-rate-monitor events can be
            // raised from any thread. This handler restores the base font size after a disconnect.
            RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.Timer).SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.BaseFontSize));
                FindViewById<TextView>(Resource.Id.Distance).SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.BaseFontSize));
            });
        }

        
        private void DecreaseFontSize(object sender, EventArgs eventArgs)
        {
            RunOnUiThread(() =>
            {
                FindViewById<TextView>(Resource.Id.Timer).SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.IntermediateFontSize));
                FindViewById<TextView>(Resource.Id.Distance).SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.IntermediateFontSize));
            });
        }

        
        /// <summary>
        /// Detaches itself so that setup runs once. It then centres the camera at zoom 19 on a
        /// position fetched with a 3000 timeout. If that fetch fails, the error is logged and
        /// marker setup still continues.
        /// </summary>
        private async void OnMapReady(object sender, MapEventArgs mapEventArgs)
        {
            _mapUtility.MapReadyEvent -= OnMapReady;
            _mapControl = mapEventArgs.Map;
            _mapControl.UiSettings.MyLocationButtonEnabled = false;
            _mapControl.UiSettings.MapToolbarEnabled = false;
            _mapControl.MapType = Globals.Settings.MapStyleSetting == 1
                ? GoogleMap.MapTypeSatellite
                : GoogleMap.MapTypeNormal;

            try
            {
                var position = await Mvx.Resolve<IGeolocator>().GetPositionAsync(3000);
                _mapControl.MoveCamera(CameraUpdateFactory.NewLatLngZoom(
                    new LatLng(position.Latitude, position.Longitude), 19));
            }
            catch (Exception e)
            {
                Globals.FireLogExceptionEvent(e);
            }

            var markerOptions = new MarkerOptions();
            markerOptions.SetTitle("Start");
            markerOptions.SetPosition(new LatLng(ViewModel.StartCoordinate.Latitude, ViewModel.StartCoordinate.Longitude));
            var startmarker = _mapControl.AddMarker(markerOptions);

            // The location dot starts on the start marker and is centred on the point by the 0.5
            // anchors. Both markers then follow the view model through the bindings below.
            var options = new MarkerOptions()
                .SetPosition(startmarker.Position)
                .InvokeIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.location_dot))
                .Anchor(0.5f, 0.5f);
            var locationMarker = _mapControl.AddMarker(options);

            var set = this.CreateBindingSet<IntervalRunView, IntervalRunViewModel>();
            set.Bind(startmarker).For(m => m.Position).To(vm => vm.StartCoordinate).WithConversion(new PositionToLatLngValueConverter(),null);
            set.Bind(locationMarker).For(m => m.Position).To(vm => vm.LastCoordinate).WithConversion(new PositionToLatLngValueConverter(), null);
            set.Apply();
        }

        /// <summary>
        /// Detaches itself, sets the flag that lets drawing proceed and draws whatever path already
        /// exists.
        /// </summary>
        private void OnMapLoaded(object sender, MapEventArgs mapEventArgs)
        {
            _mapUtility.MapLoadedEvent -= OnMapLoaded;
            _isMapReady = true;
            LocationDataProcessed(null, null);
        }

        /// <summary>
        /// Draws incrementally. For example, with 2 polylines drawn and 4 path segments, it adds
        /// polylines for segments 2 and 3. It then rewrites the points of polyline 1, because
        /// segment 1 may have grown before segment 2 began. Finally it fits the camera to all
        /// non-null points with 50 pixels of padding.
        /// </summary>
        protected virtual void UpdateMap()
        {
            RunOnUiThread(() =>
            {
                var path = ViewModel.PathSegments;
                //Adding new segments, if any
                var polylinesCount = _mapPolylines.Count;
                for (var j = polylinesCount; j < path.Count; j++)
                {
                    _mapPolylines.Add(_mapControl.AddPolyline(GeneratePiecewiseLinearCurve(CopyPositionList(path[j]))));
                }
                //Extending the last segment drawn before, which a new segment may have followed
                if (polylinesCount > 0)
                {
                    var lastSegment = _mapPolylines[polylinesCount - 1];
                    var points = new List<LatLng>();
                    CopyPositionList(path[polylinesCount - 1]).ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
                    lastSegment.Points = points;
                }

                // When no segment holds a point, the camera is left where it is, since building
                // bounds needs at least one point.
                var positions = path.ToList().SelectMany(CopyPositionList);
                if (positions.Any())
                {
                    var builder = new LatLngBounds.Builder();
                    foreach (var point in positions)
                    {
                        builder.Include(new LatLng(point.Latitude, point.Longitude));
                    }
                    var bounds = builder.Build();
                    _mapControl.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(bounds, 50));
                }
            });
        }

        /// <summary>
        /// Returns a new list of the non-null positions in their original order, because inserting
        /// at i++ appends. The Position objects themselves are shared, not copied.
        /// </summary>
        public List<Portable.Model.Helpers.Position> CopyPositionList(List<Portable.Model.Helpers.Position> path)
        {
            var shallowCopyOfPath = new List<Position>();
            var i = 0;
            path.ToList().Where(c => c != null).ToList().ForEach(c => shallowCopyOfPath.Insert(i++, c));
            return shallowCopyOfPath;
        }

        /// <summary>
        /// Every segment is drawn with the same colour and a width of 13, with nulls already
        /// removed by CopyPositionList.
        /// </summary>
        protected PolylineOptions GeneratePiecewiseLinearCurve(List<Position> path)
        {
            var options = new PolylineOptions().Visible(true)
                .InvokeColor(Color.ParseColor("#00bcd3"))
                .InvokeWidth(13);

            var points = new List<LatLng>();
            path.ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
            options.Add(points.ToArray());
            return options;
        }

        /// <summary>
        /// Cancelling a dialog that uses this listener resumes the run.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            ViewModel.ResumeRunCommand.Execute();
        }
    }
}
