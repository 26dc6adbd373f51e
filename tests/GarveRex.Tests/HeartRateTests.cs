/*
 * Checks HeartRate zone lookup. A zone starts at its lower limit inclusive, so 139.9 and 140 land
 * on either side, and a rate above the 200 maximum still maps to SPEED.
 */
using GarveRex.Portable.Model;
using Xunit;

namespace GarveRex.Tests
{
    [Collection("Phone")]
    public class HeartRateTests
    {
        [Fact]
        public void ARateFallsInTheZoneWhoseLowerLimitItReaches()
        {
            var zones = new HeartRate(200, 50);
            Assert.Equal(HeartRateZone.RECOVERY, zones.Zone(90));
            Assert.Equal(HeartRateZone.RECOVERY, zones.Zone(139.9));
            Assert.Equal(HeartRateZone.LIGHT, zones.Zone(140));
            Assert.Equal(HeartRateZone.HARD, zones.Zone(184));
            Assert.Equal(HeartRateZone.SPEED, zones.Zone(215));
            // no resting rate set: the zones are shares of the maximum
            Assert.Equal(HeartRateZone.MODERATE, new HeartRate(190, 0).Zone(133));
        }
    }
}
