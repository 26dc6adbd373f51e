// Stand-in for Google Play services' GoogleMap: keeps its markers, polylines, polygons and camera instead of drawing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Gms.Maps.Model;
using Android.Graphics;
using StandIn;

namespace Android.Gms.Maps
{
    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;

        internal List<Marker> Markers { get; } = new List<Marker>();
        internal List<Polyline> Polylines { get; } = new List<Polyline>();
        internal List<Polygon> Polygons { get; } = new List<Polygon>();
        internal CameraUpdate Camera { get; private set; }
        IOnMarkerClickListener _markerClickListener;

        public int MapType { get; set; } = MapTypeNormal;

        public UiSettings UiSettings { get; } = new UiSettings();

        public Projection Projection => new Projection(Camera);

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, options);
            Markers.Add(marker);
            return marker;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, options);
            Polylines.Add(polyline);
            return polyline;
        }

        public Polygon AddPolygon(PolygonOptions options)
        {
            var polygon = new Polygon(options);
            Polygons.Add(polygon);
            return polygon;
        }

        public void MoveCamera(CameraUpdate update)
        {
            Camera = update;
        }

        public void AnimateCamera(CameraUpdate update)
        {
            AnimateCamera(update, null);
        }

        // The camera is where it is going at once; the callback hears the animation finish, as Android's would.
        public void AnimateCamera(CameraUpdate update, ICancelableCallback callback)
        {
            Camera = update;
            if (callback != null)
            {
                MainLoop.Post(callback.OnFinish);
            }
        }

        public void SetOnMarkerClickListener(IOnMarkerClickListener listener)
        {
            // The listener is only kept; nothing in this stub hands marker taps to it.
            _markerClickListener = listener;
        }

        // Nothing to render: the map has loaded as soon as the UI thread is free.
        public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback)
        {
            if (callback != null)
            {
                MainLoop.Post(callback.OnMapLoaded);
            }
        }

        public void Snapshot(ISnapshotReadyCallback callback)
        {
            var metrics = Android.Content.Res.Resources.Instance.DisplayMetrics;
            // The bitmap is blank and square, the screen's width on both sides, whereas the SDK
            // delivers an image of the rendered map.
            MainLoop.Post(() => callback.OnSnapshotReady(new Bitmap(metrics.WidthPixels, metrics.WidthPixels)));
        }

        // What the device's screen prints for the map.
        internal string Describe()
        {
            var text = (MapType == MapTypeSatellite ? "satellite" : "normal") + " map, camera " + (Camera?.ToString() ?? "not set");
            text += "; markers: " + (Markers.Count == 0 ? "none" : string.Join(", ", Markers));
            text += "; polylines: " + (Polylines.Count == 0 ? "none" : string.Join(", ", Polylines));
            if (Polygons.Count > 0)
            {
                text += "; polygons: " + string.Join(", ", Polygons);
            }
            return text;
        }

        public interface ICancelableCallback : Runtime.IJavaObject
        {
            void OnCancel();

            void OnFinish();
        }

        public interface IOnMarkerClickListener : Runtime.IJavaObject
        {
            bool OnMarkerClick(Marker marker);
        }

        public interface IOnMapLoadedCallback : Runtime.IJavaObject
        {
            void OnMapLoaded();
        }

        public interface ISnapshotReadyCallback : Runtime.IJavaObject
        {
            void OnSnapshotReady(Bitmap snapshot);
        }
    }

    public interface IOnMapReadyCallback : Runtime.IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;

        public bool ZoomControlsEnabled { get; set; }

        public bool MapToolbarEnabled { get; set; } = true;

        public bool ScrollGesturesEnabled { get; set; } = true;

        public bool ZoomGesturesEnabled { get; set; } = true;
    }

    // A camera move: onto bounds, or onto a point at a zoom level.
    public class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLngBounds bounds, LatLng target, float zoom)
        {
            Bounds = bounds;
            Target = target;
            Zoom = zoom;
        }

        internal LatLngBounds Bounds { get; }
        internal LatLng Target { get; }
        internal float Zoom { get; }

        public override string ToString() => Bounds != null ? Bounds.ToString() : Target + " zoom " + Zoom.ToString(CultureInfo.InvariantCulture);
    }

    public static class CameraUpdateFactory
    {
        /// <summary>
        /// The padding is ignored; the SDK insets the bounds by that many pixels on every side.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(bounds, null, 0);

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(null, latLng, zoom);
    }

    public class Projection : Java.Lang.Object
    {
        readonly CameraUpdate _camera;

        internal Projection(CameraUpdate camera)
        {
            _camera = camera;
        }

        // The bounds the camera shows; around a point, a square of 360/2^zoom degrees (one 256-pixel tile).
        public VisibleRegion VisibleRegion
        {
            get
            {
                if (_camera?.Bounds != null)
                {
                    return new VisibleRegion(_camera.Bounds);
                }
                var center = _camera?.Target ?? new LatLng(0, 0);
                var half = 180 / Math.Pow(2, _camera?.Zoom ?? 0);
                return new VisibleRegion(new LatLngBounds(new LatLng(center.Latitude - half, center.Longitude - half), new LatLng(center.Latitude + half, center.Longitude + half)));
            }
        }
    }
}
