// Stand-in for the MvvmCross 4 Visibility plugin (MvvmCross.Plugins.Visibility): converters to an MvxVisibility.
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Plugins.Visibility
{
    // Converts to the MvxVisibility itself; the Android bindings turn it into the view's visibility.
    public abstract class MvxBaseVisibilityValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, parameter, culture);
        }

        protected abstract MvxVisibility Convert(object value, object parameter, CultureInfo culture);
    }

    // Nothing in the app resolves a service of this plugin.
    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
        }
    }
}
