// Stand-in for Google Play services' map model (com.google.android.gms.maps.model): positions, options, map objects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Graphics;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            // The values are stored as given; the SDK clamps latitude to -90..90 and wraps
            // longitude into -180..180.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:0.######},{1:0.######}", Latitude, Longitude);
    }

    public class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        public override string ToString() => Southwest + " to " + Northeast;

        public class Builder : Java.Lang.Object
        {
            readonly List<LatLng> _points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                _points.Add(point);
                return this;
            }

            public LatLngBounds Build()
            {
                if (_points.Count == 0)
                {
                    // The SDK throws IllegalStateException with this message instead.
                    throw new InvalidOperationException("no included points");
                }
                // Plain minimum and maximum are used, while the SDK's builder picks the shorter
                // longitude span when the points lie on both sides of the 180th meridian.
                return new LatLngBounds(new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)),
                    new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude)));
            }
        }
    }

    public class VisibleRegion : Java.Lang.Object
    {
        public VisibleRegion(LatLngBounds bounds)
        {
            NearLeft = bounds.Southwest;
            FarRight = bounds.Northeast;
            NearRight = new LatLng(bounds.Southwest.Latitude, bounds.Northeast.Longitude);
            FarLeft = new LatLng(bounds.Northeast.Latitude, bounds.Southwest.Longitude);
        }

        public LatLng NearLeft { get; }

        public LatLng NearRight { get; }

        public LatLng FarLeft { get; }

        public LatLng FarRight { get; }
    }

    // An icon: the text an IconGenerator put on it, or the drawable it comes from.
    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(string label)
        {
            Label = label;
        }

        internal string Label { get; }
    }

    public static class BitmapDescriptorFactory
    {
        static readonly ConditionalWeakTable<Bitmap, string> Labels = new ConditionalWeakTable<Bitmap, string>();

        internal static Bitmap Labelled(Bitmap bitmap, string label)
        {
            Labels.AddOrUpdate(bitmap, label);
            return bitmap;
        }

        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(Labels.TryGetValue(image, out var label) ? label : null);

        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(StandIn.Droid.AppResources.Name(resourceId));
    }

    public class MarkerOptions : Java.Lang.Object
    {
        internal LatLng Position { get; private set; }
        internal string Title { get; private set; }
        internal BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }

        public MarkerOptions InvokeIcon(BitmapDescriptor icon) => SetIcon(icon);

        /// <summary>
        /// The anchor is dropped; the SDK places the icon by these fractions of its width and
        /// height.
        /// </summary>
        public MarkerOptions Anchor(float u, float v) => this;
    }

    public class Marker : Java.Lang.Object
    {
        readonly GoogleMap _map;

        internal Marker(GoogleMap map, MarkerOptions options)
        {
            _map = map;
            Position = options.Position;
            Title = options.Title;
            IconLabel = options.Icon?.Label;
        }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        internal string IconLabel { get; }

        public void Remove()
        {
            _map.Markers.Remove(this);
        }

        public override string ToString() => (Title ?? IconLabel ?? "marker") + " at " + Position;
    }

    public class PolylineOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();
        internal int Color { get; private set; } = unchecked((int)0xff000000);
        internal float Width { get; private set; } = 10;
        internal bool IsVisible { get; private set; } = true;

        public PolylineOptions Add(params LatLng[] points)
        {
            Points.AddRange(points);
            return this;
        }

        public PolylineOptions InvokeColor(int color)
        {
            Color = color;
            return this;
        }

        public PolylineOptions InvokeWidth(float width)
        {
            Width = width;
            return this;
        }

        public PolylineOptions Visible(bool visible)
        {
            IsVisible = visible;
            return this;
        }
    }

    public class Polyline : Java.Lang.Object
    {
        readonly GoogleMap _map;
        IList<LatLng> _points;

        internal Polyline(GoogleMap map, PolylineOptions options)
        {
            _map = map;
            _points = options.Points.ToList();
            Color = options.Color;
            Width = options.Width;
            Visible = options.IsVisible;
        }

        public IList<LatLng> Points
        {
            get => _points.ToList();
            set => _points = value.ToList();
        }

        public int Color { get; set; }

        public float Width { get; set; }

        public bool Visible { get; set; }

        public void Remove()
        {
            _map.Polylines.Remove(this);
        }

        public override string ToString() => _points.Count + " points " + new Color(Color) + (Visible ? "" : " hidden");
    }

    public class PolygonOptions : Java.Lang.Object
    {
        internal List<LatLng> Points { get; } = new List<LatLng>();
        internal int FillColor { get; private set; }

        public PolygonOptions Add(params LatLng[] points)
        {
            Points.AddRange(points);
            return this;
        }

        public PolygonOptions InvokeFillColor(int color)
        {
            FillColor = color;
            return this;
        }

        /// <summary>
        /// The stroke width is dropped; the SDK draws the polygon's outline at this width.
        /// </summary>
        public PolygonOptions InvokeStrokeWidth(float width) => this;
    }

    public class Polygon : Java.Lang.Object
    {
        internal Polygon(PolygonOptions options)
        {
            Points = options.Points.ToList();
            FillColor = options.FillColor;
        }

        public IList<LatLng> Points { get; }

        public int FillColor { get; }

        public override string ToString() => Points.Count + " corners " + new Color(FillColor);
    }
}
