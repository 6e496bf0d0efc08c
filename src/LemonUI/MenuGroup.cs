/*
 * Treats a main NativeMenu and its submenus as one group, finding the shown menu by checking
 * MainMenu first, then SubMenus in list order.
 */
using System.Collections.Generic;
using GTA.UI;
using LemonUI.Menus;

namespace Selvedex.LemonUI
{
    public sealed class MenuGroup
    {
        public NativeMenu MainMenu;
        public List<NativeMenu> SubMenus;

        public NativeMenu VisibleMenu
        {
            get
            {
                if (MainMenu.Visible) { return MainMenu; }
                foreach (var sub in SubMenus)
                { if (sub.Visible) { return sub; } }
                // Null means no menu in the group is shown.
                return null;
            }
        }

        public bool Visible
        {
            get
            {
                if (MainMenu.Visible) {return true; }
                foreach (var sub in SubMenus)
                { if (sub.Visible) { return true; } }
                return false;
            }

            // True opens MainMenu only when no group menu is shown; false hides all submenus, then
            // the main menu.
            set
            {
                if (value && !Visible)
                {
                    MainMenu.Visible = true;
                }
                else if (!value)
                {
                    foreach (var sub in SubMenus)
                    { sub.Visible = false; }
                    MainMenu.Visible = false;
                }
            }
        }

        public void Exit()
        {
            var menu = VisibleMenu;
            if (menu == null) { return; }
            menu.Exit();
        }

        public void Popup(bool open)
        {
            var menu = VisibleMenu;
            // Opening with nothing shown clears help text and opens the main menu fresh; closing
            // exits the shown menu; other cases do nothing.
            if (open && menu == null)
            { Screen.ClearHelpText();
                MainMenu.OpenFresh();}
            else if (!open && menu != null)
            { menu.Exit(); }
        }
    }
}
