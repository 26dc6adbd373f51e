/*
 * Carries the GoogleMap that MapUtility passes on when the map is ready or loaded.
 */
using System;
using Android.Gms.Maps;

namespace GarveRex.Droid.Views.Utilities
{
    public class MapEventArgs : EventArgs
    {
        public MapEventArgs(GoogleMap map)
        {
            Map = map;
        }

        public GoogleMap Map { get; }
    }
}
