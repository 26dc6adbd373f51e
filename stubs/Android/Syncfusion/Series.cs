// Stand-in for Syncfusion's chart series: each keeps its data source's points and styling.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Syncfusion.Charts
{
    public abstract class ChartSeries : Java.Lang.Object
    {
        ObservableArrayList _dataSource;

        internal SfChart Chart { get; set; }

        public int Color { get; set; }

        public string Label { get; set; }

        public ChartDataMarker DataMarker { get; } = new ChartDataMarker();

        public ObservableArrayList DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource != null)
                {
                    _dataSource.Changed -= OnDataChanged;
                }
                _dataSource = value;
                if (_dataSource != null)
                {
                    _dataSource.Changed += OnDataChanged;
                }
                OnDataChanged();
            }
        }

        /// <summary>
        /// Never raised in this stub; the real series raises it for each data marker label it
        /// shows.
        /// </summary>
        public event EventHandler<DataMarkerLabelCreatedEventArgs> DataMarkerLabelCreated;

        internal IEnumerable<ChartDataPoint> Points => _dataSource?.Items.OfType<ChartDataPoint>() ?? Enumerable.Empty<ChartDataPoint>();

        void OnDataChanged()
        {
            Chart?.RequestChartLayout();
        }

        internal string Describe() => GetType().Name + (string.IsNullOrEmpty(Label) ? "" : " \"" + Label + "\"") + " " + Points.Count() + " points";

        public class DataMarkerLabelCreatedEventArgs : EventArgs
        {
            public DataMarkerLabelCreatedEventArgs(DataMarkerLabel p0)
            {
                P0 = p0;
            }

            public DataMarkerLabel P0 { get; }
        }
    }

    public abstract class CartesianSeries : ChartSeries
    {
        ChartAxis _xAxis;
        RangeAxisBase _yAxis;

        public ChartAxis XAxis
        {
            get => _xAxis;
            set
            {
                _xAxis = value;
                Chart?.RequestChartLayout();
            }
        }

        public RangeAxisBase YAxis
        {
            get => _yAxis;
            set
            {
                _yAxis = value;
                Chart?.RequestChartLayout();
            }
        }
    }

    public abstract class XyDataSeries : CartesianSeries
    {
        public int StrokeColor { get; set; }

        public float StrokeWidth { get; set; }
    }

    public class ColumnSeries : XyDataSeries
    {
    }

    public class LineSeries : XyDataSeries
    {
    }

    public class SplineSeries : XyDataSeries
    {
    }

    public class AreaSeries : XyDataSeries
    {
    }

    public class SplineAreaSeries : XyDataSeries
    {
    }

    public class ChartDataMarker : Java.Lang.Object
    {
        public bool ShowLabel { get; set; }

        public bool UseSeriesPalette { get; set; } = true;

        public ChartDataMarkerLabelStyle LabelStyle { get; } = new ChartDataMarkerLabelStyle();
    }

    public class DataMarkerLabel : Java.Lang.Object
    {
        public string Label { get; set; }
    }
}
