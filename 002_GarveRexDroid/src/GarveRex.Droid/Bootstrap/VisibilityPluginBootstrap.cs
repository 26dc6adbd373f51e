/*
 * Registers the MvvmCross Visibility plugin's loader with the plugin manager at setup.
 */
using MvvmCross.Plugins.Visibility;

namespace GarveRex.Droid.Bootstrap
{
	public class VisibilityPluginBootstrap : MvvmCross.Platform.Plugins.MvxPluginBootstrapAction<MvvmCross.Plugins.Visibility.PluginLoader>
	{
	}
}
