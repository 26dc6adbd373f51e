/*
 * Declares the app's popup calls: message popups with one or two buttons and optional callbacks, a
 * progress popup with separate show and hide calls, a simple notification, custom popups chosen by
 * the CustomPopup enum, and a duration picker.
 */
using System;
using MvvmCross.Core.ViewModels;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Popup service interface which shows various types of popups (native and custom for android)
    /// </summary>
    public interface IPopupService
    {
        void ShowPopup(string title, string message, string buttonText = "ok", Action dismissCallback = null, bool dismissable = false);
        /// <summary>
        /// Unlike the one-button overload, okCallback is required here. dismissCallback comes after
        /// dismissable, so callers must pass it by name or after all the earlier arguments.
        /// </summary>
        void ShowPopup(string title, string message, string okButtonText, string cancelButtonText, Action okCallback, Action cancelCallback = null, bool dismissable = false, Action dismissCallback = null);
        void ShowProgressPopup(string title, string message);
        void HideProgressPopup();

        void ShowSimpleNotification(string message);

        void ShowCustomPopup(CustomPopup customPopup, MvxViewModel viewModel = null, Action okCallback = null, Action cancelCallback = null);

        void ShowTimeDurationPickerPopup(long defaultDuration, Action<TimeSpan> onDurationSetAction);
    }
}
