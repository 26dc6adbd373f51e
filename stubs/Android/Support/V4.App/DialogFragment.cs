// Stand-in for the support library's DialogFragment: a fragment that shows the dialog OnCreateDialog makes (with the
// view OnCreateView returns, if any) while it is started, and goes when the dialog is dismissed; without ShowsDialog,
// a plain fragment.
using System;
using Android.App;
using Android.OS;

namespace Android.Support.V4.App
{
    public class DialogFragment : Fragment
    {
        bool _dismissing;

        public Dialog Dialog { get; private set; }

        public bool Cancelable { get; set; } = true;

        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        // As on Android, the transaction runs after the caller returns.
        public void Show(FragmentManager manager, string tag)
        {
            StandIn.MainLoop.Post(() => manager.BeginTransaction().Add(this, tag).Commit());
        }

        public void Dismiss()
        {
            if (!_dismissing && IsAdded)
            {
                _dismissing = true;
                Activity.SupportFragmentManager.Remove(this);
                _dismissing = false;
            }
        }

        internal override void CreateView()
        {
            if (!ShowsDialog)
            {
                base.CreateView();
                return;
            }
            // Always passes null as the saved state, unlike the support library, which passes the
            // fragment's saved Bundle when it is recreated.
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += (sender, e) => Dismiss();
            base.CreateView();
            if (View != null)
            {
                Dialog.SetContentView(View);
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            Dialog?.SetCancelable(Cancelable);
            Dialog?.Show();
        }

        public override void OnStop()
        {
            Dialog?.Hide();
            base.OnStop();
        }

        internal override void DestroyView()
        {
            _dismissing = true;
            Dialog?.Dismiss();
            _dismissing = false;
            base.DestroyView();
        }
    }
}
