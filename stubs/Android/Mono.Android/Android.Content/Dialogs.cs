// Stand-in for the dialog interfaces of android.content (DialogInterface and its listeners).
using System;
using Android.Views;

namespace Android.Content
{
    public interface IDialogInterface : Runtime.IJavaObject
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnCancelListener : Runtime.IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnKeyListener : Runtime.IJavaObject
    {
        bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content
{
    /// <summary>
    /// Holds only the positive and negative buttons; Android also has Neutral (-3).
    /// </summary>
    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
    }
}
