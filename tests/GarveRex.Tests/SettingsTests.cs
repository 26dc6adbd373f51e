/*
 * Checks how LengthConverter formats one length, 16093.44 m (exactly 10 mi), under each unit
 * setting. The class sits in the Phone collection because UnitSetting lives in the shared
 * Globals.Settings.
 */
using System.Globalization;
using GarveRex.Portable.Converter;
using GarveRex.Portable.Model;
using GarveRex.Portable.Utilities;
using Xunit;

namespace GarveRex.Tests
{
    [Collection("Phone")]
    public class SettingsTests
    {
        [Fact]
        public void LengthsFollowTheUnitSettingUnlessTheBindingNamesAUnit()
        {
            Phone.Start();
            var lengths = new LengthConverter();
            object Convert(string parameter) => lengths.Convert(16093.44, typeof(string), parameter, CultureInfo.InvariantCulture);

            Globals.Settings.UnitSetting = (int)UnitSetting.Imperial;
            Assert.Equal("10 mi", Convert("rounddown2unit"));
            // A unit after the bar overrides the setting, giving 16.09 km, rounded down to two
            // decimals.
            Assert.Equal("16.09 km", Convert("rounddown2unit|metric"));

            Globals.Settings.UnitSetting = (int)UnitSetting.Metric;
            Assert.Equal("16.09 km", Convert("rounddown2unit"));
            // an interval's length, in metres, leaves the next lengths in kilometres
            Assert.Equal(16093.44, Convert("intervallength"));
            Assert.Equal("16.09 km", Convert("rounddown2unit"));
        }
    }
}
