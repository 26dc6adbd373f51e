using System.Collections.Generic;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Used to log various analytics events for insights.
    /// </summary>
    public interface IAnalyticsLogger
    {
        /// <summary>
        /// The overloads differ only in how event parameters are given: none, a dictionary, or one
        /// key-value pair.
        /// </summary>
        void LogEvent(string eventName);
        void LogEvent(string eventName, Dictionary<string, string> parameters);
        void LogEvent(string eventName, string parameterKey, string parameterValue);
    }
}
