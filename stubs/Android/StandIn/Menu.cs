// Stand-in for Android's menu implementation (MenuBuilder): the items of an options menu, context menu or action mode,
// inflated from the menu XML of the app's resources.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;

namespace StandIn.Droid
{
    public class Menu : Java.Lang.Object, IContextMenu
    {
        readonly Context _context;
        readonly List<MenuItem> _items = new List<MenuItem>();

        public Menu(Context context)
        {
            _context = context;
        }

        public IReadOnlyList<MenuItem> Items => _items;

        // The up button of the action bar, selected as an options item.
        public static MenuItem Home { get; } = new MenuItem(Android.Resource.Id.Home, "home");

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public int Size() => _items.Count;

        public IMenuItem GetItem(int index) => _items[index];

        internal void Inflate(Context context, XElement xml)
        {
            // Items of nested submenus join this menu's flat list; Android's MenuInflater puts
            // them in a SubMenu of their parent item.
            foreach (var element in xml.Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var attributes = Inflation.Attributes(element);
                attributes.TryGetValue("android:id", out var id);
                attributes.TryGetValue("android:title", out var title);
                var item = new MenuItem(id == null ? 0 : AppResources.ResolveId(id), AppResources.Resolve(title));
                if (attributes.TryGetValue("android:visible", out var visible))
                {
                    item.SetVisible(visible == "true");
                }
                var provider = attributes.Where(a => a.Key.EndsWith(":actionProviderClass")).Select(a => a.Value).FirstOrDefault();
                if (provider != null)
                {
                    // An action provider class that cannot be found or built throws here;
                    // Android's MenuInflater logs a warning and leaves the item without a
                    // provider.
                    item.ActionProvider = (Java.Lang.Object)System.Activator.CreateInstance(ViewTypes.Find(provider), context);
                }
                _items.Add(item);
            }
        }

        internal void Add(MenuItem item)
        {
            _items.Add(item);
        }
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int itemId, string title)
        {
            ItemId = itemId;
            Title = title;
        }

        public int ItemId { get; }

        public string Title { get; }

        public IContextMenuContextMenuInfo MenuInfo { get; internal set; }

        public bool IsVisible { get; private set; } = true;

        public Java.Lang.Object ActionProvider { get; internal set; }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        // The name the device uses for the item: its Resource.Id name, else its title.
        public string Name => AppResources.Name(ItemId) ?? Title;
    }
}
