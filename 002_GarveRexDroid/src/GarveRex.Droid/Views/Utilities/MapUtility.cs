using System;
using Android.Gms.Maps;

namespace GarveRex.Droid.Views.Utilities
{
    // Hands the map of a MapFragment to its view: MapReadyEvent when the map is ready, MapLoadedEvent when it has loaded.
    public class MapUtility : Java.Lang.Object, IOnMapReadyCallback, GoogleMap.IOnMapLoadedCallback
    {
        private GoogleMap _map;

        public event EventHandler<MapEventArgs> MapReadyEvent;
        public event EventHandler<MapEventArgs> MapLoadedEvent;

        public void OnMapReady(GoogleMap googleMap)
        {
            _map = googleMap;
            _map.SetOnMapLoadedCallback(this);
            MapReadyEvent?.Invoke(this, new MapEventArgs(_map));
        }

        public void OnMapLoaded()
        {
            MapLoadedEvent?.Invoke(this, new MapEventArgs(_map));
        }
    }
}
