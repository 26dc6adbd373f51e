/*
 * Registers the MvvmCross Color plugin's loader with the plugin manager at setup.
 */
using MvvmCross.Plugins.Color;

namespace GarveRex.Droid.Bootstrap
{
	public class ColorPluginBootstrap : MvvmCross.Platform.Plugins.MvxPluginBootstrapAction<MvvmCross.Plugins.Color.PluginLoader>
	{
	}
}
