// Stand-in for Google Play services' MapFragment and MapView: the view holding a GoogleMap, described on the screen.
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn;

namespace Android.Gms.Maps
{
    public class MapFragment : App.Fragment
    {
        readonly GoogleMap _map = new GoogleMap();
        readonly List<IOnMapReadyCallback> _waiting = new List<IOnMapReadyCallback>();

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            _waiting.Add(callback);
            if (View != null)
            {
                Ready();
            }
        }

        // The view takes the fragment's id (a layout's <fragment> element's id), as Android gives it, so the device's
        // screen shows the map.
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return new MapView(Activity, _map) { Id = Id };
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            Ready();
        }

        void Ready()
        {
            foreach (var callback in _waiting)
            {
                MainLoop.Post(() => callback.OnMapReady(_map));
            }
            _waiting.Clear();
        }
    }

    public class MapView : FrameLayout
    {
        readonly GoogleMap _map;

        public MapView(Context context) : this(context, new GoogleMap())
        {
        }

        public MapView(Context context, IAttributeSet attrs) : this(context)
        {
        }

        internal MapView(Context context, GoogleMap map) : base(context)
        {
            _map = map;
        }

        public override string DescribeState() => _map.Describe();
    }
}
