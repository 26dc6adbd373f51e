// Stand-in for MvvmCross 4 (MvvmCross.Core.ViewModels): the application, its app start, and the view-model loader.
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// The application gives every request the same view-model locator, built on first use by the
    /// overridable CreateDefaultViewModelLocator. The loader wraps the request's parameter values
    /// in a bundle for that locator.
    /// </summary>
    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxApplication
    {
        IMvxViewModelLocator _defaultLocator;

        public virtual void Initialize()
        {
        }

        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
        {
            return _defaultLocator ?? (_defaultLocator = CreateDefaultViewModelLocator());
        }

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new MvxDefaultViewModelLocator();
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        readonly MvxApplication _application;

        public MvxViewModelLoader(MvxApplication application)
        {
            _application = application;
        }

        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            var locator = _application.FindViewModelLocator(request);
            return locator.Load(request.ViewModelType, new MvxBundle(request.ParameterValues), savedState);
        }
    }
}
