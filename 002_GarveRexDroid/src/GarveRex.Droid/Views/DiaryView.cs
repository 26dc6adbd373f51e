/*
 * Shows the details of one stored run. When the view model is set, the screen subscribes to the
 * view model's events and starts the async data load. Once run data arrives it adds text bullets,
 * the pace chart, a splits or intervals table, the fastest-distance radio buttons and a second
 * map. Once map data arrives it gets the main map asynchronously and draws the route, and when the
 * camera animation ends it saves a snapshot PNG for the share intent. The fastest-distances map is
 * drawn only after its own map has loaded and the main map has set `_mapBounds`, whichever of the
 * two happens last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Google.Maps.Android.UI;
using Com.Syncfusion.Charts;
using Com.Syncfusion.Charts.Enums;
using MvvmCross.Binding.BindingContext;
using GarveRex.Droid.Converters;
using GarveRex.Droid.Views.Fragments;
using GarveRex.Droid.Views.Utilities;
using GarveRex.Portable.Converter;
using GarveRex.Portable.Model;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using Color = Android.Graphics.Color;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using ShareActionProvider = Android.Support.V7.Widget.ShareActionProvider;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views
{
    /// <summary>
    /// Portrait-only activity. It is its own snapshot callback, which receives the share image. It
    /// is also its own cancelable camera callback, so `OnFinish` runs after the route animation. It
    /// also handles marker clicks on the fastest-distances map, where `OnMarkerClick` swallows
    /// every tap.
    /// </summary>
    [Activity(Label = "my run", Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DiaryView : MvvmCross.Droid.Support.V7.AppCompat.MvxAppCompatActivity, GoogleMap.ISnapshotReadyCallback, GoogleMap.ICancelableCallback, GoogleMap.IOnMarkerClickListener
    {
        /// <summary>
        /// Main route map, assigned in `MapReadyEvent`. `SetupMap` uses it to animate the camera,
        /// and `OnFinish` uses it to take the share snapshot, so it must be set before `RenderMap`
        /// runs.
        /// </summary>
        private GoogleMap _mapControl;
        /// <summary>
        /// Bounds of every route position, built in `SetupMap`. It stays null when the route has no
        /// positions or a map-data key is absent, and a null value keeps
        /// `RenderFastestDistancesMap` from drawing anything.
        /// </summary>
        private Android.Gms.Maps.Model.LatLngBounds _mapBounds;
        /// <summary>
        /// Object handed to `GetMapAsync` for the main map; it raises the ready and loaded events
        /// handled by `MapReadyEvent` and `MapLoadedEvent`.
        /// </summary>
        private MapUtility _mapUtility;
        /// <summary>
        /// Set when the view model reports map data. `RenderMap` draws only when this is true and
        /// `_mapDataLoaded` is still false, so the route is added to the map once.
        /// </summary>
        private bool _mapDataReady;
        private bool _mapDataLoaded;
        /// <summary>
        /// Set when run data is generated. `SetupSharing` returns early until then, so the share
        /// intent is built only once the status text exists.
        /// </summary>
        private bool _dataReady;
        /// <summary>
        /// Second map that highlights one fastest distance over a dimmed copy of the whole route;
        /// assigned in `FastestDistancesMapReady`.
        /// </summary>
        private GoogleMap _fastestDistancesMap;
        private MapUtility _fastestDistancesMapUtility;
        /// <summary>
        /// Guards `RenderFastestDistancesMap` so the dimming polygon and background line are added
        /// once, even though two callbacks may call it.
        /// </summary>
        private bool _isFastestDistancesRegionSet;
        /// <summary>
        /// Set by `FastestDistancesMapLoaded`; together with a non-null `_mapBounds` it lets the
        /// fastest-distances map render.
        /// </summary>
        private bool _isFastestDistancesMapLoaded;
        /// <summary>
        /// Collects the points of every route segment in `SetupMap`, in order, as one polyline; the
        /// fastest-distances map draws it as the background route.
        /// </summary>
        private PolylineOptions _fullDistancePolylineOptions;
        /// <summary>
        /// The current highlight and its two label markers. `DrawFastestDistancePolyline` removes
        /// all three before drawing a new distance, so only one distance is shown at a time.
        /// </summary>
        private Polyline _fastestDistancePolyline;
        /// <summary>
        /// The fastest-distance buttons alternate between these two groups, giving two columns. The
        /// check handlers clear the other group, so the two groups act as one choice.
        /// </summary>
        private RadioGroup _fastestDistanceGroup1;
        private RadioGroup _fastestDistanceGroup2;
        /// <summary>
        /// Buttons whose fastest distance is a record; `ShowOrHideRecordIcons` adds or removes the
        /// record icon on just these buttons.
        /// </summary>
        private List<RadioButton> _recordRadioButtons = new List<RadioButton>();

        /// <summary>
        /// Typed access to the base view model. The cast throws if the base view model is of a
        /// different type.
        /// </summary>
        public new RunDetailViewModel ViewModel
        {
            get
            {
                return (RunDetailViewModel)base.ViewModel;
            }
            set
            {
                base.ViewModel = value;
            }
        }

        /// <summary>
        /// Both charts are created in `OnViewModelSet` and filled later: `speedPlot` by
        /// `BuildPaceChart` and `_elevationPlot` by `BuildElevationChart`.
        /// </summary>
        private SfChart speedPlot;
        private SfChart _elevationPlot;
        private TextView _gearText;
        private SpannableStringBuilder _gearNamesString;
        private ShareActionProvider _shareProvider;
        private Marker _fastestDistanceStartMarker;
        private Marker _fastestDistanceEndMarker;
        /// <summary>
        /// X-range last used for the average-pace line. The axis range handler compares the new
        /// range with these values and rebuilds the line's two points only when the range changed.
        /// </summary>
        private float _speedPlotHorizontalLineStart;
        private float _speedPlotHorizontalLineEnd;
        /// <summary>
        /// Path of the last saved map snapshot. `SetupSharing` attaches an image only when this is
        /// non-null and `ShowMap` is true.
        /// </summary>
        private string _shareMapPath;

        public Toolbar Toolbar
        {
            get;
            set;
        }

        /// <summary>
        /// Write-only trigger bound from the view model's `BuildElevationChart` flag. The getter
        /// always reports false, and writing true calls `BuildElevationChart`.
        /// </summary>
        public bool TriggerBuildElevaationChart
        {
            get
            {
                return false;
            }
            set
            {
                if (value) BuildElevationChart();
            }
        }

        /// <summary>
        /// Binding target for the colored gear names. The value is kept and also written into
        /// `_gearText` when that view exists; `CreateBulletNotes` creates `_gearText` before it
        /// applies this binding.
        /// </summary>
        public SpannableStringBuilder GearNamesString
        {
            get
            {
                return _gearNamesString;
            }
            set
            {
                _gearNamesString = value;

                if (_gearText != null)
                {
                    _gearText.SetText(_gearNamesString, TextView.BufferType.Spannable);
                }
            }
        }

        /// <summary>
        /// Sets the layout here, because `OnCreate` looks up the title and toolbar after
        /// `base.OnCreate` and relies on the content view already being set. Events are subscribed
        /// before `LoadData` so the data and map events are caught when they fire. Being async
        /// void, the method returns to the framework at the await and the load continues in the
        /// background.
        /// </summary>
        protected override async void OnViewModelSet()
        {
            SetContentView(Resource.Layout.RunDetailView);

            ViewModel.ShowEditTrackNameDialogCommandExecutedEvent += ShowEditTrackNameDialog;
            ViewModel.UniqueTrackNameErrorEvent += ShowTracknameErrorDialog;
            ViewModel.ShowAddNotesDialogCommandExecutedEvent += ShowAddNotesDialog;
            ViewModel.MapDataGeneratedEvent += MapDataGeneratedEvent;
            ViewModel.RunDataGeneratedEvent += RunDataGenerated;
            // The chart controls exist before any data arrives; the build methods only add axes,
            // series and the view to a layout.
            speedPlot = new SfChart(this);
            _elevationPlot = new SfChart(this);

            // The only binding here drives the elevation chart, which is built when the view model
            // sets `BuildElevationChart` to true rather than inside `RunDataGenerated`.
            var set = this.CreateBindingSet<DiaryView, RunDetailViewModel>();
            set.Bind(this).For(p => p.TriggerBuildElevaationChart).To(vm => vm.BuildElevationChart);
            set.Apply();

            // The handlers subscribed above react to the run-data and map-data events that follow
            // this load.
            await ViewModel.LoadData();
        }

        /// <summary>
        /// Grabs the share action provider and builds the intent at once, in case run data is
        /// already ready. Before that `SetupSharing` returns without doing anything, and
        /// `RunDataGenerated` calls it again later.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.DiaryViewMenu, menu);

            var provider = MenuItemCompat.GetActionProvider(menu.FindItem(Resource.Id.diary_view_menu_share));
            // The action provider comes back as a Java object; `JavaCast` converts it to the bound
            // support-library type, which a plain C# cast cannot do for a Java peer.
            _shareProvider = provider.JavaCast<ShareActionProvider>();
            SetupSharing();

            return true;
        }

        /// <summary>
        /// Home (the close icon set in `OnCreate`) navigates to the main page, as back does. Share
        /// rebuilds the intent. Delete, gear, track name and notes run their commands only when
        /// `CanExecute` allows. Export runs without that check. The two record items pass their
        /// flag to the view model and refresh the record icons right away.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    ViewModel.NavigateToMainPage();
                    return true;
                case Resource.Id.diary_view_menu_share:
                    SetupSharing();
                    return true;
                case Resource.Id.diary_view_menu_delete:
                    if (ViewModel.DeleteRunCommand.CanExecute()) ViewModel.DeleteRunCommand.Execute();
                    return true;
                case Resource.Id.diary_view_menu_update_gear:
                    if (ViewModel.ShowChooseGearDialogCommand.CanExecute()) ViewModel.ShowChooseGearDialogCommand.Execute();
                    return true;
                case Resource.Id.diary_view_menu_update_trackname:
                    if (ViewModel.ShowEditTrackNameDialogCommand.CanExecute()) ViewModel.ShowEditTrackNameDialogCommand.Execute();
                    return true;
                case Resource.Id.diary_view_menu_change_title:
                    if (ViewModel.ShowAddNotesDialogCommand.CanExecute()) ViewModel.ShowAddNotesDialogCommand.Execute();
                    return true;
                case Resource.Id.diary_view_menu_export:
                    ViewModel.ExportGpxCommand.Execute();
                    return true;
                // The hide item passes false both to the command and to `ShowOrHideRecordIcons`;
                // that method also checks `AreRecordsExcluded`, so the icons follow the view
                // model's state after the command runs.
                case Resource.Id.diary_view_menu_excluderecords_hide:
                    ViewModel.ExcludeOrIncludeRecordsCommand.Execute(false);
                    ShowOrHideRecordIcons(false);
                    return true;
                case Resource.Id.diary_view_menu_excluderecords_show:
                    ViewModel.ExcludeOrIncludeRecordsCommand.Execute(true);
                    ShowOrHideRecordIcons(true);
                    return true;
                // Unhandled ids return false so Android continues its normal menu handling.
                default:
                    return false;
            }
        }

        /// <summary>
        /// First forces icons to show in the overflow menu, then shows at most one of the two
        /// record items. With detailed, reliable data, the hide item shows when records are
        /// excluded and the show item when they are not. In any other case both items are hidden.
        /// </summary>
        protected override bool OnPrepareOptionsPanel(View view, IMenu menu)
        {
            if (menu != null)
            {
                try
                {
                    var methodName = "setOptionalIconsVisible";
                    // Calls the menu's Java method `setOptionalIconsVisible` through JNI. "(Z)V"
                    // is the JNI signature for one boolean argument and a void return. If the
                    // method is missing, the exception is logged and the menu shows no icons.
                    var m = JNIEnv.GetMethodID(JNIEnv.GetObjectClass(menu.Handle), methodName, "(Z)V");
                    JNIEnv.CallVoidMethod(menu.Handle, m, new JValue[] { new JValue(true) });
                }
                catch (Exception e)
                {
                    Log.Error("MainActivity", "Something went wrong calling setOptionalIconsVisible(Z), exception: {0}", e.Message);
                }
            }

            // The three branches together cover every combination, so each record item's
            // visibility is set on every call.
            if (ViewModel.ShowDetailedInformation && !ViewModel.IsRunDataUnreliable && ViewModel.AreRecordsExcluded)
            {
                menu.FindItem(Resource.Id.diary_view_menu_excluderecords_hide).SetVisible(true);
                menu.FindItem(Resource.Id.diary_view_menu_excluderecords_show).SetVisible(false);
            }
            else if (ViewModel.ShowDetailedInformation && !ViewModel.IsRunDataUnreliable && !ViewModel.AreRecordsExcluded)
            {
                menu.FindItem(Resource.Id.diary_view_menu_excluderecords_hide).SetVisible(false);
                menu.FindItem(Resource.Id.diary_view_menu_excluderecords_show).SetVisible(true);
            }
            else
            {
                menu.FindItem(Resource.Id.diary_view_menu_excluderecords_hide).SetVisible(false);
                menu.FindItem(Resource.Id.diary_view_menu_excluderecords_show).SetVisible(false);
            }

            return base.OnPrepareOptionsPanel(view, menu);
        }

        /// <summary>
        /// Runs once, after the view model has computed run statistics. It fills the bullets and
        /// the heart-rate/calorie cell. With detailed info, it builds the pace chart, asks for the
        /// fastest-distances map asynchronously, creates the radio buttons and, for non-interval
        /// runs, the splits table. Interval runs always get the intervals table. It then
        /// unsubscribes, so a repeated event cannot add duplicate views, and refreshes sharing.
        /// </summary>
        private void RunDataGenerated(object sender, EventArgs e)
        {
            // Set first so the `SetupSharing` call at the end of this method builds the intent
            // instead of returning early.
            _dataReady = true;
            CheckHeartRateAvailable();
            CreateBulletNotes();
            if (ViewModel.ShowDetailedInformation)
            {
                BuildPaceChart();
                _fastestDistancesMapUtility = new MapUtility();
                _fastestDistancesMapUtility.MapReadyEvent += FastestDistancesMapReady;
                _fastestDistancesMapUtility.MapLoadedEvent += FastestDistancesMapLoaded;
                // `GetMapAsync` answers later through `FastestDistancesMapReady` and
                // `FastestDistancesMapLoaded`; the radio buttons are created without waiting for
                // the map.
                var fd = FragmentManager.FindFragmentById<MapFragment>(Resource.Id.fastest_distances_map);
                fd.GetMapAsync(_fastestDistancesMapUtility);
                CreateFastestDistances();

                if (!ViewModel.Run.IsIntervalTrainingRun) CreateSplitsTable();
            }

            if (ViewModel.Run.IsIntervalTrainingRun) CreateIntervalsTable();

            ViewModel.RunDataGeneratedEvent -= RunDataGenerated;
            SetupSharing();
        }

        /// <summary>
        /// Called by both `FastestDistancesMapLoaded` and `RenderMap`, since either the map load or
        /// the main route setup may finish last; the guard passes only once both are done and
        /// nothing has been drawn. It frames the same bounds as the main map, covers the visible
        /// area with a fill-only polygon, draws the whole route on top and highlights the 1000
        /// entry.
        /// </summary>
        private void RenderFastestDistancesMap()
        {
            if (_isFastestDistancesRegionSet || _mapBounds == null || !_isFastestDistancesMapLoaded) return;

            // `MoveCamera` changes the view at once, unlike an animation, so the visible region
            // read on the next line already matches the new bounds; 25 is the padding in pixels
            // around the bounds.
            _fastestDistancesMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(_mapBounds, 25));

            // The four corners of the visible region make a polygon that covers exactly the map's
            // view at this camera position; since gestures are off, the view stays covered.
            Android.Gms.Maps.Model.VisibleRegion vr = _fastestDistancesMap.Projection.VisibleRegion;

            var rect = new PolygonOptions();
            var points = new List<LatLng> { vr.NearLeft, vr.NearRight, vr.FarRight, vr.FarLeft };

            rect.InvokeFillColor(Color.ParseColor("#ccf9f9f9"));
            rect.Add(points.ToArray());
            rect.InvokeStrokeWidth(0);

            _fastestDistancesMap.AddPolygon(rect);
            _isFastestDistancesRegionSet = true;

            // This points at the same options object as the field, not a copy, so the width and
            // color set here change the shared object; `SetupMap` had only collected points into
            // it.
            var polyLineOption = _fullDistancePolylineOptions;
            polyLineOption.InvokeWidth(9);
            polyLineOption.InvokeColor(Color.ParseColor("#E3E3E3"));
            _fastestDistancesMap.AddPolyline(polyLineOption);

            // Initial highlight for the 1000 key. If the view model holds no coordinates for it,
            // nothing is highlighted until a radio button is checked.
            DrawFastestDistancePolyline(1000);
        }

        /// <summary>
        /// Unsubscribes first so the handler runs once, records that the map has loaded and then
        /// tries to render; rendering still waits for `_mapBounds` if the main route is not set up
        /// yet.
        /// </summary>
        private void FastestDistancesMapLoaded(object sender, MapEventArgs mapEventArgs)
        {
            _fastestDistancesMapUtility.MapLoadedEvent -= FastestDistancesMapLoaded;
            _isFastestDistancesMapLoaded = true;
            RenderFastestDistancesMap();
        }

        /// <summary>
        /// Stores the map used by `RenderFastestDistancesMap` and `DrawFastestDistancePolyline` and
        /// makes it static, with scroll and zoom gestures off. Marker taps go to `OnMarkerClick`. A
        /// map style setting of 1 selects satellite; any other value gives the normal map.
        /// </summary>
        private void FastestDistancesMapReady(object sender, MapEventArgs e)
        {
            _fastestDistancesMapUtility.MapReadyEvent -= FastestDistancesMapReady;
            _fastestDistancesMap = e.Map;
            _fastestDistancesMap.UiSettings.MyLocationButtonEnabled = false;
            _fastestDistancesMap.UiSettings.MapToolbarEnabled = false;
            _fastestDistancesMap.UiSettings.ScrollGesturesEnabled = false;
            _fastestDistancesMap.UiSettings.ZoomGesturesEnabled = false;
            _fastestDistancesMap.SetOnMarkerClickListener(this);
            _fastestDistancesMap.MapType = Globals.Settings.MapStyleSetting == 1 ? GoogleMap.MapTypeSatellite : GoogleMap.MapTypeNormal;
        }

        /// <summary>
        /// Replaces the highlight with the stretch of route for `distance`, a key in meters taken
        /// from a radio button tag. It draws the stretch in that distance's color with labelled
        /// start and end markers. For example, with metric units and a start `TotalDistance` of
        /// 2350, the start label reads "2.35 k". In miles, an end `TotalDistance` of 3218.688
        /// divided by 1609.344 gives "2.00 mi".
        /// </summary>
        private void DrawFastestDistancePolyline(int distance)
        {
            var coordinates = ViewModel.FastestDistancesMapData[distance];

            // if no data - i.e. this fastest distance for whatever reason was not achieved
            if (coordinates == null || coordinates.Count < 1 || _fastestDistancesMap == null) return;

            // remove first
            if (_fastestDistancePolyline != null) _fastestDistancePolyline.Remove();
            if (_fastestDistanceStartMarker != null) _fastestDistanceStartMarker.Remove();
            if (_fastestDistanceEndMarker != null) _fastestDistanceEndMarker.Remove();

            // Width 9 matches the background route line, so the highlight sits exactly over that
            // stretch of the route.
            var lineOptions = new PolylineOptions();
            lineOptions.InvokeColor((int)GetColorForFastestDistance(distance));
            lineOptions.InvokeWidth(9);

            var points = new List<LatLng>();
            coordinates.ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
            lineOptions.Add(points.ToArray());
            _fastestDistancePolyline = _fastestDistancesMap.AddPolyline(lineOptions);

            // Unit setting 0 divides meters by 1000 and labels "k"; any other value divides by
            // 1609.344 and labels "mi".
            double divisor = Globals.Settings.UnitSetting == 0 ? 1000.0 : 1609.344;
            string unitSymbol = Globals.Settings.UnitSetting == 0 ? "k" : "mi";
            Coordinate fastestDistanceStartCoordinate = coordinates.FirstOrDefault();
            // After the count check these return only if the list holds null entries; returning
            // here leaves the new line drawn but adds no markers.
            if (fastestDistanceStartCoordinate == null) return;
            Coordinate fastestDistanceEndCoordinate = coordinates.LastOrDefault();
            if (fastestDistanceEndCoordinate == null) return;
            var fastestDistanceIconStartLabel = $"{fastestDistanceStartCoordinate.TotalDistance / divisor:0.00} {unitSymbol}";
            var fastestDistanceIconEndLabel = $"{fastestDistanceEndCoordinate.TotalDistance / divisor:0.00} {unitSymbol}";

            // `IconGenerator` turns each label into a bubble bitmap in the distance color.
            // `AnchorU`/`AnchorV` place the bubble's anchor on the coordinate, so the start and
            // end labels point at the ends of the highlight.
            var iconFactory = new IconGenerator(this);
            iconFactory.SetColor((int)GetColorForFastestDistance(distance));
            iconFactory.SetTextAppearance(this, Resource.Style.DistanceColored);
            var markerOptions = new MarkerOptions().SetIcon(BitmapDescriptorFactory.FromBitmap(iconFactory.MakeIcon(fastestDistanceIconStartLabel))).SetPosition(new LatLng(fastestDistanceStartCoordinate.Latitude, fastestDistanceStartCoordinate.Longitude)).Anchor(iconFactory.AnchorU, iconFactory.AnchorV);
            var fastestDistanceMarkerEnd = new MarkerOptions().SetIcon(BitmapDescriptorFactory.FromBitmap(iconFactory.MakeIcon(fastestDistanceIconEndLabel))).SetPosition(new LatLng(fastestDistanceEndCoordinate.Latitude, fastestDistanceEndCoordinate.Longitude)).Anchor(iconFactory.AnchorU, iconFactory.AnchorV);
            _fastestDistanceStartMarker = _fastestDistancesMap.AddMarker(markerOptions);
            _fastestDistanceEndMarker = _fastestDistancesMap.AddMarker(fastestDistanceMarkerEnd);
        }

        /// <summary>
        /// Maps each fastest-distance key in meters to a fixed line and marker color. The keys are
        /// the same ten values that `ChooseRadioButton` handles; any other key gets the default
        /// color.
        /// </summary>
        private Color GetColorForFastestDistance(int distance)
        {
            switch (distance)
            {
                case 1000:
                    return Color.ParseColor("#e30613");
                case 1500:
                    return Color.ParseColor("#f2cf01");
                case 1609:
                    return Color.ParseColor("#009640");
                case 3000:
                    return Color.ParseColor("#009fe3");
                case 5000:
                    return Color.ParseColor("#312783");
                case 8047:
                    return Color.ParseColor("#9c27b0");
                case 10000:
                    return Color.ParseColor("#7e6b5d");
                case 21097:
                    return Color.ParseColor("#e6007e");
                case 25000:
                    return Color.ParseColor("#ff0000");
                case 42195:
                    return Color.ParseColor("#f45800");
                default:
                    return Color.ParseColor("#00bcd3");
            }
        }

        /// <summary>
        /// Applies the bundled font to the custom title view and copies the activity `Title` into
        /// the toolbar's title text. It then hides the action bar's own title and shows the close
        /// icon as the up indicator; `OnOptionsItemSelected` handles taps on it as
        /// `Android.Resource.Id.Home`.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            TextView titleTextView = FindViewById<TextView>(Resource.Id.diary_view_title_text);
            Typeface face = Typeface.CreateFromAsset(Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
            titleTextView.SetTypeface(face, TypefaceStyle.Normal);

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            // Without a toolbar in the layout, `SetSupportActionBar` is skipped, and the
            // `SupportActionBar` calls below rely on an action bar existing.
            if (Toolbar != null)
            {
                Toolbar.FindViewById<TextView>(Resource.Id.diary_view_title_text).Text = Title;
                SetSupportActionBar(Toolbar);
            }

            SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.close_white);
            SupportActionBar.SetHomeButtonEnabled(false);
        }

        /// <summary>
        /// The same value/unit pair of views shows the average heart rate when heart-rate data
        /// exists, and calories otherwise. Each branch binds through a different named converter
        /// and sets a matching caption.
        /// </summary>
        private void CheckHeartRateAvailable()
        {
            TextView avgHeartRateValue = FindViewById<TextView>(Resource.Id.diary_run_detail_heart_rate_value);
            TextView avgHeartRateUnit = FindViewById<TextView>(Resource.Id.diary_run_detail_heart_rate_unit);

            var set = this.CreateBindingSet<DiaryView, RunDetailViewModel>();

            if (ViewModel.ShowHeartRateInformation)
            {
                set.Bind(avgHeartRateValue).To(vm => vm.AverageHeartRate).WithConversion("AvgHeartRate");
                avgHeartRateUnit.Text = "AVG HEART RATE";
            }
            else
            {
                set.Bind(avgHeartRateValue).To(vm => vm.Calories).WithConversion("Calorie");
                avgHeartRateUnit.Text = "CALORIES";
            }
            set.Apply();
        }

        /// <summary>
        /// Builds the sentence bullets, each inflated from the same layout and added in order. The
        /// order is: an optional run-type bullet (standard, pacer or interval; none for other
        /// kinds), average speed, optional stride rate, heart-rate peak plus calories or a food
        /// equivalent, gear, then notes. Values are colored by finding their text inside the
        /// finished sentence with `IndexOf` and covering that range with a `ForegroundColorSpan`.
        /// </summary>
        private void CreateBulletNotes()
        {
            var bulletNotes = FindViewById<LinearLayout>(Resource.Id.diary_run_detail_bullet_notes);
            bool isMetric = Globals.Settings.UnitSetting == 0;
            var bulletColor = Resources.GetColor(Resource.Color.primary);
            var specificValueColor = Resources.GetColor(Resource.Color.primaryDark);

            if (ViewModel.Run.IsStandardRun)
            {
                var bullet = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
                var bulletText = "Today I went on a freestyle run.";
                var bulletTextField = bullet.FindViewById<TextView>(Resource.Id.bullet_text);
                bulletTextField.Text = bulletText;
                bulletTextField.SetTextColor(bulletColor);
                bulletNotes.AddView(bullet);
            }
            else if (ViewModel.Run.IsPacerRun)
            {
                var timeSpanConverter = new SecondsToHrMinSecConverter();
                var lengthConverter = new PacerAttemptLengthConverter();
                var paceConverter = new PaceToHrMinSecConverter();

                var bullet = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
                var bulletText = string.Empty;
                // The converter parameter picks the format: "medium" for the time goal and actual
                // time, "short" for the pace.
                var timeGoal = timeSpanConverter.Convert(ViewModel.PacerTime, null, "medium", null).ToString();
                var distanceGoal = lengthConverter.Convert(ViewModel.PacerDistance, null, null, null).ToString();
                var actualTime = string.Empty;
                var actualPace = string.Empty;

                // Successful and failed pacer runs report both time and pace. Otherwise only the
                // stop time is shown, and `actualPace` stays empty.
                if (ViewModel.ShowSuccessfulPacerDiaryText)
                {
                    actualPace = paceConverter.Convert(ViewModel.ActualPacerPace, null, "short", null).ToString();
                    actualTime = timeSpanConverter.Convert(ViewModel.ActualPacerTime, null, "medium", null).ToString();
                    bulletText = $"Today, I paced myself to run {distanceGoal} in {timeGoal} and finished in {actualTime} with an average pace of {actualPace}.";
                }
                else if (ViewModel.ShowFailedPacerDiaryText)
                {
                    actualPace = paceConverter.Convert(ViewModel.ActualPacerPace, null, "short", null).ToString();
                    actualTime = timeSpanConverter.Convert(ViewModel.ActualPacerTime, null, "medium", null).ToString();
                    bulletText = $"Today, I attempted to pace myself to run {distanceGoal} in {timeGoal}, but finished in {actualTime} with an average pace of {actualPace}.";
                }
                else
                {
                    actualTime = timeSpanConverter.Convert(ViewModel.RunDuration, null, "medium", null).ToString();
                    bulletText = $"Today, I attempted to pace myself to run {distanceGoal} in {timeGoal}, but stopped running after {actualTime}.";
                }

                var bulletTextField = bullet.FindViewById<TextView>(Resource.Id.bullet_text);
                bulletTextField.SetTextColor(bulletColor);
                var bulletTextSpan = new SpannableStringBuilder(bulletText);
                // `IndexOf` finds the first occurrence, which lies in the goal part of the
                // sentence. The actual values use `LastIndexOf` so they color the later
                // occurrence. For example, with goal "25:00" and actual "25:00", both copies get
                // colored instead of the first one twice.
                bulletTextSpan.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText.IndexOf(distanceGoal), bulletText.IndexOf(distanceGoal) + distanceGoal.Length, SpanTypes.ExclusiveExclusive);
                bulletTextSpan.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText.IndexOf(timeGoal), bulletText.IndexOf(timeGoal) + timeGoal.Length, SpanTypes.ExclusiveExclusive);
                bulletTextSpan.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText.LastIndexOf(actualTime), bulletText.LastIndexOf(actualTime) + actualTime.Length, SpanTypes.ExclusiveExclusive);

                // An empty `actualPace` (the stopped-running case) has no span to add.
                if (!string.IsNullOrEmpty(actualPace))
                {
                    bulletTextSpan.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText.LastIndexOf(actualPace), bulletText.LastIndexOf(actualPace) + actualPace.Length, SpanTypes.ExclusiveExclusive);
                }

                bulletTextField.SetText(bulletTextSpan, TextView.BufferType.Spannable);
                bulletNotes.AddView(bullet);
            }
            else if (ViewModel.Run.IsIntervalTrainingRun)
            {
                var bullet = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
                // A blank or whitespace-only interval name is shown as "Unnamed".
                var trainingName = !string.IsNullOrWhiteSpace(ViewModel.IntervalName) ? ViewModel.IntervalName : "Unnamed";
                // P0 shows a fraction as a whole percent, e.g. 0.87 becomes "87%" in an English
                // culture.
                var trainingScore = $"{ViewModel.IntervalScore:P0}";
                var bulletTextPart1 = "Today, I did the";
                var bulletTextPart2 = "interval training and scored";
                var bulletText = $"{bulletTextPart1} {trainingName} {bulletTextPart2} {trainingScore}.";
                var bulletTextSpan = new SpannableStringBuilder(bulletText);
                var bulletTextField = bullet.FindViewById<TextView>(Resource.Id.bullet_text);
                bulletTextField.SetTextColor(bulletColor);
                bulletTextSpan.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText.IndexOf(trainingName), bulletText.IndexOf(trainingName) + trainingName.Length, SpanTypes.ExclusiveExclusive);
                bulletTextSpan.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText.IndexOf(trainingScore), bulletText.IndexOf(trainingScore) + trainingScore.Length, SpanTypes.ExclusiveExclusive);
                bulletTextField.SetText(bulletTextSpan, TextView.BufferType.Spannable);
                bulletNotes.AddView(bullet);
            }

            // `SpeedConverter` turns `RunSpeed` into display units; the symbol uses the same unit
            // setting, with 0 meaning metric.
            var decimalAverageSpeedBullet = new SpeedConverter().Convert(ViewModel.RunSpeed, null, null, System.Globalization.CultureInfo.CurrentCulture);
            var unitSymbol = isMetric ? "km/h" : "mph";
            var speed = $"{decimalAverageSpeedBullet:0.00} {unitSymbol}";
            var part1 = "My average speed was";
            var bulletText2 = $"{part1} {speed}.";
            var bulletText2Span = new SpannableStringBuilder(bulletText2);
            bulletText2Span.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText2.IndexOf(speed), bulletText2.IndexOf(speed) + speed.Length, SpanTypes.ExclusiveExclusive);
            var bullet2 = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
            var bulletTextField2 = bullet2.FindViewById<TextView>(Resource.Id.bullet_text);
            bulletTextField2.SetTextColor(bulletColor);
            bulletTextField2.SetText(bulletText2Span, TextView.BufferType.Spannable);
            bulletNotes.AddView(bullet2);

            if (ViewModel.ShowStrideRateInformation)
            {
                var part3 = "My stride rate was";
                // F0 rounds to a whole number, e.g. 172.6 shows as "173 strides/min".
                var strideRate = $"{ViewModel.StrideRate:F0} strides/min";
                var bulletText3 = $"{part3} {strideRate}.";
                var bulletText3Span = new SpannableStringBuilder(bulletText3);
                bulletText3Span.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText3.IndexOf(strideRate), bulletText3.IndexOf(strideRate) + strideRate.Length, SpanTypes.ExclusiveExclusive);
                var bullet3 = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
                var bulletTextField3 = bullet3.FindViewById<TextView>(Resource.Id.bullet_text);
                bulletTextField3.SetTextColor(bulletColor);
                bulletTextField3.SetText(bulletText3Span, TextView.BufferType.Spannable);
                bulletNotes.AddView(bullet3);
            }

            if (ViewModel.ShowHeartRateInformation)
            {
                // The converted distance is cast to double and shown with one decimal, e.g. 2.46
                // becomes "2.5"; the cast fails if the converter returns another type.
                var distanceText4 = ((double)new LengthConverter().Convert(ViewModel.DistanceIntoRunWhenMaxHROccured, null, null, System.Globalization.CultureInfo.CurrentCulture)).ToString("0.0");
                var lengthSymbol = isMetric ? "km" : "mi";
                var maxHeartRateInBpm = ViewModel.MaxHeartRate;
                var part4 = "My heart rate peaked";
                var part5 = "into the run at";
                var distance = $"{distanceText4} {lengthSymbol}";
                var maxHr = $"{maxHeartRateInBpm} bpm";
                var bulletText4 = $"{part4} {distance} {part5} {maxHr}.";
                var bulletText4Span = new SpannableStringBuilder(bulletText4);
                bulletText4Span.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText4.IndexOf(distance), bulletText4.IndexOf(distance) + distance.Length, SpanTypes.ExclusiveExclusive);
                bulletText4Span.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText4.IndexOf(maxHr), bulletText4.IndexOf(maxHr) + maxHr.Length, SpanTypes.ExclusiveExclusive);
                var bullet4 = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
                var bulletTextField4 = bullet4.FindViewById<TextView>(Resource.Id.bullet_text);
                bulletTextField4.SetTextColor(bulletColor);
                bulletTextField4.SetText(bulletText4Span, TextView.BufferType.Spannable);
                bulletNotes.AddView(bullet4);

                var branded = $"{ViewModel.Calories} kcal";
                // Calories divided by the food setting gives how many food units were burned; e.g.
                // 450 calories with a food setting of 150 shows "3.0" followed by the food name.
                var unbranded = ViewModel.Calories / Globals.Settings.FoodSetting;
                var unbrandedText = $"{unbranded:0.0} {Globals.Settings.FoodSettingString}";
                var start5 = "I burned";
                var end5 = "during my run, which equals";
                var bulletText5 = $"{start5} {branded} {end5} {unbrandedText}.";
                var bulletText5Span = new SpannableStringBuilder(bulletText5);
                bulletText5Span.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText5.IndexOf(branded), bulletText5.IndexOf(branded) + branded.Length, SpanTypes.ExclusiveExclusive);
                bulletText5Span.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText5.IndexOf(unbrandedText), bulletText5.IndexOf(unbrandedText) + unbrandedText.Length, SpanTypes.ExclusiveExclusive);
                var bullet5 = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
                var bulletTextField5 = bullet5.FindViewById<TextView>(Resource.Id.bullet_text);
                bulletTextField5.SetTextColor(bulletColor);
                bulletTextField5.SetText(bulletText5Span, TextView.BufferType.Spannable);
                bulletNotes.AddView(bullet5);
            }
            else
            {
                // Without heart-rate data the kcal figure is left out and only the food equivalent
                // is shown.
                var start5 = "I burned the equivalent of";
                var unbrandedText = $"{ViewModel.Calories / Globals.Settings.FoodSetting:0.0} {Globals.Settings.FoodSettingString}";
                var end5 = "on my run";
                var bulletText5 = $"{start5} {unbrandedText} {end5}.";
                var bulletText5Span = new SpannableStringBuilder(bulletText5);
                bulletText5Span.SetSpan(new ForegroundColorSpan(specificValueColor), bulletText5.IndexOf(unbrandedText), bulletText5.IndexOf(unbrandedText) + unbrandedText.Length, SpanTypes.ExclusiveExclusive);
                var bullet5 = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
                var bulletTextField5 = bullet5.FindViewById<TextView>(Resource.Id.bullet_text);
                bulletTextField5.SetTextColor(bulletColor);
                bulletTextField5.SetText(bulletText5Span, TextView.BufferType.Spannable);
                bulletNotes.AddView(bullet5);
            }

            // The gear bullet starts empty; `_gearText` is kept so the `GearNamesString` binding
            // applied below can fill it.
            var bulletLast = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
            _gearText = bulletLast.FindViewById<TextView>(Resource.Id.bullet_text);
            _gearText.SetTextColor(bulletColor);
            bulletNotes.AddView(bulletLast);

            // The notes bullet is last, so its bottom margin is set to zero. Its text and its
            // visibility are both bound to `RunNotes`, so it hides when `StringToVisibility` maps
            // the notes to hidden.
            var bulletVisibility = LayoutInflater.Inflate(Resource.Layout.TrainingRunDetailBullet, null);
            var bulletVisibilityTextField = bulletVisibility.FindViewById<TextView>(Resource.Id.bullet_text);
            bulletVisibilityTextField.SetTextColor(bulletColor);
            bulletNotes.AddView(bulletVisibility);
            // A view inflated with a null root has no layout params until `AddView` gives it some,
            // so this cast must come after the `AddView` above.
            var p = (ViewGroup.MarginLayoutParams)bulletVisibilityTextField.LayoutParameters;
            p.BottomMargin = 0;
            bulletVisibilityTextField.RequestLayout();

            var set = this.CreateBindingSet<DiaryView, RunDetailViewModel>();
            set.Bind(bulletVisibilityTextField).To(vm => vm.RunNotes);
            set.Bind(this).For(t => t.GearNamesString).To(vm => vm.GearNames).WithConversion("GearNamesToColoredString");
            set.Bind(bulletVisibility).For(v => v.Visibility).To(vm => vm.RunNotes).WithConversion("StringToVisibility");

            set.Apply();
        }

        /// <summary>
        /// One tab per split, titled with the split's name. Each tab holds a `SplitFragment` for
        /// its split through the pager adapter, and the tab strip is linked to the pager so tabs
        /// and pages stay in step.
        /// </summary>
        private void CreateSplitsTable()
        {

            var splits = ViewModel.Splits;

            var fragmentInfoList = new List<FragmentInfo>();

            foreach (var split in splits)
            {
                var fragmentInfo = new SplitFragmentInfo
                {
                    FragmentType = typeof(SplitFragment),
                    Title = split.SplitName,
                    Split = split,
                };

                fragmentInfoList.Add(fragmentInfo);
            }

            var viewPager = FindViewById<ViewPager>(Resource.Id.diaryview_run_detail_bottom_splits_table_viewpager);
            var tabAdapter = new SplitTabPagerAdapter(this, SupportFragmentManager, fragmentInfoList);
            viewPager.Adapter = tabAdapter;

            var tabs = FindViewById<TabLayout>(Resource.Id.diaryview_run_detail_bottom_splits_table_tabs);
            tabs.SetupWithViewPager(viewPager);
        }

        /// <summary>
        /// Builds the interval table as a header, one row per interval across all groups of
        /// `IntervalAnalysis` in order, and a footer. The heart-rate column is hidden in the header
        /// and in every row when there is no heart-rate data. Imperial units switch the two pace
        /// headers to "min/mi".
        /// </summary>
        private void CreateIntervalsTable()
        {
            var intervalsTable = FindViewById<LinearLayout>(Resource.Id.diaryview_run_detail_bottom_training_table);
            bool isMetric = Globals.Settings.UnitSetting == 0;
            bool showHr = ViewModel.ShowHeartRateInformation;

            var header = LayoutInflater.Inflate(Resource.Layout.IntervalsRowHeader, null);

            if (!showHr)
            {
                var hrHeader = header.FindViewById<LinearLayout>(Resource.Id.diaryview_run_detail_bottom_training_table_hr_header);
                hrHeader.Visibility = ViewStates.Gone;
            }

            if (!isMetric)
            {
                var distanceHeader = header.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_distance_header);
                var intervalFastestHeader = header.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_fastest_header);
                distanceHeader.Text = "min/mi";
                intervalFastestHeader.Text = "min/mi";
            }

            intervalsTable.AddView(header);

            var lengthInSecsConverter = new SecondsToHrMinSecConverter();
            var paceConverter = new PaceToHrMinSecConverter();
            var intensityConverter = new IntensityToColorConverter();
            var lengthConverter = new MeterToDescriptiveConverter();

            foreach (var split in ViewModel.IntervalAnalysis)
            {
                foreach (var interval in split)
                {
                    var intervalRow = LayoutInflater.Inflate(Resource.Layout.IntervalsRowData, null);

                    // The color bar is inside the inflated row, so it already has `LinearLayout`
                    // params; setting their height to MatchParent stretches the bar to the row's
                    // height.
                    var colorBar = intervalRow.FindViewById<View>(Resource.Id.diaryview_run_detail_bottom_training_table_color_bar);
                    colorBar.SetBackgroundColor((Android.Graphics.Color)intensityConverter.Convert(interval.Intensity, null, null, System.Globalization.CultureInfo.CurrentCulture));
                    var p1 = (LinearLayout.LayoutParams)colorBar.LayoutParameters;
                    p1.Height = ViewGroup.LayoutParams.MatchParent;
                    colorBar.RequestLayout();

                    // Time-based intervals show their duration and distance-based ones show their
                    // length, both in the same column.
                    if (interval.IsTime) intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_distance).Text = lengthInSecsConverter.Convert(interval.IntervalTime, null, "short", System.Globalization.CultureInfo.CurrentCulture).ToString();
                    else intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_distance).Text = lengthConverter.Convert(interval.IntervalDistance, null, null, System.Globalization.CultureInfo.CurrentCulture).ToString();

                    // Rest intervals show "rest" instead of a target pace; the actual pace column
                    // is filled for every interval.
                    if (interval.IsRest) intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_targetpace).Text = "rest";
                    else intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_targetpace).Text = paceConverter.Convert(interval.TargetPace, null, "short", System.Globalization.CultureInfo.CurrentCulture).ToString();

                    intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_actualpace).Text = paceConverter.Convert(interval.Pace, null, "short", System.Globalization.CultureInfo.CurrentCulture).ToString();

                    if (!showHr) intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_hr).Visibility = ViewStates.Gone;
                    else intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_hr).Text = string.Format("{0:0}", interval.AverageHR);

                    // Intervals whose intensity is the minimum show "--" instead of a score.
                    if (interval.Intensity.IsMin) intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_score).Text = "--";
                    else intervalRow.FindViewById<TextView>(Resource.Id.diaryview_run_detail_bottom_training_table_interval_score).Text = $"{interval.Score:P0}";

                    intervalsTable.AddView(intervalRow);
                }
            }

            var footer = LayoutInflater.Inflate(Resource.Layout.IntervalsRowFooter, null);

            intervalsTable.AddView(footer);
        }

        /// <summary>
        /// Creates one radio button per non-lap fastest distance, alternating between the two
        /// groups so even counts fill the first column and odd counts the second. Each button's
        /// text is HTML-colored "distance - time". Its tag is the distance in meters used to pick
        /// the highlight. Record buttons are remembered for the record icon.
        /// </summary>
        private void CreateFastestDistances()
        {
            _fastestDistanceGroup1 = FindViewById<RadioGroup>(Resource.Id.diaryview_run_detail_fastest_distances_group1);
            _fastestDistanceGroup2 = FindViewById<RadioGroup>(Resource.Id.diaryview_run_detail_fastest_distances_group2);

            var counter = 0;
            var colorCommon = "<font color=\"#3E3E3E\">";
            var colorRecord = "<font color=\"#00bcd3\">";
            var colorFontEnd = "</font>";

            foreach (var split in ViewModel.FastestDistances)
            {
                if (split.IsLap) continue;

                var radioGroupToAddTo = _fastestDistanceGroup2;
                if (counter % 2 == 0) radioGroupToAddTo = _fastestDistanceGroup1;

                var button = new RadioButton(this);
                var s = $"{colorCommon}{split.DistanceText} -{colorFontEnd} {colorRecord}{split.TimeText}{colorFontEnd} ";
                button.SetText(Android.Text.Html.FromHtml(s), TextView.BufferType.Spannable);
                button.SetTextSize(ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.fastest_distances_font_size));

                // `counter` counts only non-lap entries, so the n-th non-lap fastest distance is
                // tagged with entry n of `Globals.FASTEST_DISTANCES`; the two sequences must list
                // distances in the same order.
                var distanceToAddToTag = Globals.FASTEST_DISTANCES[counter];
                button.Tag = distanceToAddToTag;

                button.SetButtonDrawable(ChooseRadioButton(distanceToAddToTag));
                var drawablePadding = Resources.GetDimensionPixelOffset(Resource.Dimension.fastest_distances_space_between_button_and_icon);
                button.CompoundDrawablePadding = drawablePadding;
                // The same pixel offset serves as padding between the button drawable and the text
                // and as left padding.
                button.SetPadding(drawablePadding, 0, 0, 0);

                var lp = new RadioGroup.LayoutParams(this, null);
                lp.SetMargins(0, Resources.GetDimensionPixelOffset(Resource.Dimension.fastest_distances_button_space_between_rows), 0, 0);
                button.LayoutParameters = lp;

                if (split.IsRecord) _recordRadioButtons.Add(button);

                radioGroupToAddTo.AddView(button);

                // The first button is checked here, before the `CheckedChange` handlers are
                // attached below, so no highlight is drawn from this method;
                // `RenderFastestDistancesMap` draws the first highlight.
                if (counter == 0) button.Checked = true;
                counter += 1;
            }

            // Shows the record icons unless the view model has records excluded.
            ShowOrHideRecordIcons(false);
            _fastestDistanceGroup1.CheckedChange += Group1Checked;
            _fastestDistanceGroup2.CheckedChange += Group2Checked;
        }

        /// <summary>
        /// Puts the record drawable on the right side of each record button only when `hideIcons`
        /// is false and records are not excluded; otherwise all four compound drawables are
        /// cleared. It does nothing when no button is a record.
        /// </summary>
        private void ShowOrHideRecordIcons(bool hideIcons)
        {
            if (_recordRadioButtons == null || _recordRadioButtons.Count < 1) return;

            if (!hideIcons && !ViewModel.AreRecordsExcluded)
            {
                foreach (var record in _recordRadioButtons)
                {
                    record.SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.record, 0);
                }
            }
            else
            {
                foreach (var record in _recordRadioButtons)
                {
                    record.SetCompoundDrawablesWithIntrinsicBounds(0, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Picks the radio button drawable for a distance key in meters, using the same ten keys as
        /// `GetColorForFastestDistance`; unknown keys fall back to the 1000 m drawable.
        /// </summary>
        private Drawable ChooseRadioButton(int distance)
        {
            switch (distance)
            {
                case 1000:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_1000m);
                case 1500:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_1500m);
                case 1609:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_1mile);
                case 3000:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_3000m);
                case 5000:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_5000m);
                case 8047:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_5miles);
                case 10000:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_10000m);
                case 21097:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_halfmarathon);
                case 25000:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_25000m);
                case 42195:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_marathon);
                default:
                    return Resources.GetDrawable(Resource.Drawable.radiobutton_1000m);
            }
        }

        /// <summary>
        /// A check in group 2 clears group 1 so only one button is checked across both. Group 1's
        /// handler is detached during `ClearCheck`, because clearing raises `CheckedChange` with -1
        /// and would otherwise run that handler. The tag of the checked button picks the highlight.
        /// </summary>
        private void Group2Checked(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            if (e.CheckedId != -1 && _fastestDistanceGroup1 != null)
            {
                _fastestDistanceGroup1.CheckedChange -= Group1Checked;
                _fastestDistanceGroup1.ClearCheck();
                _fastestDistanceGroup1.CheckedChange += Group1Checked;
                var rb = _fastestDistanceGroup2.FindViewById<RadioButton>(e.CheckedId);
                DrawFastestDistancePolyline((int)rb.Tag);
            }
        }

        /// <summary>
        /// Mirror of `Group2Checked`: a check in group 1 clears group 2 with group 2's handler
        /// detached, then highlights the tagged distance.
        /// </summary>
        private void Group1Checked(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            if (e.CheckedId != -1 && _fastestDistanceGroup2 != null)
            {
                _fastestDistanceGroup2.CheckedChange -= Group2Checked;
                _fastestDistanceGroup2.ClearCheck();
                _fastestDistanceGroup2.CheckedChange += Group2Checked;
                var rb = _fastestDistanceGroup1.FindViewById<RadioButton>(e.CheckedId);
                DrawFastestDistancePolyline((int)rb.Tag);
            }
        }

        /// <summary>
        /// Opens an edit field filled with the current track name. OK writes the text into
        /// `Trackname` and awaits `SaveIfUniqueTrackname`; Cancel just closes the dialog. The view
        /// model's unique-name error event is handled by `ShowTracknameErrorDialog`, which reopens
        /// this dialog.
        /// </summary>
        private void ShowEditTrackNameDialog(object sender, EventArgs e)
        {
            var dialogBuilder = new AlertDialog.Builder(this);
            dialogBuilder.SetTitle("Change track name");
            var dialogView = LayoutInflater.Inflate(Resource.Layout.RunDetailAddOrUpdateTrackNameDialog, null);
            var trackNameField = dialogView.FindViewById(Resource.Id.track_name_edit) as EditText;
            trackNameField.Text = ViewModel.Trackname;
            dialogBuilder.SetView(dialogView);

            // The button closes the dialog right away; the async save runs after that on the UI
            // context.
            dialogBuilder.SetPositiveButton("OK", async (o, args) =>
            {
                ViewModel.Trackname = trackNameField.Text;
                await ViewModel.SaveIfUniqueTrackname();
            });

            dialogBuilder.SetNegativeButton("Cancel", (o, args) =>
            {
            });

            var dialog = dialogBuilder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Explains that the name is taken, and OK reopens the edit dialog, filled with the view
        /// model's current `Trackname`.
        /// </summary>
        private void ShowTracknameErrorDialog(object sender, EventArgs e)
        {
            var dialogBuilder = new AlertDialog.Builder(this);
            dialogBuilder.SetTitle("Track name in use");
            dialogBuilder.SetMessage("The track name is already in use. Please enter a different name.");
            dialogBuilder.SetPositiveButton("OK", (o, args) =>
            {
                ShowEditTrackNameDialog(null, EventArgs.Empty);
            });
            var dialog = dialogBuilder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Opens an edit field filled with `RunNotesForEditing`. OK writes the text back and awaits
        /// `SaveNotes`; Cancel just closes the dialog. The notes bullet is bound to `RunNotes`.
        /// </summary>
        private void ShowAddNotesDialog(object sender, EventArgs e)
        {
            var dialogBuilder = new AlertDialog.Builder(this);
            dialogBuilder.SetTitle("Add notes");
            var dialogView = LayoutInflater.Inflate(Resource.Layout.RunDetailAddOrUpdateNotesDialog, null);
            var notesField = dialogView.FindViewById(Resource.Id.notes_edit) as EditText;
            notesField.Text = ViewModel.RunNotesForEditing;
            dialogBuilder.SetView(dialogView);

            dialogBuilder.SetPositiveButton("OK", async (o, args) =>
            {
                ViewModel.RunNotesForEditing = notesField.Text;
                await ViewModel.SaveNotes();
            });

            dialogBuilder.SetNegativeButton("Cancel", (o, args) =>
            {
            });

            var dialog = dialogBuilder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Back goes through the view model's navigation and does not call the base method.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.NavigateToMainPage();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Runs once, when the route data is ready. It creates the main map's helper, subscribes to
        /// its ready and loaded events and unsubscribes from the view model. Then it asks the map
        /// fragment for its map asynchronously.
        /// </summary>
        private void MapDataGeneratedEvent(object sender, EventArgs eventArgs)
        {
            _mapDataReady = true;
            _mapUtility = new MapUtility();
            _mapUtility.MapReadyEvent += MapReadyEvent;
            _mapUtility.MapLoadedEvent += MapLoadedEvent;
            ViewModel.MapDataGeneratedEvent -= MapDataGeneratedEvent;
            var fragment = FragmentManager.FindFragmentById<MapFragment>(Resource.Id.map);
            fragment.GetMapAsync(_mapUtility);
        }

        /// <summary>
        /// Unsubscribes so the route is drawn once, then draws it; `RenderMap` also checks that map
        /// data is ready and not yet drawn.
        /// </summary>
        private void MapLoadedEvent(object sender, MapEventArgs e)
        {
            _mapUtility.MapLoadedEvent -= MapLoadedEvent;
            RenderMap();
        }

        /// <summary>
        /// Stores the main map for `RenderMap`, `SetupMap` and the snapshot. Scrolling is disabled
        /// while zoom gestures stay on; a map style setting of 1 selects satellite.
        /// </summary>
        private void MapReadyEvent(object sender, MapEventArgs mapEventArgs)
        {
            _mapControl = mapEventArgs.Map;
            _mapControl.UiSettings.MyLocationButtonEnabled = false;
            _mapControl.UiSettings.MapToolbarEnabled = false;
            _mapControl.UiSettings.ScrollGesturesEnabled = false;
            _mapControl.MapType = Globals.Settings.MapStyleSetting == 1 ? GoogleMap.MapTypeSatellite : GoogleMap.MapTypeNormal;
        }

        /// <summary>
        /// Draws the route once with line width 9. Because `SetupMap` has just set `_mapBounds` and
        /// the full route line, it then retries the fastest-distances map in case that map loaded
        /// first.
        /// </summary>
        private void RenderMap()
        {
            if (_mapDataReady && !_mapDataLoaded && ViewModel != null)
            {
                SetupMap(_mapControl, 9);
                _mapDataLoaded = true;
                RenderFastestDistancesMap();
            }
        }

        /// <summary>
        /// Reads the view model's map data and does nothing when any expected key is absent, which
        /// leaves `_mapBounds` null. Otherwise it frames all positions, draws each route segment
        /// colored by its heart-rate zone, draws paused stretches and adds labelled pins. The
        /// camera is always moved on `_mapControl`, while lines and pins go to `myMap`.
        /// </summary>
        private void SetupMap(GoogleMap myMap, float lineWidth, bool isSharing = false)
        {
            var mapData = ViewModel.MapData;

            if (!mapData.ContainsKey("CoordinateCollections") ||
                !mapData.ContainsKey("PausedCoordinateCollections") ||
                !mapData.ContainsKey("PausedCoordinateCollections") ||
                !mapData.ContainsKey("PushPinStartStopCollection") ||
                !mapData.ContainsKey("PushPinStartStopAndMileMakerCollection"))
            {
                return;
            }

            var collection = mapData["CoordinateCollections"] as List<Tuple<List<Position>, HeartRateZone?>>;
            // All segment positions, flattened, so the bounds cover the whole route.
            var allPositions = collection.SelectMany(l => l.Item1).ToList();

            // `LatLngBounds.Builder.Build` throws when no point was included, so an empty route
            // skips framing and `_mapBounds` stays null.
            if (allPositions.Any())
            {
                var boundsBuilder = new Android.Gms.Maps.Model.LatLngBounds.Builder();

                foreach (Position position in allPositions)
                {
                    boundsBuilder.Include(new LatLng(position.Latitude, position.Longitude));
                }

                _mapBounds = boundsBuilder.Build();
                // 25 px padding around the route. Passing this activity as the callback makes
                // `OnFinish` run when the animation ends, which takes the share snapshot.
                _mapControl.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(_mapBounds, 25), this);
            }

            _fullDistancePolylineOptions = new PolylineOptions();
            foreach (var coordinateCollection in collection)
            {
                var lineOptions = new PolylineOptions();

                // A segment without a zone gets the default color. A zone value not listed in the
                // switch leaves the line at the options' default color.
                if (!coordinateCollection.Item2.HasValue)
                {
                    lineOptions.InvokeColor(Color.ParseColor("#00bcd3"));
                }
                else
                {
                    switch (coordinateCollection.Item2.Value)
                    {
                        case HeartRateZone.RECOVERY:
                            lineOptions.InvokeColor(new Color(36, 91, 211));
                            break;
                        case HeartRateZone.LIGHT:
                            lineOptions.InvokeColor(new Color(0, 155, 255));
                            break;
                        case HeartRateZone.MODERATE:
                            lineOptions.InvokeColor(new Color(0, 210, 0));
                            break;
                        case HeartRateZone.HARD:
                            lineOptions.InvokeColor(new Color(255, 150, 0));
                            break;
                        case HeartRateZone.SPEED:
                            lineOptions.InvokeColor(new Color(255, 25, 0));
                            break;
                    }
                }

                lineOptions.InvokeWidth(lineWidth);

                var points = new List<LatLng>();
                coordinateCollection.Item1.ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
                lineOptions.Add(points.ToArray());
                myMap.AddPolyline(lineOptions);

                // The same points are also appended to the one combined line, which joins each
                // segment's end to the next segment's start for the fastest-distances map's
                // background route.
                _fullDistancePolylineOptions.Add(points.ToArray());
            }

            // Paused stretches all share one fixed color and the given width, and are not added to
            // the combined line.
            foreach (var pausedCoordinateCollection in mapData["PausedCoordinateCollections"] as List<List<Position>>)
            {
                var lineOptions = new PolylineOptions();
                lineOptions.InvokeColor(new Color(255, 0, 0, 96));
                lineOptions.InvokeWidth(lineWidth);

                var points = new List<LatLng>();
                pausedCoordinateCollection.ForEach(c => points.Add(new LatLng(c.Latitude, c.Longitude)));
                lineOptions.Add(points.ToArray());

                myMap.AddPolyline(lineOptions);
            }

            // `isSharing` picks the pin set: true uses the collection that also holds mile
            // markers, while the default uses the start/stop pins only.
            var pushKey = isSharing ? "PushPinStartStopAndMileMakerCollection" : "PushPinStartStopCollection";
            var pushPins = mapData[pushKey] as List<RunPushpin>;

            var iconFactory = new IconGenerator(this);
            iconFactory.SetColor(ContextCompat.GetColor(this, Resource.Color.primary));
            iconFactory.SetTextAppearance(this, Resource.Style.DistanceColored);

            foreach (var pin in pushPins)
            {
                var markerOptions = new MarkerOptions().SetIcon(BitmapDescriptorFactory.FromBitmap(iconFactory.MakeIcon(pin.Label))).SetPosition(new LatLng(pin.Coordinate.Latitude, pin.Coordinate.Longitude)).Anchor(iconFactory.AnchorU, iconFactory.AnchorV);
                myMap.AddMarker(markerOptions);
            }
        }

        /// <summary>
        /// Builds the pace chart: the x-axis runs from 0 to `RunLength` in meters, with a pace axis
        /// on the left and an optional heart-rate axis on the right. Series are added heart rate
        /// first, then pace, then the average-pace line. The chart view is added to its layout at
        /// the end. The pace and heart-rate axis ranges and steps come from the view model.
        /// </summary>
        private void BuildPaceChart()
        {
            // Dimension resources return pixels; dividing by density turns them into
            // density-independent units, e.g. 6 px at density 3.0 gives 2.
            var strokeWidth = Resources.GetDimension(Resource.Dimension.speed_plot_stroke_width) / Resources.DisplayMetrics.Density;
            var fontSize = Resources.GetDimension(Resource.Dimension.speed_plot_font_size) / Resources.DisplayMetrics.Density;

            NumericalAxis verticalAxis = new NumericalAxis
            {
                LineStyle = {
                    StrokeColor = Color.Transparent,
                    StrokeWidth = 0
                },
                LabelStyle = { TextColor = Resources.GetColor(Resource.Color.primary) },
                Minimum = ViewModel.SpeedPlotVerticalMinimum,
                Maximum = ViewModel.SpeedPlotVerticalMaximum,
                Interval = ViewModel.SpeedPlotVerticalMajorStep,
                ShowMajorGridLines = true,
                EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift,
                MajorGridLineStyle = { StrokeColor = Color.ParseColor("#a3a3a3") },
            };
            // Axis positions are pace values; each label is replaced by the "short"
            // minutes:seconds form from the converter.
            verticalAxis.LabelCreated += (sender, args) =>
            {
                var converter = new PaceToHrMinSecConverter();
                args.P1.LabelContent = (string)converter.Convert(args.P1.Position, typeof(string), "short", System.Globalization.CultureInfo.CurrentCulture);
            };
            verticalAxis.LabelStyle.TextSize = fontSize;

            NumericalAxis horizontalAxis = new NumericalAxis
            {
                LineStyle =
                {
                    StrokeColor = Color.Transparent,
                    StrokeWidth = 0
                },
                LabelStyle = { TextColor = Resources.GetColor(Resource.Color.primaryLight) },
                Minimum = 0,
                Maximum = ViewModel.RunLength,
                Interval = ViewModel.SpeedPlotHorizontalMajorStep
            };
            // Axis positions are meters along the run; each label is replaced by the descriptive
            // length text from the converter.
            horizontalAxis.LabelCreated += (sender, args) =>
            {
                var converter = new MeterToDescriptiveConverter();
                args.P1.LabelContent = (string)converter.Convert(args.P1.Position, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            };
            horizontalAxis.LabelStyle.TextSize = fontSize;

            // heartrate axis
            NumericalAxis verticalHeartrateAxis = null;
            // The title changes and the right-hand axis is created only when the view model says
            // the heart-rate plot is visible.
            if (ViewModel.HeartratePlotVisible)
            {
                FindViewById<TextView>(Resource.Id.diary_view_pace_chart_titel).Text = "MY PACE & HEARTRATE";

                verticalHeartrateAxis = new NumericalAxis
                {
                    Minimum = ViewModel.HeartratePlotVerticalMinimum,
                    Maximum = ViewModel.HeartratePlotVerticalMaximum,
                    Interval = ViewModel.HeartratePlotVerticalMajorStep,
                    OpposedPosition = true,
                    LineStyle = { StrokeWidth = 0 },
                    MinorTickStyle = { StrokeWidth = 0 },
                    ShowMajorGridLines = false,
                    ShowMinorGridLines = false,
                    EdgeLabelsDrawingMode = EdgeLabelsDrawingMode.Shift,
                    LabelStyle = { TextColor = Resources.GetColor(Resource.Color.heartrateRed), TextSize = fontSize }
                };
            }

            speedPlot.PrimaryAxis = horizontalAxis;
            speedPlot.SecondaryAxis = verticalAxis;

            var speedDataCollection = new ObservableArrayList();
            var heartrateDataCollection = new ObservableArrayList();

            // Each split adds one pace point at its start distance. With heart-rate information,
            // the same split must be a `HeartRateSplit`, or the cast throws.
            foreach (IndexBasedSplit iSplit in ViewModel.SpeedPlotData)
            {
                speedDataCollection.Add(new ChartDataPoint(iSplit.Start, iSplit.Pace));

                if (ViewModel.ShowHeartRateInformation)
                {
                    heartrateDataCollection.Add(new ChartDataPoint(iSplit.Start, ((HeartRateSplit)iSplit).AverageHR));
                }
            }

            // heartrate plot
            if (verticalHeartrateAxis != null)
            {
                var heartrateSeries = new AreaSeries
                {
                    DataSource = heartrateDataCollection,
                    Color = Resources.GetColor(Resource.Color.heartrateRedLight),
                    StrokeColor = Resources.GetColor(Resource.Color.heartrateRed),
                    StrokeWidth = strokeWidth,
                    Label = "heartrate in bpm",
                    YAxis = verticalHeartrateAxis
                };

                speedPlot.Series.Add(heartrateSeries);
            }

            //speed plot
            var speedSeries = new SplineSeries
            {
                DataSource = speedDataCollection,
                Color = Resources.GetColor(Resource.Color.primary),
                StrokeWidth = strokeWidth,
            };

            speedPlot.Series.Add(speedSeries);

            //annotation plot
            var avgPace = new PaceToHrMinSecConverter().Convert(ViewModel.RunPace, null, "short", System.Globalization.CultureInfo.CurrentCulture).ToString();
            // Horizontal line at the average pace; its two points are set in the range handler
            // below, and its label shows the average pace.
            var annotationSeries = new LineSeries
            {
                StrokeWidth = strokeWidth,
                Color = Resources.GetColor(Resource.Color.primary),
                Label = $"pace (∅{avgPace})",
            };

            // Whenever the visible x-range changes, the line is rebuilt to span it. For example, a
            // range of 0 to 5000 gives points (0, `RunPace`) and (5000, `RunPace`). An unchanged
            // range leaves the data source alone.
            horizontalAxis.ActualRangeChanged += (sender, e) =>
            {
                if (_speedPlotHorizontalLineStart != (float)e.P0.ActualMinimum || _speedPlotHorizontalLineEnd != (float)e.P0.ActualMaximum)
                {
                    _speedPlotHorizontalLineStart = (float)e.P0.ActualMinimum;
                    _speedPlotHorizontalLineEnd = (float)e.P0.ActualMaximum;
                    var annotationCollection = new ObservableArrayList();
                    annotationCollection.Add(new ChartDataPoint(_speedPlotHorizontalLineStart, ViewModel.RunPace));
                    annotationCollection.Add(new ChartDataPoint(_speedPlotHorizontalLineEnd, ViewModel.RunPace));
                    annotationSeries.DataSource = annotationCollection;
                }
            };

            speedPlot.Series.Add(annotationSeries);

            // finish plot
            FindViewById<TextView>(Resource.Id.diary_view_pace_chart_average_pace_caption).Text = $"pace (∅{avgPace})";

            var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            speedPlot.LayoutParameters = layoutParams;
            var graphLayout = (ViewGroup)FindViewById(Resource.Id.diary_view_pace_chart_layout);
            graphLayout.AddView(speedPlot);
        }

        /// <summary>
        /// Builds the elevation chart from `ElevationPlotData`, with elevation labels on the left.
        /// The x-axis matches the pace chart's range and uses the pace chart's major step, so both
        /// charts share distance ticks. It sets the title to the total climb, adds the chart to its
        /// layout and finally sets `ElevationPlotVisibility` to true.
        /// </summary>
        private void BuildElevationChart()
        {
            var strokeWidth = Resources.GetDimension(Resource.Dimension.speed_plot_stroke_width) / Resources.DisplayMetrics.Density;
            var fontSize = Resources.GetDimension(Resource.Dimension.speed_plot_font_size) / Resources.DisplayMetrics.Density;

            var labelAxis = new NumericalAxis
            {
                LineStyle = {
                    StrokeColor = Color.Transparent,
                    StrokeWidth = 0
                },
                LabelStyle = { TextColor = Resources.GetColor(Resource.Color.primary) },
                Minimum = ViewModel.ElevationPlotVerticalMinimum,
                Maximum = ViewModel.ElevationPlotVerticalMaximum,
                Interval = ViewModel.ElevationPlotVerticalMajorStep,
                ShowMajorGridLines = true,
                MajorGridLineStyle = { StrokeColor = Color.ParseColor("#a3a3a3") },
            };
            // Axis positions are elevations; the labels come from the same converter used for the
            // total-climb title.
            labelAxis.LabelCreated += (sender, args) =>
            {
                var converter = new ElevationLabelConverter();
                args.P1.LabelContent = (string)converter.Convert(args.P1.Position, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            };
            labelAxis.LabelStyle.TextSize = fontSize;

            var horizontalAxis = new NumericalAxis
            {
                LineStyle =
                {
                    StrokeColor = Color.Transparent,
                    StrokeWidth = 0
                },
                LabelStyle = { TextColor = Resources.GetColor(Resource.Color.primaryLight) },
                Minimum = 0,
                Maximum = ViewModel.RunLength,
                Interval = ViewModel.SpeedPlotHorizontalMajorStep
            };
            horizontalAxis.LabelCreated += (sender, args) =>
            {
                var converter = new MeterToDescriptiveConverter();
                args.P1.LabelContent = (string)converter.Convert(args.P1.Position, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
            };
            horizontalAxis.LabelStyle.TextSize = fontSize;

            _elevationPlot.PrimaryAxis = horizontalAxis;
            _elevationPlot.SecondaryAxis = labelAxis;

            var dataCollection = new ObservableArrayList();

            foreach (ElevationSplit elSplit in ViewModel.ElevationPlotData)
            {
                dataCollection.Add(new ChartDataPoint(elSplit.Start, elSplit.Elevation));
            }

            var data = new SplineAreaSeries
            {
                DataSource = dataCollection,
                Color = Resources.GetColor(Resource.Color.primary),
                StrokeColor = Resources.GetColor(Resource.Color.primaryDark),
                StrokeWidth = strokeWidth
            };
            _elevationPlot.Series.Add(data);

            var totalClimbStr = new ElevationLabelConverter().Convert(ViewModel.RunCumulativeElevationGain, null, null, System.Globalization.CultureInfo.CurrentCulture).ToString();
            FindViewById<TextView>(Resource.Id.diary_view_elevation_plot_titel).Text = $"total climb: {totalClimbStr}";

            var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            _elevationPlot.LayoutParameters = layoutParams;
            var graphLayout = (ViewGroup)FindViewById(Resource.Id.diary_view_elevation_chart_layout);
            graphLayout.AddView(_elevationPlot);

            ViewModel.ElevationPlotVisibility = true;
        }

        /// <summary>
        /// Builds the share intent. The text is the view model's status text plus a fixed hashtag
        /// and link. When the map is shown and a snapshot has been saved, the PNG is attached
        /// through the app's file provider with read permission granted; otherwise the type is
        /// plain text. It is called from several places and replaces the provider's intent each
        /// time.
        /// </summary>
        private void SetupSharing()
        {
            if (!_dataReady) return;

            var sharingIntent = new Intent(Intent.ActionSend);

            // Text body.
            var statusText = ViewModel.ShareStatusText();
            string textMessage = $"{statusText} w #GarveRexApp http://app.example";

            // Image attachment.
            if (ViewModel.ShowMap && _shareMapPath != null)
            {
                // This folder and file name must match where `OnSnapshotReady` writes the PNG; the
                // content URI is built from the fixed name, not from `_shareMapPath`.
                var cacheDir = new Java.IO.File(CacheDir, "images");
                var file = new Java.IO.File(cacheDir, "tr_shared_map.png");
                // The authority is the package name plus ".fileprovider"; it must match the file
                // provider declared for the app, or `GetUriForFile` throws.
                var imageUri = FileProvider.GetUriForFile(this, PackageName + ".fileprovider", file);

                sharingIntent.SetDataAndType(imageUri, ContentResolver.GetType(imageUri));
                sharingIntent.PutExtra(Intent.ExtraStream, imageUri); // add image
                sharingIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
            }
            else
            {
                sharingIntent.SetType("text/plain");
            }

            // add text
            sharingIntent.PutExtra(Intent.ExtraText, $"{textMessage}");

            // The provider is null until the options menu has been created; `OnCreateOptionsMenu`
            // calls this method again once it exists.
            if (_shareProvider != null) _shareProvider.SetShareIntent(sharingIntent);
        }

        /// <summary>
        /// Saves the map snapshot as a PNG in the cache "images" folder, creating the folder if
        /// needed. It records the path and then rebuilds the share intent so the image is attached.
        /// Any exception is passed to `Globals.FireLogExceptionEvent` and not rethrown.
        /// </summary>
        public void OnSnapshotReady(Bitmap snapshot)
        {
            try
            {
                var cacheDir = new Java.IO.File(CacheDir, "images");
                cacheDir.Mkdirs();
                _shareMapPath = System.IO.Path.Combine(cacheDir.AbsolutePath, "tr_shared_map.png");
                using (var os = new FileStream(_shareMapPath, FileMode.Create))
                {
                    // PNG is lossless, so the quality value 100 has no effect on the output.
                    snapshot.Compress(Bitmap.CompressFormat.Png, 100, os);
                }
                SetupSharing();
            }
            catch (Exception exception)
            {
                Globals.FireLogExceptionEvent(exception);
            }
        }

        // Animation callback to snapshot and store shareable map image
        public void OnCancel()
        {
        }

        /// <summary>
        /// Called when the camera animation started in `SetupMap` ends, so the snapshot shows the
        /// framed route. A snapshot is taken only when the map is shown.
        /// </summary>
        public void OnFinish()
        {
            if (_mapControl != null && ViewModel.ShowMap)
            {
                _mapControl.Snapshot(this);
            }
        }

        /// <summary>
        /// Returning true consumes the tap, so the map does not open an info window or move the
        /// camera for the fastest-distance markers.
        /// </summary>
        public bool OnMarkerClick(Marker marker)
        {
            return true;
        }
    }
}
