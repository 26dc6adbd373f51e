// Stand-in for Syncfusion's chart axes and styles: an axis keeps its settings and tells its actual range.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Syncfusion.Charts.Enums;

namespace Com.Syncfusion.Charts
{
    public abstract class ChartAxis : Java.Lang.Object
    {
        string _lastRange;

        public event EventHandler<ActualRangeChangedEventArgs> ActualRangeChanged;

        /// <summary>
        /// Never raised in this stub; the real axis raises it for each label it creates, so
        /// handlers that format labels never run here.
        /// </summary>
        public event EventHandler<LabelCreatedEventArgs> LabelCreated;

        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }

        public float LabelRotationAngle { get; set; }

        public ChartAxisLabelStyle LabelStyle { get; } = new ChartAxisLabelStyle();

        public ChartLineStyle LineStyle { get; } = new ChartLineStyle();

        public ChartLineStyle MajorGridLineStyle { get; } = new ChartLineStyle();

        public ChartAxisTickStyle MajorTickStyle { get; } = new ChartAxisTickStyle();

        public ChartAxisTickStyle MinorTickStyle { get; } = new ChartAxisTickStyle();

        public bool OpposedPosition { get; set; }

        public float PlotOffset { get; set; }

        public bool ShowMajorGridLines { get; set; } = true;

        public bool ShowMinorGridLines { get; set; }

        public Visibility Visibility { get; set; }

        internal abstract Java.Lang.Object SetMinimum { get; }

        internal abstract Java.Lang.Object SetMaximum { get; }

        static double Numeric(Java.Lang.Object value) => value is Java.Util.Date date ? date.Time : (double)value;

        // From the chart's layout: the range is the set minimum/maximum, else the extent of the axis's values.
        internal void UpdateRange(List<Java.Lang.Object> values)
        {
            var ordered = values.Where(v => v != null).OrderBy(Numeric).ToList();
            var min = SetMinimum ?? ordered.FirstOrDefault();
            var max = SetMaximum ?? ordered.LastOrDefault();
            if (min == null || max == null)
            {
                return;
            }
            var range = Numeric(min) + ".." + Numeric(max);
            if (range == _lastRange)
            {
                return;
            }
            _lastRange = range;
            ActualRangeChanged?.Invoke(this, new ActualRangeChangedEventArgs(new ActualRangeChangedInfo(min, max)));
        }

        public class ActualRangeChangedEventArgs : EventArgs
        {
            public ActualRangeChangedEventArgs(ActualRangeChangedInfo p0)
            {
                P0 = p0;
            }

            public ActualRangeChangedInfo P0 { get; }
        }

        public class LabelCreatedEventArgs : EventArgs
        {
            public LabelCreatedEventArgs(ChartAxisLabel p1)
            {
                P1 = p1;
            }

            public ChartAxisLabel P1 { get; }
        }
    }

    public abstract class RangeAxisBase : ChartAxis
    {
    }

    public class NumericalAxis : RangeAxisBase
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        /// <summary>
        /// Stored only; the real axis spaces its labels and grid lines by it.
        /// </summary>
        public double? Interval { get; set; }

        internal override Java.Lang.Object SetMinimum => Minimum.HasValue ? (Java.Lang.Object)Minimum.Value : null;

        internal override Java.Lang.Object SetMaximum => Maximum.HasValue ? (Java.Lang.Object)Maximum.Value : null;
    }

    public class DateTimeAxis : RangeAxisBase
    {
        public Java.Util.Date Minimum { get; set; }

        public Java.Util.Date Maximum { get; set; }

        /// <summary>
        /// Stored only, like IntervalType below; the real axis spaces its date labels by them.
        /// </summary>
        public double Interval { get; set; }

        public DateTimeIntervalType IntervalType { get; set; }

        public double AutoScrollingDelta { get; set; }

        public DateTimeDeltaType AutoScrollingDeltaType { get; set; }

        internal override Java.Lang.Object SetMinimum => Minimum;

        internal override Java.Lang.Object SetMaximum => Maximum;
    }

    public class ActualRangeChangedInfo : Java.Lang.Object
    {
        public ActualRangeChangedInfo(Java.Lang.Object actualMinimum, Java.Lang.Object actualMaximum)
        {
            ActualMinimum = actualMinimum;
            ActualMaximum = actualMaximum;
        }

        public Java.Lang.Object ActualMinimum { get; }

        public Java.Lang.Object ActualMaximum { get; }
    }

    public class ChartAxisLabel : Java.Lang.Object
    {
        public Java.Lang.Object LabelContent { get; set; }

        public double Position { get; set; }
    }

    public class ChartLabelStyle : Java.Lang.Object
    {
        public int TextColor { get; set; }

        public float TextSize { get; set; }
    }

    public class ChartAxisLabelStyle : ChartLabelStyle
    {
        public string LabelFormat { get; set; }
    }

    public class ChartDataMarkerLabelStyle : ChartLabelStyle
    {
    }

    public class ChartLineStyle : Java.Lang.Object
    {
        public int StrokeColor { get; set; }

        public float StrokeWidth { get; set; }
    }

    public class ChartAxisTickStyle : Java.Lang.Object
    {
        public float StrokeWidth { get; set; }
    }
}

namespace Com.Syncfusion.Charts.Enums
{
    public enum DateTimeIntervalType
    {
        Days,
        Months
    }

    public enum DateTimeDeltaType
    {
        Days,
        Months
    }

    public enum EdgeLabelsDrawingMode
    {
        Shift
    }

    public enum Visibility
    {
        Visible,
        Gone
    }
}
