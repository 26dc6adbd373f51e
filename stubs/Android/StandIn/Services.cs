// Stand-in for Android's service manager: the app's [Service]s run in-process with their lifecycle (OnCreate,
// OnStartCommand, OnBind, OnDestroy); bound connections hear OnServiceConnected on the UI thread. Also the registry of
// system services (Context.GetSystemService) that the stand-ins of Android's libraries fill.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace StandIn.Droid
{
    public static class Services
    {
        class Running
        {
            public Service Service;
            public bool Started;
            public IBinder Binder;
            public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
        }

        static readonly Dictionary<Type, Running> _running = new Dictionary<Type, Running>();
        static int _startId;

        static Running Create(Type type)
        {
            if (!_running.TryGetValue(type, out var running))
            {
                running = new Running { Service = (Service)Activator.CreateInstance(type) };
                _running[type] = running;
                running.Service.OnCreate();
            }
            return running;
        }

        // Like Android, the service's callbacks run on the UI thread, after the call that asks for them.
        internal static ComponentName Start(Intent intent)
        {
            MainLoop.Post(() =>
            {
                var running = Create(intent.Component.Type);
                running.Started = true;
                // One start id counts up across all services; Android numbers the start ids of
                // each service on its own.
                running.Service.OnStartCommand(intent, 0, ++_startId);
            });
            return intent.Component;
        }

        internal static bool Stop(Intent intent)
        {
            MainLoop.Post(() =>
            {
                if (_running.TryGetValue(intent.Component.Type, out var running))
                {
                    running.Started = false;
                    DestroyIfUnused(running);
                }
            });
            return true;
        }

        /// <summary>
        /// The service is destroyed at once, inside the caller's call; on Android, onDestroy comes
        /// later from the main loop.
        /// </summary>
        internal static void StopSelf(Service service)
        {
            var running = _running.Values.FirstOrDefault(r => r.Service == service);
            if (running != null)
            {
                running.Started = false;
                DestroyIfUnused(running);
            }
        }

        internal static bool Bind(Intent intent, IServiceConnection connection, Bind flags)
        {
            MainLoop.Post(() =>
            {
                var type = intent.Component.Type;
                // Without AutoCreate, a binding to a service that is not running is dropped;
                // Android keeps it and connects once the service starts.
                if (!_running.ContainsKey(type) && (flags & Android.Content.Bind.AutoCreate) == 0)
                {
                    return;
                }
                var running = Create(type);
                running.Connections.Add(connection);
                running.Binder = running.Binder ?? running.Service.OnBind(intent);
                connection.OnServiceConnected(intent.Component, running.Binder);
            });
            return true;
        }

        internal static void Unbind(IServiceConnection connection)
        {
            MainLoop.Post(() =>
            {
                var running = _running.Values.FirstOrDefault(r => r.Connections.Contains(connection));
                if (running != null)
                {
                    running.Connections.Remove(connection);
                    DestroyIfUnused(running);
                }
            });
        }

        static void DestroyIfUnused(Running running)
        {
            if (running.Started || running.Connections.Count > 0 || !_running.ContainsValue(running))
            {
                return;
            }
            _running.Remove(running.Service.GetType());
            running.Service.OnDestroy();
        }
    }

    public static class SystemServices
    {
        static readonly Dictionary<string, Func<Context, Java.Lang.Object>> _factories = new Dictionary<string, Func<Context, Java.Lang.Object>>();

        // The stand-ins of Android's libraries register theirs (Context.BluetoothService, LocationService ...).
        public static void Register(string name, Func<Context, Java.Lang.Object> factory)
        {
            _factories[name] = factory;
        }

        internal static Java.Lang.Object Get(string name, Context context)
        {
            return _factories.TryGetValue(name, out var factory) ? factory(context) : null;
        }
    }
}
