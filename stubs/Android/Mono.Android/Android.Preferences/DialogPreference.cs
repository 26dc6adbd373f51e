// Stand-in for android.preference's dialog preferences: a tap opens an AlertDialog (OK/Cancel) around the view
// OnCreateDialogView makes; EditTextPreference edits text, ListPreference picks one of its entries.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using StandIn.Droid;

namespace Android.Preferences
{
    /// <summary>
    /// A preference whose tap opens an AlertDialog; unlike Android, a ListPreference whose XML
    /// gives no entries opens with empty lists, where Android throws IllegalStateException.
    /// </summary>
    public class DialogPreference : Preference
    {
        public DialogPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            DialogTitle = AppResources.Resolve(attrs.GetAttributeValue(null, "dialogTitle")) ?? Title;
            var layout = attrs.GetAttributeValue(null, "dialogLayout");
            DialogLayoutResource = layout == null ? 0 : AppResources.ResolveId(layout);
        }

        public string DialogTitle { get; set; }

        public int DialogLayoutResource { get; set; }

        public Dialog Dialog { get; private set; }

        protected virtual View OnCreateDialogView()
        {
            return DialogLayoutResource == 0 ? null : new LayoutInflater(Context).Inflate(DialogLayoutResource, null);
        }

        protected virtual void OnBindDialogView(View view)
        {
        }

        protected virtual void OnDialogClosed(bool positiveResult)
        {
        }

        protected override void OnClick()
        {
            var builder = new AlertDialog.Builder(Context).SetTitle(DialogTitle);
            var view = OnCreateDialogView();
            if (view != null)
            {
                OnBindDialogView(view);
                builder.SetView(view);
            }
            PrepareDialog(builder);
            Dialog = builder.Create();
            Dialog.Show();
        }

        internal virtual void PrepareDialog(AlertDialog.Builder builder)
        {
            builder.SetPositiveButton("OK", (s, e) => OnDialogClosed(true));
            builder.SetNegativeButton("Cancel", (s, e) => OnDialogClosed(false));
        }
    }

    public class EditTextPreference : DialogPreference
    {
        string _text;

        public EditTextPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            EditText = new EditText(context) { Id = AppResources.Id("id", "edit") };
        }

        public EditText EditText { get; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                PersistString(value);
            }
        }

        /// <summary>
        /// Android places the EditText inside the dialog layout; here the EditText is the whole
        /// dialog view, so dialogLayout is ignored.
        /// </summary>
        protected override View OnCreateDialogView()
        {
            (EditText.Parent as ViewGroup)?.RemoveView(EditText);
            EditText.Text = Text;
            return EditText;
        }

        protected override void OnDialogClosed(bool positiveResult)
        {
            if (positiveResult && CallChangeListener(EditText.Text))
            {
                Text = EditText.Text;
            }
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            Text = restorePersistedValue ? GetPersistedString(_text) : defaultValue?.ToString();
        }

        internal override string Describe() => base.Describe() + " [" + Text + "]";
    }

    public class ListPreference : DialogPreference
    {
        string _value;

        public ListPreference(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Entries = Array(attrs.GetAttributeValue(null, "entries"));
            EntryValues = Array(attrs.GetAttributeValue(null, "entryValues"));
        }

        static string[] Array(string reference) => reference == null ? new string[0] : AppResources.Array(reference.Substring(reference.IndexOf('/') + 1));

        public string[] Entries { get; set; }

        public string[] EntryValues { get; set; }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                PersistString(value);
            }
        }

        public string Entry
        {
            get
            {
                var index = System.Array.IndexOf(EntryValues, _value);
                return index >= 0 && index < Entries.Length ? Entries[index] : null;
            }
        }

        // Like Android, "%s" in the summary shows the chosen entry.
        public override string Summary
        {
            // Android formats the summary with String.format; here only "%s" is replaced, so other
            // format codes such as "%%" stay as written.
            get { return base.Summary?.Replace("%s", Entry ?? ""); }
            set { base.Summary = value; }
        }

        internal override void PrepareDialog(AlertDialog.Builder builder)
        {
            builder.SetSingleChoiceItems(Entries, System.Array.IndexOf(EntryValues, _value), (s, e) =>
            {
                if (CallChangeListener(EntryValues[e.Which]))
                {
                    Value = EntryValues[e.Which];
                }
                Dialog.Dismiss();
            });
            builder.SetNegativeButton("Cancel", (s, e) => OnDialogClosed(false));
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            Value = restorePersistedValue ? GetPersistedString(_value) : defaultValue?.ToString();
        }

        internal override string Describe() => base.Describe() + " [" + Entry + "]";
    }
}
