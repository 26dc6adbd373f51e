/*
 * Turns an access token from the view into a signed-in session. Login asks the login service and
 * shows a popup if sign-in fails; otherwise it logs an analytics event and replaces this screen
 * with MainViewModel.
 */
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using MvvmCross.Core.ViewModels;
using GarveRex.Portable.Services.Interfaces;
using GarveRex.Portable.Utilities;

namespace GarveRex.Portable.ViewModel
{
    /// <summary>
    ///     The first screen: Facebook sign-in, then the main view.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LoginViewModel : MvxViewModel
    {
        private ILoginService _loginService;
        private IPopupService _popupService;
        private IAnalyticsLogger _analyticsLogger;

        public LoginViewModel(ILoginService loginService, IPopupService popupService, IAnalyticsLogger analyticsLogger)
        {
            _loginService = loginService;
            _popupService = popupService;
            _analyticsLogger = analyticsLogger;
        }

        public void ShowLoginFailedMessage()
        {
            _popupService.ShowPopup("Log in failed",
                "Failed to log in to Facebook. Please check your internet connection and try again.", "OK");
        }

        public async Task Login(string accessToken)
        {
            // A false result keeps this screen open so the user can try again.
            if (!await _loginService.Login(accessToken))
            {
                ShowLoginFailedMessage();
                return;
            }

            _analyticsLogger.LogEvent(Globals.LoggedInEvent);
            // The main view is shown before this one closes, so the login screen is not left open
            // behind it.
            ShowViewModel<MainViewModel>();
            Close(this);
        }
    }
}
