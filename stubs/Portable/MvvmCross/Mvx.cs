// Stand-in for MvvmCross 4 (MvvmCross.Platform.Mvx): the static front of the IoC container and the trace.
using System;
using System.Diagnostics;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform
{
    /// <summary>
    /// Registration, resolution and construction all go to the shared MvxSimpleIoCContainer
    /// instance.
    /// </summary>
    public static class Mvx
    {
        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton(instance);
        }

        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton(constructor);
        }

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.RegisterType(constructor);
        }

        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton((TInterface)IocConstruct(typeof(TType)));
        }

        public static T Resolve<T>() where T : class
        {
            return (T)MvxSimpleIoCContainer.Instance.Resolve(typeof(T));
        }

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            object value;
            var found = MvxSimpleIoCContainer.Instance.TryResolve(typeof(T), out value);
            resolved = (T)value;
            return found;
        }

        public static T IocConstruct<T>() where T : class
        {
            return (T)IocConstruct(typeof(T));
        }

        public static object IocConstruct(Type type)
        {
            return MvxSimpleIoCContainer.Instance.IocConstruct(type);
        }

        /// <summary>
        /// Writes straight to the debug output, unlike MvvmCross, which passes the message to the
        /// registered IMvxTrace.
        /// </summary>
        public static void Trace(string format, params object[] args)
        {
            Debug.WriteLine(args.Length == 0 ? format : string.Format(format, args));
        }
    }
}
