// Stand-in for MvvmCross 4 (MvvmCross.Platform.IoC): the IoC container, with constructor injection and lazy singletons.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform.Core;

namespace MvvmCross.Platform.IoC
{
    public class MvxSimpleIoCContainer
    {
        static MvxSimpleIoCContainer _instance;

        readonly object _lock = new object();
        readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public static MvxSimpleIoCContainer Instance => _instance ?? Initialize();

        // Starts a fresh container for Mvx and clears every MvxSingleton instance (a new app start, or a new test).
        public static MvxSimpleIoCContainer Initialize()
        {
            // The real Initialize returns an existing container and leaves singletons alone; this
            // one always replaces the container and clears them.
            MvxSingleton.ClearAllSingletons();
            _instance = new MvxSimpleIoCContainer();
            return _instance;
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Register(typeof(TInterface), () => instance);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            var lazy = new Lazy<TInterface>(constructor);
            Register(typeof(TInterface), () => lazy.Value);
        }

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Register(typeof(TInterface), () => constructor());
        }

        public bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _resolvers.ContainsKey(type);
            }
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock)
            {
                _resolvers.TryGetValue(type, out resolver);
            }
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public object Resolve(Type type)
        {
            object resolved;
            if (!TryResolve(type, out resolved))
            {
                // The real container throws MvxIoCResolveException here.
                throw new InvalidOperationException("Failed to resolve type " + type.FullName);
            }
            return resolved;
        }

        public object IocConstruct(Type type)
        {
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length);
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                if (parameters.All(p => CanResolve(p.ParameterType)))
                {
                    return constructor.Invoke(parameters.Select(p => Resolve(p.ParameterType)).ToArray());
                }
            }
            throw new InvalidOperationException("Failed to construct " + type.FullName + ": no constructor whose parameters all resolve");
        }

        void Register(Type type, Func<object> resolver)
        {
            lock (_lock)
            {
                _resolvers[type] = resolver;
            }
        }
    }
}
