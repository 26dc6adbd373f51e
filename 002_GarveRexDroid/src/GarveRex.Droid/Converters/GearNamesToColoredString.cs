/*
 * Builds the sentence shown for the gear used on a run and colors each gear name in it with the
 * accent color. The GearNamesHelper offsets (AndIndex, CommaIndices) are positions inside
 * GearNames, and each is shifted by the prefix length to place exclusive foreground spans. A null
 * helper or one with no items gets a fixed sentence with no coloring.
 */
using System;
using MvvmCross.Platform.Converters;
using System.Globalization;
using GarveRex.Portable.Utilities;
using Android.App;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;

namespace GarveRex.Droid.Converters
{
    public class GearNamesToColoredString
        : MvxValueConverter
    {
		public override object Convert(
			object value, Type targetType, object parameter, CultureInfo culture)
		{
			var gear_names = value as GearNamesHelper;

			if (gear_names == null || gear_names.ItemCount < 1)
				return new SpannableStringBuilder("I didn't use any gear on my run.");

			var highlight_color = Application.Context.Resources.GetColor (Resource.Color.accent);

			// the gear names string
            var prefix_string = "My gear was";
		    // GearNames starts right after the prefix and its separating space. "My gear was" is
		    // 11 characters long, so GearNames begins at index 12, and every helper offset is
		    // added to this.
		    var startPoint = prefix_string.Length + 1;

		    var string_builder_generator = new SpannableStringBuilder(
			    string.Format ("{0} {1}.", prefix_string, gear_names.GearNames));

            // highlight the gears			    
			switch (gear_names.ItemCount)
			{
			    // With one item the whole of GearNames is colored. For a 10-character name the
			    // span runs from 12 to 22, which leaves the closing period uncolored.
			    case 1:
					string_builder_generator.SetSpan(new ForegroundColorSpan(highlight_color),
					    startPoint, startPoint + gear_names.GearNames.Length, SpanTypes.ExclusiveExclusive);

			        break;
                // With two items, one span ends at AndIndex and a second starts 4 characters past
                // AndIndex and runs to the end of GearNames.
                case 2:
					string_builder_generator.SetSpan(new ForegroundColorSpan(highlight_color),
					    startPoint, startPoint + gear_names.AndIndex, SpanTypes.ExclusiveExclusive);

                    string_builder_generator.SetSpan(new ForegroundColorSpan(highlight_color),
					    startPoint + gear_names.AndIndex + 4, startPoint + gear_names.GearNames.Length,
					    SpanTypes.ExclusiveExclusive);
			        break;

                default:
                    var previous_comma_index = startPoint;

				    // Each name before a comma is colored from the current start up to that comma,
				    // and the next start moves one past the comma. The last name is colored from 3
				    // past AndIndex to the end.
				    foreach (var comma_index in gear_names.CommaIndices)
					{
					    string_builder_generator.SetSpan(new ForegroundColorSpan(highlight_color),
					        previous_comma_index, startPoint + comma_index, SpanTypes.ExclusiveExclusive);

					    previous_comma_index = startPoint + comma_index + 1;
				    }					

				    string_builder_generator.SetSpan(new ForegroundColorSpan(highlight_color),
					    startPoint + gear_names.AndIndex + 3, startPoint + gear_names.GearNames.Length,
					    SpanTypes.ExclusiveExclusive);

			        break;
			}

			return string_builder_generator;
		}
    }
}
