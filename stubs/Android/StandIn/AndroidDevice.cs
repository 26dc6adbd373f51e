// Stand-in for the phone's screen and buttons as a user meets them: the device program (stubs/AndroidHost) starts the
// app, prints the screen and acts on the views, menus and dialogs by their Resource.Id names (or text, or type).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace StandIn.Droid
{
    public static class AndroidDevice
    {
        static Menu _contextMenu;

        // Starts the app as the launcher does: its [Activity(MainLauncher = true)], from the given or the loaded app assembly.
        public static void Start(Assembly app = null)
        {
            if (app != null)
            {
                AppResources.App = app;
            }
            var launcher = AppResources.Types(AppResources.App ?? throw new InvalidOperationException("no app assembly with a MainLauncher activity"))
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var intent = new Intent(Intent.ActionMain) { Component = new ComponentName(Application.Context, launcher) };
            Activities.Start(intent, null, -1);
        }

        public static Activity CurrentActivity => Activities.Top;

        // The last dialog shown over the current activity.
        public static Dialog OpenDialog => Android.App.Dialog.Showing.LastOrDefault(d => d.Context == CurrentActivity || !(d.Context is Activity));

        // The current screen: activity, views with ids, list items, menus, the open dialog, then the device log.
        public static string Screen()
        {
            var text = new StringBuilder();
            var activity = CurrentActivity;
            if (activity == null)
            {
                text.AppendLine("no activity");
            }
            else
            {
                text.AppendLine("activity " + activity.GetType().Name + " \"" + activity.Title + "\"" + (Activities.InBackground ? " (in background)" : ""));
                foreach (var view in activity.Content.Children)
                {
                    Describe(view, false, text);
                }
                var menu = activity.PrepareOptionsMenu();
                var items = menu.Items.Where(i => i.IsVisible).Select(i => i.Name + " \"" + i.Title + "\"").ToList();
                if (activity.AppCompatBar?.HomeAsUp == true)
                {
                    items.Insert(0, "home");
                }
                if (items.Count > 0)
                {
                    text.AppendLine("menu " + string.Join(", ", items));
                }
                AppendMenu(text, "action mode", activity.ActionMode?.Menu);
                AppendMenu(text, "context menu", _contextMenu);
            }
            var dialog = OpenDialog;
            if (dialog != null)
            {
                text.AppendLine("dialog " + dialog.GetType().Name);
                foreach (var line in dialog.Describe())
                {
                    text.AppendLine("  " + line);
                }
                Describe(dialog.ContentView, true, text);
            }
            foreach (var line in Device.TakeLog())
            {
                text.AppendLine("log " + line);
            }
            return text.ToString();
        }

        static void AppendMenu(StringBuilder text, string kind, Menu menu)
        {
            if (menu != null)
            {
                text.AppendLine(kind + " " + string.Join(", ", menu.Items.Where(i => i.IsVisible).Select(i => i.Name + " \"" + i.Title + "\"")));
            }
        }

        static void Describe(View root, bool inDialog, StringBuilder text)
        {
            var indent = inDialog ? "  " : "";
            foreach (var view in Shown(root))
            {
                var name = view.Id == 0 ? null : AppResources.Name(view.Id);
                // a chart the code adds without an id still shows its series
                if (name == null && !(inDialog && view is TextView) && !(view is Com.Syncfusion.Charts.SfChart))
                {
                    continue;
                }
                var line = indent + (name ?? "-") + " " + view.GetType().Name + " " + view.DescribeState();
                line += view.Visibility == ViewStates.Gone ? " gone" : view.Visibility == ViewStates.Invisible ? " invisible" : "";
                line += view.Enabled ? "" : " disabled";
                text.AppendLine(line.TrimEnd());
                if (IsList(view) && view.Visibility == ViewStates.Visible)
                {
                    var list = (ViewGroup)view;
                    for (var i = 0; i < list.ChildCount; i++)
                    {
                        text.AppendLine(indent + "  [" + i + "] " + ItemText(list.GetChildAt(i)));
                    }
                }
            }
        }

        static bool IsList(View view) => view is RecyclerView || (view is ListView && !(view is PreferenceListView));

        // The views a user sees: a view that is not visible hides its children; a pager shows its current page only.
        static IEnumerable<View> Shown(View view)
        {
            yield return view;
            if (view.Visibility != ViewStates.Visible || IsList(view))
            {
                yield break;
            }
            var children = view is ViewPager pager ? new[] { pager.CurrentPageView }.Where(v => v != null) : (view as ViewGroup)?.Children ?? Enumerable.Empty<View>();
            foreach (var child in children.ToArray())
            {
                foreach (var shown in Shown(child))
                {
                    yield return shown;
                }
            }
        }

        static string ItemText(View item)
        {
            var texts = Shown(item).Where(v => v.Visibility == ViewStates.Visible && (v is TextView || v is ImageView && v.Id != 0))
                .Select(v => v.DescribeState()).Where(s => s.Length > 0 && s != "\"\"").ToList();
            return texts.Count > 0 ? string.Join(" | ", texts) : item.DescribeState();
        }

        static IEnumerable<View> Roots()
        {
            if (OpenDialog != null)
            {
                yield return OpenDialog.ContentView;
            }
            if (CurrentActivity != null)
            {
                yield return CurrentActivity.Decor;
            }
        }

        static View Find(string name) => Find(name, null) ?? throw new InvalidOperationException("no view '" + name + "' on the screen");

        // A shown view (under the root, else on the screen) by its Resource.Id name, else by its text, else by its type
        // name; "home_feed 3 NEXT" is a view inside the shown item 3 of a list.
        static View Find(string name, View root)
        {
            var shown = (root == null ? Roots().SelectMany(Shown) : Shown(root)).Where(v => v.Visibility == ViewStates.Visible).ToList();
            var parts = name.Split(' ', 3);
            return shown.FirstOrDefault(v => v.Id != 0 && AppResources.Name(v.Id) == name)
                ?? shown.FirstOrDefault(v => v.Id != 0 && string.Equals(AppResources.Name(v.Id), name, StringComparison.OrdinalIgnoreCase))
                ?? shown.FirstOrDefault(v => v is TextView t && string.Equals(t.Text, name, StringComparison.OrdinalIgnoreCase))
                ?? shown.FirstOrDefault(v => v.GetType().Name == name)
                ?? (parts.Length == 3 && int.TryParse(parts[1], out var item) && Find(parts[0], root) is ViewGroup list && IsList(list) && item < list.ChildCount
                    ? Find(parts[2], list.GetChildAt(item)) : null);
        }

        // A preference on the shown preference list (the open nested screen first) by its key or title.
        static Preference FindPreference(string name)
        {
            return Roots().SelectMany(Shown).OfType<PreferenceListView>()
                .Select(l => l.Group.FindPreference(name) ?? FindByTitle(l.Group, name)).FirstOrDefault(p => p != null);
        }

        static Preference FindByTitle(PreferenceGroup group, string title)
        {
            for (var i = 0; i < group.PreferenceCount; i++)
            {
                var preference = group.GetPreference(i);
                if (string.Equals(preference.Title, title, StringComparison.OrdinalIgnoreCase))
                {
                    return preference;
                }
                if (preference is PreferenceCategory category && FindByTitle(category, title) is Preference found)
                {
                    return found;
                }
            }
            return null;
        }

        static View Target(string name, int? item)
        {
            var view = Find(name);
            if (item == null)
            {
                if (!view.Enabled)
                {
                    throw new InvalidOperationException("view '" + name + "' is disabled");
                }
                return view;
            }
            return (view as ViewGroup)?.GetChildAt(item.Value) ?? throw new InvalidOperationException("no item " + item + " in '" + name + "'");
        }

        public static void Tap(string name, int? item = null)
        {
            var preference = item == null ? FindPreference(name) : null;
            if (preference != null)
            {
                preference.PerformClick(CurrentActivity as PreferenceActivity);
                return;
            }
            // as on Android, a tap the view does not take goes to the nearest parent that takes clicks
            for (var view = Target(name, item); view != null && !view.PerformClick(); view = view.Parent as View)
            {
            }
        }

        // A long tap: the view's LongClick, else the context menu the activity registered for the view (or its list).
        public static void LongTap(string name, int? item = null)
        {
            var view = Find(name);
            var target = Target(name, item);
            if (target.PerformLongClick() || !view.HasContextMenu)
            {
                return;
            }
            var menu = new Menu(CurrentActivity);
            // The item's index serves as both position and row id here; Android gives
            // AdapterContextMenuInfo the adapter's row id for the item, which need not equal its
            // position.
            var info = item == null ? null : new AdapterView.AdapterContextMenuInfo(target, item.Value, item.Value);
            CurrentActivity.OnCreateContextMenu(menu, view, info);
            foreach (var menuItem in menu.Items)
            {
                menuItem.MenuInfo = info;
            }
            _contextMenu = menu.Items.Count > 0 ? menu : null;
        }

        // Activity.OpenContextMenu: the activity's context menu for the view, without menu info.
        internal static void OpenContextMenu(Activity activity, View view)
        {
            var menu = new Menu(activity);
            activity.OnCreateContextMenu(menu, view, null);
            _contextMenu = menu.Items.Count > 0 ? menu : null;
        }

        public static void Type(string name, string text)
        {
            var view = Target(name, null);
            switch (view)
            {
                case TextView textView:
                    // Any TextView takes the text here, replacing all it held, whereas on a phone
                    // only an editable field takes typing, inserted at the cursor.
                    textView.Text = text;
                    break;
                case DatePicker datePicker:
                    var date = DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    // as on Android, no date after the picker's MaxDate (milliseconds since 1970, 0 for none)
                    if (datePicker.MaxDate != 0 && new DateTimeOffset(date).ToUnixTimeMilliseconds() > datePicker.MaxDate)
                    {
                        throw new InvalidOperationException(text + " is after the latest date '" + name + "' offers");
                    }
                    // Only MaxDate is checked, so a date before the picker's MinDate is set as
                    // given, where Android's picker keeps its date within MinDate.
                    datePicker.DateTime = date;
                    break;
                case TimePicker timePicker:
                    var time = TimeSpan.ParseExact(text, @"h\:mm", CultureInfo.InvariantCulture);
                    timePicker.Hour = time.Hours;
                    timePicker.Minute = time.Minutes;
                    break;
                case NumberPicker numberPicker:
                    numberPicker.Value = int.Parse(text, CultureInfo.InvariantCulture);
                    break;
                default:
                    throw new InvalidOperationException("cannot type into '" + name + "'");
            }
        }

        public static void Check(string name, bool on)
        {
            var preference = FindPreference(name) as TwoStatePreference;
            if (preference != null)
            {
                if (preference.Checked != on)
                {
                    preference.PerformClick(CurrentActivity as PreferenceActivity);
                }
                return;
            }
            var button = Target(name, null) as CompoundButton ?? throw new InvalidOperationException("'" + name + "' cannot be checked");
            if (button.Checked != on)
            {
                button.PerformClick();
            }
        }

        public static void Slide(string name, int value)
        {
            switch (Target(name, null))
            {
                case SeekBar seekBar:
                    seekBar.Slide(value);
                    break;
                case NumberPicker numberPicker:
                    numberPicker.Value = value;
                    break;
                default:
                    throw new InvalidOperationException("'" + name + "' cannot slide");
            }
        }

        public static void Page(string name, int page)
        {
            switch (Target(name, null))
            {
                case ViewPager pager:
                    pager.CurrentItem = page;
                    break;
                case TabLayout tabs:
                    tabs.GetTabAt(page)?.Select();
                    break;
                default:
                    throw new InvalidOperationException("'" + name + "' has no pages");
            }
        }

        // Selects an item of the open context menu, else of the action mode, else of the options menu ("home" = up).
        public static void Menu(string name)
        {
            var activity = CurrentActivity ?? throw new InvalidOperationException("no activity");
            if (_contextMenu != null)
            {
                var item = FindItem(_contextMenu, name);
                _contextMenu = null;
                activity.OnContextItemSelected(item);
                return;
            }
            if (activity.ActionMode != null)
            {
                var mode = activity.ActionMode;
                mode.Select(FindItem(mode.Menu, name));
                return;
            }
            if (string.Equals(name, "home", StringComparison.OrdinalIgnoreCase) && activity.AppCompatBar?.HomeAsUp == true)
            {
                var navigation = activity.AppCompatBar.Toolbar?.NavigationButton;
                if (navigation != null)
                {
                    navigation.PerformClick();
                }
                else
                {
                    activity.OnOptionsItemSelected(StandIn.Droid.Menu.Home);
                }
                return;
            }
            var option = FindItem(activity.PrepareOptionsMenu(), name);
            activity.OnOptionsItemSelected(option);
            (option.ActionProvider as Android.Support.V4.View.ActionProvider)?.OnPerformDefaultAction();
        }

        static MenuItem FindItem(Menu menu, string name)
        {
            return menu.Items.FirstOrDefault(i => i.IsVisible && (string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(i.Title, name, StringComparison.OrdinalIgnoreCase)))
                ?? throw new InvalidOperationException("no menu item '" + name + "'");
        }

        // Taps a button of the open dialog by its text, else an item by its text or index.
        public static void Dialog(string buttonOrItem)
        {
            var dialog = OpenDialog as AlertDialog ?? throw new InvalidOperationException("no dialog with buttons or items");
            if (dialog.ClickButton(buttonOrItem))
            {
                return;
            }
            var index = dialog.Items.ToList().FindIndex(i => string.Equals(i, buttonOrItem, StringComparison.OrdinalIgnoreCase));
            if (index < 0 && !int.TryParse(buttonOrItem, out index) || index < 0 || index >= dialog.Items.Count)
            {
                throw new InvalidOperationException("no button or item '" + buttonOrItem + "' in the dialog");
            }
            dialog.ClickItem(index);
        }

        public static void Back()
        {
            var activity = CurrentActivity;
            if (_contextMenu != null)
            {
                _contextMenu = null;
            }
            else if (OpenDialog != null)
            {
                OpenDialog.Back();
            }
            else if (activity?.ActionMode != null)
            {
                activity.ActionMode.Finish();
            }
            else
            {
                activity?.OnBackPressed();
            }
        }

        public static void Home() => Activities.Home();

        public static void Resume() => Activities.Resume();

        // Opens a file with the app, as a file manager does: a VIEW intent with the file's uri and mime type.
        public static void Open(string path)
        {
            var file = new Java.IO.File(path);
            var intent = new Intent(Intent.ActionView).SetDataAndType(Android.Net.Uri.FromFile(file), MimeTypes.ForPath(file.AbsolutePath));
            Activities.Start(intent, null, -1);
        }
    }
}
