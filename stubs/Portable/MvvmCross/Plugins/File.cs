// Stand-in for the MvvmCross 4 File plugin (MvvmCross.Plugins.File): a file store in the phone's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.Plugins;
using StandIn;

namespace MvvmCross.Plugins.File
{
    public interface IMvxFileStore
    {
        IEnumerable<string> GetFilesIn(string folderPath);
        bool Exists(string path);
        string PathCombine(string items0, string items1);
        void DeleteFolder(string folderPath, bool recursive);
        void EnsureFolderExists(string folderPath);
    }

    public interface IMvxFileStoreAsync
    {
        Task<TryResult<string>> TryReadTextFileAsync(string path);
        Task<bool> WriteFileAsync(string path, string contents);
    }

    public class TryResult<T>
    {
        public TryResult(T result)
        {
            Result = result;
        }

        // The file's text, or null when there is no such file.
        public T Result { get; }
    }

    // Paths are relative to StandIn.Device.DataFolder.
    public class MvxFileStore : IMvxFileStore, IMvxFileStoreAsync
    {
        static string FullPath(string path) => Path.Combine(Device.DataFolder, path);

        // Full paths, as the real plugin gives them; PathCombine and the other members accept them as well.
        public IEnumerable<string> GetFilesIn(string folderPath)
        {
            return Directory.GetFiles(FullPath(folderPath));
        }

        public bool Exists(string path)
        {
            return System.IO.File.Exists(FullPath(path));
        }

        public string PathCombine(string items0, string items1)
        {
            return Path.Combine(items0, items1);
        }

        public void DeleteFolder(string folderPath, bool recursive)
        {
            Directory.Delete(FullPath(folderPath), recursive);
        }

        public void EnsureFolderExists(string folderPath)
        {
            Directory.CreateDirectory(FullPath(folderPath));
        }

        public Task<TryResult<string>> TryReadTextFileAsync(string path)
        {
            var fullPath = FullPath(path);
            return Task.FromResult(new TryResult<string>(System.IO.File.Exists(fullPath) ? System.IO.File.ReadAllText(fullPath) : null));
        }

        public Task<bool> WriteFileAsync(string path, string contents)
        {
            try
            {
                System.IO.File.WriteAllText(FullPath(path), contents);
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                Mvx.Trace("Error writing {0}: {1}", path, e.Message);
                return Task.FromResult(false);
            }
        }
    }

    public class PluginLoader : IMvxPluginLoader
    {
        public void EnsureLoaded()
        {
            var store = new MvxFileStore();
            Mvx.RegisterSingleton<IMvxFileStore>(store);
            Mvx.RegisterSingleton<IMvxFileStoreAsync>(store);
        }
    }
}
