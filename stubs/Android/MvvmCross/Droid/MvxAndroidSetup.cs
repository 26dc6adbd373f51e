// Stand-in for MvvmCross 4's Android setup (MvvmCross.Droid.Platform, MvvmCross.Platform.Droid.Platform): the app's Setup and its singleton.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using StandIn;
using StandIn.Droid;

namespace MvvmCross.Platform.Droid.Platform
{
    /// <summary>
    /// Initialize registers the top-activity lookup, presenter, dispatcher and views container,
    /// then runs InitializeFirstChance and the bootstrap runner. It creates and initialises the app
    /// before the view-model loader that wraps it, and fills value converters before
    /// InitializeLastChance. The singleton takes the first concrete Setup subclass it finds,
    /// searching the app assembly before the loaded ones, and runs Initialize once under a lock.
    /// </summary>
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}

namespace MvvmCross.Droid.Platform
{
    // The activity on top of the app's stack (the resumed one, or the last one before the app went to the background).
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => Activities.Top;
    }

    public abstract class MvxAndroidSetup
    {
        MvxApplication _application;

        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        protected Context ApplicationContext { get; }

        public void Initialize()
        {
            MvxSimpleIoCContainer.Initialize();
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new MvxAndroidCurrentTopActivity());
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton(presenter);
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new MvxAndroidViewDispatcher(presenter));
            var views = new MvxAndroidViewsContainer(GetType().Assembly);
            Mvx.RegisterSingleton<IMvxAndroidViewModelRequestTranslator>(views);
            Mvx.RegisterSingleton<IMvxAndroidViewModelLoader>(views);
            InitializeFirstChance();
            new MvxBootstrapRunner().Run(GetType().Assembly);
            _application = CreateApp();
            _application.Initialize();
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader(_application));
            var converters = new MvxValueConverterRegistry();
            Mvx.RegisterSingleton<IMvxValueConverterLookup>(converters);
            Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
            FillValueConverters(converters);
            InitializeLastChance();
        }

        protected abstract MvxApplication CreateApp();

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter();
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializeLastChance()
        {
        }

        // The portable core's (the app class's) assembly and the Setup's own.
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies => new[] { _application.GetType().Assembly, GetType().Assembly }.Distinct();

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            var filler = new MvxValueConverterRegistryFiller();
            foreach (var assembly in ValueConverterAssemblies)
            {
                filler.FillFrom(registry, assembly);
            }
        }
    }

    // One setup per process: made from the app's class named Setup, initialised once, by a splash screen or by the
    // first activity that needs it.
    public class MvxAndroidSetupSingleton
    {
        static readonly object Lock = new object();
        static MvxAndroidSetupSingleton _instance;

        readonly MvxAndroidSetup _setup;
        bool _initialized;
        MvxSplashScreenActivity _splashScreen;

        MvxAndroidSetupSingleton(MvxAndroidSetup setup)
        {
            _setup = setup;
        }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Lock)
            {
                return _instance ?? (_instance = new MvxAndroidSetupSingleton((MvxAndroidSetup)Activator.CreateInstance(FindSetupType(), applicationContext)));
            }
        }

        static Type FindSetupType()
        {
            foreach (var assembly in new[] { AppResources.App }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && !a.IsDynamic))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                var setup = types.FirstOrDefault(t => t.Name == "Setup" && typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract);
                if (setup != null)
                {
                    return setup;
                }
            }
            throw new InvalidOperationException("Could not find a Setup class for application");
        }

        public void EnsureInitialized()
        {
            lock (Lock)
            {
                if (!_initialized)
                {
                    _setup.Initialize();
                    _initialized = true;
                }
            }
        }

        // Initialises, then tells the splash screen on the UI thread, once.
        public void InitializeFromSplashScreen(MvxSplashScreenActivity splashScreen)
        {
            // The whole setup runs on the calling thread before the splash screen is told, while
            // MvvmCross's singleton finishes its setup on a worker thread.
            EnsureInitialized();
            lock (Lock)
            {
                if (_splashScreen == splashScreen)
                {
                    return;
                }
                _splashScreen = splashScreen;
            }
            MainLoop.Post(splashScreen.InitializationComplete);
        }
    }
}
