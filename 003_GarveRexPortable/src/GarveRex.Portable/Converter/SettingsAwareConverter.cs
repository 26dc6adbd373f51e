/*
 * Base class that turns a converter parameter into a keyword list and, if allowed, adds the unit
 * from the global settings.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Platform.Converters;
using Refractored.Xam.Settings;
using Refractored.Xam.Settings.Abstractions;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.Converter
{
    public class SettingsAwareConverter
    {
        /// <summary>
        /// When false, no unit keyword is added, so subclasses that test for "metric" fall back to
        /// imperial.
        /// </summary>
        private bool _settingsAware = true; // if settings should be taken into account
        public bool SettingsAware { get { return this._settingsAware; } set { this._settingsAware = value; } }

        protected List<string> SettingsAwareSplitParameter(object parameter)
        {
            string paramstr = parameter as string;
            var parameters = new List<string>();
            if (!String.IsNullOrEmpty(paramstr))
            {
                parameters = new List<string>(paramstr.Split('|'));
            }
            // An explicit unit keyword wins. For example, "short" under a metric setting becomes
            // ["short","metric"], while "imperial|short" is left as is.
            if (SettingsAware && !parameters.Contains("metric") && !parameters.Contains("imperial"))
            {
                parameters.Add(Globals.Settings.UnitSetting == (int)Model.UnitSetting.Metric ? "metric" : "imperial");
            }
            return parameters;
        }
    }
}
