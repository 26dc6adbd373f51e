/*
 * Registers the MvvmCross Json plugin's loader with the plugin manager at setup.
 */
using MvvmCross.Plugins.Json;

namespace GarveRex.Droid.Bootstrap
{
	public class JsonPluginBootstrap : MvvmCross.Platform.Plugins.MvxPluginBootstrapAction<MvvmCross.Plugins.Json.PluginLoader>
	{
	}
}
