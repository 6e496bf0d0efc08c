using LemonUI;
using LemonUI.Menus;
using LemonUI.Scaleform;


namespace Selvedex.LemonUI
{
    /// <summary>
    /// Various extensions mostly for menus.
    /// </summary>
    [System.CLSCompliant(true)]
    public static class LemonUIExtensions
    {
        /// <summary>
        /// Callback given the menu and its list item; used by OnListItemChange.
        /// </summary>
        public delegate void ListItemAction<T> (NativeMenu menu, NativeListItem<T> listItem);

        /// <summary>
        /// Hides all menus in a pool.
        /// </summary>
        public static void HideAllMenus(this ObjectPool pool)
        {
            // Only NativeMenu objects are hidden; other pool objects are left as they are.
            foreach (var x in pool) {
                if (x is NativeMenu) {
                    ((NativeMenu)x).Visible = false;
                }
            }
        }

        public static void OpenFresh(this NativeMenu menu)
        {
            // The selection returns to the first item before the menu is shown.
            menu.SelectedIndex = 0;
            menu.Visible = true;
        }

        public static void Exit(this NativeMenu menu)
        {
            NativeMenu m = menu;
            // Walks up the Parent chain, so a submenu closes together with every menu above it.
            while (m != null) {
                m.Visible = false;
                m = m.Parent;
            }
        }

        public static void Popup(this NativeMenu menu, bool open)
        {
            // Acts only on a real state change. Clears the game's help text before opening.
            if (open && !menu.Visible) {
                GTA.UI.Screen.ClearHelpText();
                OpenFresh(menu);
            } else if (!open && menu.Visible) {
                Exit(menu);
            }
        }

        /// <summary>
        /// Summary: Add 2 events to the menu and a listItem:
        /// 1. Event menu opening calls both events: Open and Change.
        /// 2. Event menu closed set the listItem to position 0; intention:
        /// when entering the menu, the menu is always fresh, because the menu item is always a one-time command.
        /// 3. Event handling: Call Change.
        /// </summary>
        public static void OnListItemChange<T>(this NativeMenu menu, NativeListItem<T> listItem, ListItemAction<T> onOpen, ListItemAction<T> onChange)
        {
            // onOpen runs before onChange, so onChange sees what onOpen prepared. Each call adds
            // new handlers, so calling it twice for one menu runs every callback twice.
            menu.Opening += (s, e) => {
                onOpen.Invoke(menu, listItem);
                onChange.Invoke(menu, listItem);
           };
            menu.Closing += (s, e) => {
                // Skipped for an empty list, where index 0 does not exist.
                if (listItem.Items.Count > 0) {
                    listItem.SelectedIndex = 0;
                }
           };
            listItem.ItemChanged += (s, e) => {
                onChange.Invoke(menu, listItem);
           };
        }

        /// <summary>
        /// Runs a for loop to find if any menu is active within an LemonUI pool.
        /// </summary>
        public static bool IsAnyMenuOpen(this ObjectPool pool)
        {
            // True when at least one NativeMenu in the pool is visible.
            foreach (var x in pool) {
                if (x is NativeMenu && x.Visible) {
                    return true;
                }
            }
            return false;
        }
    }
}
