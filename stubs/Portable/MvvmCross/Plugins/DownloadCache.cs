// Stand-in for the MvvmCross 4 DownloadCache plugin (MvvmCross.Plugins.DownloadCache): its loader.
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.DownloadCache
{
    // Nothing in the app resolves its image cache.
    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
        }
    }
}
