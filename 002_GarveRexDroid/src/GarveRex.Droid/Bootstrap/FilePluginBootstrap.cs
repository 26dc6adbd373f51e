/*
 * Registers the MvvmCross File plugin's loader with the plugin manager at setup.
 */
using MvvmCross.Plugins.File;

namespace GarveRex.Droid.Bootstrap
{
	public class FilePluginBootstrap : MvvmCross.Platform.Plugins.MvxPluginBootstrapAction<MvvmCross.Plugins.File.PluginLoader>
	{
	}
}
