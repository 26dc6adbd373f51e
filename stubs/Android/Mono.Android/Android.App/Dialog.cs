// Stand-in for android.app's dialogs: a shown dialog is the device's open dialog (StandIn.Droid keeps them in order);
// AlertDialog keeps its title, message, buttons, items and custom view, and the device picks a button or an item.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal static readonly List<Dialog> Showing = new List<Dialog>();

        IDialogInterfaceOnKeyListener _keyListener;

        public Dialog(Context context)
        {
            Context = context;
            ContentView = new LinearLayout(context);
        }

        /// <summary>
        /// The theme is ignored, unlike Android, which applies it to the dialog.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context)
        {
        }

        public Context Context { get; }

        internal LinearLayout ContentView { get; }

        public string Title { get; private set; }

        public bool IsShowing => Showing.Contains(this);

        internal bool Cancelable { get; private set; } = true;

        public event EventHandler DismissEvent;

        public void SetTitle(string title)
        {
            Title = title;
        }

        public void SetCancelable(bool flag)
        {
            Cancelable = flag;
        }

        public void SetContentView(View view)
        {
            ContentView.RemoveAllViews();
            ContentView.AddView(view);
        }

        public View FindViewById(int id) => ContentView.FindViewById(id);

        public void SetOnKeyListener(IDialogInterfaceOnKeyListener listener)
        {
            _keyListener = listener;
        }

        public virtual void Show()
        {
            if (!IsShowing)
            {
                Showing.Add(this);
            }
        }

        internal void Hide()
        {
            Showing.Remove(this);
        }

        public void Dismiss()
        {
            if (Showing.Remove(this))
            {
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Cancel()
        {
            Dismiss();
        }

        // The device's back button while the dialog is open.
        internal void Back()
        {
            if (_keyListener != null && _keyListener.OnKey(this, Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back)))
            {
                return;
            }
            if (Cancelable)
            {
                Cancel();
            }
        }

        // What the device's `screen` prints about the dialog, before its views.
        internal virtual IEnumerable<string> Describe()
        {
            if (Title != null)
            {
                yield return "title \"" + Title + "\"";
            }
        }
    }

    public class AlertDialog : Dialog
    {
        readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();
        string[] _items;
        EventHandler<DialogClickEventArgs> _itemHandler;

        internal AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; private set; }

        internal int CheckedItem { get; private set; } = -1;

        internal bool SingleChoice { get; private set; }

        public void SetMessage(string message)
        {
            Message = message;
        }

        internal void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons[which] = (text, handler);
        }

        internal void SetItems(string[] items, int checkedItem, bool singleChoice, EventHandler<DialogClickEventArgs> handler)
        {
            _items = items;
            CheckedItem = checkedItem;
            SingleChoice = singleChoice;
            _itemHandler = handler;
        }

        internal IReadOnlyList<string> Items => _items ?? new string[0];

        internal IEnumerable<string> ButtonTexts => _buttons.OrderBy(b => -(int)b.Key).Select(b => b.Value.Text);

        // The device taps a button (by its text); like Android, the dialog closes after the button's handler.
        internal bool ClickButton(string text)
        {
            var button = _buttons.FirstOrDefault(b => string.Equals(b.Value.Text, text, StringComparison.OrdinalIgnoreCase));
            if (button.Value.Text == null)
            {
                return false;
            }
            OnButton(button.Key);
            button.Value.Handler?.Invoke(this, new DialogClickEventArgs((int)button.Key));
            Dismiss();
            return true;
        }

        internal virtual void OnButton(DialogButtonType which)
        {
        }

        // The device taps an item; a plain list closes, a single-choice list keeps the choice and stays open.
        internal void ClickItem(int index)
        {
            if (SingleChoice)
            {
                CheckedItem = index;
            }
            _itemHandler?.Invoke(this, new DialogClickEventArgs(index));
            if (!SingleChoice)
            {
                Dismiss();
            }
        }

        internal override IEnumerable<string> Describe()
        {
            foreach (var line in base.Describe())
            {
                yield return line;
            }
            if (Message != null)
            {
                yield return "message \"" + Message + "\"";
            }
            for (var i = 0; i < Items.Count; i++)
            {
                yield return "item " + i + " \"" + Items[i] + "\"" + (i == CheckedItem ? " checked" : "");
            }
            if (_buttons.Count > 0)
            {
                yield return "buttons " + string.Join(" ", ButtonTexts.Select(t => "[" + t + "]"));
            }
        }

        public class Builder : Java.Lang.Object
        {
            internal readonly AlertDialog Dialog;

            public Builder(Context context) : this(new AlertDialog(context))
            {
            }

            /// <summary>
            /// The theme is ignored here too; Android builds the dialog with it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            internal Builder(AlertDialog dialog)
            {
                Dialog = dialog;
            }

            public Builder SetTitle(string title)
            {
                Dialog.SetTitle(title);
                return this;
            }

            public Builder SetMessage(string message)
            {
                Dialog.SetMessage(message);
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Dialog.SetButton(DialogButtonType.Positive, text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                Dialog.SetButton(DialogButtonType.Negative, text, handler);
                return this;
            }

            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
            {
                Dialog.SetItems(items, checkedItem, true, handler);
                return this;
            }

            public Builder SetView(View view)
            {
                Dialog.SetContentView(view);
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                Dialog.SetCancelable(cancelable);
                return this;
            }

            /// <summary>
            /// Each call returns the same dialog, so later builder calls change a dialog already
            /// created; Android's Create builds a new AlertDialog on every call.
            /// </summary>
            public AlertDialog Create() => Dialog;
        }
    }

    public class DatePickerDialog : AlertDialog
    {
        readonly EventHandler<DateSetEventArgs> _callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth) : base(context)
        {
            _callBack = callBack;
            DatePicker = new DatePicker(context) { Id = StandIn.Droid.AppResources.Id("id", "datePicker") };
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetContentView(DatePicker);
            SetButton(DialogButtonType.Positive, "OK", null);
            SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        public DatePicker DatePicker { get; }

        internal override void OnButton(DialogButtonType which)
        {
            if (which == DialogButtonType.Positive)
            {
                var date = DatePicker.DateTime;
                _callBack?.Invoke(this, new DateSetEventArgs(DatePicker, date.Year, date.Month - 1, date.Day));
            }
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                Date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            }

            public DateTime Date { get; }
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        readonly EventHandler<TimeSetEventArgs> _callBack;
        readonly TimePicker _picker;

        /// <summary>
        /// The 24-hour flag is ignored; on Android it picks the clock format the picker shows.
        /// </summary>
        public TimePickerDialog(Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            _callBack = callBack;
            _picker = new TimePicker(context) { Id = StandIn.Droid.AppResources.Id("id", "timePicker"), Hour = hourOfDay, Minute = minute };
            SetContentView(_picker);
            SetButton(DialogButtonType.Positive, "OK", null);
            SetButton(DialogButtonType.Negative, "Cancel", null);
        }

        internal override void OnButton(DialogButtonType which)
        {
            if (which == DialogButtonType.Positive)
            {
                _callBack?.Invoke(this, new TimeSetEventArgs(_picker.Hour, _picker.Minute));
            }
        }

        public class TimeSetEventArgs : EventArgs
        {
            public TimeSetEventArgs(int hourOfDay, int minute)
            {
                HourOfDay = hourOfDay;
                Minute = minute;
            }

            public int HourOfDay { get; }

            public int Minute { get; }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }

        /// <summary>
        /// The indeterminate flag is ignored, whereas Android's ProgressDialog.Show sets it on the
        /// dialog.
        /// </summary>
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog(context);
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.Show();
            return dialog;
        }
    }
}
