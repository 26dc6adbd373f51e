/*
 * Bootstraps MvvmCross on Android: it creates the portable App and installs CustomPresenter, so
 * all navigation goes through its rules. It also registers the platform services before the app is
 * initialized. Each registration is a lazy singleton that is built on first resolve and reused
 * afterwards. Services made with IocConstruct get their constructor arguments from the container;
 * the others are built with new.
 */
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using GarveRex.Droid.Services;
using GarveRex.Droid.Services.Background;
using GarveRex.Portable.Services;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Droid
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        protected override MvxApplication CreateApp()
        {
            return new GarveRex.Portable.App();
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new CustomPresenter();
        }

        /// <summary>
        /// MvvmCross runs this before the app is initialized, so everything App.Initialize resolves
        /// must be registered here.
        /// </summary>
        protected override void InitializeFirstChance()
        {
            // App.Initialize constructs the mobile client service, which takes the storage service
            Mvx.RegisterSingleton<IAzureStorageService>(() => Mvx.IocConstruct<AzureStorageService>());

            // IocConstruct resolves constructor parameters when the singleton is first built, so
            // their dependencies must be registered by that time.
            Mvx.RegisterSingleton<ILoginService>(() => Mvx.IocConstruct<LoginService>());
            Mvx.RegisterSingleton<IHRMService>(() => Mvx.IocConstruct<HRMService>());
            Mvx.RegisterSingleton<IBackgroundRunRecorder>(() => new BackgroundRunRecorder());
            Mvx.RegisterSingleton<ICoordinateService>(() => Mvx.IocConstruct<CoordinateService>());

            // These are built with plain new and need nothing from the container.
            Mvx.RegisterSingleton<IPopupService>(() => new PopupService());
            Mvx.RegisterSingleton<IUtilityService>(() => new UtilityService());
            Mvx.RegisterSingleton<IRatingService>(() => new RatingService());
            Mvx.RegisterSingleton<IAnalyticsLogger>(() => new AnalyticsLogger());
            Mvx.RegisterSingleton<ITextToSpeech>(() => new TextToSpeechService());
            Mvx.RegisterSingleton<IGeolocator>(() => new Geolocator());
            Mvx.RegisterSingleton<IStepCounterService>(() => new StepCounterService());
            Mvx.RegisterSingleton<IScreenService>(() => new ScreenService());
        }
    }
}
