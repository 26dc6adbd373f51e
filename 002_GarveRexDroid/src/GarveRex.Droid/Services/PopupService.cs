/*
 * Shows alerts, a progress spinner, toasts and dialog fragments over whichever activity MvvmCross
 * reports as on top. Each method posts its work to that activity's UI thread, so callers may call
 * from any thread. At most one progress dialog is held at a time, in a field that
 * ShowProgressPopup replaces and HideProgressPopup clears. Custom popups are chosen by enum and
 * are handed the view model and the ok and cancel callbacks before they are shown.
 */
using System;
using Android.App;
using Android.Support.V4.App;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using GarveRex.Droid.Views.Fragments;
using GarveRex.Portable.Services.Interfaces;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Services
{
    public class PopupService : IPopupService
    {
        /// <summary>
        /// The spinner currently shown, or null; ShowProgressPopup replaces it and
        /// HideProgressPopup clears it.
        /// </summary>
        private ProgressDialog _progressDialog;

        private Activity Activity
        {
            // Resolved on every access, so inside each UI-thread lambda it is read again rather
            // than captured.
            get { return Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity; }
        }

        public void ShowPopup(string title, string message, string buttonText = "ok", Action dismissCallback = null, bool dismissable = false)
        {
            Activity.RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(Activity);
                builder.SetTitle(title);
                builder.SetMessage(message);
                // The callback runs only from the button; with dismissable set to true, closing
                // the dialog with back or an outside tap does not run it.
                builder.SetPositiveButton(buttonText, (s, e) => dismissCallback?.Invoke());
                // The default of false keeps back and outside taps from closing the dialog, so the
                // user must press the button.
                builder.SetCancelable(dismissable);
                builder.Create().Show();
            });
        }

        public void ShowPopup(string title, string message, string okButtonText, string cancelButtonText, Action okCallback, Action cancelCallback = null, bool dismissable = false, Action dismissCallback = null)
        {
            Activity.RunOnUiThread(() =>
            {
                // The dismiss event fires after a button press too, so this flag separates a
                // button press from closing with back or an outside tap.
                var buttonTapped = false;
                var builder = new AlertDialog.Builder(Activity);
                builder.SetTitle(title);
                builder.SetMessage(message);
                builder.SetPositiveButton(okButtonText, (s, e) =>
                {
                    buttonTapped = true;
                    okCallback?.Invoke();
                });
                builder.SetNegativeButton(cancelButtonText, (s, e) =>
                {
                    buttonTapped = true;
                    cancelCallback?.Invoke();
                });
                builder.SetCancelable(dismissable);

                var dialog = builder.Create();
                dialog.DismissEvent += (s, e) =>
                {
                    // dismissCallback therefore runs only when the dialog closed without either
                    // button, never after ok or cancel.
                    if (!buttonTapped)
                        dismissCallback?.Invoke();
                };
                dialog.Show();
            });
        }

        public void ShowProgressPopup(string title, string message)
        {
            Activity.RunOnUiThread(() =>
            {
                // Closes any spinner still showing so that two never stack up.
                _progressDialog?.Dismiss();
                // The true argument makes the progress indeterminate, a spinner with no
                // percentage.
                _progressDialog = ProgressDialog.Show(Activity, title, message, true);
            });
        }

        public void HideProgressPopup()
        {
            Activity.RunOnUiThread(() =>
            {
                _progressDialog?.Dismiss();
                // Cleared so that a second HideProgressPopup finds nothing to dismiss.
                _progressDialog = null;
            });
        }

        public void ShowSimpleNotification(string message)
        {
            Activity.RunOnUiThread(() => Toast.MakeText(Application.Context, message, ToastLength.Short).Show());
        }

        public void ShowCustomPopup(CustomPopup customPopup, MvxViewModel viewModel = null, Action okCallback = null, Action cancelCallback = null)
        {
            Activity.RunOnUiThread(() =>
            {
                CustomDialogFragmentBase popup;
                switch (customPopup)
                {
                    case CustomPopup.UserDetails:
                        popup = new UserDetailsDialogFragment();
                        break;
                    case CustomPopup.PacerSetupSplits:
                        popup = new PacerSetupSplitsDialogFragment();
                        break;
                    // Any CustomPopup value without its own case gets the gear selection fragment.
                    default: // CustomPopup.SelectGearPopup
                        popup = new DiarySelectGearFragment();
                        break;
                }

                popup.ViewModel = viewModel;
                popup.OkCallback = okCallback;
                popup.CancelCallback = cancelCallback;
                // The enum name serves as the fragment tag; the cast requires the top activity to
                // be a FragmentActivity.
                popup.Show(((FragmentActivity)Activity).SupportFragmentManager, customPopup.ToString());
            });
        }

        public void ShowTimeDurationPickerPopup(long defaultDuration, Action<TimeSpan> onDurationSetAction)
        {
            Activity.RunOnUiThread(() =>
            {
                var picker = new DurationPickerDialogFragment(defaultDuration, onDurationSetAction);
                picker.Show(((FragmentActivity)Activity).SupportFragmentManager, "durationpicker");
            });
        }
    }
}
