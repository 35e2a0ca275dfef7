// Stand-in for the Android platform (Mono.Android): menus and their items. PerformIdentifierAction
// is what a user's tap on an item does: the item's click listener runs (not for a disabled item).
using System.Collections.Generic;
using System.Linq;

namespace Android.Views
{
    public interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        bool PerformIdentifierAction(int id, MenuPerformFlags flags);
    }

    public interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        View ActionView { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetActionView(View view);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener);
    }

    public interface IMenuItemOnMenuItemClickListener : Android.Runtime.IJavaObject
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public enum MenuPerformFlags
    {
        None = 0,
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        readonly List<MenuItem> _items = new();

        public IMenuItem Add(string title) => Add(0, 0, 0, title);

        /// <summary>
        /// groupId is dropped here, while Android keeps it on the item it creates.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem(itemId, order, title);
            var index = _items.FindLastIndex(i => i.Order <= order) + 1;
            _items.Insert(index, item);
            return item;
        }

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        public bool PerformIdentifierAction(int id, MenuPerformFlags flags)
        {
            var item = _items.FirstOrDefault(i => i.ItemId == id);
            return item != null && item.IsEnabled && item.Invoke();
        }
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        IMenuItemOnMenuItemClickListener _listener;

        public MenuItem(int itemId, int order, string title)
        {
            ItemId = itemId;
            Order = order;
            TitleFormatted = new Java.Lang.String(title);
        }

        public int ItemId { get; }
        public int Order { get; }
        public Java.Lang.ICharSequence TitleFormatted { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public View ActionView { get; private set; }

        public IMenuItem SetTitle(string title)
        {
            TitleFormatted = new Java.Lang.String(title);
            return this;
        }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetEnabled(bool enabled)
        {
            IsEnabled = enabled;
            return this;
        }

        public IMenuItem SetActionView(View view)
        {
            ActionView = view;
            return this;
        }

        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener menuItemClickListener)
        {
            _listener = menuItemClickListener;
            return this;
        }

        /// <summary>
        /// Only the listener's answer counts here. When the listener does not consume the click,
        /// Android falls back to the menu's callback and then to the item's intent.
        /// </summary>
        public bool Invoke() => _listener != null && _listener.OnMenuItemClick(this);
    }
}
