// Stand-in for Syncfusion's SfChart: keeps its axes and series' points instead of drawing; lays out on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using StandIn;

namespace Com.Syncfusion.Charts
{
    public class SfChart : ViewGroup
    {
        ChartAxis _primaryAxis;
        RangeAxisBase _secondaryAxis;
        bool _layoutPending;

        public SfChart(Context context) : base(context)
        {
            Series = new ChartSeriesCollection(this);
        }

        public SfChart(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Series = new ChartSeriesCollection(this);
        }

        public ChartSeriesCollection Series { get; }

        /// <summary>
        /// Behaviors are only collected here; the real chart applies them, so zooming and panning
        /// have no effect in this stub.
        /// </summary>
        public ChartBehaviorCollection Behaviors { get; } = new ChartBehaviorCollection();

        public ChartAxis PrimaryAxis
        {
            get => _primaryAxis;
            set
            {
                _primaryAxis = value;
                RequestChartLayout();
            }
        }

        public RangeAxisBase SecondaryAxis
        {
            get => _secondaryAxis;
            set
            {
                _secondaryAxis = value;
                RequestChartLayout();
            }
        }

        public override string DescribeState() => Series.Items.Count == 0 ? "no series" : string.Join(", ", Series.Items.Select(s => s.Describe()));

        ChartAxis XAxisOf(ChartSeries series) => (series as CartesianSeries)?.XAxis ?? PrimaryAxis;

        ChartAxis YAxisOf(ChartSeries series) => (series as CartesianSeries)?.YAxis ?? SecondaryAxis;

        internal void RequestChartLayout()
        {
            if (_layoutPending)
            {
                return;
            }
            _layoutPending = true;
            MainLoop.Post(() =>
            {
                _layoutPending = false;
                foreach (var axis in Series.Items.SelectMany(s => new[] { XAxisOf(s), YAxisOf(s) }).Concat(new[] { PrimaryAxis, SecondaryAxis }).Where(a => a != null).Distinct())
                {
                    var xValues = Series.Items.Where(s => XAxisOf(s) == axis).SelectMany(s => s.Points.Select(p => p.XValue));
                    var yValues = Series.Items.Where(s => YAxisOf(s) == axis).SelectMany(s => s.Points.Select(p => (Java.Lang.Object)p.YValue));
                    axis.UpdateRange(xValues.Concat(yValues).ToList());
                }
            });
        }
    }

    public class ChartSeriesCollection : Java.Lang.Object
    {
        readonly SfChart _chart;

        internal ChartSeriesCollection(SfChart chart)
        {
            _chart = chart;
        }

        internal List<ChartSeries> Items { get; } = new List<ChartSeries>();

        public void Add(ChartSeries series)
        {
            Items.Add(series);
            series.Chart = _chart;
            _chart.RequestChartLayout();
        }
    }

    public class ChartBehaviorCollection : Java.Lang.Object
    {
        readonly List<ChartBehavior> _items = new List<ChartBehavior>();

        public void Add(ChartBehavior behavior)
        {
            _items.Add(behavior);
        }
    }

    public class ChartBehavior : Java.Lang.Object
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public bool ScrollingEnabled { get; set; } = true;

        public bool ZoomingEnabled { get; set; } = true;

        public bool DoubleTapEnabled { get; set; } = true;
    }

    public class ChartDataPoint : Java.Lang.Object
    {
        public ChartDataPoint(Java.Lang.Object xValue, double yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }

        public ChartDataPoint(double xValue, double yValue) : this((Java.Lang.Object)xValue, yValue)
        {
        }

        public Java.Lang.Object XValue { get; }

        public double YValue { get; }
    }

    public class ObservableArrayList : Java.Lang.Object
    {
        internal List<Java.Lang.Object> Items { get; } = new List<Java.Lang.Object>();

        internal event Action Changed;

        public bool Add(Java.Lang.Object item)
        {
            Items.Add(item);
            Changed?.Invoke();
            return true;
        }

        public void Clear()
        {
            Items.Clear();
            Changed?.Invoke();
        }
    }
}
