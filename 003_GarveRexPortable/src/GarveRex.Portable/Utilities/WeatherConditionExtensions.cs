/*
 * Turns a WeatherCondition value into two display strings and a wind speed into a short phrase.
 * Description and IconName each rebuild their own lookup table of the same 134 conditions, in the
 * same order, on every call and then index it with the given value. IconName first checks a
 * night-time override for five conditions and only falls back to its table when that check does
 * not return. WindDescription takes no table: it walks a ladder of km/h thresholds from lowest to
 * highest and returns the first band the speed falls under. No state is shared between calls, so
 * the methods can be called in any order and from any thread.
 */
using System.Collections.Generic;
using System.Linq;
using GarveRex.Portable.Model;

namespace GarveRex.Portable.Utilities
{
    /// <summary>
    /// Extension methods on the WeatherCondition and WeatherWindDirection types, so callers can
    /// write condition.Description(), condition.IconName(isNight) or
    /// direction.WindDescription(speed). The two WeatherCondition tables must stay in step: a
    /// member added to one and not the other makes only one of the two methods throw for it.
    /// </summary>
    public static class WeatherConditionExtensions
    {
        /// <summary>
        /// Returns a phrase for the condition by looking it up in a freshly built dictionary. No
        /// string in the table ends in punctuation, and most end either with an adjective such as
        /// "A rainy" or with "this", so the result is a fragment rather than a full sentence. For
        /// example, Light_Rain yields "A rainy" and Heavy_Rain yields "Pouring rain this". Unknown
        /// and None both give "A very nondescript".
        /// </summary>
        public static string Description(this WeatherCondition wc)
        {
            // A new dictionary is created and filled on each call, so nothing is cached between
            // calls and every call pays for all 134 Add operations before the single lookup.
            Dictionary<WeatherCondition, string> descriptions = new Dictionary<WeatherCondition, string>();
            // Dictionary.Add throws ArgumentException on a repeated key, so each condition may
            // appear only once in this list; a second line for the same member fails on every
            // call, not just for that member.
            descriptions.Add(WeatherCondition.Drizzle, "Drizzles this");
            descriptions.Add(WeatherCondition.Light_Drizzle, "Drizzles this");
            descriptions.Add(WeatherCondition.Heavy_Drizzle, "Drizzles this");
            descriptions.Add(WeatherCondition.Rain, "A rainy");
            descriptions.Add(WeatherCondition.Light_Rain, "A rainy");
            // Intensity variants do not always get their own text: Rain and Light_Rain share "A
            // rainy", while Heavy_Rain switches to a different phrase. The same pattern of light
            // matching the base and heavy sometimes differing repeats through the groups below.
            descriptions.Add(WeatherCondition.Heavy_Rain, "Pouring rain this");
            descriptions.Add(WeatherCondition.Rain_Mist, "Misty rain this");
            descriptions.Add(WeatherCondition.Light_Rain_Mist, "Misty rain this");
            descriptions.Add(WeatherCondition.Heavy_Rain_Mist, "Misty rain this");
            descriptions.Add(WeatherCondition.Rain_Showers, "Rain showers this");
            descriptions.Add(WeatherCondition.Light_Rain_Showers, "Rain showers this");
            descriptions.Add(WeatherCondition.Heavy_Rain_Showers, "Pouring rain this");
            descriptions.Add(WeatherCondition.Freezing_Drizzle, "Freezing drizzles this");
            descriptions.Add(WeatherCondition.Light_Freezing_Drizzle, "Freezing drizzles this");
            descriptions.Add(WeatherCondition.Heavy_Freezing_Drizzle, "Freezing drizzles this");
            descriptions.Add(WeatherCondition.Freezing_Rain, "Freezing rain this");
            descriptions.Add(WeatherCondition.Light_Freezing_Rain, "Freezing rain this");
            descriptions.Add(WeatherCondition.Heavy_Freezing_Rain, "Freezing rain this");
            // The apostrophe in this string and in the two hail entries further down is the
            // typographic character U+2019, not the ASCII quote, so any code that matches on these
            // exact strings must use the same character.
            descriptions.Add(WeatherCondition.Unknown_Precipitation, "It’s raining frogs this");
            descriptions.Add(WeatherCondition.Snow, "A snowy");
            descriptions.Add(WeatherCondition.Light_Snow, "A snowy");
            descriptions.Add(WeatherCondition.Heavy_Snow, "Heavy snow this");
            descriptions.Add(WeatherCondition.Snow_Grains, "Icy snow this");
            descriptions.Add(WeatherCondition.Light_Snow_Grains, "Icy snow this");
            descriptions.Add(WeatherCondition.Heavy_Snow_Grains, "Icy snow this");
            // The three ice crystal entries are the only group where base, light and heavy each
            // get a different wording, built by prefixing "Some" or "Lots of" to the shared
            // phrase.
            descriptions.Add(WeatherCondition.Ice_Crystals, "Tiny sprinkles that sparkle in the sunshine like diamond dust and hang in the air this");
            descriptions.Add(WeatherCondition.Light_Ice_Crystals, "Some tiny sprinkles that sparkle in the sunshine like diamond dust and hang in the air this");
            descriptions.Add(WeatherCondition.Heavy_Ice_Crystals, "Lots of tiny sprinkles that sparkle in the sunshine like diamond dust and hang in the air this");
            descriptions.Add(WeatherCondition.Low_Drifting_Snow, "Low drifting snow this");
            descriptions.Add(WeatherCondition.Light_Low_Drifting_Snow, "Low drifting snow this");
            descriptions.Add(WeatherCondition.Heavy_Low_Drifting_Snow, "Low drifting snow this");
            descriptions.Add(WeatherCondition.Blowing_Snow, "Blowing snow this");
            descriptions.Add(WeatherCondition.Light_Blowing_Snow, "Blowing snow this");
            descriptions.Add(WeatherCondition.Heavy_Blowing_Snow, "Blowing snow this");
            descriptions.Add(WeatherCondition.Snow_Showers, "Snow showers this");
            descriptions.Add(WeatherCondition.Light_Snow_Showers, "Snow showers this");
            descriptions.Add(WeatherCondition.Heavy_Snow_Showers, "Heavy snow this");
            descriptions.Add(WeatherCondition.Snow_Blowing_Snow_Mist, "Misty with blowing snow this");
            descriptions.Add(WeatherCondition.Light_Snow_Blowing_Snow_Mist, "Misty with blowing snow this");
            descriptions.Add(WeatherCondition.Heavy_Snow_Blowing_Snow_Mist, "Misty with blowing snow this");
            descriptions.Add(WeatherCondition.Ice_Pellets, "Light hail this");
            descriptions.Add(WeatherCondition.Light_Ice_Pellets, "Light hail this");
            descriptions.Add(WeatherCondition.Heavy_Ice_Pellets, "It’s hailing this");
            descriptions.Add(WeatherCondition.Hail, "It’s hailing this");
            descriptions.Add(WeatherCondition.Light_Hail, "Light hail in the");
            descriptions.Add(WeatherCondition.Heavy_Hail, "Heavy hail this");
            descriptions.Add(WeatherCondition.Ice_Pellet_Showers, "Light hail showers this");
            descriptions.Add(WeatherCondition.Light_Ice_Pellet_Showers, "Light hail showers this");
            descriptions.Add(WeatherCondition.Heavy_Ice_Pellet_Showers, "Hail showers this");
            descriptions.Add(WeatherCondition.Hail_Showers, "Hail showers this");
            descriptions.Add(WeatherCondition.Light_Hail_Showers, "Light hail showers this");
            descriptions.Add(WeatherCondition.Heavy_Hail_Showers, "Heavy hail showers this");
            descriptions.Add(WeatherCondition.Small_Hail_Showers, "Small hail showers this");
            descriptions.Add(WeatherCondition.Light_Small_Hail_Showers, "Small hail showers this");
            descriptions.Add(WeatherCondition.Heavy_Small_Hail_Showers, "Small hail showers this");
            descriptions.Add(WeatherCondition.Small_Hail, "Small hail this");
            descriptions.Add(WeatherCondition.Mist, "A misty");
            descriptions.Add(WeatherCondition.Light_Mist, "A misty");
            descriptions.Add(WeatherCondition.Heavy_Mist, "A misty");
            descriptions.Add(WeatherCondition.Fog, "A foggy");
            descriptions.Add(WeatherCondition.Light_Fog, "A foggy");
            descriptions.Add(WeatherCondition.Heavy_Fog, "Heavy fog this");
            descriptions.Add(WeatherCondition.Fog_Patches, "Patchy fog this");
            descriptions.Add(WeatherCondition.Light_Fog_Patches, "Patchy fog this");
            descriptions.Add(WeatherCondition.Heavy_Fog_Patches, "Patchy fog this");
            descriptions.Add(WeatherCondition.Smoke, "A smokey");
            descriptions.Add(WeatherCondition.Light_Smoke, "A smokey");
            descriptions.Add(WeatherCondition.Heavy_Smoke, "Heavy smokey air this");
            descriptions.Add(WeatherCondition.Volcanic_Ash, "Wafts of volcanic ash in the air this");
            descriptions.Add(WeatherCondition.Light_Volcanic_Ash, "Wafts of volcanic ash in the air this");
            descriptions.Add(WeatherCondition.Heavy_Volcanic_Ash, "The air is heavy with volcanic ash this");
            descriptions.Add(WeatherCondition.Widespread_Dust, "Dusty air this");
            descriptions.Add(WeatherCondition.Light_Widespread_Dust, "Dusty air this");
            descriptions.Add(WeatherCondition.Heavy_Widespread_Dust, "Heavily dusty air this");
            descriptions.Add(WeatherCondition.Sand, "Sandy air this");
            descriptions.Add(WeatherCondition.Light_Sand, "Sandy air this");
            descriptions.Add(WeatherCondition.Heavy_Sand, "Heavily sandy air this");
            descriptions.Add(WeatherCondition.Haze, "A hazy");
            descriptions.Add(WeatherCondition.Light_Haze, "A hazy");
            descriptions.Add(WeatherCondition.Heavy_Haze, "Heavy haze this");
            descriptions.Add(WeatherCondition.Freezing_Fog, "Freezing fog this");
            descriptions.Add(WeatherCondition.Light_Freezing_Fog, "Freezing fog this");
            descriptions.Add(WeatherCondition.Heavy_Freezing_Fog, "Freezing fog this");
            descriptions.Add(WeatherCondition.Patches_of_Fog, "Patchy fog this");
            descriptions.Add(WeatherCondition.Shallow_Fog, "Shallow fog this");
            descriptions.Add(WeatherCondition.Partial_Fog, "A partially foggy");
            descriptions.Add(WeatherCondition.Spray, "Ocean spray this");
            descriptions.Add(WeatherCondition.Light_Spray, "Ocean spray this");
            descriptions.Add(WeatherCondition.Heavy_Spray, "Ocean spray this");
            descriptions.Add(WeatherCondition.Dust_Whirls, "Dusty whirls this");
            descriptions.Add(WeatherCondition.Light_Dust_Whirls, "Dusty whirls this");
            descriptions.Add(WeatherCondition.Heavy_Dust_Whirls, "Dusty whirls this");
            descriptions.Add(WeatherCondition.Sandstorm, "A sandstorm this");
            descriptions.Add(WeatherCondition.Light_Sandstorm, "A sandstorm this");
            descriptions.Add(WeatherCondition.Heavy_Sandstorm, "A strong sandstorm this");
            descriptions.Add(WeatherCondition.Low_Drifting_Widespread_Dust, "Low drifting dust this");
            descriptions.Add(WeatherCondition.Light_Low_Drifting_Widespread_Dust, "Low drifting dust this");
            descriptions.Add(WeatherCondition.Heavy_Low_Drifting_Widespread_Dust, "Low drifting dust this");
            descriptions.Add(WeatherCondition.Low_Drifting_Sand, "Low drifting sand this");
            descriptions.Add(WeatherCondition.Light_Low_Drifting_Sand, "Low drifting sand this");
            descriptions.Add(WeatherCondition.Heavy_Low_Drifting_Sand, "Low drifting sand this");
            descriptions.Add(WeatherCondition.Blowing_Widespread_Dust, "Blowing dust this");
            descriptions.Add(WeatherCondition.Light_Blowing_Widespread_Dust, "Blowing dust this");
            descriptions.Add(WeatherCondition.Heavy_Blowing_Widespread_Dust, "Blowing dust this");
            descriptions.Add(WeatherCondition.Blowing_Sand, "Blowing sand this");
            descriptions.Add(WeatherCondition.Light_Blowing_Sand, "Blowing sand this");
            descriptions.Add(WeatherCondition.Heavy_Blowing_Sand, "Blowing sand this");
            descriptions.Add(WeatherCondition.Squalls, "Gusts of wind this");
            // Funnel_Cloud and Squalls each have a single entry with no light or heavy variant,
            // like Small_Hail, Patches_of_Fog, Shallow_Fog and Partial_Fog.
            descriptions.Add(WeatherCondition.Funnel_Cloud, "I ran from a tornado and lived to tell the tale this");
            descriptions.Add(WeatherCondition.Thunderstorm, "Thunderstorms this");
            descriptions.Add(WeatherCondition.Light_Thunderstorm, "Thunderstorms this");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorm, "Heavy thunderstorms this");
            descriptions.Add(WeatherCondition.Thunderstorms_and_Rain, "Thunderstorms this");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_and_Rain, "Thunderstorms this");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_and_Rain, "Heavy thunderstorms this");
            descriptions.Add(WeatherCondition.Thunderstorms_and_Snow, "Snow and thunderstorms this");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_and_Snow, "Snow and thunderstorms this");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_and_Snow, "Snow and thunderstorms this");
            descriptions.Add(WeatherCondition.Thunderstorms_and_Ice_Pellets, "Thunderstorms with light hail this");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_and_Ice_Pellets, "Thunderstorms with light hail this");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_and_Ice_Pellets, "Thunderstorms with hail this");
            descriptions.Add(WeatherCondition.Thunderstorms_with_Hail, "Thunderstorms with hail this");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_with_Hail, "Thunderstorms with hail this");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_with_Hail, "Strong thunderstorm with hail this");
            descriptions.Add(WeatherCondition.Thunderstorms_with_Small_Hail, "Thunderstorms with hail this");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_with_Small_Hail, "Thunderstorms with hail this");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_with_Small_Hail, "Thunderstorms with hail this");
            // The cloud cover conditions come last; Clear, Overcast, Mostly_Cloudy and
            // Partly_Cloudy use the "A ..." adjective form, while Scattered_Clouds uses the "...
            // this" form.
            descriptions.Add(WeatherCondition.Clear, "A clear");
            descriptions.Add(WeatherCondition.Overcast, "An overcast");
            descriptions.Add(WeatherCondition.Mostly_Cloudy, "A mostly cloudy");
            descriptions.Add(WeatherCondition.Partly_Cloudy, "A partly cloudy");
            descriptions.Add(WeatherCondition.Scattered_Clouds, "Scattered clouds this");
            // Unknown and None are keyed here, so the fallback values of the enum still resolve to
            // text instead of throwing.
            descriptions.Add(WeatherCondition.Unknown, "A very nondescript");
            descriptions.Add(WeatherCondition.None, "A very nondescript");

            // The Dictionary indexer throws KeyNotFoundException when the key is missing, so a
            // WeatherCondition value with no entry above, such as a new enum member or an integer
            // cast to the enum, makes this method throw rather than return null or an empty
            // string.
            return descriptions[wc];
        }

        /// <summary>
        /// Returns an icon name string for the condition, with a night-time variant for the clear
        /// and lightly clouded cases. For example, Clear returns "ic_weather_sunny" by day and
        /// "ic_weather_night" at night, while Overcast returns "ic_weather_cloudy" either way
        /// because it is not in the night override. Heavier weather such as rain, snow, fog or
        /// thunderstorms always returns the same icon whatever isNightTime is.
        /// </summary>
        public static string IconName(this WeatherCondition wc, bool isNightTime)
        {
            // The night check runs before the table is built, so for the five listed conditions at
            // night the method returns without allocating the dictionary at all.
            if (isNightTime)
            {
                // The switch has no default branch: any condition not listed here leaves the
                // switch and continues to the day table below, which is what gives rainy or cloudy
                // nights their daytime icon.
                switch (wc)
                {
                    case WeatherCondition.None:
                    case WeatherCondition.Clear:
                    case WeatherCondition.Partly_Cloudy:
                    case WeatherCondition.Scattered_Clouds:
                    // Unknown and None join the night override, matching their day mapping to the
                    // partly cloudy icon, so every condition that shows partly cloudy or sunny by
                    // day shows the night icon after dark.
                    case WeatherCondition.Unknown:
                        return "ic_weather_night";
                }
            }

            // The local is named descriptions but holds icon names; it has the same keys as the
            // table in Description, so the same KeyNotFoundException rule applies to an unlisted
            // condition.
            Dictionary<WeatherCondition, string> descriptions = new Dictionary<WeatherCondition, string>();
            // All drizzle, rain, freezing rain and freezing drizzle variants, plus
            // Unknown_Precipitation, share the pouring icon regardless of intensity.
            descriptions.Add(WeatherCondition.Drizzle, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Light_Drizzle, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Heavy_Drizzle, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Rain, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Light_Rain, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Heavy_Rain, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Rain_Mist, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Light_Rain_Mist, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Heavy_Rain_Mist, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Rain_Showers, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Light_Rain_Showers, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Heavy_Rain_Showers, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Freezing_Drizzle, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Light_Freezing_Drizzle, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Heavy_Freezing_Drizzle, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Freezing_Rain, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Light_Freezing_Rain, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Heavy_Freezing_Rain, "ic_weather_pouring");
            descriptions.Add(WeatherCondition.Unknown_Precipitation, "ic_weather_pouring");
            // Snow, snow grains, ice crystals and every drifting, blowing or showery snow form map
            // to the snowy icon.
            descriptions.Add(WeatherCondition.Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Light_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Heavy_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Snow_Grains, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Light_Snow_Grains, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Heavy_Snow_Grains, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Ice_Crystals, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Light_Ice_Crystals, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Heavy_Ice_Crystals, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Low_Drifting_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Light_Low_Drifting_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Heavy_Low_Drifting_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Blowing_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Light_Blowing_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Heavy_Blowing_Snow, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Snow_Showers, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Light_Snow_Showers, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Heavy_Snow_Showers, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Snow_Blowing_Snow_Mist, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Light_Snow_Blowing_Snow_Mist, "ic_weather_snowy");
            descriptions.Add(WeatherCondition.Heavy_Snow_Blowing_Snow_Mist, "ic_weather_snowy");
            // Ice pellets and every hail form, including the small hail and shower variants, map
            // to the hail icon.
            descriptions.Add(WeatherCondition.Ice_Pellets, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Light_Ice_Pellets, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Heavy_Ice_Pellets, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Hail, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Light_Hail, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Heavy_Hail, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Ice_Pellet_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Light_Ice_Pellet_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Heavy_Ice_Pellet_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Hail_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Light_Hail_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Heavy_Hail_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Small_Hail_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Light_Small_Hail_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Heavy_Small_Hail_Showers, "ic_weather_hail");
            descriptions.Add(WeatherCondition.Small_Hail, "ic_weather_hail");
            // Everything that lowers visibility without falling precipitation, including mist,
            // fog, smoke, volcanic ash, dust, sand and haze, uses the fog icon; freezing fog stays
            // here rather than under snow.
            descriptions.Add(WeatherCondition.Mist, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Mist, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Mist, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Fog_Patches, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Fog_Patches, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Fog_Patches, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Smoke, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Smoke, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Smoke, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Volcanic_Ash, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Volcanic_Ash, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Volcanic_Ash, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Widespread_Dust, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Widespread_Dust, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Widespread_Dust, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Sand, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Sand, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Sand, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Haze, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Haze, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Haze, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Freezing_Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Light_Freezing_Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Heavy_Freezing_Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Patches_of_Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Shallow_Fog, "ic_weather_fog");
            descriptions.Add(WeatherCondition.Partial_Fog, "ic_weather_fog");
            // Conditions driven by wind, such as spray, dust whirls, sandstorms, low drifting or
            // blowing dust and sand, squalls and Funnel_Cloud, map to the windy icon. Plain Sand
            // and Widespread_Dust are in the fog group above, so the same particles get a
            // different icon depending on whether the condition is drifting or blowing.
            descriptions.Add(WeatherCondition.Spray, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Light_Spray, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Heavy_Spray, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Dust_Whirls, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Light_Dust_Whirls, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Heavy_Dust_Whirls, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Sandstorm, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Light_Sandstorm, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Heavy_Sandstorm, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Low_Drifting_Widespread_Dust, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Light_Low_Drifting_Widespread_Dust, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Heavy_Low_Drifting_Widespread_Dust, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Low_Drifting_Sand, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Light_Low_Drifting_Sand, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Heavy_Low_Drifting_Sand, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Blowing_Widespread_Dust, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Light_Blowing_Widespread_Dust, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Heavy_Blowing_Widespread_Dust, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Blowing_Sand, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Light_Blowing_Sand, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Heavy_Blowing_Sand, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Squalls, "ic_weather_windy");
            descriptions.Add(WeatherCondition.Funnel_Cloud, "ic_weather_windy");
            // Every thunderstorm form maps to the lightning icon, even when combined with snow or
            // hail, so thunder takes priority over the precipitation type.
            descriptions.Add(WeatherCondition.Thunderstorm, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Light_Thunderstorm, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorm, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Thunderstorms_and_Rain, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_and_Rain, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_and_Rain, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Thunderstorms_and_Snow, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_and_Snow, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_and_Snow, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Thunderstorms_and_Ice_Pellets, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_and_Ice_Pellets, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_and_Ice_Pellets, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Thunderstorms_with_Hail, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_with_Hail, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_with_Hail, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Thunderstorms_with_Small_Hail, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Light_Thunderstorms_with_Small_Hail, "ic_weather_lightning");
            descriptions.Add(WeatherCondition.Heavy_Thunderstorms_with_Small_Hail, "ic_weather_lightning");
            // Only Clear reaches the sunny icon; at night it never gets here because the override
            // above returns first.
            descriptions.Add(WeatherCondition.Clear, "ic_weather_sunny");
            descriptions.Add(WeatherCondition.Overcast, "ic_weather_cloudy");
            descriptions.Add(WeatherCondition.Mostly_Cloudy, "ic_weather_cloudy");
            descriptions.Add(WeatherCondition.Partly_Cloudy, "ic_weather_partly_cloudy");
            descriptions.Add(WeatherCondition.Scattered_Clouds, "ic_weather_partly_cloudy");
            descriptions.Add(WeatherCondition.Unknown, "ic_weather_partly_cloudy");
            descriptions.Add(WeatherCondition.None, "ic_weather_partly_cloudy");

            // Lookup of the icon name; for the five night override conditions this line is reached
            // only when isNightTime is false.
            return descriptions[wc];
        }

        /// <summary>
        /// Maps a wind speed in km/h to a phrase that begins with "with", or to an empty string for
        /// calm or missing speed. Each band is closed at its lower edge and open at its upper edge.
        /// For example, 19.9 gives "with light wind", 20 gives "with moderate wind", 61 gives "with
        /// gales" and 117 or more gives "with hurricane". The result depends only on speedKmh.
        /// </summary>
        public static string WindDescription(this WeatherWindDirection direction, double? speedKmh)
        {
            // A null speed returns before any numeric comparison. Speeds below 5, including zero
            // and negative values, also return the empty string, so a caller can append the result
            // without adding a stray "with".
            if (speedKmh == null || speedKmh < 5)
                return string.Empty;

            // Reached only with a speed of at least 5, so this band covers 5 up to but not
            // including 20.
            if (speedKmh < 20)
                return "with light wind";
            // Covers 20 up to but not including 38; for example 37.9 lands here and 38 falls
            // through to the next check.
            if (speedKmh < 38)
                return "with moderate wind";
            // Covers 38 up to but not including 61.
            if (speedKmh < 61)
                return "with strong wind";
            // Covers 61 up to but not including 88.
            if (speedKmh < 88)
                return "with gales";
            // Covers 88 up to but not including 117.
            if (speedKmh < 117)
                return "with storm";

            // Any speed of 117 or more ends here. A NaN speed also reaches this line, because
            // every comparison against NaN above is false, so NaN yields "with hurricane" rather
            // than the empty string.
            return "with hurricane";
        }
    }
}
