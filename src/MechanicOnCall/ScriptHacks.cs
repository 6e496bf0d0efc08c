/*
 * Holds the mod's debug and override switches as public fields and builds the LemonUI hacks menu
 * that edits them and changes live game and mod state directly, such as the visit, regard, debt,
 * credit limit, wait timers, logging and frame timer. SetupMenu creates the menu, registers it in
 * the script's object pool and wires each item, so HideMenus and IsAnyMenuOpen only work after it
 * has run. Every time the menu opens, several Opening handlers copy current values back into the
 * list items and turn live stats on, and closing turns them off. LoadSettings and SaveSettings
 * persist the switches under one settings section with matching key names. Safe mode paints the
 * banner red, greys out most diagnostic items and forces the diagnostic switches on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

using GTA;
using GTA.Math;
using GTA.Native;

using LemonUI;
using LemonUI.Menus;

using Selvedex.ModLib;

using Selvedex.Core;
using Selvedex.Bebop;

namespace Selvedex.MechanicOnCall
{
    // Various controls to test, debug, override, and foorce evets in the mod.

    public sealed class ScriptHacks
    {
        // Menu settings.

        public bool SkipNextVisitWait;

        /// <summary>
        /// Each bool below is toggled by one checkbox in SetupMenu and is read and written by
        /// LoadSettings and SaveSettings under the same key name, except SkipBusinessHours, which
        /// uses its own literal key.
        /// </summary>
        public bool SkipDamageCheck;

        public bool SkipVehicleType;

        public bool SkipTotalledCheck;

        public bool SkipBilling;

        public bool WarpToArrive;

        public bool WarpToDepart;

        public bool RideInvincible;

        public bool RideJackable;

        public bool SkipRegardChange;

        public bool SkipNearRoadCheck;

        public bool SkipMissionCheck;

        public bool SkipWantedCheck;

        public bool SkipStolenCheck;

        public bool RegardChangeNotifications;

        public bool SaveSettingsWithMemory;

        public bool SkipBusinessHours;

        public bool SkipWeatherCheck;

        public bool ShowWarningTimers;

        public bool ShowHealthOnBill;

        public bool ShowLiveDiagInfo;

        public bool SkipPayPatience;

        public bool SkipRecoveryCheck;

        public bool SkipTextMessages;

        /// <summary>
        /// Unlike the bools, this is set from a list item only when the item is activated, and the
        /// Opening handler copies it back into that item each time the menu opens.
        /// </summary>
        public DeliveryModes DeliveryMode;

        public bool SkipMakeWanted;

        /// <summary>
        /// Source of every shared object exposed by the pass-through properties below.
        /// </summary>
        private readonly IMainScript Main;

        private readonly IModInternals Internal;

        internal ScriptHacks (IMainScript main)
        {
            Main = main;

            // Cast rather than a second parameter, so this is null when main does not implement
            // IModInternals. The live diagnostics, frame timer, logging and save-settings items
            // all go through it.
            Internal = main as IModInternals;
        }

        /// <summary>
        /// These properties read through Main on every access and cache nothing, so if Main swaps
        /// one of these objects the menu handlers see the new one.
        /// </summary>
        internal ILogWriter Logger { get => Main.Logger; }
        internal Selvedex.Bebop.WorkSite Bebop { get => Main.Bebop; }
        internal PlayerData PlayerData { get => Main.PlayerData; }
        internal Configuration Config { get => Main.Config; }
        internal MechanicVisit MechanicVisit { get => Main.MechanicVisit; }

        /// <summary>
        /// The main script itself serves as the text UI for messages and notifications.
        /// </summary>
        internal IModTextUI UI { get => Main; }
        internal MechanicSpec MechanicSpec => Main.MechanicSpec;
        internal MechanicData MechanicData => Main.MechanicData;
        internal InsuranceCompany Insurance { get => Main.Insurance; }

        /// <summary>
        /// HacksMenu stays null until SetupMenu runs, so this must only be called afterwards.
        /// </summary>
        internal void HideMenus() => HacksMenu.Visible = false;

        /// <summary>
        /// Does nothing if SetupMenu never ran. Otherwise it removes the menu from the pool it was
        /// added to.
        /// </summary>
        internal void TeardownMenus (global::LemonUI.ObjectPool luiObjectPool)
        {
            if (HacksMenu != null) luiObjectPool.Remove(HacksMenu);
        }

        /// <summary>
        /// Only one menu is owned here, so its visibility is the whole answer. Like HideMenus, it
        /// needs SetupMenu to have run first.
        /// </summary>
        public bool IsAnyMenuOpen => HacksMenu.Visible;

        /// <summary>
        /// Assigned by SetupMenu. Calling SetupMenu again replaces it with a new menu without
        /// removing the old one from the pool.
        /// </summary>
        internal NativeMenu HacksMenu = null;

        /// <summary>
        /// Builds the whole menu in one pass. Items appear in the order they are added. List items
        /// apply their choice only when activated, not when the player scrolls through them, and
        /// the built menu is returned to the caller.
        /// </summary>
        internal NativeMenu SetupMenu (IMainScript Script)
        {
            // Alias for this instance, used by the checkbox handlers to write the flag fields.
            ScriptHacks Hacks = this;

            global::LemonUI.ObjectPool luiObjectPool = Script.LuiObjectPool;

            // Top-level menu for controling the mod.

            HacksMenu = new NativeMenu(Script.MenuTitleText, "Hacks", "Adjust hacks.");

            // In safe mode, a red banner replaces the default one so the state is visible whenever
            // the menu is open.
            if (Config.SafeMode)
            {
                HacksMenu.Banner = new global::LemonUI.Elements.ScaledRectangle(new PointF(0f, 0f), new SizeF(100f, 100f))
                { Color = Color.Red };
            }

            // First of several Opening subscribers. Multicast delegates run in subscription order,
            // so this one starts live stats before the later handlers resync the list items.
            HacksMenu.Opening += delegate
            {
                Logger?.Log($"Hacks Menu: open.");
                Script.ActivateLiveStats(true);

                // Together with ResetCursorWhenOpened below, this makes the cursor land on the
                // first item on every open.
                HacksMenu.SelectedIndex = 0;

                Logger?.Log($"Hacks Menu: ready.");

            };

            // Pairs with the ActivateLiveStats(true) call in the Opening handler, so live stats
            // run only while this menu is open.
            HacksMenu.Closing += delegate
            {
                Script.ActivateLiveStats(false);

                Logger?.Log($"Hacks Menu: close.");

            };

            // Logs every activation by item title, whichever item it is, before or after that
            // item's own handler.
            HacksMenu.ItemActivated += (s, e) =>
            {
                Logger?.Log($"Hacks Menu: activation({e.Item.Title})");
            };

            // The menu has to be in the pool for LemonUI to process and draw it.
            luiObjectPool.Add(HacksMenu);

            HacksMenu.ResetCursorWhenOpened = true;

            // Menu Items:

            var abortVisitItem = new NativeItem("Abort Visit", "Aborts any visit of the mechanic in progress.");

            abortVisitItem.Activated += delegate
            {
                // Acts only when a visit is underway. It stops the worker, then sets the pending
                // status and then the current status to Interrupted, so both agree afterwards.
                if (MechanicVisit.Status != MechanicVisitState.None)
                {
                    MechanicVisit.VisitWorker.Abort();
                    MechanicVisit.NextStatus = MechanicVisitState.Interrupted;
                    MechanicVisit.Status = MechanicVisitState.Interrupted;
                }
                else
                {
                    UI.ShowMessage("There is no ongoing visit to abort.", 5000);
                }
            };

            HacksMenu.Add(abortVisitItem);

            var warpToArriveItem = new NativeCheckboxItem("Warp To Arrive", "When enabled, the mechanic will warp to a visit rather than drive to it.")
            { Checked = Hacks.WarpToArrive };

            // Same pattern for every checkbox: the handler casts the sender and copies its Checked
            // state into the field. A checkbox reads its field only here at build time, and no
            // Opening handler resyncs checkboxes.
            warpToArriveItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.WarpToArrive = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(warpToArriveItem);

            var warpToDepartItem = new NativeCheckboxItem("Warp To Depart", "When enabled, the mechanic will warp away rather than drive away.")
            { Checked = Hacks.WarpToDepart };

            warpToDepartItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.WarpToDepart = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(warpToDepartItem);

            // The three presets are cast straight to VehicleDrivingFlags on activation, so each
            // preset's value is used as the flag combination itself.
            var drivingItem = new NativeListItem<DrivingStylePresets>
                ("Mechanic Driving", "Adjust the mechanic's driving style.",
                DrivingStylePresets.Normal, DrivingStylePresets.Aggressive, DrivingStylePresets.PlowThru);

            drivingItem.Activated += delegate
            {
                // The preset is stored next to the derived flags so the Opening handler below can
                // show the current choice again.
                MechanicSpec.DrivingStylePreset = drivingItem.SelectedItem;
                MechanicSpec.DrivingStyle = (VehicleDrivingFlags)drivingItem.SelectedItem;
            };

            HacksMenu.Add(drivingItem);

            // Resyncs the list to the mechanic's stored preset on each open, so a selection the
            // player scrolled to but never activated is discarded.
            HacksMenu.Opening += delegate (object c, CancelEventArgs e)
            {
                drivingItem.SelectedItem = MechanicSpec.DrivingStylePreset;
            };

            // Works like the driving item above, but sets the style used during deliveries.
            var deliveryItem = new NativeListItem<DrivingStylePresets>
                ("Mechanic Delivery Driving", "Adjust the mechanic's driving style during deliveries.",
                DrivingStylePresets.Normal, DrivingStylePresets.Aggressive, DrivingStylePresets.PlowThru);

            deliveryItem.Activated += delegate
            {
                MechanicSpec.DeliveryStylePreset = deliveryItem.SelectedItem;
                MechanicSpec.DeliveryStyle = (VehicleDrivingFlags)deliveryItem.SelectedItem;

            };

            HacksMenu.Add(deliveryItem);

            HacksMenu.Opening += delegate (object c, CancelEventArgs e)
            {
                deliveryItem.SelectedItem = MechanicSpec.DeliveryStylePreset;
            };

            // Offers all three delivery modes. The choice is stored in DeliveryMode only on
            // activation.
            var deliveryModeItem = new NativeListItem<DeliveryModes>
                ("Mechanic Delivers", "Sets how/whether the mechanic delivers vehicles on-site or to a parking spot.",
                DeliveryModes.BasedOnRegard, DeliveryModes.AlwaysOnSite, DeliveryModes.AlwaysToParking);

            deliveryModeItem.Activated += delegate
            {
                DeliveryMode = deliveryModeItem.SelectedItem;
            };

            HacksMenu.Add(deliveryModeItem);

            HacksMenu.Opening += delegate (object c, CancelEventArgs e)
            {
                deliveryModeItem.SelectedItem = DeliveryMode;
            };

            var rideInvincibleItem = new NativeCheckboxItem
                ("Mechanic's Ride Invincible", "When enabled, the mechanic's vehicle will be invincible.")
                { Checked = Hacks.RideInvincible };

            rideInvincibleItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.RideInvincible = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(rideInvincibleItem);

            var rideJackableItem = new NativeCheckboxItem
                ("Mechanic's Ride Jackable", "When enabled, the mechanic's vehicle can be stolen by the player.")
                { Checked = Hacks.RideJackable };

            rideJackableItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.RideJackable = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(rideJackableItem);

            // Persistent switch. Compare the one-shot Clear Next Visit Wait item that follows.
            var skipNextVisitWaitItem = new NativeCheckboxItem("Skip Next Visit Waits", "When enabled, the normal wait between mechanic visitis is skipped.")
            { Checked = Hacks.SkipNextVisitWait };

            skipNextVisitWaitItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipNextVisitWait = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipNextVisitWaitItem);

            var clearNextVisitWaitItem = new NativeItem
               ("Clear Next Visit Wait", "Clears any wait time until the next allowed visit of the mechanic.");

            // Clears the player's visit wait once, whereas the checkbox above keeps skipping it.
            clearNextVisitWaitItem.Activated += delegate
            {
                PlayerData.VisitWait.Clear();
            };

            // Attaching the stats panel shows the mechanic's current values beside the item, and
            // several items below share this one panel.
            clearNextVisitWaitItem.Panel = Script.MechanicStatsPanel;

            HacksMenu.Add(clearNextVisitWaitItem);

            // Shared by the visit-wait and recovery-time list items. The keys are the text shown,
            // and the values are minutes.
            var timeAdjustments = new Dictionary<string, int>()
            {
                { "-100 Minutes", -100 },
                { "-10 Minutes", -10 },
                { "-5 Minutes", -5 },
                { "+5 Minutes", 5 },
                { "+10 Minutes", 10 },
                { "+100 Minutes", 100 }
            };

            var waitTimeAdjustItem = new NativeListItem<string>
                ("Adjust Next Visit Wait", "Adjust the wait time until the next allowed visit of the mechanic.", timeAdjustments.Keys.ToArray());

            waitTimeAdjustItem.Activated += delegate
            {
                // Looks the offset up by the selected label, so a label and its dictionary key
                // must match exactly.
                int adjustment = timeAdjustments[waitTimeAdjustItem.SelectedItem];

                double waitMinutes = PlayerData.VisitWait.WaitMinutes;

                // Restarts the wait from its WaitMinutes value plus the offset. For example, 12
                // with "-5 Minutes" gives Start(7), and 3 with "-10 Minutes" passes -7, because
                // nothing here clamps the result.
                PlayerData.VisitWait.Start(waitMinutes + adjustment);

                // Refreshes the attached panel at once so the new wait is visible without
                // reopening the menu.
                Script.MechanicStatsPanel.Process();
            };

            waitTimeAdjustItem.Panel = Script.MechanicStatsPanel;

            HacksMenu.Opening += delegate (object s, CancelEventArgs e)
            {
                // Resets the selection to the smallest positive step on each open. This string
                // must stay identical to its key in timeAdjustments.
                waitTimeAdjustItem.SelectedItem = "+5 Minutes";
            };

            HacksMenu.Add(waitTimeAdjustItem);
    
           var skipRegardChangeItem = new NativeCheckboxItem("Skip Changes To Regard", "When enabled, the normal adjustments to the mechanic's regard are skipped.")
            { Checked = Hacks.SkipRegardChange };

            skipRegardChangeItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipRegardChange = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipRegardChangeItem);

            // Starts on the player's current regard level and is resynced on each open by the
            // handler below. The level is applied only on activation, and the panel is refreshed
            // afterwards.
            var regardLevelItem = new NativeListItem<RegardLevel>("Set Regard Level", "Directly change the level of mechanic's regard for you.",
                RegardLevel.Lowest, RegardLevel.Low, RegardLevel.Neutral, RegardLevel.High, RegardLevel.Highest)
            { SelectedItem = PlayerData.Regard.Level };

            regardLevelItem.Activated += delegate
            {
                PlayerData.AssignRegard(regardLevelItem.SelectedItem, true);

                Script.MechanicStatsPanel.Process();
            };

            regardLevelItem.Panel = Script.MechanicStatsPanel;

            HacksMenu.Add(regardLevelItem);

            HacksMenu.Opening += delegate (object c, CancelEventArgs e)
            {
                regardLevelItem.SelectedItem = PlayerData.Regard.Level;
            };

            // Signed byte steps for nudging the raw regard value, shown through their string keys.
            var regardAdjustments = new Dictionary<string, sbyte>()
            {
                { "-10", -10 },
                { "-5", -5 },
                { "-1", -1 },
                { "+1", 1 },
                { "+5", 5 },
                { "+10", 10 }
            };

            var regardAdjustItem = new NativeListItem<string>
                ("Adjust Regard", "Adjust the raw (1 to 100) value of the mechanics's regard for you.", regardAdjustments.Keys.ToArray());

            regardAdjustItem.Activated += delegate
            {
                // Passes the selected step to NudgeRegard. Any limits on the result are left to
                // that method, since none are applied here.
                PlayerData.NudgeRegard(regardAdjustments[regardAdjustItem.SelectedItem], true);

                Script.MechanicStatsPanel.Process();
            };

            regardAdjustItem.Panel = Script.MechanicStatsPanel;
            // Set once at build time and not reset on open, so the last chosen step stays selected
            // between visits to the menu.
            regardAdjustItem.SelectedItem = "+1";

            HacksMenu.Add(regardAdjustItem);

            var regardChangeNotificationsItem = new NativeCheckboxItem
                ("Regard Change Notifications", "When enabled, update messages about the mechanic's regard will use the game's built-in notifications instead of the mod's custom on-screen messages.")
            { Checked = Hacks.RegardChangeNotifications };

            regardChangeNotificationsItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.RegardChangeNotifications = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(regardChangeNotificationsItem);

            var skipMakeWantedItem = new NativeCheckboxItem("Skip Make Wanted", "When enabled, the mechanic cannot add to your wanted level.")
            { Checked = Hacks.SkipMakeWanted };

            skipMakeWantedItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipMakeWanted = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipMakeWantedItem);

            var skipStolenCheckItem = new NativeCheckboxItem("Skip Stolen Check", "When enabled, the mechanic will not react to stolen vehicles.")
            { Checked = Hacks.SkipStolenCheck };

            skipStolenCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipStolenCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipStolenCheckItem);

            var clearDebtItem = new NativeItem
               ("Clear Debt", "Clear any debt owed to the mechanic.") { Panel = Script.MechanicStatsPanel };

            clearDebtItem.Activated += delegate (object s, EventArgs a)
            {
                // Zeroes the debt, then RefreshStats runs before the panel is processed, so the
                // panel shows the updated figures.
                PlayerData.Debt = 0;

                Script.RefreshStats();

                Script.MechanicStatsPanel.Process();
            };

            HacksMenu.Add(clearDebtItem);

            // Dollar steps shared by the credit limit and debt list items. The labels are the keys
            // shown, and the values are added as they are.
            var moneyAdjustments = new Dictionary<string, int>()
            {
                { "-$1,000", -1000 },
                { "-$100", -100 },
                { "-$10", -10 },
                { "-$1", -1 },
                { "+$1", 1 },
                { "+$10", 10 },
                { "+$100", 100 },
                { "+$1,000", 1000 }
            };

            var creditAdjustItem = new NativeListItem<string>
                ("Adjust Credit Limit", "Directly adjust the amount of credit offered by the mechanic.", moneyAdjustments.Keys.ToArray())
                { Panel = Script.MechanicStatsPanel };

            creditAdjustItem.Activated += delegate (object s, EventArgs e)
            {
                // Adds the step with no bound here. For example, a limit of 500 with "-$1,000"
                // becomes -500.
                PlayerData.CreditLimit += moneyAdjustments[creditAdjustItem.SelectedItem];

                Script.RefreshStats();

                Script.MechanicStatsPanel.Process();
            };

            creditAdjustItem.SelectedItem = "+$1";

            HacksMenu.Add(creditAdjustItem);

            var debtAdjustItem = new NativeListItem<string>
                ("Adjust Debt", "Directly adjust the amount of money owed to the mechanic.", moneyAdjustments.Keys.ToArray())
                { Panel = Script.MechanicStatsPanel };

            debtAdjustItem.Activated += delegate (object s, EventArgs e)
            {
                // Same scheme as the credit limit: the debt moves by the selected step, with no
                // bound applied here.
                PlayerData.Debt += moneyAdjustments[debtAdjustItem.SelectedItem];

                Script.RefreshStats();

                Script.MechanicStatsPanel.Process();
            };

            debtAdjustItem.SelectedItem = "+$1";

            HacksMenu.Add(debtAdjustItem);

            var skipRecoveryCheckItem = new NativeCheckboxItem("Skip Recovery Time Check", "When enabled, the normal recovery time check is skipped.")
            { Checked = Hacks.SkipRecoveryCheck };

            skipRecoveryCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipRecoveryCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipRecoveryCheckItem);

            var clearRecoveryWaitItem = new NativeItem
               ("Clear Recovery Time", "Clears any recovery time of the mechanic.");

            clearRecoveryWaitItem.Activated += delegate
            {
                // Clears the mechanic's recovery wait once. Compare the Skip Recovery Time Check
                // checkbox just above, which stays in effect.
                MechanicData.RecoveryWait.Clear();
            };

            clearRecoveryWaitItem.Panel = Script.MechanicStatsPanel;

            HacksMenu.Add(clearRecoveryWaitItem);

            var recoveryTimeAdjustItem = new NativeListItem<string>
                ("Adjust Recovery Time", "Adjust the mechanic's recovery time.", timeAdjustments.Keys.ToArray());

            recoveryTimeAdjustItem.Activated += delegate
            {
                // Same arithmetic as the visit-wait adjustment, applied to the mechanic's recovery
                // wait. For example, 20 with "+10 Minutes" restarts it at 30.
                int adjustment = timeAdjustments[recoveryTimeAdjustItem.SelectedItem];

                double recoveryMinutes = MechanicData.RecoveryWait.WaitMinutes;

                MechanicData.RecoveryWait.Start(recoveryMinutes + adjustment);

                Script.MechanicStatsPanel.Process();
            };

            recoveryTimeAdjustItem.Panel = Script.MechanicStatsPanel;

            HacksMenu.Opening += delegate (object s, CancelEventArgs e)
            {
                // Resets the selection to "+5 Minutes" on each open, like the visit-wait item. The
                // string must match its key.
                recoveryTimeAdjustItem.SelectedItem = "+5 Minutes";
            };

            HacksMenu.Add(recoveryTimeAdjustItem);


            // "LAST KILLER" SETTINGS FOR WASTED IDENTIFICATION

            var playerIdentities = new Dictionary<string, uint>()
            {
                { "Someone Else", 0x0 },
                { "Michael", 0x0D7114C9 },
                { "Franklin", 0x9B22DBAF },
                { "Trevor", 0x9B810FA2 }
            };

            // Shows the names from playerIdentities. Activation stores the mapped uint in
            // MechanicData.LastWastedBy and then notifies the player by name.
            var killerAdjustItem = new NativeListItem<string>
                ("Blame Recovery On", "Set who the mechanic blames for last being put into recovery", playerIdentities.Keys.ToArray());

            killerAdjustItem.Activated += delegate
            {
                MechanicData.LastWastedBy = playerIdentities[killerAdjustItem.SelectedItem];

                UI.Notify($"{MechanicSpec.Name} now blames {killerAdjustItem.SelectedItem}.");
            };

            killerAdjustItem.Panel = Script.MechanicStatsPanel;

            HacksMenu.Opening += delegate (object s, CancelEventArgs e)
            {
                // The current culprit is looked up by name. Any name not among the keys falls back
                // to "Someone Else", so the list always shows a valid entry.
                string killer = MechanicData.GetWastedByName();

                if (playerIdentities.ContainsKey(killer))
                    killerAdjustItem.SelectedItem = killer;
                else
                    killerAdjustItem.SelectedItem = "Someone Else";
            };

            HacksMenu.Add(killerAdjustItem);


            // From here to the diagnostics items, every entry uses the checkbox pattern described
            // above.
            var skipTextMessagesItem = new NativeCheckboxItem("Skip Text Messages", "When enabled, the mechanic won't send text messages.")
            { Checked = Hacks.SkipTextMessages };

            skipTextMessagesItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipTextMessages = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipTextMessagesItem);


            var skipDamageCheckItem = new NativeCheckboxItem("Skip Damage Check", "When enabled, the mechanic will arrive even if your vehicle isn't damaged.")
            { Checked = Hacks.SkipDamageCheck };

            skipDamageCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipDamageCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipDamageCheckItem);

            var skipVehicleTypeItem = new NativeCheckboxItem
                ("Skip Vehicle Type Check", "When enabled, the mechanic will arrive even if your vehicle isn't of a type they can normally repair.")
            { Checked = Hacks.SkipVehicleType };

            skipVehicleTypeItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipVehicleType = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipVehicleTypeItem);

            // The description is built from two string literals joined together, so the second one
            // begins with a line break.
            var skipTotalledCheckItem = new NativeCheckboxItem
                ("Skip Totalled Check", "When enabled, the mechanic will arrive even if your vehicle is totalled." +
                                        "\n[BETA]: the mechanic will \"repair\" the vehicle by replacing it with a (near) duplicate, but for a great cost! ")
            { Checked = Hacks.SkipTotalledCheck };

            skipTotalledCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipTotalledCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipTotalledCheckItem);

            var skipPayPatienceItem = new NativeCheckboxItem("Skip Payment Patience", "When enabled, the mechanic's patience for selecting a payment choice has no bounds.")
            { Checked = Hacks.SkipPayPatience };

            skipPayPatienceItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipPayPatience = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipPayPatienceItem);

            var skipBillingItem = new NativeCheckboxItem("Skip Billing", "When enabled, the mechanic will not bill the player, and payment should be bypassed throughout the mod.")
            { Checked = Hacks.SkipBilling };

            skipBillingItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipBilling = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipBillingItem);

            var skipNearRoadCheckItem = new NativeCheckboxItem
                ("Skip Near Road Check", "When enabled, the mechanic will (try to) arrive even if you are far from any road.")
            { Checked = Hacks.SkipNearRoadCheck };

            skipNearRoadCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipNearRoadCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipNearRoadCheckItem);

            var skipMissionCheckItem = new NativeCheckboxItem
                ("Skip Mission Check", "When enabled, the mechanic will (try to) work even while you are on a mission.")
            { Checked = Hacks.SkipMissionCheck };

            skipMissionCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipMissionCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipMissionCheckItem);

            var skipWantedCheckItem = new NativeCheckboxItem
                ("Skip Wanted Check", "When enabled, the mechanic will (try to) work even while you are wanted by the law.")
            { Checked = Hacks.SkipWantedCheck };

            skipWantedCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipWantedCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipWantedCheckItem);

            var skipBusinessHoursItem = new NativeCheckboxItem
                ("Skip Business Hours", "When enabled, the mechanic doesn't consider the time of day.")
            { Checked = Hacks.SkipBusinessHours };

            skipBusinessHoursItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipBusinessHours = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipBusinessHoursItem);

            var skipWeatherCheckItem = new NativeCheckboxItem
                ("Skip Weather Check", "When enabled, the mechanic doesn't consider weather conditions.")
            { Checked= Hacks.SkipWeatherCheck };

            skipWeatherCheckItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SkipWeatherCheck = (sender as NativeCheckboxItem).Checked;
            };

            HacksMenu.Add(skipWeatherCheckItem);

            var showWarningTimersItem = new NativeCheckboxItem
                ("Show Warning Timers", "When enabled, timeouts for correctable condtions that can interrupt the mechanic's visit are shown on-screen.")
            { Checked = Hacks.ShowWarningTimers };

            showWarningTimersItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.ShowWarningTimers = (sender as NativeCheckboxItem).Checked;
            };

            // In safe mode this and the other diagnostic items are disabled. LoadSettings forces
            // their flags on in safe mode, and Uncheck All skips disabled checkboxes, so the
            // forced values stay put.
            showWarningTimersItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(showWarningTimersItem);

            var showHealthOnBillItem = new NativeCheckboxItem
                ("Show Health On Bill", "When enabled, a summary of what the vehicle's internal health stats were prior to repair is shown below the repair bill.")
            { Checked = Hacks.ShowHealthOnBill };

            showHealthOnBillItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.ShowHealthOnBill = (sender as NativeCheckboxItem).Checked;
            };

            showHealthOnBillItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(showHealthOnBillItem);

            var showLiveDiagInfoItem = new NativeCheckboxItem
                ("Show Live Diagnostics", "When enabled, an overlay of live diagnostic info is shown on the right of the screen.")
            { Checked = Hacks.ShowLiveDiagInfo };

            showLiveDiagInfoItem.CheckboxChanged += (sender, e) =>
            {
                // The field is set before UpdateLiveDiagInfo is called, and the log line then
                // reports the resulting poll state rather than the checkbox value.
                Hacks.ShowLiveDiagInfo = (sender as NativeCheckboxItem).Checked;
                Internal.UpdateLiveDiagInfo();

                if (Internal.LiveDiagActivity.IsPollActive)
                    Logger?.Log($"Live Diag: activated by hacks menu @ interval per settings: {Config.DiagInfoInterval}.");
                else Logger?.Log($"Live Diag: deactivated by hacks menu.");
            };

            showLiveDiagInfoItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(showLiveDiagInfoItem);

            // Choices are in milliseconds, from 1000 down to 0. The initial selection comes from
            // the configuration.
            var intervalItem = new NativeListItem<float>
                ("Live Diagnostics Interval", "The interval (in milliseconds) at which live diagnostics update.", 1000, 500, 250, 100, 50, 10, 0)
            { SelectedItem = Config.DiagInfoInterval };

            intervalItem.Activated += delegate (object s, EventArgs e)
            {
                float selected = intervalItem.SelectedItem;
                // Acts only on a real change, so activating the value already in use neither
                // restarts the diagnostics nor writes a log line.
                if (selected != Config.DiagInfoInterval)
                {
                    Config.DiagInfoInterval = selected;

                    Internal.UpdateLiveDiagInfo();

                    Logger?.Log($"Live Diag: interval changed by hacks menu: {Config.DiagInfoInterval}.");
                }
            };

            intervalItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(intervalItem);

            var frameTimerItem = new NativeListItem<FrameTimerOptions>
                ("Frame Timer", $"Changes which frame timer this mod uses." +
                    $"\n~h~{FrameTimerOptions.GameFrameTimer}~h~ (the default) is based on the game's built-in frame time detection." +
                    $"\n~h~{FrameTimerOptions.SystemFrameTimer}~h~ uses system ticks directly.",
                FrameTimerOptions.GameFrameTimer, FrameTimerOptions.SystemFrameTimer);

            frameTimerItem.Activated += delegate (object s, EventArgs e)
            {
                var selected = frameTimerItem.SelectedItem;

                // Game timer uses the shared GameFrameTimer instance, while the system option
                // builds a new SystemFrameTimer on every activation. Any other value returns
                // early, leaving the timer, notification and config untouched.
                switch (selected)
                {
                    case FrameTimerOptions.GameFrameTimer:
                        Internal.FrameTimer = GameFrameTimer.Instance;
                        break;

                    case FrameTimerOptions.SystemFrameTimer:
                        Internal.FrameTimer = new SystemFrameTimer();
                        break;

                    default:
                        return;
                }

                // The new timer captures straight away, before the choice is announced and saved
                // to Config.
                Internal.FrameTimer.Capture();

                UI.Notify($"Frame Timer Now: {selected}");

                Config.FrameTimerOption = selected;

                Logger?.Log($"Frame Timer: changed by hack menu to {selected}");
            };

            frameTimerItem.Enabled = !Config.SafeMode;

            HacksMenu.Opening += delegate (object s, CancelEventArgs e)
            {
                // Resyncs to Config.FrameTimerOption on each open, which the activation handler
                // above keeps up to date.
                frameTimerItem.SelectedItem = Config.FrameTimerOption;
            };

            HacksMenu.Add(frameTimerItem);

            var startLogCleanItem = new NativeItem("Start Logging (Clean Slate)", "Activates logging from a new, blank log file.");

            startLogCleanItem.Activated += delegate
            {
                // A non-null Logger means logging is already running. In that case all three start
                // items only notify the player.
                if (Logger != null)
                {
                    UI.Notify("Logging is already active.");
                }
                else
                {
                    // True starts a fresh file, while the append and console items below pass
                    // false.
                    Internal.EnableLogging(true, "manual hacks menu command", LoggingTarget.File);
                    UI.Notify("Log started in new file.");
                }
            };

            startLogCleanItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(startLogCleanItem);

            var startLogAppendItem = new NativeItem("Start Logging (Append)",
                "Activates logging, which will then append new entries to the existing log file (or create a new one, if none).");

            startLogAppendItem.Activated += delegate
            {
                if (Logger != null)
                {
                    UI.Notify("Logging is already active.");
                }
                else
                {
                    Internal.EnableLogging(false, "manual hacks menu command", LoggingTarget.File);
                    UI.Notify("Logging continued into existing log file.");
                }
            };

            startLogAppendItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(startLogAppendItem);

            // Unlike the file logging items, this item is never disabled, so it stays usable in
            // safe mode.
            var startLogConsoleLogItem = new NativeItem("Start Logging to Console", "Activates logging in a way that writes to the SHVDN Console.");

            startLogConsoleLogItem.Activated += delegate
            {
                if (Logger != null)
                {
                    UI.Notify("Logging is already active.");
                }
                else
                {
                    Internal.EnableLogging(false, "manual hacks menu command", LoggingTarget.SHVDNConsole);
                    UI.Notify("Logging started into SHVDN Console.");
                }
            };

            HacksMenu.Add(startLogConsoleLogItem);

            var stopLogItem = new NativeItem("Stop Logging", "Deactivates logging.");

            stopLogItem.Activated += delegate
            {
                // Stops logging only when a logger exists and otherwise just tells the player.
                if (Logger != null)
                {
                    Internal.DisableLogging("manual hacks menu command");
                    UI.Notify("Log stopped.");
                }
                else
                {
                    UI.Notify("Log already stopped.");
                }
            };

            stopLogItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(stopLogItem);

            var saveSettingsWithMemoryItem = new NativeCheckboxItem
                ("Save Settings With Memory", "When enabled, the settings file (.INI) is updated whenever the memory file (.SAV) is saved.")
            { Checked = Hacks.SaveSettingsWithMemory };

            saveSettingsWithMemoryItem.CheckboxChanged += (sender, e) =>
            {
                Hacks.SaveSettingsWithMemory = (sender as NativeCheckboxItem).Checked;
            };

            // Disabled in safe mode, where LoadSettings also forces this flag to false.
            saveSettingsWithMemoryItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(saveSettingsWithMemoryItem);

            var saveSettingsItem = new NativeItem("Save Settings", "Immediately saves the settings file (.INI), which includes these hack options.");

            saveSettingsItem.Activated += delegate
            {
                // Writes the settings file through the internal interface, including the hack
                // fields via SaveSettings below.
                Internal.SaveSettings();
                UI.Notify($"{Script.AssemblyDescriptor} Settings saved.");
            };

            saveSettingsItem.Enabled = !Config.SafeMode;

            HacksMenu.Add(saveSettingsItem);

            var saveMemoyItem = new NativeItem("Save Memory", "Immediately saves the memory file (.SAV).");

            saveMemoyItem.Activated += delegate
            {
                // The player data is marked for saving before SaveMemory(true) is called. Like
                // Save Settings, this item stays enabled in safe mode.
                Script.GetPlayerData().MarkToSave();
                Script.SaveMemory(true);
                UI.Notify($"{Script.AssemblyDescriptor} Memory saved.");
            };

            HacksMenu.Add(saveMemoyItem);

            var uncheckAllItem = new NativeItem("(Uncheck All)", "Unchecks (turns off) all checked hacks.");

            uncheckAllItem.Activated += delegate
            {
                // Only enabled checkboxes are cleared. List items such as the delivery mode keep
                // their values, and the fields change only through each checkbox's own
                // CheckboxChanged handler.
                foreach (NativeItem item in HacksMenu.Items)
                {
                    if (item is NativeCheckboxItem checkbox && checkbox.Enabled)
                        checkbox.Checked = false;
                }
            };

            HacksMenu.Add(uncheckAllItem);

            var backItem = new NativeItem("Back", "Go back to the previous menu.");

            backItem.Activated += delegate
            {
                // Returns through LemonUI to the previous menu, the same as the back control.
                HacksMenu.Back();
            };

            HacksMenu.Add(backItem);

            return HacksMenu;

        } // end of SetupMenu().

        /// <summary>
        /// Every read passes the current field value as its default, so a missing key leaves the
        /// field unchanged. The culture parameter is not used in this method.
        /// </summary>
        internal void LoadSettings (Configuration config, DataFile file, string section, CultureInfo culture)
        {
            SkipNextVisitWait = file.GetValue<bool>(section, nameof(SkipNextVisitWait), SkipNextVisitWait);
            SkipDamageCheck = file.GetValue<bool>(section, nameof(SkipDamageCheck), SkipDamageCheck);
            SkipVehicleType = file.GetValue<bool>(section, nameof(SkipVehicleType), SkipVehicleType);
            SkipTotalledCheck = file.GetValue<bool>(section, nameof(SkipTotalledCheck), SkipTotalledCheck);
            SkipBilling = file.GetValue<bool>(section, nameof(SkipBilling), SkipBilling);
            SkipPayPatience = file.GetValue<bool>(section, nameof(SkipPayPatience), SkipPayPatience);

            WarpToArrive = file.GetValue<bool>(section, nameof(WarpToArrive), WarpToArrive);
            WarpToDepart = file.GetValue<bool>(section, nameof(WarpToDepart), WarpToDepart);
            RideInvincible = file.GetValue<bool>(section, nameof(RideInvincible), RideInvincible);
            RideJackable = file.GetValue<bool>(section, nameof(RideJackable), RideJackable);
            DeliveryMode = file.GetValue<DeliveryModes>(section, nameof(DeliveryMode), DeliveryMode);

            SkipRegardChange = file.GetValue<bool>(section, nameof(SkipRegardChange), SkipRegardChange);
            RegardChangeNotifications = file.GetValue<bool>(section, nameof(RegardChangeNotifications), RegardChangeNotifications);
            SkipNearRoadCheck = file.GetValue<bool>(section, nameof(SkipNearRoadCheck), SkipNearRoadCheck);
            SkipMissionCheck = file.GetValue<bool>(section, nameof(SkipMissionCheck), SkipMissionCheck);
            SkipWantedCheck = file.GetValue<bool>(section, nameof(SkipWantedCheck), SkipWantedCheck);
            SkipStolenCheck = file.GetValue<bool>(section, nameof(SkipStolenCheck), SkipStolenCheck);
            // This key string differs from the field name, and SaveSettings writes the same
            // literal. Changing only one of the two would make the setting stop loading.
            SkipBusinessHours = file.GetValue<bool>(section, "SkipBusinesHours", SkipBusinessHours);
            SkipWeatherCheck = file.GetValue<bool>(section, nameof(SkipWeatherCheck), SkipWeatherCheck);
            ShowWarningTimers = file.GetValue<bool>(section, nameof(ShowWarningTimers), ShowWarningTimers);
            ShowHealthOnBill = file.GetValue<bool>(section, nameof(ShowHealthOnBill), ShowHealthOnBill);
            SkipRecoveryCheck = file.GetValue<bool>(section, nameof(SkipRecoveryCheck), SkipRecoveryCheck);
            SkipTextMessages = file.GetValue<bool>(section, nameof(SkipTextMessages), SkipTextMessages);
            SkipMakeWanted = file.GetValue<bool>(section, nameof(SkipMakeWanted), SkipMakeWanted);

            ShowLiveDiagInfo = file.GetValue<bool>(section, nameof(ShowLiveDiagInfo), ShowLiveDiagInfo);
            SaveSettingsWithMemory = file.GetValue<bool>(section, nameof(SaveSettingsWithMemory), SaveSettingsWithMemory);

            // Applied after all reads so it wins over the file: in safe mode the three diagnostics
            // are on and settings are not saved with memory.
            if (config.SafeMode)
            {
                ShowWarningTimers = true;
                ShowHealthOnBill = true;
                ShowLiveDiagInfo = true;
                SaveSettingsWithMemory = false;
            }

        } // end of LoadSettings().

        /// <summary>
        /// Writes every flag plus DeliveryMode, using the same keys LoadSettings reads, so saving
        /// and then loading gives back the same values.
        /// </summary>
        internal void SaveSettings (DataFile file, string section, CultureInfo culture)
        {
            file.SetValue(section, nameof(SkipNextVisitWait), SkipNextVisitWait);
            file.SetValue(section, nameof(SkipDamageCheck), SkipDamageCheck);
            file.SetValue(section, nameof(SkipVehicleType), SkipVehicleType);
            file.SetValue(section, nameof(SkipTotalledCheck), SkipTotalledCheck);
            file.SetValue(section, nameof(SkipBilling), SkipBilling);
            file.SetValue(section, nameof(SkipPayPatience), SkipPayPatience);

            file.SetValue(section, nameof(WarpToArrive), WarpToArrive);
            file.SetValue(section, nameof(WarpToDepart), WarpToDepart);
            file.SetValue(section, nameof(RideInvincible), RideInvincible);
            file.SetValue(section, nameof(RideJackable), RideJackable);
            file.SetValue(section, nameof(DeliveryMode), DeliveryMode);

            file.SetValue(section, nameof(SkipRegardChange), SkipRegardChange);
            file.SetValue(section, nameof(RegardChangeNotifications), RegardChangeNotifications);
            file.SetValue(section, nameof(SkipNearRoadCheck), SkipNearRoadCheck);
            file.SetValue(section, nameof(SkipMissionCheck), SkipMissionCheck);
            file.SetValue(section, nameof(SkipWantedCheck), SkipWantedCheck);
            file.SetValue(section, nameof(SkipStolenCheck), SkipStolenCheck);
            file.SetValue(section, "SkipBusinesHours", SkipBusinessHours);
            file.SetValue(section, nameof(SkipWeatherCheck), SkipWeatherCheck);
            file.SetValue(section, nameof(ShowWarningTimers), ShowWarningTimers);
            file.SetValue(section, nameof(ShowHealthOnBill), ShowHealthOnBill);
            file.SetValue(section, nameof(SkipRecoveryCheck), SkipRecoveryCheck);
            file.SetValue(section, nameof(SkipTextMessages), SkipTextMessages);
            file.SetValue(section, nameof(SkipMakeWanted), SkipMakeWanted);

            file.SetValue(section, nameof(ShowLiveDiagInfo), ShowLiveDiagInfo);
            file.SetValue(section, nameof(SaveSettingsWithMemory), SaveSettingsWithMemory);

        } // end of SaveSettings().

    } // end of class ScriptHacks.

} // end of namespace.
