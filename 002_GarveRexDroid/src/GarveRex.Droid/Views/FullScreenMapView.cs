/*
 * Shows a recorded run on a full-screen Google map with a styled toolbar whose up button returns
 * through the view model. OnCreate builds the toolbar and then InitializeMap, which asks the map
 * fragment for its map with a MapUtility as the callback. MapReadyEvent keeps the map and sets its
 * controls and type. MapLoadedEvent binds TriggerMapDrawing to the view model's MapDataReady
 * result, so a true value calls DrawMap. DrawMap fits the camera to the route and draws route
 * segments, paused segments and labelled pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using Com.Google.Maps.Android.UI;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GarveRex.Droid.Views
{
    [Activity(Label = "my run", Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FullScreenMapView : MvxAppCompatActivity<FullScreenMapViewModel>, GoogleMap.ICancelableCallback
    {
        /// <summary>
        /// Assigned in MapReadyEvent; DrawMap draws through it.
        /// </summary>
        private GoogleMap _mapControl;
        /// <summary>
        /// Bounds of every route coordinate, rebuilt on each DrawMap call that has coordinates.
        /// </summary>
        private LatLngBounds _mapBounds;
        /// <summary>
        /// Passed to GetMapAsync as the callback and raises the ready and loaded events handled
        /// below.
        /// </summary>
        private MapUtility _mapUtility;
        private bool _mapDataReady;
        private bool _mapDataLoaded;
        public Toolbar Toolbar { get; set; }


        /// <summary>
        /// Binding target that keeps no state: assigning true draws the map, assigning false does
        /// nothing, and reading it always gives false.
        /// </summary>
        public bool TriggerMapDrawing
        {
            get { return false; }
            set { if (value) DrawMap(); }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.FullScreenMapView);
            // The font loaded from the app's assets is applied only to the custom title TextView
            // in the toolbar.
            Typeface tf = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (Toolbar != null)
            {
                TextView title = Toolbar.FindViewById<TextView>(Resource.Id.toolbarText);
                title.SetTypeface(tf, TypefaceStyle.Normal);
                title.Text = Title;
                SetSupportActionBar(Toolbar);
            }
            // The built-in title is hidden because the toolbar's own TextView already shows Title.
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_action_back);
            SupportActionBar.SetHomeButtonEnabled(false);

            InitializeMap();
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The up arrow calls the view model's GoBack; any other item returns false and is
                // left unhandled.
                case Android.Resource.Id.Home:
                    ViewModel.GoBack();
                    return true;
                default:
                    return false;
            }
        }

        private void InitializeMap()
        {
            _mapUtility = new MapUtility();
            _mapUtility.MapReadyEvent += MapReadyEvent;
            _mapUtility.MapLoadedEvent += MapLoadedEvent;
            (FragmentManager.FindFragmentById(Resource.Id.map) as MapFragment).GetMapAsync(_mapUtility);
        }

        private void MapLoadedEvent(object sender, MapEventArgs e)
        {
            // Unsubscribed at once so the binding set is created only once, however often the
            // event is raised.
            _mapUtility.MapLoadedEvent -= MapLoadedEvent;

            var bindingSet = this.CreateBindingSet<FullScreenMapView, FullScreenMapViewModel>();
            // One-way trigger: when the view model's MapDataReady result is true, the setter of
            // TriggerMapDrawing runs DrawMap.
            bindingSet.Bind(this).For(p => p.TriggerMapDrawing).To(vm => vm.MapDataReady.Result);
            bindingSet.Apply();
        }

        private void MapReadyEvent(object sender, MapEventArgs mapEventArgs)
        {
            _mapControl = mapEventArgs.Map;
            _mapControl.UiSettings.MyLocationButtonEnabled = false;
            _mapControl.UiSettings.ZoomControlsEnabled = true;
            _mapControl.UiSettings.MapToolbarEnabled = false;
            // A MapStyleSetting of 1 selects satellite imagery; any other value gives the normal
            // map.
            _mapControl.MapType = Globals.Settings.MapStyleSetting == 1 ? GoogleMap.MapTypeSatellite : GoogleMap.MapTypeNormal;
        }

        public void DrawMap()
        {

            float lineThickness = 9;

            var mapData = ViewModel.MapData;
            // If any expected key is absent, nothing is drawn and the camera stays where it was.
            if (!mapData.ContainsKey("CoordinateCollections") || !mapData.ContainsKey("PausedCoordinateCollections") || !mapData.ContainsKey("PausedCoordinateCollections") || !mapData.ContainsKey("PushPinStartStopCollection") || !mapData.ContainsKey("PushPinStartStopAndMileMakerCollection")) return;

            var coordinateCollections = mapData["CoordinateCollections"] as List<Tuple<List<Portable.Model.Helpers.Position>, Portable.Model.HeartRateZone?>>;
            // All segments flattened into one sequence, so the camera covers the whole route
            // rather than one segment.
            var coordinates = coordinateCollections.SelectMany(l => l.Item1);
            if (coordinates.Any())
            {
                var mapBoundsBuilder = new LatLngBounds.Builder();
                foreach (var coordinate in coordinates)
                {
                    mapBoundsBuilder.Include(new LatLng(coordinate.Latitude, coordinate.Longitude));
                }
                _mapBounds = mapBoundsBuilder.Build();
                // Padding of 25 pixels keeps the outermost points off the screen edge; this
                // activity receives the animation callbacks.
                _mapControl.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(_mapBounds, 25), this);
            }

            // One polyline per segment, coloured by that segment's heart rate zone.
            foreach (var polyline in coordinateCollections)
            {
                var background = new PolylineOptions();
                // Segments with no zone get a fixed hex color.
                if (!polyline.Item2.HasValue)
                {
                    background.InvokeColor(Android.Graphics.Color.ParseColor("#00bcd3"));
                }
                else
                {
                    // Each of the five zones has its own RGB color; any other zone value sets no
                    // color here.
                    switch (polyline.Item2.Value)
                    {
                        case Portable.Model.HeartRateZone.RECOVERY:
                            background.InvokeColor(new Android.Graphics.Color(36, 91, 211));
                            break;
                        case Portable.Model.HeartRateZone.LIGHT:
                            background.InvokeColor(new Android.Graphics.Color(0, 155, 255));
                            break;
                        case Portable.Model.HeartRateZone.MODERATE:
                            background.InvokeColor(new Android.Graphics.Color(0, 210, 0));
                            break;
                        case Portable.Model.HeartRateZone.HARD:
                            background.InvokeColor(new Android.Graphics.Color(255, 150, 0));
                            break;
                        case Portable.Model.HeartRateZone.SPEED:
                            background.InvokeColor(new Android.Graphics.Color(255, 25, 0));
                            break;
                    }
                }

                background.InvokeWidth(lineThickness);
                var points = new List<LatLng>();
                polyline.Item1.ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
                // Each segment's positions become LatLng points in their original order.
                background.Add(points.ToArray());
                _mapControl.AddPolyline(background);
            }
            // Paused segments are drawn at the same width in red with alpha 96 out of 255, so the
            // map shows through them.
            foreach (var pausePolylines in mapData["PausedCoordinateCollections"] as List<List<Portable.Model.Helpers.Position>>)
            {
                var background = new PolylineOptions();
                background.InvokeColor(new Android.Graphics.Color(255, 0, 0, 96));
                background.InvokeWidth(lineThickness);
                var points = new List<LatLng>();
                pausePolylines.ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
                background.Add(points.ToArray());
                _mapControl.AddPolyline(background);
            }
            string key = "PushPinStartStopAndMileMakerCollection";
            var pushPinCollection = mapData[key] as List<Portable.Model.RunPushpin>;
            // One IconGenerator, with the accent color and the marker text style, renders every
            // pin's label as a bitmap.
            IconGenerator iconFactory = new IconGenerator(this);
            iconFactory.SetColor(Android.Support.V4.Content.ContextCompat.GetColor(this, Resource.Color.accent));
            iconFactory.SetTextAppearance(this, Resource.Style.AppTheme_MarkerText);
            foreach (var pushpin in pushPinCollection)
            {
                // The generator's anchor values place the icon's anchor point on the pin's
                // coordinate.
                var marker = new MarkerOptions().SetIcon(BitmapDescriptorFactory.FromBitmap(iconFactory.MakeIcon(pushpin.Label))).SetPosition(new LatLng(pushpin.Coordinate.Latitude, pushpin.Coordinate.Longitude)).Anchor(iconFactory.AnchorU, iconFactory.AnchorV);
                _mapControl.AddMarker(marker);
            }

        }

        /// <summary>
        /// Camera animation callback from AnimateCamera; a cancelled animation needs no handling.
        /// </summary>
        public void OnCancel()
        {

        }

        /// <summary>
        /// Called when the camera animation ends; nothing further is done.
        /// </summary>
        public void OnFinish()
        {

        }

    }
}
