using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.Services;
using GarveRex.Portable.Services.Interfaces;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.File;
using Xunit;

namespace GarveRex.Tests
{
    // Tests that use the phone's shared state (data folder, settings, IoC) run one after another.
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection : ICollectionFixture<Backend>
    {
    }

    // A fresh phone for the portable core: an empty data folder (or the given one, as after a restart), the File plugin,
    // the real Azure client and storage services (on the given backend), and do-nothing stand-ins for the Android
    // services, whose events a test raises.
    public static class Phone
    {
        public static Fake Geolocator { get; private set; }

        public static void Start(string backend = null, string folder = null)
        {
            // A new folder each time, so no test sees another's data. Passing a folder reopens it,
            // as after a restart.
            StandIn.Device.DataFolder = folder ?? Path.Combine(Path.GetTempPath(), "garverex-tests", Guid.NewGuid().ToString("N"));
            // A new container, so no registration carries over from an earlier test.
            MvxSimpleIoCContainer.Initialize();
            new PluginLoader().EnsureLoaded();
            // Set before the services below are constructed.
            if (backend != null)
                Globals.Settings.BackendUrlSetting = backend;
            Mvx.ConstructAndRegisterSingleton<IAzureStorageService, AzureStorageService>();
            Mvx.ConstructAndRegisterSingleton<IAzureMobileClientService, AzureMobileClientService>();
            Mvx.RegisterSingleton(Fake.Of<IHRMService>());
            Mvx.RegisterSingleton(Fake.Of<IStepCounterService>());
            var geolocator = Fake.Of<IGeolocator>();
            Mvx.RegisterSingleton(geolocator);
            Geolocator = (Fake)(object)geolocator;
        }

        // The phone (a fresh one, or the one whose data folder is given) on the backend, signed in with the Facebook token
        // (a new user's unless given): the token.
        public static async Task<string> SignIn(string backend, string user = null, string folder = null)
        {
            Start(backend, folder);
            // A random id means a new user on the backend.
            user ??= Guid.NewGuid().ToString();
            Assert.True(await Mvx.Resolve<IAzureMobileClientService>().LoginAsync(user));
            return user;
        }

        // a location fix, as the Android geolocator reports it
        public static void Fix(double latitude, double longitude)
        {
            Geolocator.Raise("PositionChanged", new PositionEventArgs(new Position(latitude, longitude) { Speed = 3 }));
        }
    }

    // The backend replacement and Azurite (stubs/AzureBackend/start.sh), started on first use: Url is the one .ci/run
    // started (GARVEREX_BACKEND), else one started here, with the weather of answers.json; Plain has no weather data.
    public class Backend : IDisposable
    {
        readonly List<string> _started = new List<string>();
        string _url, _plain;

        /// <summary>
        /// A backend given in the environment wins; otherwise one is started on first use and kept
        /// for the fixture.
        /// </summary>
        public string Url => _url ??= Environment.GetEnvironmentVariable("GARVEREX_BACKEND") ?? Start("tests/GarveRex.Tests/answers.json");
        public string Plain => _plain ??= Start();

        // What the backend behind Plain has written to its log (the GPX mail stand-in's requests among it).
        public string PlainLog => _started.Select(folder => File.ReadAllText(Path.Combine(folder, "backend.log"))).First(log => log.Contains(Plain));

        string Start(params string[] answers)
        {
            var root = AppContext.BaseDirectory;
            // Walks up from the test binaries to the folder holding GarveRex.sln, which the script
            // path is relative to.
            while (!File.Exists(Path.Combine(root, "GarveRex.sln")))
                root = Path.GetDirectoryName(root);
            var folder = Path.Combine(Path.GetTempPath(), "garverex-backend", Guid.NewGuid().ToString("N"));
            _started.Add(folder);
            var info = new ProcessStartInfo("bash", new[] { "stubs/AzureBackend/start.sh", folder }.Concat(answers)) { WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true };
            using var start = Process.Start(info);
            // Standard error is drained while standard output is read to the end, so a full error
            // pipe cannot stall the script.
            var errors = start.StandardError.ReadToEndAsync();
            // The URL is what follows "backend " (8 characters) on the first line that starts with
            // it.
            var backend = start.StandardOutput.ReadToEnd().Split('\n').FirstOrDefault(line => line.StartsWith("backend "));
            start.WaitForExit();
            return backend?.Substring(8) ?? throw new InvalidOperationException("start.sh did not start the backend: " + errors.Result);
        }

        public void Dispose()
        {
            foreach (var folder in _started)
                Process.Start("bash", new[] { "-c", "while read -r g; do kill -- \"-$g\"; done < \"$0/pids\"", folder }).WaitForExit();
        }
    }

    /// <summary>
    /// Stands in for any interface: it records each call, keeps event handlers so a test can raise
    /// them, and returns defaults.
    /// </summary>
    public class Fake : DispatchProxy
    {
        readonly Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>();

        // the calls made to the fake, in order: method name and arguments
        public List<(string Method, object[] Args)> Calls { get; } = new List<(string, object[])>();

        public static T Of<T>() => DispatchProxy.Create<T, Fake>();

        public void Raise(string eventName, EventArgs args)
        {
            // Raising an event nobody subscribed to does nothing. Handlers get the fake as sender.
            _handlers.GetValueOrDefault(eventName)?.DynamicInvoke(this, args);
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            lock (Calls)
                Calls.Add((method.Name, args));
            // Event subscriptions arrive as add_/remove_ calls; handlers are combined so several
            // subscribers all get the event.
            if (method.Name.StartsWith("add_"))
                _handlers[method.Name.Substring(4)] = Delegate.Combine(_handlers.GetValueOrDefault(method.Name.Substring(4)), (Delegate)args[0]);
            else if (method.Name.StartsWith("remove_"))
                _handlers[method.Name.Substring(7)] = Delegate.Remove(_handlers.GetValueOrDefault(method.Name.Substring(7)), (Delegate)args[0]);
            else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                return Activator.CreateInstance(method.ReturnType);
            return null;
        }
    }
}
