// Stand-in for the MvvmCross 4 Color plugin (MvvmCross.Plugins.Color): converters to an MvxColor.
using System;
using System.Globalization;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Plugins.Color
{
    // Converts to the MvxColor itself; the Android bindings turn it into the view's colour.
    public abstract class MvxColorValueConverter : MvxValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, parameter, culture);
        }

        protected abstract MvxColor Convert(object value, object parameter, CultureInfo culture);
    }

    // Nothing in the app resolves a service of this plugin.
    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
        }
    }
}
