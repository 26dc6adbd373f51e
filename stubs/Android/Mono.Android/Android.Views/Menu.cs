// Stand-in for android.view's menus and the other small view types: menus and their items (inflated from menu XML
// by MenuInflater), context menus, action modes, keys, and ContextThemeWrapper (the base of Activity).
using System;
using Android.Content;
using Android.Runtime;
using StandIn.Droid;

namespace Android.Views
{
    public interface IMenu : IJavaObject
    {
        IMenuItem FindItem(int id);

        int Size();

        IMenuItem GetItem(int index);
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }

        IContextMenuContextMenuInfo MenuInfo { get; }

        bool IsVisible { get; }

        IMenuItem SetVisible(bool visible);
    }

    public interface IContextMenu : IMenu
    {
    }

    public interface IContextMenuContextMenuInfo : IJavaObject
    {
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Accepts only this stub's Menu and throws InvalidCastException for any other IMenu,
        /// unlike Android, which inflates into any menu.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            ((Menu)menu).Inflate(_context, AppResources.Xml(menuRes));
        }
    }

    public class ActionMode : Java.Lang.Object
    {
        readonly App.Activity _activity;
        readonly ICallback _callback;

        internal ActionMode(App.Activity activity, ICallback callback)
        {
            _activity = activity;
            _callback = callback;
            Menu = new Menu(activity);
        }

        internal Menu Menu { get; }

        public MenuInflater MenuInflater => new MenuInflater(_activity);

        internal bool Select(IMenuItem item) => _callback.OnActionItemClicked(this, item);

        public void Finish()
        {
            if (_activity.ActionMode == this)
            {
                _activity.ActionMode = null;
                _callback.OnDestroyActionMode(this);
            }
        }

        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);

            bool OnCreateActionMode(ActionMode mode, IMenu menu);

            void OnDestroyActionMode(ActionMode mode);

            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public enum Keycode
    {
        Back = 4
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }
    }

    /// <summary>
    /// Holds only Up; Android's Down (0) and its other actions are absent.
    /// </summary>
    public enum KeyEventActions
    {
        Up = 1
    }

    [Flags]
    public enum SoftInput
    {
        AdjustNothing = 0x30
    }
}
