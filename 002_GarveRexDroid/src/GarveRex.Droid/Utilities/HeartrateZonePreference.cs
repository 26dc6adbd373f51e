using System;
using Android.Content;
using Android.Preferences;
using Android.Util;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;

namespace GarveRex.Droid.Utilities
{
    // A preview of one heart rate zone (its key names the zone), from the maximum and resting heart rates.
    public class HeartrateZonePreference : Preference
    {
        public HeartrateZonePreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void UpdateZone()
        {
            var zone = (HeartRateZone)Enum.Parse(typeof(HeartRateZone), Key.Replace("ZoneSetting", ""), true);
            var limits = new HeartRate(Globals.Settings.MaxHeartRateSetting, Globals.Settings.RestingHeartRateSetting).ZoneLimits(zone);
            Summary = string.Format("{0}-{1} bpm", limits.Item1, limits.Item2);
        }
    }
}
