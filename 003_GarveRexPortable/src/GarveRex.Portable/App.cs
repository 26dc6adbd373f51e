/*
 * Sets up the MvvmCross application at startup. It registers the mobile client service as a single
 * shared instance and the track service through a factory that builds a new one per resolve. It
 * then sets the custom app start and sends exceptions raised through Globals to Xamarin Insights.
 */
using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using GarveRex.Portable.Services;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;
using GarveRex.Portable.ViewModel.Utilities;
using Xamarin;

namespace GarveRex.Portable
{
    public class App : MvxApplication
    {
        public override async void Initialize()
        {
            Mvx.Trace("Startup: App.Initilize started.", DateTime.Now);

            Mvx.ConstructAndRegisterSingleton<IAzureMobileClientService, AzureMobileClientService>();
            Mvx.RegisterType<ITrackService>(() => new TrackService());

            Mvx.Trace("Started registering IMvxAppStart");
            RegisterAppStart(new CustomAppStart());

            Globals.LogExceptionEvent += LogExceptionEvent;

            Mvx.Trace("Startup: App.Initilize completed.");
        }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            Mvx.Trace("Creating View Model Locator started.", DateTime.Now);
            // Returned in place of the MvvmCross default, so view model creation depends on
            // SingletonViewModelLocator.
            var viewModelLocator = new SingletonViewModelLocator();

            Mvx.Trace("Creating View Model Locator completed.");
            return viewModelLocator;
        }

        private void LogExceptionEvent(object sender, XamarinInsightsEventArgs e)
        {
            // Details choose the Report overload: when they are null, only the exception and
            // severity are sent.
            if (e.Details != null)
            {
                Insights.Report(e.Exception, e.Details, e.ReportSeverity);
            }
            else
            {
                Insights.Report(e.Exception, e.ReportSeverity);
            }
        }
    }
}
