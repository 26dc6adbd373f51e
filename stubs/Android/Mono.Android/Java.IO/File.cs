// Stand-in for java.io.File: a path in the device's file system.
using System.IO;

namespace Java.IO
{
    /// <summary>
    /// Paths are made absolute against the process's current directory; Mkdirs throws when the
    /// directory cannot be made, where java.io.File.mkdirs returns false.
    /// </summary>
    public class File : Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        public bool Mkdirs()
        {
            if (Directory.Exists(AbsolutePath))
            {
                return false;
            }
            Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        public override string ToString() => AbsolutePath;
    }

    public class FileNotFoundException : System.IO.FileNotFoundException
    {
        public FileNotFoundException(string message) : base(message)
        {
        }
    }
}
