using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using Xunit;

namespace GarveRex.Tests
{
    [Collection("Phone")]
    public class HeartRateTests
    {
        [Fact]
        public void TheSettingsShowZonesOfTheHeartRateReserve()
        {
            Phone.Start();
            Globals.Settings.MaxHeartRateSetting = 200;
            Globals.Settings.RestingHeartRateSetting = 50;
            var settings = new SettingsViewModel();

            Assert.Equal("125-140 bpm", settings.RecoveryZoneDescription);
            Assert.Equal("155-170 bpm", settings.ModerateZoneDescription);
            Assert.Equal("185-200 bpm", settings.SpeedZoneDescription);
        }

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
