// Stand-in for MvvmCross 4 (MvvmCross.Platform.Platform, .Plugins): bootstrap actions, their runner, plugin bootstraps.
using System;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.Platform
{
    /// <summary>
    /// The runner creates and runs each concrete bootstrap action in an assembly that has a
    /// parameterless constructor.
    /// </summary>
    public interface IMvxBootstrapAction
    {
        void Run();
    }

    public class MvxBootstrapRunner
    {
        public void Run(Assembly assembly)
        {
            var types = assembly.GetTypes().Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t)
                && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null);
            // An exception from one action ends the run here, unlike MvvmCross, which logs a
            // warning and goes on with the next action.
            foreach (var type in types)
            {
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
            }
        }
    }
}

namespace MvvmCross.Platform.Plugins
{
    public interface IMvxPluginLoader
    {
        void EnsureLoaded();
    }

    public class MvxPluginBootstrapAction<TLoader> : MvvmCross.Platform.Platform.IMvxBootstrapAction
        where TLoader : IMvxPluginLoader, new()
    {
        public virtual void Run()
        {
            new TLoader().EnsureLoaded();
        }
    }
}
