// Stand-in for Clans.Fab: a floating action menu that opens to show its buttons and closes to hide them.
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace Clans.Fab
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context)
        {
        }

        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string LabelText { get; set; }

        internal override void ApplyAttributes(IReadOnlyDictionary<string, string> attributes)
        {
            base.ApplyAttributes(attributes);
            foreach (var attribute in attributes)
            {
                if (attribute.Key.EndsWith(":fab_label"))
                {
                    LabelText = StandIn.Droid.AppResources.Resolve(attribute.Value);
                }
            }
        }

        public override string DescribeState() => LabelText != null ? "\"" + LabelText + "\"" : base.DescribeState();
    }

    public class FloatingActionMenu : ViewGroup
    {
        View.IOnClickListener _menuButtonClickListener;

        public FloatingActionMenu(Context context) : base(context)
        {
            MenuIconView = new ImageView(context);
        }

        public FloatingActionMenu(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            MenuIconView = new ImageView(context);
        }

        public ImageView MenuIconView { get; }

        public bool IconAnimated { get; set; } = true;

        public bool IsOpened { get; private set; }

        public void Open(bool animate)
        {
            // The animate flag is ignored: the buttons show or hide at once, while Clans.Fab
            // animates them when it is true.
            Show(true);
        }

        public void Close(bool animate)
        {
            // As in Open, the animate flag has no effect here; the library animates the buttons
            // out when it is true.
            Show(false);
        }

        public void SetOnMenuButtonClickListener(View.IOnClickListener clickListener)
        {
            _menuButtonClickListener = clickListener;
        }

        // A tap on the menu button: the app's listener decides, else the menu toggles.
        public override bool PerformClick()
        {
            if (_menuButtonClickListener != null)
            {
                _menuButtonClickListener.OnClick(this);
            }
            else
            {
                Show(!IsOpened);
            }
            return true;
        }

        // The menu's buttons show only while it is open.
        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            child.Visibility = IsOpened ? ViewStates.Visible : ViewStates.Invisible;
        }

        void Show(bool open)
        {
            IsOpened = open;
            for (var i = 0; i < ChildCount; i++)
            {
                GetChildAt(i).Visibility = open ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public override string DescribeState() => IsOpened ? "opened" : "closed";
    }
}
