using System.Collections.Generic;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using GarveRex.Droid.Views;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;
using GarveRex.Portable.ViewModel;

namespace GarveRex.Droid
{
    // Shows the view models as they ask: the run view named by the SelectedView bundle, a cleared back stack for
    // NavigationMode=ClearBackstack, the user details as a popup, the quick settings, and takes pages off the back
    // stack on request.
    public class CustomPresenter : MvxAndroidViewPresenter
    {
        public CustomPresenter()
        {
            Globals.RemoveFromBackstackRequestedEvent += RemoveFromBackstackRequested;
        }

        public override void Show(MvxViewModelRequest request)
        {
            if (request.ViewModelType == typeof(UserDetailsViewModel))
            {
                var viewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
                Mvx.Resolve<IPopupService>().ShowCustomPopup(CustomPopup.UserDetails, (MvxViewModel)viewModel);
                return;
            }

            // the quick settings are the preference screens the run screens' buttons open: the pacer's shows its
            // speed-up/slow-down setting
            if (request.ViewModelType == typeof(QuickSettingsViewModel))
            {
                string speedUpSlowDown;
                var pacer = request.ParameterValues != null && request.ParameterValues.TryGetValue("speedUpSlowDownSettingVisibility", out speedUpSlowDown) && bool.Parse(speedUpSlowDown);
                Activity.StartActivity(pacer ? typeof(QuickSettingsIntervalPacerView) : typeof(QuickSettingsStandardView));
                return;
            }

            base.Show(request);
        }

        protected override Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var intent = base.CreateIntentForRequest(request);
            var presentationValues = request.PresentationValues ?? new Dictionary<string, string>();

            string selectedView;
            if (presentationValues.TryGetValue(SingletonViewModelLocator.SelectedView, out selectedView))
            {
                // the run screen's layout setting: 1 the map (the default), 0 the battery saver
                var batterySaver = selectedView == SingletonViewModelLocator.BatterySaverViewValue || Globals.Settings.NewRunLayoutSetting == 0;
                var viewType = batterySaver ? typeof(BatterySaverView) : typeof(StandardRunview);
                intent.Component = new ComponentName(Activity ?? Android.App.Application.Context, viewType);
            }

            string navigationMode;
            if (presentationValues.TryGetValue(SingletonViewModelLocator.NavigationMode, out navigationMode)
                && navigationMode == SingletonViewModelLocator.ClearBackstack)
            {
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            }

            return intent;
        }

        // The pages on top of the back stack go, so that going back from the next page skips them.
        private void RemoveFromBackstackRequested(object sender, Globals.RemoveFromBackStackEventArgs e)
        {
            for (int i = 0; i < e.NumberOfPages; i++)
            {
                Activity?.Finish();
            }
        }
    }
}
