/*
 * Temporarily replaces a menu item's description with a notification text, plays a matching sound,
 * and later restores the saved description. Show hooks the menu's Closed and SelectedIndexChanged
 * events and registers a timed cleanup activity; either event, the timeout, or the next Show or
 * Update routes to Hide, which unhooks everything and restores the old text. Only one notification
 * is tracked at a time, held in the target fields.
 */
using GTA;

using LemonUI.Menus;

using Selvedex.Core;
using Selvedex.ModLib;


namespace Selvedex.LemonUI
{
    /// <summary>
    /// A utility class to display text notification when entering menu items.
    /// </summary>
    [System.CLSCompliant(true)]
    public sealed class MenuNotification
    {
        private readonly IScriptActivitySite Activities;
        private float  activationTime;
        /// <summary>
        /// Limit compared against the summed frameTime values in CleanupActivity; once it is
        /// exceeded, the notification hides itself.
        /// </summary>
        private const  float             activationTimeout = 5000f;
        private        bool              isActive = false;
        private        ILogWriter        Logger => LogSource?.Logger;
        private        NativeMenu        targetMenu;
        private        NativeItem        targetItem;
        private        System.EventHandler              targetClosedHandler;
        private        SelectedEventHandler             targetSelectionHandler;
        private        string            shownText;
        private        string            targetText;

        private readonly IModLogHost    LogSource;


        public MenuNotification(IMainScriptProto script) {
            LogSource  = script;
            Activities = script.Activities;
        }


        /// <summary>
        /// Default and Info play the info sound and Error plays the error sound; any other type is
        /// silent.
        /// </summary>
        private void Beep(MenuNotificationType type)
        {
            switch (type)
                  {
                      case MenuNotificationType.Default:
                      case MenuNotificationType.Info:
                          Audio.PlaySoundFrontendAndForget("INFO",  "HUD_FRONTEND_DEFAULT_SOUNDSET");
                      break;
                      case MenuNotificationType.Error:
                          Audio.PlaySoundFrontendAndForget("ERROR", "HUD_FRONTEND_DEFAULT_SOUNDSET");
                      break;
                      default:
                      break;
                  }
        }


        public void Show(NativeMenu menu, string message, MenuNotificationType type = MenuNotificationType.Default)
        {
            Show(menu, menu.SelectedItem, message, type);
        }

        public void Show(NativeMenu menu, NativeItem item, string text, MenuNotificationType type)
        {
            // Ending the previous notification first restores its item's description and detaches
            // its handlers, so they are not left on the old menu.
            if (isActive) {
                Hide();
            }

            Beep(type);

            targetMenu          = menu;
            targetItem          = item;
            targetClosedHandler = (s, e) => Hide();
            targetMenu.Closed  += targetClosedHandler;
            targetSelectionHandler      = (s, e) => Hide();
            targetMenu.SelectedIndexChanged += targetSelectionHandler;

            // The original description is saved so Hide can put it back, and shownText lets Hide
            // detect whether the text was replaced in the meantime.
            targetText         = targetItem.Description;
            targetItem.Description = text;
            shownText          = text;

            menu.Recalculate();

            isActive = true;

            Activities.Add( "MenuNotification", CleanupActivity );

            Logger?.Log("Menu Notification: on(" + item.Title +") "+ text.ToLiteral());
        }

        public void Update(NativeMenu menu, string text, MenuNotificationType type)
        {
            Update(menu, menu.SelectedItem, text, type );
        }

        /// <summary>
        /// Unlike Show, this sets the description permanently: nothing is saved, hooked or timed,
        /// though any active notification is still ended first.
        /// </summary>
        public void Update(NativeMenu menu, NativeItem item, string text, MenuNotificationType type)
        {
            if (isActive) {
                Hide();
            }

            Beep(type);

            item.Description = text;
            menu.Recalculate();

            Logger?.Log("Menu Notification: update on(" + item.Title + ") " + text.ToLiteral());
        }


        public void Hide()
        {
            if (isActive) {
                // Restores only while the item still shows this notification, so a description set
                // elsewhere in the meantime is kept.
                if (targetItem.Description == shownText) {
                    targetItem.Description = targetText;
                }
                Activities.Remove(CleanupActivity);
                targetMenu.Closed                -= targetClosedHandler;
                targetMenu.SelectedIndexChanged          -= targetSelectionHandler;
                targetMenu.Recalculate();
                activationTime = 0f;
            }
            // Cleared even when inactive, so no menu or item stays referenced after Hide.
            targetMenu = null;
            targetItem = null;
            isActive=false;
        }


        /// <summary>
        /// Sums each frame's time while active; with 16.7 per frame, the total passes 5000 after
        /// 300 frames (5010), so it hides and returns Done so the site drops it. If the
        /// notification is already inactive, it returns Done at once.
        /// </summary>
        private ScriptActivityStatus CleanupActivity(float frameTime, IScriptActivitySite site)
        {
            if (isActive) {
                activationTime += frameTime;
                if (activationTime > activationTimeout) {
                    Hide();
                    return ScriptActivityStatus.Done;
                } else {
                    return ScriptActivityStatus.Continue;
                }
            } else {
                return ScriptActivityStatus.Done;
            }
        }
    }//type MenuNotification

}
