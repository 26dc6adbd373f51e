// Stand-in for Xamarin.Insights: crash and problem reports and analytics events go to the device log ("Insights: ...").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace Xamarin
{
    public static class Insights
    {
        /// <summary>
        /// Only Warning exists here; Xamarin.Insights also has Error and Critical.
        /// </summary>
        public enum Severity
        {
            Warning,
        }

        public static void Report(Exception exception = null, Severity warningLevel = Severity.Warning)
        {
            Report(exception, null, warningLevel);
        }

        public static void Report(Exception exception, IDictionary extraData, Severity warningLevel = Severity.Warning)
        {
            var text = warningLevel + " " + (exception == null ? "report" : exception.GetType().Name + ": " + exception.Message);
            if (extraData != null)
            {
                text += " {" + string.Join(", ", extraData.Keys.Cast<object>().Select(k => k + "=" + extraData[k])) + "}";
            }
            Device.Log("Insights", text);
        }

        // An analytics event with its parameters.
        public static void Track(string trackIdentifier, IDictionary<string, string> table = null)
        {
            Device.Log("Insights", "event " + trackIdentifier + (table == null || table.Count == 0 ? "" : " {" + string.Join(", ", table.Select(p => p.Key + "=" + p.Value)) + "}"));
        }
    }
}
