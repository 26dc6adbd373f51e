/*
 * Registers the MvvmCross DownloadCache plugin's loader with the plugin manager at setup.
 */
using MvvmCross.Plugins.DownloadCache;

namespace GarveRex.Droid.Bootstrap
{
	public class DownloadCachePluginBootstrap : MvvmCross.Platform.Plugins.MvxPluginBootstrapAction<MvvmCross.Plugins.DownloadCache.PluginLoader>
	{
	}
}
