/*
 * Shows a pause dialog during tracking, bound to TrackingViewModel, and closes it when the view
 * model raises ResumeCommandExecutedEvent. The normal cancel handling is turned off. Instead, a
 * key listener attached in OnStart makes Back resume the run when resuming is allowed and dismiss
 * the dialog otherwise. The event handler is attached while the dialog is built and removed in
 * OnDestroy.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using System;
using GarveRex.Portable.Model;
using GarveRex.Portable.ViewModel;
using Android.Graphics;
using Android.Content;
using Android.Views;
using Android.Support.V4.App;
using Android.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace GarveRex.Droid.Views.Fragments
{
    public class PauseDialogFragment : MvxDialogFragment, IDialogInterfaceOnKeyListener
    {
        public TrackingViewModel TrackingViewModel
        {
            get
            {
                return (TrackingViewModel)ViewModel;
            }
        }

        public float Height { get; set; }
        public float Width { get; set; }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.EnsureBindingContextSet(savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.pausedialog, null);
            
            var pausedTextView = view.FindViewById<TextView>(Resource.Id.pausedTextView);
            // The paused label uses a font loaded from the app's assets each time the dialog is
            // built.
            var bauhausFontFace  = Typeface.CreateFromAsset(Application.Context.Assets, "Fonts/bauhaus.ttf");
            pausedTextView.SetTypeface(bauhausFontFace, TypefaceStyle.Normal); 

            TrackingViewModel.ResumeCommandExecutedEvent += TrackingViewModel_ResumeCommandExecutedEvent;

            // With Cancelable false, neither Back nor an outside touch closes the dialog by
            // itself, and OnKey decides what Back does.
            this.Cancelable = false;
            var builder = new AlertDialog.Builder(Activity);
            builder.SetView(view);
            return builder.Create();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The dialog exists only after OnCreateDialog, so the key listener is attached here.
            this.Dialog.SetOnKeyListener(this);
        }

        public override void OnDestroy()
        {
            TrackingViewModel.ResumeCommandExecutedEvent -= TrackingViewModel_ResumeCommandExecutedEvent;
            base.OnDestroy();
        }

        private void TrackingViewModel_ResumeCommandExecutedEvent(object sender, EventArgs e)
        {
            Dismiss();
        }

        public bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e)
        {
            // Back is always consumed: it resumes the run when ResumeRunCommand can execute and
            // otherwise just closes the dialog. Other keys return false and keep their default
            // handling.
            if (keyCode == Keycode.Back)
            {
                if (TrackingViewModel.ResumeRunCommand.CanExecute())
                {
                    TrackingViewModel.ResumeRunCommand.Execute();
                    return true;
                }
                else
                {
                    Dismiss();
                    return true;
                }
                
            }
            return false;
        }
    }
}
