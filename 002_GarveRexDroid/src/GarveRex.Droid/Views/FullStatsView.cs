/*
 * Hosts three scrollable charts of training statistics from the view model: weekly distance as
 * columns, minutes trained and average heart rate as spline areas. OnCreate subscribes to three
 * view-model events, and OnResume fires the load event, whose handler awaits SetupRunsAndRecords.
 * SetupCompleted builds the charts once. GraphDataReadyEvent refills the three point lists and
 * updates each built chart's vertical maximum. Each series keeps the list instance held in its
 * field when the chart is built, so the lists must already exist by then, and later data reaches
 * the charts only by clearing and refilling those same instances.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V7.AppCompat;
using Com.Syncfusion.Charts;
using Android.Graphics;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using GarveRex.Portable.Converter;
using Object = Java.Lang.Object;
using System;
using GarveRex.Droid.Utilities;
using GarveRex.Portable.Model;

using Android.Support.V7.Widget;
using GarveRex.Droid.Converters;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace GarveRex.Droid.Views
{
	[Activity(Label = "statistics", Icon = "@drawable/icon", Theme = "@style/MainTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class FullStatsView : MvxAppCompatActivity
	{
		/// <summary>
		/// Stays null until SetupCompleted builds the chart; OnGraphDataReady checks it before
		/// updating the vertical axis maximum.
		/// </summary>
		private SfChart _weeklyDistanceChart;
		private ColumnSeries _weeklyDistanceSeries;

		private SfChart _minutesTrainedChart;
		/// <summary>
		/// The chart's visible primary axis with weekly ticks; MinTrainedMonthAxisRangeChanged
		/// keeps its range equal to the range of the month axis that the series is plotted against.
		/// </summary>
		private DateTimeAxis _minutesTrainedPrimaryAxis;

		private SfChart _averageHrChart;

		/// <summary>
		/// These lists are the series' DataSource instances. They are created lazily in
		/// OnGraphDataReady and only ever cleared and refilled, never replaced once created.
		/// </summary>
		private ObservableArrayList _weeklyDistanceData;
		private ObservableArrayList _minutesTrainedData;
		private ObservableArrayList _averageHrData;

		/// <summary>
		/// The last month label that was not blanked on the minutes-trained month axis, used to
		/// blank repeats of it.
		/// </summary>
		private string _previousLabel;

		/// <summary>
		/// Narrows the MvvmCross base ViewModel to this screen's type; the cast throws if a
		/// different view model is attached.
		/// </summary>
		public new FullStatsViewModel ViewModel
		{
			get { return (FullStatsViewModel)base.ViewModel; }
			set { base.ViewModel = value; }
		}

		public Toolbar Toolbar { get; set; }

		protected override async void OnViewModelSet ()
		{
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.FullStatsView);

			var tvTitle = FindViewById<TextView> (Resource.Id.tvTitle);
			// Loads the custom title font from the app's assets on each create and applies it to
			// the tvTitle view in the layout.
			var Typeface = Android.Graphics.Typeface.CreateFromAsset (Android.App.Application.Context.Assets, "Fonts/bauhaus.ttf");
			tvTitle.SetTypeface (Typeface, Android.Graphics.TypefaceStyle.Normal);

			Toolbar = FindViewById<Toolbar> (Resource.Id.toolbar);

			// Makes the toolbar the action bar only when the layout contains it; the
			// SupportActionBar calls below then show the back arrow and hide the default title.
			if (Toolbar != null) {
				Toolbar.FindViewById<TextView>(Resource.Id.tvTitle).Text = Title;
				SetSupportActionBar (Toolbar);
			}

			SupportActionBar.SetDisplayShowTitleEnabled (false);
			SupportActionBar.SetDisplayHomeAsUpEnabled (true);
			SupportActionBar.SetHomeAsUpIndicator (Resource.Drawable.Toolbar_BackArrow);
			SupportActionBar.SetHomeButtonEnabled (false);

			// These three subscriptions are undone in OnDestroy, so a destroyed activity no longer
			// receives view-model events.
			ViewModel.GraphDataReadyEvent += OnGraphDataReady;
		 	ViewModel.SetupCompleted += OnSetupCompleted;
			ViewModel.LoadDataEvent += LoadDataEvent;
		}
			
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) {
				case Android.Resource.Id.Home:
					ViewModel.GoBack ();
					return true;
			}
			return false;
		}

		/// <summary>
		/// Raised by ViewModel.FireLoadDataEvent from OnResume, so every resume reloads runs and
		/// records. Because the handler is async void, nothing waits for it to finish.
		/// </summary>
		private async void LoadDataEvent (object sender, EventArgs e)
		{
			await ViewModel.SetupRunsAndRecords ();
		}
		      
		/// <summary>
		/// Can run many times. It rebuilds all three point lists from the view model's current
		/// data, and sets axis maxima only on charts that already exist. Charts built later read
		/// the maxima themselves.
		/// </summary>
		private void OnGraphDataReady(object sender, EventArgs eventArgs)
		{
			if (_weeklyDistanceData == null) {
				_weeklyDistanceData = new ObservableArrayList ();
			}

			if (_minutesTrainedData == null) {
				_minutesTrainedData = new ObservableArrayList ();
			}

			if (_averageHrData == null) {
				_averageHrData = new ObservableArrayList ();
			}

			// Clearing first makes each event replace the plotted points instead of appending to
			// them.
			_weeklyDistanceData.Clear ();
			_minutesTrainedData.Clear ();
			_averageHrData.Clear ();

			if (_weeklyDistanceChart != null) {
				var numAxis = _weeklyDistanceChart.SecondaryAxis as NumericalAxis;
				numAxis.Maximum = ViewModel.MaxWeeklyDistanceForView;
			}

			if (_minutesTrainedChart != null) {
				var numAxis = _minutesTrainedChart.SecondaryAxis as NumericalAxis;
				numAxis.Maximum = ViewModel.MinutesTrainedVerticalAxisMaximum;
			}

			if (_averageHrChart != null) {
				var numAxis = _averageHrChart.SecondaryAxis as NumericalAxis;
				numAxis.Maximum = ViewModel.AverageHrVerticalAxisMaximum;
			}
    
			// Dates are converted to Java dates because the chart's DateTimeAxis places points by
			// Java date values.
			foreach (var runItem in ViewModel.DistancesPerWeekData) {
				_weeklyDistanceData.Add (new ChartDataPoint (runItem.Date.ToJavaDate (), runItem.WeeklyDistance));
			}

			foreach (var minutesTrained in ViewModel.MinutesTrainedData) {
				_minutesTrainedData.Add (new ChartDataPoint (minutesTrained.Date.ToJavaDate (), minutesTrained.Minutes));
			}

			foreach (StatsAverageHr item in ViewModel.AverageHrData) {
				_averageHrData.Add (new ChartDataPoint (
					item.Date.ToJavaDate (), item.AverageHr));
			}
		}

		/// <summary>
		/// The handler removes itself before building, so the charts and their host views are
		/// created only once per activity, even when later resumes raise SetupCompleted again.
		/// </summary>
		private void OnSetupCompleted(object sender, EventArgs e)
		{
			ViewModel.SetupCompleted -= OnSetupCompleted;
			// Create the chart view.
			CreateWeeklyDistancesChart();
			CreateMinutesTrainedChart();
			CreateAverageHrGraph ();
		}
    
		private void CreateWeeklyDistancesChart()
		{
			// Divides the pixel dimension by the screen density to get the size the chart styles
			// take. For example, 24 px at density 2 gives 12.
			var textWidth = Resources.GetDimension(Resource.Dimension.GraphLabels) / Resources.DisplayMetrics.Density;

			_weeklyDistanceChart = new SfChart(this);

			var secondaryAxis = new NumericalAxis (); // Force secondary axis to not render
			secondaryAxis.LineStyle.StrokeColor = (int)Android.Graphics.Color.Transparent;
			secondaryAxis.LineStyle.StrokeWidth = 0;
			secondaryAxis.LabelStyle.TextColor = (int)Resources.GetColor(Resource.Color.ChartMinLabels);
			secondaryAxis.Minimum = 0;
			// The axis is hidden, but its maximum still sets the scale for column heights.
			// OnGraphDataReady updates this value when new data arrives.
			secondaryAxis.Maximum = ViewModel.MaxWeeklyDistanceForView;
			secondaryAxis.Visibility = Com.Syncfusion.Charts.Enums.Visibility.Gone;

			// Create a DateTimeAxis for the horizontal axis
			var primaryAxis = new DateTimeAxis();

			// Set axis styles
			primaryAxis.LineStyle.StrokeColor = (int)Android.Graphics.Color.Transparent;
			primaryAxis.LineStyle.StrokeWidth = 0;
			primaryAxis.LabelStyle.TextColor = (int)Resources.GetColor(Resource.Color.GraphLabels);
			primaryAxis.IntervalType = Com.Syncfusion.Charts.Enums.DateTimeIntervalType.Days;
			//If we did weeks, this would make more sense, instead we need to set a delta
			primaryAxis.Interval = 7;
			primaryAxis.LabelStyle.TextSize = textWidth;
			// Tilts the week labels so neighbouring dates are less likely to overlap.
			primaryAxis.LabelRotationAngle = 320;
			primaryAxis.AutoScrollingDeltaType = Com.Syncfusion.Charts.Enums.DateTimeDeltaType.Days;
			//Create six bars at a time and then allow scrolling for the rest
			primaryAxis.AutoScrollingDelta = 42;
			primaryAxis.PlotOffset = 20;
			// Each date label the axis creates is replaced by the string that
			// DescriptiveWeekLabelConverter returns for it.
			primaryAxis.LabelCreated += (sender, args) => {
				var converter = new DescriptiveWeekLabelConverter();
				var convertedLabel = converter.Convert(args.P1.LabelContent, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
				args.P1.LabelContent = new Java.Lang.String((string)convertedLabel);
			};

			// Set primary and secondary axis to SfChart
			_weeklyDistanceChart.PrimaryAxis = primaryAxis;
			_weeklyDistanceChart.SecondaryAxis = secondaryAxis;


			// Create a chart series
			_weeklyDistanceSeries = new ColumnSeries();

			// Set the resource.
			_weeklyDistanceSeries.DataSource = _weeklyDistanceData;
			_weeklyDistanceSeries.Color = (int)Resources.GetColor (Resource.Color.ChartMinLabels);
			_weeklyDistanceSeries.DataMarker.ShowLabel = true;
			_weeklyDistanceSeries.DataMarker.UseSeriesPalette = false;
			_weeklyDistanceSeries.DataMarker.LabelStyle.TextColor = (int)Resources.GetColor (Resource.Color.GraphLabels);
			_weeklyDistanceSeries.DataMarker.LabelStyle.TextSize = textWidth;

			// Rewrites each column's value label. If the label text does not parse as a number, d
			// stays 0. The value goes through LengthConverter, then gets the suffix "k" when
			// UnitSetting is 0 and "mi" for any other setting.
			_weeklyDistanceSeries.DataMarkerLabelCreated += (sender, args) => {
				var converter = new LengthConverter();

				double d = 0.0;
				Double.TryParse(args.P0.Label, out d);

				args.P0.Label = String.Format("{0:0}{1}",converter.Convert (d, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture), Globals.Settings.UnitSetting == 0 ? "k" : "mi" );
			};

			// Add the series to the series collection.
			_weeklyDistanceChart.Series.Add (_weeklyDistanceSeries);

			// Only horizontal scrolling is enabled, so the user pans through the weeks beyond the
			// auto-scrolling window but cannot zoom.
			ChartZoomPanBehavior chartBehavior = new ChartZoomPanBehavior()
			{
				ScrollingEnabled = true,
				ZoomingEnabled = false,
				DoubleTapEnabled = false,
			};
				
			_weeklyDistanceChart.Behaviors.Add(chartBehavior);

			// Fills the FrameLayout placeholder in the layout; the chart exists only in code, not
			// in the XML.
			var layoutParams = new FrameLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			_weeklyDistanceChart.LayoutParameters = layoutParams;
			var chartLayout = FindViewById<FrameLayout> (Resource.Id.weeklyDistanceChart);
			  	chartLayout.AddView (_weeklyDistanceChart);
		}

		public void CreateMinutesTrainedChart ()
		{
			var lineWidth = Resources.GetDimension (Resource.Dimension.GraphRectWidth) / Resources.DisplayMetrics.Density;
			var textWidth = Resources.GetDimension (Resource.Dimension.GraphLabels) / Resources.DisplayMetrics.Density;

			_minutesTrainedChart = new SfChart (this);

			// Create a NumericalAxis for the vertical axis
			var secondaryAxis = new NumericalAxis ();

			// Set axis styles
			secondaryAxis.LineStyle.StrokeColor = (int)Android.Graphics.Color.Transparent;
			secondaryAxis.LineStyle.StrokeWidth = 0;
			secondaryAxis.LabelStyle.TextColor = (int)Resources.GetColor (Resource.Color.ChartMinLabels);
			secondaryAxis.Minimum = 0;
			// This is the starting maximum; OnGraphDataReady replaces it with the view model's
			// later value.
			secondaryAxis.Maximum = ViewModel.MinutesTrainedVerticalAxisMaximum;
			secondaryAxis.ShowMajorGridLines = true;
			secondaryAxis.EdgeLabelsDrawingMode = Com.Syncfusion.Charts.Enums.EdgeLabelsDrawingMode.Shift;
			secondaryAxis.MajorGridLineStyle.StrokeColor = (int)Android.Graphics.Color.ParseColor ("#a3a3a3");
			secondaryAxis.LabelStyle.TextSize = textWidth;

			// Kept as a field so the range handler can copy the month axis range onto it.
			_minutesTrainedPrimaryAxis = new DateTimeAxis();

			// Set axis styles
			_minutesTrainedPrimaryAxis.LineStyle.StrokeColor = (int)Android.Graphics.Color.Transparent;
			_minutesTrainedPrimaryAxis.LineStyle.StrokeWidth = 0;
			_minutesTrainedPrimaryAxis.LabelStyle.TextColor = (int)Resources.GetColor (Resource.Color.GraphLabels);
			_minutesTrainedPrimaryAxis.IntervalType = Com.Syncfusion.Charts.Enums.DateTimeIntervalType.Days;
			//If we did weeks, this would make more sense, instead we need to set a delta
			_minutesTrainedPrimaryAxis.Interval = 7;
			_minutesTrainedPrimaryAxis.LabelStyle.TextSize = textWidth;
			_minutesTrainedPrimaryAxis.LabelStyle.LabelFormat = "w";

			_minutesTrainedPrimaryAxis.AutoScrollingDeltaType =  Com.Syncfusion.Charts.Enums.DateTimeDeltaType.Days;
			// Shows an 80-day window at a time; the rest is reached by scrolling.
			_minutesTrainedPrimaryAxis.AutoScrollingDelta = 80;

			// Set primary and secondary axis to SfChart
			_minutesTrainedPrimaryAxis.PlotOffset = 20;

			_minutesTrainedChart.PrimaryAxis = _minutesTrainedPrimaryAxis;
			_minutesTrainedChart.SecondaryAxis = secondaryAxis;

			// Create a chart series
			var chartSeries = new SplineAreaSeries();

			chartSeries.DataSource = _minutesTrainedData;

			// Set series color
			chartSeries.Color = (int)Resources.GetColor (Resource.Color.ChartMinLabels);
			chartSeries.StrokeColor = (int)Resources.GetColor (Resource.Color.ChartMaxLabels);
			chartSeries.StrokeWidth = lineWidth;

			// The series is plotted against this second date axis, which labels months. Its range
			// changes drive the weekly primary axis, so the two label rows stay aligned while
			// scrolling.
			var minsTrainedMonthAxis = new DateTimeAxis() {
				AutoScrollingDeltaType = Com.Syncfusion.Charts.Enums.DateTimeDeltaType.Days
			};
			minsTrainedMonthAxis.AutoScrollingDelta = 80;
			minsTrainedMonthAxis.PlotOffset = 20;
			chartSeries.XAxis = minsTrainedMonthAxis;
			chartSeries.XAxis.LabelStyle.LabelFormat = "MMM";
			chartSeries.XAxis.ActualRangeChanged += MinTrainedMonthAxisRangeChanged;
			chartSeries.XAxis.LabelCreated += MinTrainedMonthAxisLabelCreated;
			chartSeries.XAxis.LabelStyle.TextSize = textWidth;
			chartSeries.XAxis.LabelStyle.TextColor = (int)Resources.GetColor (Resource.Color.GraphLabels);
			chartSeries.XAxis.LineStyle.StrokeWidth = 0;
			chartSeries.XAxis.MajorTickStyle.StrokeWidth = 0;

			// Add the series to the series collection.
			_minutesTrainedChart.Series.Add (chartSeries);

			ChartZoomPanBehavior chartBehavior = new ChartZoomPanBehavior()
			{
				ScrollingEnabled = true,
				ZoomingEnabled = false,
				DoubleTapEnabled = false,
			};

			_minutesTrainedChart.Behaviors.Add(chartBehavior);

			var layoutParams = new FrameLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			_minutesTrainedChart.LayoutParameters = layoutParams;
			var chartLayout = FindViewById<FrameLayout> (Resource.Id.minutesTrainedChart);
			chartLayout.AddView (_minutesTrainedChart);
		}

		/// <summary>
		/// Blanks any label equal to the last label that was not blanked, so each month name
		/// appears once. For example, Jan, Jan, Feb becomes Jan, (blank), Feb. The field keeps its
		/// value across label passes.
		/// </summary>
		private void MinTrainedMonthAxisLabelCreated (object sender, ChartAxis.LabelCreatedEventArgs e)
		{
			if (_previousLabel == e.P1.LabelContent.ToString ()) {
				e.P1.LabelContent = (Object)"";
			} else {
				_previousLabel = e.P1.LabelContent.ToString ();
			}
		}

		/// <summary>
		/// Copies the month axis's actual range onto the weekly axis so both axes cover the same
		/// dates.
		/// </summary>
		private void MinTrainedMonthAxisRangeChanged (object sender, ChartAxis.ActualRangeChangedEventArgs e)
		{
			var actualMax = (Java.Util.Date)e.P0.ActualMaximum;
			var actualMin = (Java.Util.Date)e.P0.ActualMinimum;

			_minutesTrainedPrimaryAxis.Maximum = actualMax;
			_minutesTrainedPrimaryAxis.Minimum = actualMin;
		}

		/// <summary>
		/// Builds the average heart rate chart with one tick per month. The window shows 42 months,
		/// and the rest is reached by scrolling.
		/// </summary>
		public void CreateAverageHrGraph ()
		{
			var lineWidth = Resources.GetDimension(Resource.Dimension.GraphRectWidth) / Resources.DisplayMetrics.Density;
			var textWidth = Resources.GetDimension(Resource.Dimension.GraphLabels) / Resources.DisplayMetrics.Density;

			// Initialize the chart view.
			_averageHrChart = new SfChart(this);

			var secondaryAxis = new NumericalAxis ();

			secondaryAxis.LineStyle.StrokeColor = (int)Android.Graphics.Color.Transparent;
			secondaryAxis.LineStyle.StrokeWidth = 0;
			secondaryAxis.LabelStyle.TextColor = (int)Resources.GetColor (Resource.Color.ChartMinLabels);
			secondaryAxis.Minimum = 0;
			secondaryAxis.Maximum = ViewModel.AverageHrVerticalAxisMaximum;
			secondaryAxis.ShowMajorGridLines = true;
			secondaryAxis.EdgeLabelsDrawingMode = Com.Syncfusion.Charts.Enums.EdgeLabelsDrawingMode.Shift;
			secondaryAxis.MajorGridLineStyle.StrokeColor = (int)Android.Graphics.Color.ParseColor ("#a3a3a3");
			secondaryAxis.LabelStyle.TextSize = textWidth;

			// Create a DateTimeAxis for the horizontal axis
			var primaryAxis = new DateTimeAxis();

			// Set axis styles
			primaryAxis.LineStyle.StrokeColor = (int)Android.Graphics.Color.Transparent;
			primaryAxis.LineStyle.StrokeWidth = 0;
			primaryAxis.LabelStyle.TextColor = (int)Resources.GetColor (Resource.Color.GraphLabels);
			primaryAxis.IntervalType = Com.Syncfusion.Charts.Enums.DateTimeIntervalType.Months;
			primaryAxis.Interval = 1;
			primaryAxis.LabelStyle.TextSize = textWidth;

			primaryAxis.AutoScrollingDeltaType = Com.Syncfusion.Charts.Enums.DateTimeDeltaType.Months;
			primaryAxis.AutoScrollingDelta = 42;
			primaryAxis.PlotOffset = 20;
			// Each month label is replaced by the string that StatsMonthConverter returns for it.
			primaryAxis.LabelCreated += (sender, args) => {
				var converter = new StatsMonthConverter();
				var convertedLabel = converter.Convert(args.P1.LabelContent, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture);
				args.P1.LabelContent = new Java.Lang.String((string)convertedLabel);
			};

			// Set primary and secondary axis to SfChart
			_averageHrChart.PrimaryAxis = primaryAxis;
			_averageHrChart.SecondaryAxis = secondaryAxis;

			// Create a chart series
			var chartSeries = new SplineAreaSeries() { DataSource = _averageHrData, Color = (int)Resources.GetColor (Resource.Color.ChartMinLabels), StrokeColor = (int)Resources.GetColor (Resource.Color.ChartMaxLabels), StrokeWidth = lineWidth };

			// Add the series to the series collection.
			_averageHrChart.Series.Add (chartSeries);

			ChartZoomPanBehavior chartBehavior = new ChartZoomPanBehavior()
			{
				ScrollingEnabled = true,
				ZoomingEnabled = false,
				DoubleTapEnabled = false,
			};

			_averageHrChart.Behaviors.Add(chartBehavior);

			var layoutParams = new FrameLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			_averageHrChart.LayoutParameters = layoutParams;
			var chartLayout = FindViewById<FrameLayout> (Resource.Id.averageHrChart);
			chartLayout.AddView (_averageHrChart);
		}

		/// <summary>
		/// Removes all three handlers added in OnCreate. Removing OnSetupCompleted again is
		/// harmless if it has already removed itself.
		/// </summary>
		protected override void OnDestroy()
		{
			ViewModel.LoadDataEvent -= LoadDataEvent;
			ViewModel.GraphDataReadyEvent -= OnGraphDataReady;
			ViewModel.SetupCompleted -= OnSetupCompleted;

			base.OnDestroy();
		}
		
		/// <summary>
		/// Triggers a data reload on each resume, before the base resume logic runs.
		/// </summary>
		protected override void OnResume()
		{
			ViewModel.FireLoadDataEvent ();
			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

	}
}
