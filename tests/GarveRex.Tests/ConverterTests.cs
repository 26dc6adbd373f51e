/*
 * Tests the app's value converters through the IMvxValueConverter interface, as a binding calls
 * them, each time with a string target type and the invariant culture. Each test fixes the
 * expected output for typical values and for the fallbacks on wrong or out-of-range input. The
 * week-label converter is not constructed directly but looked up by name in a registry filled from
 * the converters' assembly.
 */
using System;
using System.Globalization;
using GarveRex.Portable.Converter;
using GarveRex.Portable.Model;
using MvvmCross.Platform.Converters;
using Xunit;

namespace GarveRex.Tests
{
    public class ConverterTests
    {
        static object Convert(MvvmCross.Platform.Converters.IMvxValueConverter c, object value, object parameter = null)
            => c.Convert(value, typeof(string), parameter, CultureInfo.InvariantCulture);

        [Fact]
        public void SecondsAreFormattedByParameterAndNonNumbersFallBack()
        {
            var c = new SecondsToHrMinSecConverter();
            // 3725 s is 1 h (3600) plus 2 m (120) plus 5 s; with no parameter the long form is
            // used.
            Assert.Equal("1hr 2m 5s", Convert(c, 3725.0));
            // With "short", 90 s given as a TimeSpan comes out as minutes:seconds.
            Assert.Equal("1:30", Convert(c, TimeSpan.FromSeconds(90), "short"));
            Assert.Equal("45", Convert(c, 45, "short"));
            Assert.StartsWith("approximately ", (string)Convert(c, 600, "intervalselection"));
            // A value that is not a number gives an empty string, not an exception.
            Assert.Equal("", Convert(c, "not a number"));
        }

        [Fact]
        public void CaloriesAbbreviateThousandsAndMillions()
        {
            var c = new TotalCaloriesConverter();
            // Below a thousand the result is a rounded int, not a string.
            Assert.Equal(950, Convert(c, 950.4));
            Assert.Equal("12.5k", Convert(c, 12500.0));
            Assert.Equal("150k", Convert(c, 150000));
            Assert.Equal("2.5m", Convert(c, 2500000.0));
        }

        [Fact]
        public void TrackNamesAreUpperCasedCutAndDefaulted()
        {
            var c = new TracknameConverter();
            Assert.Equal("PARK LOOP", Convert(c, "Park loop"));
            Assert.Equal("UNNAMED TRACK", Convert(c, ""));
            // Forty letters are cut to thirty, upper-cased, with three dots added.
            Assert.Equal(new string('A', 30) + "...", Convert(c, new string('a', 40)));
        }

        [Fact]
        public void RunPacesAreNumbersOrNumericStringsAndDashesOutOfRange()
        {
            var c = new NewRunPaceConverter();
            Assert.Equal("5m 0s", Convert(c, 0.3, "metric"));
            // A numeric string converts the same way as the double.
            Assert.Equal("5m 0s", Convert(c, "0.3", "metric"));
            Assert.Equal("--", Convert(c, "5", "metric"));
        }

        // found by its name, as a binding finds it
        [Fact]
        public void WeekLabelsNameThisWeekAndLastWeek()
        {
            var registry = new MvxValueConverterRegistry();
            new MvxValueConverterRegistryFiller().FillFrom(registry, typeof(DescriptiveWeekLabelConverter).Assembly);
            // The converter is found by its type name without the Converter suffix.
            var c = registry.Find("DescriptiveWeekLabel");
            // The date is passed as a string formatted in the current culture, so the converter
            // has to parse it.
            Assert.Equal("current", Convert(c, DateTime.Now.ToString()));
            Assert.Equal("last", Convert(c, DateTime.Now.AddDays(-7).ToString()));
        }

        [Fact]
        public void RunTypeIconsAndRounding()
        {
            Assert.Equal("ic_runtype_pacer", Convert(new RunTypeToIconConverter(), RunType.Pacer));
            Assert.Equal(string.Empty, Convert(new RunTypeToIconConverter(), RunType.Standard));
            Assert.Equal(3.0, Convert(new RoundNumberConverter(), "2.6"));
            // An int, unlike the numeric string, makes it throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Convert(new RoundNumberConverter(), 3));
        }
    }
}
