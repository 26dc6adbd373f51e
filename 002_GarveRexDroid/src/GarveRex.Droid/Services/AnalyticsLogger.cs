/*
 * Sends analytics events to Xamarin Insights, with optional string properties; the single
 * key/value overload wraps its pair in a one-entry dictionary.
 */
using System.Collections.Generic;
using GarveRex.Portable.Services.Interfaces;
using Xamarin;

namespace GarveRex.Droid.Services
{
    public class AnalyticsLogger : IAnalyticsLogger
    {
        public void LogEvent(string eventName)
        {
            Insights.Track(eventName);
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Insights.Track(eventName, parameters);
        }

        public void LogEvent(string eventName, string parameterKey, string parameterValue)
        {
            Insights.Track(eventName, new Dictionary<string, string> { { parameterKey, parameterValue } });
        }
    }
}
