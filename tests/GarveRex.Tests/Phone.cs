using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GarveRex.Portable.Model.Helpers;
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
    public class PhoneCollection
    {
    }

    // A fresh phone for the portable core: an empty data folder, the File plugin, the real Azure client service on its
    // local store, and do-nothing stand-ins for the Android services, whose events a test raises.
    public static class Phone
    {
        public static Fake Geolocator { get; private set; }

        public static void Start()
        {
            StandIn.Device.DataFolder = Path.Combine(Path.GetTempPath(), "garverex-tests", Guid.NewGuid().ToString("N"));
            MvxSimpleIoCContainer.Initialize();
            new PluginLoader().EnsureLoaded();
            Mvx.RegisterSingleton<IAzureMobileClientService>(new AzureMobileClientService(null));
            Mvx.RegisterSingleton(Fake.Of<IHRMService>());
            Mvx.RegisterSingleton(Fake.Of<IStepCounterService>());
            var geolocator = Fake.Of<IGeolocator>();
            Mvx.RegisterSingleton(geolocator);
            Geolocator = (Fake)(object)geolocator;
        }

        // a location fix, as the Android geolocator reports it
        public static void Fix(double latitude, double longitude)
        {
            Geolocator.Raise("PositionChanged", new PositionEventArgs(new Position(latitude, longitude) { Speed = 3 }));
        }
    }

    public class Fake : DispatchProxy
    {
        readonly Dictionary<string, Delegate> _handlers = new Dictionary<string, Delegate>();

        public static T Of<T>() => DispatchProxy.Create<T, Fake>();

        public void Raise(string eventName, EventArgs args)
        {
            _handlers.GetValueOrDefault(eventName)?.DynamicInvoke(this, args);
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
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
