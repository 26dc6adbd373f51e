// Stand-in for android.content.Context, ContextWrapper and ComponentName: the app's handle on its resources, files,
// activities and services; everything is answered by the stand-in's single app process (StandIn.Droid).
using System;
using Android.App;
using Android.Content.Res;
using StandIn.Droid;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string BluetoothService = "bluetooth";
        public const string LocationService = "location";
        public const string SensorService = "sensor";

        public virtual Context ApplicationContext => Application.Context;

        public virtual AssetManager Assets => AssetManager.Instance;

        public virtual Resources Resources => Resources.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual string PackageName => AppResources.PackageName;

        public virtual Java.IO.File CacheDir => AppFolder("cache");

        static Java.IO.File AppFolder(string name)
        {
            var folder = new Java.IO.File(System.IO.Path.Combine(StandIn.Device.DataFolder, name));
            folder.Mkdirs();
            return folder;
        }

        public virtual Java.Lang.Object GetSystemService(string name) => SystemServices.Get(name, this);

        public virtual void StartActivity(Intent intent)
        {
            Activities.Start(intent, null, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual ComponentName StartService(Intent service) => Services.Start(service);

        public virtual bool StopService(Intent service) => Services.Stop(service);

        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => Services.Bind(service, conn, flags);

        public virtual void UnbindService(IServiceConnection conn)
        {
            Services.Unbind(conn);
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The context is dropped and only the type is kept; Android takes the package name from
        /// the context.
        /// </summary>
        public ComponentName(Context context, Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string ClassName => Type.FullName;
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1
    }

    public interface IServiceConnection : Runtime.IJavaObject
    {
        void OnServiceConnected(ComponentName name, OS.IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }
}
