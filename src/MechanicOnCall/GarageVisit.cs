/*
 * Runs a player's visit to an insurer's garage interior, from the entry markers outside, through
 * loading and parking insured vehicles floor by floor, to leaving on foot or in a vehicle. Entry
 * zones and the enter menu are polled by TickEntryRequest. A successful AttemptStart resets
 * everything, adopts the verified prospect and programs VisitWorker with the enter, floor-change
 * and exit sequences. Status is the shared state that decides what the per-frame watches and menus
 * may do. Menus never act directly; they set EntryRequested, NewFloor, ExitPortal or
 * ExitWithPolicy, which the worker program reads. Initialize must run before any of this, and
 * Reset returns every field to the inert state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using System.Drawing;
using System.ComponentModel;

using iFruitAddon2;
using LemonUI.Menus;
using Selvedex.LemonUI;
using Selvedex.Bebop;
using Selvedex.Core;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Derives from GarageVisitProspect, so the live visit carries the same garage, entry portal
    /// and entry vehicle fields that a prospect verified; Adopt copies them in once AttemptStart
    /// has passed every check.
    /// </summary>
    public sealed class GarageVisit : GarageVisitProspect
    {
        public string GarageName => Insurance.Name + " Garage";
        public bool IsInert => Status == GarageVisitState.None;
        public bool IsActive => Status != GarageVisitState.None;
        /// <summary>
        /// Inside, ExitChoiceMade and ChangingFloor count as within the garage. Entering and
        /// Exiting count as outside even though the screen is faded and the program is running.
        /// </summary>
        public bool IsActiveWithin => Status == GarageVisitState.Inside || Status == GarageVisitState.ExitChoiceMade || Status == GarageVisitState.ChangingFloor;
        public bool IsActiveButOutside => Status == GarageVisitState.Entering || Status == GarageVisitState.Exiting;
        public bool IsInertOrOutside => IsInert || IsActiveButOutside;
        /// <summary>
        /// ForgetEntryVehicle sets EntryVehicle to null, so once a special vehicle has been stored
        /// on entry, or the exit sequence has begun, this reports an on-foot entry.
        /// </summary>
        public bool EnteredOnFoot => EntryVehicle == null;
        public bool EnteredInVehicle => EntryVehicle != null;
        public GarageSpec PlayerGarage => Insurance.Garage;
        /// <summary>
        /// Filled by DeterminePoliciesInWorld when a visit starts. Policies whose vehicle already
        /// exists in the world are kept out of the garaged set, and their status text reads "just
        /// seen".
        /// </summary>
        public readonly List<Policy> PoliciesInWorld = new List<Policy>();
        /// <summary>
        /// Created once in the constructor and kept for the object's lifetime. Visit gives it a new
        /// program, and Reset(true) clears it.
        /// </summary>
        public readonly Worker VisitWorker;

        /// <summary>
        /// Drives the visit. None means inert, and each watch handler checks it before acting.
        /// </summary>
        public GarageVisitState Status = GarageVisitState.None;
        public ParkingLot FloorParking;
        /// <summary>
        /// Set by the enter menu item and consumed by TickEntryRequest. It is cleared on the next
        /// tick at a selected portal unless a visit starts.
        /// </summary>
        public bool EntryRequested;
        /// <summary>
        /// Interior id recorded once entry settles. HandleInterruptions compares it with the
        /// player's current interior while Inside. Zero means no visit is recorded.
        /// </summary>
        public int EnteredInteriorId;
        public bool EntryVehicleIsSpecial;
        /// <summary>
        /// Exit target chosen by a menu, by ExitWith or by CheckForExitCondition. VisitExit
        /// teleports the player or vehicle to it.
        /// </summary>
        public GaragePortal ExitPortal;
        public Vehicle ExitVehicle;
        /// <summary>
        /// Set only by ExitWith for a special-storage policy. VisitExit spawns that policy's last
        /// known build at ExitPortal.
        /// </summary>
        public Policy ExitWithPolicy;
        /// <summary>
        /// Target floor index picked in the exit menu. Visit's program checks HasValue after the
        /// exit await, and VisitChangeFloor clears it once applied.
        /// </summary>
        public int? NewFloor;

        internal NativeMenu EnterMenu;
        internal TextPanel EnterInfoPanel;
        internal NativeMenu RadioMenu;
        internal NativeMenu VehicleMenu;
        internal NativeMenu ExitMenu;
        internal PanelPopup<TextPanel> PolicyPopup;
        internal TextPanel PolicyPanel;
        internal Prop LaptopProp;

        internal GaragePortal MainEntry;
        internal GaragePortal OnFootEntry;

        private ActivationZone MainEntryZone;
        private ActivationZone OnFootEntryZone;
        private ActivationZoneSet EntryZones;

        private ActivationZone RadioZone;
        private ActivationZone LaptopZone;
        private ActivationZone ControlZone;

        private ActivationZoneSet ExitZones;

        public Blip GarageBlip;
        public readonly BlipSprite GarageSprite = BlipSprite.Garage;
        private readonly Model LaptopModel = new Model("prop_laptop_01a");
        private bool _enabled = false;

        private const bool DO_FADES = true;
        private const float CLEAR_AREA_RADIUS = 2;

        /// <summary>
        /// Registers a worker with Main.Bebop, named after this class and given the vital flag and
        /// priority 150. The returned worker is stored in VisitWorker.
        /// </summary>
        public GarageVisit(IMainScript script) : base(script)
        {
            VisitWorker = Main.Bebop.Add((worker, group) =>
            {
                worker.Name = nameof(GarageVisit);
                worker.IsVital = true;
                worker.Priority = 150;
            });
        }

        /// <summary>
        /// Copies the verified prospect's state into this visit through ApplyTo. A null prospect
        /// leaves the visit unchanged.
        /// </summary>
        internal void Adopt(GarageVisitProspect prospect)
        {
            prospect?.ApplyTo(this);
        }

        /// <summary>
        /// Leaves VisitWorker untouched. Finish and TriggerInterruption use this overload, while
        /// AttemptStart calls Reset(true) before programming a new visit.
        /// </summary>
        public override void Reset()
        {
            Reset(false);
        }

        /// <summary>
        /// Order matters. Menus are closed first, parked vehicles are cleared and the zones and
        /// laptop prop are unloaded while the old references still exist, and only then are the
        /// choice fields cleared. Streaming of locked vehicles is re-enabled last, before the base
        /// reset.
        /// </summary>
        public void Reset(bool resetWorker)
        {
            HideMenus();
            if (FloorParking != null)
            {
                FloorParking.Clear();
                FloorParking = null;
            }
            PoliciesInWorld.Clear();
            UnloadActivationZones();
            // ApplyInteriorMode hides the radar every frame during a visit, so any reset,
            // including an interruption, must restore it.
            if (!Hud.IsRadarVisible)
            {
                Hud.IsRadarVisible = true;
            }
            Status = GarageVisitState.None;
            EntryVehicleIsSpecial = false;
            EntryRequested = false;
            EnteredInteriorId = 0;
            NewFloor = null;
            ExitPortal = null;
            ExitVehicle = null;
            ExitWithPolicy = null;
            if (resetWorker)
            {
                VisitWorker.Reset();
            }
            // Pairs with DisableStreaming(true) in VisitEnter. Running it here as well as at the
            // end of VisitExit means an aborted visit also restores streaming.
            Main.LockedVehicles.EnableStreaming();
            base.Reset();
        }

        /// <summary>
        /// Must run before LoadEntryZones, TickEntryRequest or AttemptStart, because those use the
        /// zone and menu objects created here. Several prompt phrases and titles read
        /// Insurance.Name at this point, so Insurance must already be set.
        /// </summary>
        internal void Initialize()
        {
            SetupActivationZones();
            SetupMenus();
        }

        internal string GarageMenuName => Insurance.Name + " Garage";

        /// <summary>
        /// Builds the four menus and the policy popup, then adds them to the shared LemonUI pool so
        /// they are processed. TeardownMenus removes the same set.
        /// </summary>
        internal void SetupMenus()
        {
            EnterMenu = SetupEnterMenu();
            ExitMenu = SetupExitMenu();
            VehicleMenu = SetupVehicleMenu();
            RadioMenu = SetupRadioMenu();
            PolicyPopup = new PanelPopup<TextPanel>(new TextPanel() { Lateral = false });
            PolicyPanel = new TextPanel() { Lateral = true };
            var pool = Main.LuiObjectPool;
            pool.Add(EnterMenu);
            pool.Add(ExitMenu);
            pool.Add(RadioMenu);
            pool.Add(VehicleMenu);
            pool.Add(PolicyPopup);
        }

        /// <summary>
        /// Each removal is null-guarded, so this can be called even if SetupMenus never ran or ran
        /// only partly.
        /// </summary>
        internal void TeardownMenus(global::LemonUI.ObjectPool luiObjectPool)
        {
            if (ExitMenu != null) luiObjectPool.Remove(ExitMenu);
            if (EnterMenu != null) luiObjectPool.Remove(EnterMenu);
            if (RadioMenu != null) luiObjectPool.Remove(RadioMenu);
            if (VehicleMenu != null) luiObjectPool.Remove(VehicleMenu);
            if (PolicyPopup != null) luiObjectPool.Remove(PolicyPopup);
        }

        internal void HideMenus()
        {
            ExitMenu?.Exit();
            EnterMenu?.Exit();
            RadioMenu?.Exit();
            VehicleMenu?.Exit();
            PolicyPopup?.Hide();
        }

        /// <summary>
        /// Dereferences every menu without null checks, so it is only valid after SetupMenus.
        /// </summary>
        internal bool IsAnyMenuOpen => ExitMenu.Visible || EnterMenu.Visible || RadioMenu.Visible || VehicleMenu.Visible || PolicyPopup.Visible;

        /// <summary>
        /// Moving the highlight previews a station on the interior's ambient radio, and activating
        /// stores it in PlayerData. Closing always restores the stored station, so a preview
        /// without activation is discarded.
        /// </summary>
        internal NativeMenu SetupRadioMenu()
        {
            NativeMenu menu = new NativeMenu("", GarageMenuName)
            {
                Banner = null
            };
            // RadioOff is filtered out, so menu item i corresponds to options[i];
            // SetRadioFromMenuSelection depends on that.
            var options = RadioStationUtil.CreateRadioStationIndex()
                .Where(i => i.Station != RadioStation.RadioOff).ToArray();
            foreach (var option in options)
            {
                NativeItem item = new NativeItem(option.Name, $"Change the garage's radio station to {option.Name}.");
                item.Activated += (s, e) =>
                {
                    SetRadioFromMenuSelection(menu.SelectedIndex, true);
                    menu.Exit();
                };
                menu.Add(item);
            }
            menu.Opening += (s, e) =>
            {
                // Highlights the remembered station. If it is not in the list, for example because
                // it is off, the first station is selected instead.
                int i = Array.FindIndex(options, o => o.Station == PlayerData.GarageRadioStation);
                if (i == -1) i = 0;
                menu.SelectedIndex = i;
            };
            menu.SelectedIndexChanged += (s, e) =>
            {
                // Previews only while the menu is shown, so index changes made while it is hidden
                // do not switch the radio.
                if (!menu.Visible) return;
                SetRadioFromMenuSelection(menu.SelectedIndex, false);
            };
            menu.Closing += (s, e) =>
            {
                // After an activation, PlayerData already holds the new station, so this
                // re-applies it. Otherwise it undoes the preview. The zone is deactivated so the
                // player must select it again to reopen the menu.
                Garage.Interior.SetAmbientRadioStation(PlayerData.GarageRadioStation);
                RadioZone.Deactivate();
            };
            menu.ItemActivated += (s, e) =>
            {
                Logger?.Log($"Garage Radio Menu: activation({e.Item.Title})");
            };
            return menu;

            // Shared by preview and activation. Only activation passes updateMemory as true. An
            // out-of-range index shows an error notification instead of throwing.
            void SetRadioFromMenuSelection(int index, bool updateMemory)
            {
                if (index < 0 || index >= options.Length)
                {
                    Main.MenuNotifier.Show(menu, "Unable to set radio station.", MenuNotificationType.Error);
                    return;
                }
                RadioStation newStation = options[index].Station;
                Garage.Interior.SetAmbientRadioStation(newStation);
                if (updateMemory)
                {
                    PlayerData.GarageRadioStation = newStation;
                }
            }
        }

        /// <summary>
        /// Checks run in order and the first match wins. For example, a garaged policy on a floor
        /// reports that floor's name even if it is also the prior vehicle. Inactive policies get an
        /// empty string.
        /// </summary>
        private string GetPolicyStatusText(Policy policy)
        {
            if (policy.IsInactive)
            {
                return "";
            }
            if (policy.IsGaraged)
            {
                if (ParkingMap.IsFloored(policy))
                {
                    // The returned index addresses FloorNames, the same list the exit menu's floor
                    // selector uses.
                    int index = ParkingMap.FindFloorOf(policy);
                    string floorName = ParkingMap.FloorNames[index];
                    return $"This vehicle is on {floorName}.";
                }
                else
                {
                    return "This vehicle is in special storage.";
                }
            }
            if (policy.IsTotalled)
            {
                return "This vehicle was totalled.";
            }
            if (policy == PriorVehiclePolicy)
            {
                return "This was the most-recently used vehicle.";
            }
            // Checked before IsPersisted, so a vehicle awaiting pickup near the player character
            // is described as available rather than locked.
            if (Insurance.VehiclePickup.Matches(PlayerCharacter, policy))
            {
                return $"This vehicle is available for pickup in the {policy.LastKnownPlace} area.";
            }
            if (policy.IsPersisted)
            {
                return $"This vehicle is locked in the {policy.LastKnownPlace} area.";
            }
            // A policy seen in the world when the visit started is described as "just seen" if its
            // position is known; otherwise it falls through to "last seen".
            if (PoliciesInWorld.Contains(policy))
            {
                if (!policy.IsLastPositionKnown)
                {
                    return "This vehicle's whereabouts are unknown.";
                }
                return $"This vehicle was just seen in the {policy.LastKnownPlace} area.";
            }
            if (!policy.IsLastPositionKnown)
            {
                return "This vehicle's whereabouts are unknown.";
            }
            return $"This vehicle was last seen in the {policy.LastKnownPlace} area.";
        }

        /// <summary>
        /// Items are rebuilt on every opening from ParkingMap.VehicleSpecs in that order, so item
        /// index i matches VehicleSpecs[i]. Only garaged active policies are enabled, and
        /// activating one only shows a hint, since vehicles are reached on foot or through the exit
        /// menu.
        /// </summary>
        internal NativeMenu SetupVehicleMenu()
        {
            NativeMenu menu = new NativeMenu("", GarageMenuName)
            {
                Banner = null
            };
            // One panel is shared by all items; SelectedIndexChanged rewrites its text for the
            // highlighted policy.
            TextPanel policyPanel = new TextPanel() { Lateral = true };
            menu.Opening += (s, e) =>
            {
                menu.Items.Clear();
                foreach (Policy spec in ParkingMap.VehicleSpecs)
                {
                    NativeItem item = new NativeItem(spec.LineItemStatusText, GetPolicyStatusText(spec))
                    {
                        Panel = policyPanel,
                        Enabled = PolicyIsGaraged(spec)
                    };
                    if (spec.IsGaraged)
                    {
                        if (ParkingMap.IsFloored(spec))
                        {
                            int floorIndex = ParkingMap.FindFloorOf(spec);
                            string floor = ParkingMap.FloorNames[floorIndex];
                            // floorIndex is captured when the menu opens. The hint compares it
                            // with CurrentFloor when the item is activated.
                            item.Activated += (m, i) =>
                            {
                                if (floorIndex != CurrentFloor)
                                {
                                    Main.MenuNotifier.Show(menu, $"Approach an exit to change floors.", MenuNotificationType.Info);
                                }
                                else
                                {
                                    Main.MenuNotifier.Show(menu, $"The vehicle is on this floor.", MenuNotificationType.Info);
                                }
                            };
                        }
                        else
                        {
                            item.Activated += (m, i) =>
                            {
                                Main.MenuNotifier.Show(menu, $"Approach an exit to leave with this vehicle.", MenuNotificationType.Info);
                            };
                        }
                    }
                    menu.Add(item);
                }
                // The items were just replaced, so the selection is reset to the first entry and
                // the layout recalculated.
                menu.SelectedIndex = 0;
                menu.Recalculate();
            };
            menu.SelectedIndexChanged += (s, e) =>
            {
                int index = menu.SelectedIndex;
                if (index < 0 || index >= menu.Items.Count)
                {
                    return;
                }
                NativeItem item = menu.Items[index];
                // Relies on the item order matching VehicleSpecs, as built in Opening.
                Policy spec = ParkingMap.VehicleSpecs[index];
                if (spec.IsActive)
                {
                    // Only active policies show a summary. The main entry position is passed to
                    // GetSummaryText.
                    policyPanel.Text = spec.GetSummaryText(MainEntry.Position);
                    policyPanel.Visible = true;
                }
                else
                {
                    policyPanel.Visible = false;
                }
            };
            NativeItem exitItem = new NativeItem("Exit", "Exit this menu.");
            exitItem.Activated += (s, e) =>
            {
                menu.Exit();
            };
            menu.Add(exitItem);
            // Both the laptop zone and the control zone can open this menu (see
            // HandleActivationZones), so both are deactivated when it closes.
            menu.Closing += (s, e) =>
            {
                LaptopZone.Deactivate();
                ControlZone.Deactivate();
            };
            menu.ItemActivated += (s, e) =>
            {
                Logger?.Log($"Garage Vehicle Menu: activation({e.Item.Title})");
            };
            return menu;
        }

        /// <summary>
        /// Every exit choice only records a decision and closes the menu. The program's Await on
        /// CheckForExitCondition sees ExitChoiceMade once the player is on foot, then runs
        /// VisitChangeFloor or VisitExit.
        /// </summary>
        internal NativeMenu SetupExitMenu()
        {
            NativeMenu menu = new NativeMenu("", GarageMenuName)
            {
                Banner = null
            };
            menu.Opening += (s, e) =>
            {
            };
            menu.ItemActivated += (s, e) =>
            {
                Logger?.Log($"Garage Exit Menu: activation({e.Item.Title})");
            };
            NativeListItem<string> floorListItem = new NativeListItem<string>("Change floor", "Go to a different floor of the garage.")
            {
                Panel = new TextPanel { Lateral = true }
            };
            floorListItem.Activated += (s, e) =>
            {
                // Choosing the floor the player is already on is rejected, and the menu stays
                // open.
                if (floorListItem.SelectedIndex == CurrentFloor)
                {
                    Main.MenuNotifier.Show(menu, $"This is {floorListItem.SelectedItem}.", MenuNotificationType.Error);
                }
                else
                {
                    // Visit's program sees NewFloor, runs VisitChangeFloor, then loops back to its
                    // Entry label.
                    NewFloor = floorListItem.SelectedIndex;
                    Status = GarageVisitState.ExitChoiceMade;
                    menu.Exit();
                }
            };
            // The first callback refills the floor names and selects the current floor. The second
            // writes GetFloorVehiclesSummary for the highlighted floor into the item's panel.
            menu.OnListItemChange(floorListItem, (m, l) =>
            {
                floorListItem.Items = ParkingMap.FloorNames.ToList();
                floorListItem.SelectedIndex = CurrentFloor;
            }, (m, l) =>
            {
                TextPanel panel = floorListItem.Panel as TextPanel;
                int index = floorListItem.SelectedIndex;
                panel.Text = GetFloorVehiclesSummary(index);
            });
            menu.Add(floorListItem);
            // Placeholder shown, with the item disabled and its panel hidden, when no
            // special-storage vehicle is garaged.
            List<string> noPoliciesList = new List<string>() { "None" };
            NativeListItem<string> leaveWithItem = new NativeListItem<string>("Leave with")
            {
                Panel = new TextPanel { Lateral = true },
                Description = "Leave with a vehicle currently in special storage."
            };
            menu.OnListItemChange(leaveWithItem, (m, l) =>
            {
                // The same filter is evaluated here, in the panel callback and on activation. The
                // indexes line up only while the set of garaged special policies stays the same
                // between those calls.
                List<Policy> items = ParkingMap.SpecialVehicleSpecs.Where(p => PolicyIsGaraged(p)).ToList();
                leaveWithItem.Items = items.Count > 0?items.Select(p => p.LineItemText).ToList():noPoliciesList;
                leaveWithItem.SelectedIndex = 0;
                leaveWithItem.Enabled = items.Count > 0;
                leaveWithItem.Panel.Visible = leaveWithItem.Enabled;
            }, (m, l) =>
            {
                // Guards the index against the freshly filtered list, so the "None" placeholder or
                // a shrunken list leaves the panel unchanged.
                int index = leaveWithItem.SelectedIndex;
                List<Policy> garagedPolicies = ParkingMap.SpecialVehicleSpecs.Where(p => PolicyIsGaraged(p)).ToList();
                if (index < 0 || index >= garagedPolicies.Count)
                {
                    return;
                }
                TextPanel panel = leaveWithItem.Panel as TextPanel;
                Policy policy = garagedPolicies[index];
                panel.Text = policy.GetSummaryText(null);
            });
            leaveWithItem.Activated += (s, e) =>
            {
                Policy policy = ParkingMap.SpecialVehicleSpecs.Where(p => PolicyIsGaraged(p)).ToList()[leaveWithItem.SelectedIndex];
                // ExitWith accepts only special policies, which this list contains. On success it
                // records the main exit and the policy, and the menu closes.
                if (ExitWith(policy))
                {
                    menu.Exit();
                }
            };
            menu.Add(leaveWithItem);
            NativeItem exitItem = new NativeItem("Leave out the main door", "Exit the garage through its main door.");
            exitItem.Activated += (s, e) =>
            {
                ExitPortal = Garage.GetMainExit();
                Status = GarageVisitState.ExitChoiceMade;
                menu.Exit();
            };
            menu.Add(exitItem);
            NativeItem exitAltItem = new NativeItem("", "");
            // A second Opening handler. The alternate door's name is read from the garage each
            // time, so this item has an empty title until the menu first opens.
            menu.Opening += (s, e) =>
            {
                string name = Garage.GetOnFootOnlyExit().Name;
                exitAltItem.Title = $"Leave out the {name} door";
                exitAltItem.Description = $"Exit the garage through its {name} door.";
            };
            exitAltItem.Activated += (s, e) =>
            {
                ExitPortal = Garage.GetOnFootOnlyExit();
                Status = GarageVisitState.ExitChoiceMade;
                menu.Exit();
            };
            menu.Add(exitAltItem);
            // The exit zone set must be selected again before the menu can reopen.
            menu.Closing += (s, e) =>
            {
                ExitZones.Deactivate();
            };
            return menu;
        }

        /// <summary>
        /// The single item only raises EntryRequested. TickEntryRequest notices it on its next call
        /// and runs AttemptStart, showing any problem on this menu.
        /// </summary>
        internal NativeMenu SetupEnterMenu()
        {
            EnterInfoPanel = new TextPanel
            {
                Lateral = false
            };
            NativeMenu menu = new NativeMenu("", GarageMenuName)
            {
                Banner = null
            };
            menu.Opening += (s, e) =>
            {
                // The info panel attached to the enter item starts hidden each time the menu
                // opens.
                EnterInfoPanel.Visible = false;
            };
            menu.ItemActivated += (s, e) =>
            {
                Logger?.Log($"Garage Enter Menu: activation({e.Item.Title})");
            };
            NativeItem enterItem = new NativeItem("Enter garage",
                $"Enter this garage to store and/or retrieve a vehicle insured by {Insurance.Name}.");
            enterItem.Activated += (s, e) =>
            {
                EntryRequested = true;
            };
            enterItem.Panel = EnterInfoPanel;
            menu.Add(enterItem);
            menu.Closing += (s, e) =>
            {
                EntryZones.Deactivate();
            };
            return menu;
        }

        /// <summary>
        /// Setting the same value does nothing. Enabling calls UpdateBlip, which reads MainEntry,
        /// so LoadEntryZones must have run. Disabling deletes the blip and drops the reference.
        /// </summary>
        public bool IsEnabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                if (value)
                {
                    UpdateBlip();
                }
                else
                {
                    GarageBlip?.Delete();
                    GarageBlip = null;
                }
                _enabled = value;
            }
        }

        /// <summary>
        /// Entry markers react only when the player is off mission, can control the character, and
        /// neither this garage visit nor the mechanic visit is active.
        /// </summary>
        bool EntryZonePredicate(ActivationZone zone)
        {
            return Main.MissionWatch.IsOffMission && Game.Player.CanControlCharacter
                && IsInert && Main.MechanicVisit.IsInert;
        }

        /// <summary>
        /// The entry zones share EntryZonePredicate and draw markers at the configured opacity. The
        /// interior zones have no predicate and get targets only in LoadInteriorZones. ExitZones
        /// starts empty and is filled by the interior.
        /// </summary>
        internal void SetupActivationZones()
        {
            MainEntryZone = new ActivationZone()
            {
                Predicate = EntryZonePredicate,
                TextUI = Main,
                DrawMarker = true,
                MarkerOpacity = Main.Config.MarkerOpacity
            };
            OnFootEntryZone = new ActivationZone()
            {
                Predicate = EntryZonePredicate,
                TextUI = Main,
                DrawMarker = true,
                MarkerOpacity = Main.Config.MarkerOpacity
            };
            EntryZones = new ActivationZoneSet();
            EntryZones.List.Add(MainEntryZone);
            EntryZones.List.Add(OnFootEntryZone);
            EntryZones.SelectionPhrase = $"to use the {Insurance.Name} garage";

            RadioZone = new ActivationZone()
            {
                TextUI = Main,
                PromptPhrase = "to change the radio station",
            };
            // The laptop and control zones use the same prompt because either one opens the
            // vehicle menu.
            string lookPhrase = $"to review {Insurance.Name} insured vehicles";
            LaptopZone = new ActivationZone()
            {
                TextUI = Main,
                PromptPhrase = lookPhrase,
            };
            ControlZone = new ActivationZone()
            {
                TextUI = Main,
                PromptPhrase = lookPhrase,
            };
            ExitZones = new ActivationZoneSet()
            {
                SelectionPhrase = "for exit options",
            };
        }

        /// <summary>
        /// Reads both entry portals from the given garage, points the two entry zones at them and
        /// then refreshes the blip, which depends on MainEntry being set here.
        /// </summary>
        internal void LoadEntryZones(GarageSpec garage)
        {
            MainEntry = garage.GetMainEntry();
            OnFootEntry = garage.GetOnFootOnlyEntry();
            MainEntryZone.SetTarget(MainEntry, 0.1f);
            OnFootEntryZone.SetTarget(OnFootEntry, 0.1f);
            UpdateBlip();
        }

        /// <summary>
        /// Allocates a new persistent white short-range blip if there is none or the old one no
        /// longer exists; otherwise it only moves the existing blip to the current main entry.
        /// </summary>
        internal void UpdateBlip()
        {
            if (GarageBlip == null || !GarageBlip.Exists())
            {
                Blip blip = Main.Blips.AllocatePersistentBlip(GarageSprite, GarageName, MainEntry.Position);
                blip.Color = BlipColor.White;
                blip.IsShortRange = true;
                GarageBlip = blip;
            }
            else
            {
                GarageBlip.Position = MainEntry.Position;
            }
        }

        /// <summary>
        /// The radio and control points are optional; a missing point leaves that zone without a
        /// target after UnloadActivationZones cleared it. The laptop is always placed, so the
        /// interior must define LaptopPoint.
        /// </summary>
        private void LoadInteriorZones()
        {
            SpawnPoint radioPoint = Garage.Interior.RadioPoint;
            if (radioPoint != null)
            {
                RadioZone.SetTarget(radioPoint.Position, 0.9f, 0.25f);
            }
            LoadLaptopProp();
            LaptopZone.SetTarget(LaptopProp, 0.9f, 0.25f);
            SpawnPoint controlPoint = Garage.Interior.ControlPoint;
            if (controlPoint != null)
            {
                ControlZone.SetTarget(controlPoint.Position, 0.9f, 0.25f);
            }
            Garage.Interior.AddExitZonesTo(ExitZones, Main);
        }

        /// <summary>
        /// Each menu's Popup receives its zone's selection result on every call. The vehicle menu
        /// accepts either the control zone or the laptop zone; if the control zone reports true,
        /// the laptop zone is not checked on that call because of short-circuit evaluation.
        /// </summary>
        private void HandleActivationZones(Vector3 playerPos)
        {
            RadioMenu.Popup(RadioZone.WatchForSelection(playerPos, true));
            VehicleMenu.Popup(ControlZone.WatchForSelection(playerPos, true) || LaptopZone.WatchForSelection(playerPos, true));
            ExitMenu.Popup(ExitZones.WatchForSelection(playerPos));
        }

        /// <summary>
        /// Clears every interior target and empties ExitZones, so the next LoadInteriorZones starts
        /// from nothing and AddExitZonesTo does not stack duplicates.
        /// </summary>
        private void UnloadActivationZones()
        {
            UnloadLaptopProp();
            LaptopZone.ClearTarget();
            RadioZone.ClearTarget();
            ControlZone.ClearTarget();
            ExitZones.Clear();
        }

        /// <summary>
        /// Reuses any laptop of this model within 0.5 of the laptop point. Otherwise it creates one
        /// there and turns it to the point's heading.
        /// </summary>
        private void LoadLaptopProp()
        {
            Prop prop;
            Model model = LaptopModel;
            SpawnPoint point = Garage.Interior.LaptopPoint;
            prop = World.GetClosestProp(point.Position, 0.5f, model);
            if (prop == null) {
                prop = World.CreateProp(model, point.Position, false, false);
                prop.Heading = point.Heading;
                Logger?.Log("GarageVisit: control laptop spawned");
            }
            else {
                Logger?.Log("GarageVisit: control laptop already exists");
            }
            LaptopProp = prop;
        }

        /// <summary>
        /// Deletes whichever prop LoadLaptopProp stored, whether it was spawned or found. A second
        /// call is a no-op.
        /// </summary>
        private void UnloadLaptopProp()
        {
            if (LaptopProp == null)
            {
                return;
            }
            LaptopProp.Delete();
            LaptopProp = null;
            Logger?.Log("GarageVisit: control laptop despawned");
        }

        /// <summary>
        /// Polled from outside while no visit runs; it returns true only on the tick a visit
        /// starts. The main entry is checked against the vehicle's position when the player is in
        /// an existing vehicle, and against the player's position otherwise. The on-foot entry is
        /// checked only when the player is on foot.
        /// </summary>
        internal bool TickEntryRequest(Ped player, Vehicle vehicle)
        {
            Entity entity = vehicle != null && vehicle.Exists() ? vehicle : player;
            GaragePortal portal =
                MainEntryZone.WatchForSelection(entity.Position, true) ? MainEntry :
                player.IsOnFoot && OnFootEntryZone.WatchForSelection(player.Position, true) ? OnFootEntry :
                null;
            NativeMenu menu = EnterMenu;
            // When either entry zone has just become active and the menu is not yet shown, the
            // vehicle, or the player if there is no vehicle, is brought to a stop.
            if (!menu.Visible && (MainEntryZone.IsJustActive || OnFootEntryZone.IsJustActive))
            {
                if (vehicle != null) vehicle.Speed = 0;
                else player.Speed = 0;
            }
            if (portal != null) {
                menu.Popup(true);
                string problem = null;
                // A request is one-shot. If AttemptStart fails or was not asked for,
                // EntryRequested is cleared, and a problem is shown only when the failed check
                // supplied one.
                if (EntryRequested && AttemptStart(this.PlayerGarage, portal, out problem))
                {
                    return true;
                }
                EntryRequested = false;
                if (problem != null)
                {
                    Main.MenuNotifier.Show(menu, problem, MenuNotificationType.Error);
                }
            } else {
                menu.Popup(false);
            }
            return false;
        }

        /// <summary>
        /// Checks run in order: initialization, entry vehicle, game status, mod status, and the
        /// first failure returns false. An initialization failure leaves problem null, so
        /// TickEntryRequest shows no message for it.
        /// </summary>
        public bool AttemptStart(GarageSpec garage, GaragePortal entryPortal, out string problem)
        {
            problem = null;
            var prospect = new GarageVisitProspect(Main, garage, entryPortal);
            if (!prospect.InitializeProspect())
            {
                return false;
            }
            if (!prospect.VerifyEntryVehicle(out problem))
            {
                return false;
            }
            if (!prospect.VerifyGameStatus(out problem))
            {
                return false;
            }
            if (!prospect.VerifyModStatus(out problem))
            {
                return false;
            }
            // The previous visit and worker program are cleared before the prospect is adopted, so
            // no stale choice or parked vehicle carries into the new visit.
            Reset(true);
            Adopt(prospect);
            Insurance.DoHousekeeping(PlayerData.Policies, PlayerCharacter.CurrentVehicle);
            Visit();
            return true;
        }

        private void Finish()
        {
            Logger?.Log($"GarageVisit: {nameof(Finish)}");
            Reset();
        }

        /// <summary>
        /// The order is required. DeterminePoliciesInWorld fills PoliciesInWorld before
        /// MarkAllAppropriatePoliciesGaraged consults it through PolicyShouldBeGaraged, and
        /// FloorParking must exist before VisitEnter loads it.
        /// </summary>
        private void Visit()
        {
            Status = GarageVisitState.Entering;
            Logger?.Log($"GarageVisit: status({Status})");
            Main.HideMenus();
            DeterminePoliciesInWorld();
            MarkAllAppropriatePoliciesGaraged();
            FloorParking = ParkingLot.CreateFor(Garage.Interior);
            PlayerCharacter.ForgetLastVehicle();
            VisitWorker.Program(start =>
            {
                // Registers the four handlers as watches of this program. After VisitEnter the
                // program reaches the Entry label, waits for an exit condition, and either changes
                // floor and jumps back to Entry or runs VisitExit.
                start.withWatch(ApplyInteriorMode)
                    .withWatch(HandleInterruptions)
                    .withWatch(HandleProximityInside)
                    .withWatch(HandleInsideConditions)
                    .Include(VisitEnter)
                    .Label("Entry")
                    .Do(c =>
                    {
                        Status = GarageVisitState.Inside;
                        Logger?.Log($"GarageVisit: status({Status})");
                        // Passing the Entry label after a floor change shows the new floor's name
                        // as well.
                        Insurance.ShowMessage(ParkingMap.FloorNames[CurrentFloor]);
                    })
                    .Await(c => CheckForExitCondition())
                    .If(c => NewFloor.HasValue).Begin
                        .Include(VisitChangeFloor)
                        .Goto("Entry")
                    .End
                    .If(c => ExitPortal != null || ExitWithPolicy != null).Begin
                        .Include(VisitExit)
                    .End
                    .Return();
            });
        }

#pragma warning disable IDE0060 // Remove unused parameter
        /// <summary>
        /// Entry sequence: stop the vehicle and fade out, close the phone, pause locked-vehicle
        /// streaming, play the door sound at general portals, update any missing vehicle
        /// dimensions, load the interior, park this floor's vehicles, place the player and fade
        /// back in.
        /// </summary>
        private void VisitEnter(ProgramExpression program)
        {
            program
                .Do(c =>
                {
                    if (EntryVehicle != null)
                    {
                        EntryVehicle.Speed = 0;
                    }
                })
                .If(c => true).Begin
                    .Do(c =>
                    {
                        Screen.FadeOut(1000);
                    })
                    .Wait(1000)
                .End
                .Do(c =>
                {
                    Main.ClosePhone();
                })
                .Do(c =>
                {
                    // Paired with EnableStreaming at the end of VisitExit and in Reset.
                    Main.LockedVehicles.DisableStreaming(true);
                })
                .If(c => EntryPortal.IsGeneral).Begin
                    .Do(c =>
                    {
                        Audio.PlaySoundFrontendAndForget("GARAGE_DOOR_SCRIPTED_OPEN");
                    })
                    .Wait(1500)
                .End
                .Include(PolicyHousekeeping)
                .Do(c =>
                {
                    Garage.Interior.Load();
                })
                .Wait(100)
                .Do(c =>
                {
                    GameplayCameraUtils.LookDeadAhead();
                    Garage.Interior.SetAmbientRadioStation(PlayerData.GarageRadioStation);
                    // ParkCurrentFloorVehicles supplies the spots to fill. The program waits for
                    // FloorParking to report readiness before calling ParkVehicles.
                    FloorParking.Load(ParkCurrentFloorVehicles);
                })
                .Await(c => FloorParking.IsReadyToParkVehicles)
                .Do(c =>
                {
                    Garage.Interior.Refresh();
                    LoadInteriorZones();
                    PlayerCharacter.Weapons.Select(WeaponHash.Unarmed);
                    FloorParking.ParkVehicles();
                    ProcessPriorVehicleOnEnter();
                    if (EnteredOnFoot)
                    {
                        PlayerCharacter.Teleport(Garage.Interior.ArrivalPointOnFoot);
                    }
                    else
                    {
                        EntryVehicle.CloseUpTurnOff(false);
                        // A special entry vehicle is stored rather than parked: its policy becomes
                        // Garaged, the vehicle is deleted, the entry fields are forgotten and the
                        // player is placed on foot. A non-special entry vehicle stays and is
                        // parked in its spot by ParkCurrentFloorVehicles.
                        EntryVehicleIsSpecial = EntryVehiclePolicy != null && ParkingMap.IsSpecial(EntryVehiclePolicy);
                        if (EntryVehicleIsSpecial)
                        {
                            EntryVehiclePolicy.Status = PolicyState.Garaged;
                            EntryVehicle.Delete();
                            ForgetEntryVehicle();
                            PlayerCharacter.Teleport(Garage.Interior.ArrivalPointOnFoot);
                            PlayerCharacter.ForgetLastVehicle();
                        }
                    }
                })
                .Wait(750)
                .Do(c =>
                {
                    // Players who arrived on foot take a short step in from the arrival point
                    // after the first 750 ms pause.
                    if (!PlayerCharacter.IsInVehicle())
                    {
                        StepForward();
                    }
                })
                .Wait(750)
                .Do(c =>
                {
                    // Recorded only after both waits, once the player is inside, so
                    // HandleInterruptions compares against the interior actually entered.
                    EnteredInteriorId = PlayerCharacter.GetCurrentInteriorId();
                    Logger?.Log($"GarageVisit: interior specified({Garage.Interior.InteriorId}), entered({EnteredInteriorId})");
                    Hud.IsRadarVisible = false;
                    GameplayCameraUtils.LookDeadAhead();
                    Screen.FadeIn(1000);
                    // A player still seated is told to get out, and the last vehicle is forgotten.
                    if (PlayerCharacter.IsInVehicle())
                    {
                        PlayerCharacter.Task.LeaveVehicle(LeaveVehicleFlags.None);
                        PlayerCharacter.ForgetLastVehicle();
                    }
                });
        }

        /// <summary>
        /// Nav-mesh walk to a point 0.75 ahead of the character at move blend ratio 0.25, without
        /// avoiding peds.
        /// </summary>
        public void StepForward()
        {
            PlayerCharacter.Task.FollowNavMeshTo(PlayerCharacter.ForwardOf(0.75f), new PedMoveBlendRatio(0.25f), -1, 0.25f, FollowNavMeshFlags.DontAvoidPeds, 40000);
        }

        /// <summary>
        /// Status ChangingFloor makes ApplyInteriorMode block all controls and keeps the proximity
        /// and vehicle-leaving watches idle until Entry sets Inside again.
        /// </summary>
        private void VisitChangeFloor(ProgramExpression program)
        {
            program
                .Do(c =>
                {
                    Status = GarageVisitState.ChangingFloor;
                    Screen.FadeOut(1000);
                })
                .Wait(1000)
                .Do(c =>
                {
                    // Policies of vehicles parked on the floor being left are marked Garaged
                    // before FloorParking.Clear removes them.
                    SetParkedVehiclesGaraged();
                    FloorParking.Clear();
                    Garage.Interior.Refresh();
                })
                .Do(c =>
                {
                    CurrentFloor = NewFloor.Value;
                    // NewFloor must be cleared here; otherwise Visit's check after the next exit
                    // await would repeat the floor change.
                    NewFloor = null;
                    FloorParking.Load(ParkCurrentFloorVehicles);
                })
                .Await(c => FloorParking.IsReadyToParkVehicles)
                .Do(c =>
                {
                    FloorParking.ParkVehicles();
                    PlayerCharacter.Teleport(Garage.Interior.ArrivalPointOnFoot);
                })
                .Wait(1000)
                .Do(c =>
                {
                    GameplayCameraUtils.LookDeadAhead();
                    Screen.FadeIn(1000);
                })
                .Wait(1000);
        }

        /// <summary>
        /// Exit sequence: fade out, play the door sound at general portals, forget the entry
        /// vehicle, spawn the chosen special vehicle if there is one, move the player or vehicle to
        /// ExitPortal, unload the interior, save, restore streaming and the radar, fade in and
        /// finish.
        /// </summary>
        private void VisitExit(ProgramExpression program)
        {
            program
                .Do(c =>
                {
                    Status = GarageVisitState.Exiting;
                    Logger?.Log($"GarageVisit: status({Status})");
                    Screen.FadeOut(1000);
                })
                .Wait(1000)
                .If(c => ExitPortal.IsGeneral).Begin
                    .Do(c =>
                    {
                        Audio.PlaySoundFrontendAndForget("GARAGE_DOOR_SCRIPTED_OPEN");
                    })
                    .Wait(1500)
                .End
                .Do(c =>
                {
                    ForgetEntryVehicle();
                })
                .If(c => ExitWithPolicy != null).Begin
                    .Do(c =>
                    {
                        ExitWithPolicy.AssureLastKnownBuild();
                        // Spawns the policy's last known build at the exit portal;
                        // AssureLastKnownBuild is called first so a build is available. After a 50
                        // ms wait the player is warped into the driver's seat, and the program
                        // waits until the player is in a vehicle.
                        ExitVehicle = ExitWithPolicy.LastKnownBuild.Spawn(ExitPortal);
                    })
                    .Wait(50)
                    .Do(c =>
                    {
                        PlayerCharacter.Task.EnterVehicle(ExitVehicle, VehicleSeat.Driver, -1, 1, EnterVehicleFlags.WarpIn);
                    })
                    .Await(c => PlayerCharacter.IsInVehicle())
                .End
                .Do(c =>
                {
                    // Covers both a spawned special vehicle and a parked car the player drove off
                    // in. It stays null when leaving on foot.
                    ExitVehicle = PlayerCharacter.CurrentVehicle;
                    // The exit vehicle is unparked, and SetParkedVehiclesGaraged skips it, so its
                    // policy ends up WithOwner below rather than Garaged.
                    FloorParking.UnparkVehicle(ExitVehicle);
                    HideMenus();
                    SetParkedVehiclesGaraged();
                    if (ExitVehicle != null)
                    {
                        ExitVehicle.Teleport(ExitPortal, 2);
                        Policy policy = PlayerData.Policies.FindPolicyFor(ExitVehicle);
                        if (policy != null)
                        {
                            policy.Status = PolicyState.WithOwner;
                        }
                        // The vehicle is handed back to the game's normal management once it is
                        // outside.
                        ExitVehicle.MarkAsNoLongerNeeded();
                        ExitVehicle.PlaceOnGround();
                    }
                    else
                    {
                        PlayerCharacter.ForgetLastVehicle();
                        PlayerCharacter.Teleport(ExitPortal, 2);
                    }
                    FloorParking.Clear();
                    Garage.Interior.Unload();
                    ProcessPriorVehicleOnExit();
                    // Persists the policy status changes made during the visit.
                    Main.SaveMemory();
                    Main.LockedVehicles.EnableStreaming();
                })
                .Wait(1000)
                .Do(c =>
                {
                    Hud.IsRadarVisible = true;
                    GameplayCameraUtils.LookDeadAhead();
                    Screen.FadeIn(1000);
                })
                .Wait(1000)
                .Do(c =>
                {
                    // Finish calls Reset, returning Status to None so entry zones work again.
                    Finish();
                });
        }

        /// <summary>
        /// A prior vehicle is closed up, turned off and moved to the garage's safe park point
        /// before the player arrives, and the character stops treating it as the last vehicle.
        /// </summary>
        private void ProcessPriorVehicleOnEnter()
        {
            if (PriorVehicle == null)
            {
                return;
            }
            PriorVehicle.CloseUpTurnOff(false);
            PriorVehicle.Teleport(Garage.SafeParkPoint);
            PlayerCharacter.ForgetLastVehicle();
        }

        private void ProcessPriorVehicleOnExit()
        {
        }

        /// <summary>
        /// Clears all three entry-vehicle fields together so EnteredOnFoot and
        /// ParkCurrentFloorVehicles see no entry vehicle.
        /// </summary>
        private void ForgetEntryVehicle()
        {
            EntryVehicle = null;
            EntryVehiclePolicy = null;
            EntryVehicleIsSpecial = false;
        }
#pragma warning restore IDE0060 // Remove unused parameter

        /// <summary>
        /// Runs on every tick of the program. Area name, cash and radar stay hidden throughout.
        /// Only Inside allows movement with combat, phone, cover and ability controls blocked;
        /// every other state blocks all controls. Online six-car garages also block the context
        /// action.
        /// </summary>
        private void ApplyInteriorMode(Continuity continuity)
        {
            if (IsOnline6CarGarage)
            {
                Game.DisableControlThisFrame(GTA.Control.Context);
            }
            Hud.HideComponentThisFrame(HudComponent.AreaName);
            Hud.HideComponentThisFrame(HudComponent.Cash);
            Hud.IsRadarVisible = false;
            if (Status == GarageVisitState.Inside)
            {
                Game.DisableControlThisFrame(GTA.Control.SelectWeapon);
                Game.DisableControlThisFrame(GTA.Control.Jump);
                Game.DisableControlThisFrame(GTA.Control.Phone);
                Game.DisableControlThisFrame(GTA.Control.CharacterWheel);
                Game.DisableControlThisFrame(GTA.Control.MeleeAttackLight);
                Game.DisableControlThisFrame(GTA.Control.MeleeAttackAlternate);
                Game.DisableControlThisFrame(GTA.Control.MeleeAttackHeavy);
                Game.DisableControlThisFrame(GTA.Control.Cover);
                Game.DisableControlThisFrame(GTA.Control.VehicleAim);
                Game.DisableControlThisFrame(GTA.Control.VehicleAttack);
                Game.DisableControlThisFrame(GTA.Control.SpecialAbility);
                Game.DisableControlThisFrame(GTA.Control.SpecialAbilitySecondary);
                Game.DisableControlThisFrame(GTA.Control.SpecialAbilityPC);
                Game.DisableControlThisFrame(GTA.Control.Duck);
                Game.DisableControlThisFrame(GTA.Control.Detonate);
            }
            else
            {
                Game.DisableAllControlsThisFrame();
            }
        }

        /// <summary>
        /// A switched character or an interior problem aborts the visit and moves the player out;
        /// death aborts without a teleport. Interior checks apply only while Inside and only when
        /// the insurer enables them. An interior id of 0 means the player is not in any interior; a
        /// different id is tolerated while the garage interior still contains the player.
        /// </summary>
        private void HandleInterruptions(Continuity continuity)
        {
            if (Game.Player.Character != PlayerCharacter)
            {
                Logger?.Log("GarageVisit: interrupted(player character mismatch)");
                TriggerInterruption(continuity, true);
            }
            else if (PlayerCharacter.IsDead)
            {
                Logger?.Log("GarageVisit: interrupted(player dead)");
                TriggerInterruption(continuity);
            }
            else if (Status == GarageVisitState.Inside && Insurance.EnableGarageInteriorInterrupts) {
                int interiorId = PlayerCharacter.GetCurrentInteriorId();
                if (interiorId == 0) {
                    Logger?.Log("GarageVisit: interrupted (not in an interior)");
                    TriggerInterruption(continuity, true);
                } else if (interiorId != EnteredInteriorId && !Garage.Interior.Contains(PlayerCharacter)) {
                    Logger?.Log($"GarageVisit: interrupted (interior mismatch) found({interiorId}), entered({EnteredInteriorId})");
                    TriggerInterruption(continuity, true);
                }
            }
        }

        /// <summary>
        /// Order: help message, abort the worker program, optionally schedule a teleport, then
        /// Reset. The teleport uses captured arguments because Reset clears the visit's state.
        /// </summary>
        private void TriggerInterruption(Continuity continuity, bool teleportOut = false)
        {
            Main.ShowHelp($"The {Insurance.Name} garage visit has been interrupted.");
            continuity.DeclareAbort();
            if (teleportOut)
            {
                TeleportOnInterruption(Game.Player.Character, Garage);
            }
            Reset();
        }

        /// <summary>
        /// Deferred through Main.Activities.DoOnce. When it runs, it moves the player's teleport
        /// entity to the main exit only if the same living character is still current and still
        /// inside the garage interior.
        /// </summary>
        private void TeleportOnInterruption(Ped player, GarageSpec garage)
        {
            Main.Activities.DoOnce(500, delegate (float frametime, IScriptActivitySite site)
            {
                if (player?.Exists() == true && Game.Player.Character == player && player.IsAlive && garage.Interior.Contains(player))
                {
                    Entity entity = player.GetTeleportEntity();
                    entity.Teleport(garage.GetMainExit());
                }
            });
        }

        private void HandleInsideConditions(Continuity continuity)
        {
            HandleLeavingVehicle();
        }

        /// <summary>
        /// Inside only. When the player is on foot with a last vehicle, that vehicle's policy
        /// becomes Garaged. Forgetting the vehicle afterwards makes this act once per vehicle left.
        /// </summary>
        private void HandleLeavingVehicle()
        {
            if (Status != GarageVisitState.Inside)
            {
                return;
            }
            if (PlayerCharacter.LastVehicle != null && PlayerCharacter.IsOnFoot)
            {
                Policy policy = PlayerData.Policies.FindPolicyFor(PlayerCharacter.LastVehicle);
                if (policy != null)
                {
                    policy.Status = PolicyState.Garaged;
                    Logger?.Log($"GarageVisit: exited vehicle({policy.LineItemText}) in garage");
                }
                PlayerCharacter.ForgetLastVehicle();
            }
        }

        private void HandleProximityInside(Continuity continuity)
        {
            if (Status != GarageVisitState.Inside)
            {
                return;
            }
            Vector3 playerPos = PlayerCharacter.Position;
            HandleActivationZones(playerPos);
            HandlePolicyPopup(playerPos);
        }

        /// <summary>
        /// Returns the first parked vehicle whose front is within 1.25 of the player, in
        /// ParkedVehicles order, or null.
        /// </summary>
        private Vehicle GetNearbyVehicle(Vector3 playerPos)
        {
            foreach (Vehicle vehicle in FloorParking.ParkedVehicles)
            {
                if (vehicle.FrontPosition.DistanceTo(playerPos) <= 1.25f)
                {
                    return vehicle;
                }
            }
            return null;
        }

        /// <summary>
        /// The summary text is set only when the popup becomes visible, so it stays unchanged while
        /// the player lingers by the same car. An uninsured parked vehicle shows "?". The popup
        /// hides when the player is in a vehicle or not near any car.
        /// </summary>
        private void HandlePolicyPopup(Vector3 playerPos)
        {
            if (Status != GarageVisitState.Inside || !PlayerCharacter.IsOnFoot)
            {
                PolicyPopup.Hide();
                return;
            }
            Vehicle vehicle = GetNearbyVehicle(playerPos);
            if (vehicle != null)
            {
                if (!PolicyPopup.Visible)
                {
                    Policy policy = PlayerData.Policies.FindPolicyFor(vehicle);
                    PolicyPopup.Panel.Text = policy != null ? policy.GetSummaryText() : "?";
                    PolicyPopup.Show();
                }
            }
            else
            {
                PolicyPopup.Hide();
            }
        }

        /// <summary>
        /// Driving faster than 0.25 counts as leaving through the main door with the current
        /// vehicle. On foot, the visit waits for a menu to set ExitChoiceMade. For example, picking
        /// "Change floor" sets NewFloor and ExitChoiceMade, and the next check returns true.
        /// </summary>
        internal bool CheckForExitCondition()
        {
            if (PlayerCharacter.IsSittingInVehicle() && PlayerCharacter.CurrentVehicle.Speed > 0.25f)
            {
                ExitPortal = Garage.GetMainExit();
                Status = GarageVisitState.ExitChoiceMade;
                return true;
            }
            if (PlayerCharacter.IsOnFoot && Status == GarageVisitState.ExitChoiceMade)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lists the garaged policies on the given floor under a ~h~ heading, or "None" if there
        /// are none, then appends a special-storage section only when that section has entries. For
        /// example, a floor with no cars and one special vehicle yields the heading, "None", a
        /// blank line, the special heading and that vehicle's line.
        /// </summary>
        private string GetFloorVehiclesSummary(int floor)
        {
            List<Policy> policies = new List<Policy>();
            ParkingMap.IterateFloored(floor, PolicyIsGaraged, delegate (int spotIndex, Policy policy)
            {
                policies.Add(policy);
            });
            StringBuilder sb = new StringBuilder();
            sb.Append($"~h~Insured vehicles on {ParkingMap.FloorNames[floor]}~h~:\n");
            if (policies.Count > 0)
            {
                foreach (Policy policy in policies)
                {
                    sb.Append(policy.LineItemText + "\n");
                }
            }
            else
            {
                sb.Append("None\n");
            }
            policies.Clear();
            ParkingMap.IterateSpecials(PolicyIsGaraged, delegate (Policy policy)
            {
                policies.Add(policy);
            });
            if (policies.Count > 0)
            {
                sb.Append("\n~h~Insured vehicles in special storage~h~:\n");
                foreach (Policy policy in policies)
                {
                    sb.Append(policy.LineItemText + "\n");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Callback for FloorParking.Load. For each garaged policy on the current floor, the
        /// existing entry vehicle is reused in its spot when it belongs to that policy and still
        /// exists. Otherwise a vehicle is built from the policy's model and last known build, and
        /// the spot is skipped if no build can be assured.
        /// </summary>
        internal void ParkCurrentFloorVehicles(Action<ParkingSpotSpec> addSpec)
        {
            ParkingMap.IterateFloored(CurrentFloor, PolicyIsGaraged, delegate (int spotIndex, Policy policy)
            {
                if (policy == EntryVehiclePolicy && EntryVehicle.Exists())
                {
                    addSpec(new ParkingSpotSpec(spotIndex, EntryVehicle));
                }
                else if (policy.AssureLastKnownBuild())
                {
                    addSpec(new ParkingSpotSpec(spotIndex, policy.GetModel(), policy.LastKnownBuild));
                }
            });
        }

        /// <summary>
        /// The entry vehicle's policy always counts when active. Any other active policy counts
        /// only if it should be garaged, was not seen in the world this visit and is not awaiting
        /// pickup near the player character. For example, an active policy whose car was found in
        /// the world stays as it is.
        /// </summary>
        bool PolicyShouldBeGaraged(Policy policy)
        {
            return policy.IsActive &&
                (
                    policy == EntryVehiclePolicy ||
                    (
                        policy.ShouldBeGaraged && !PoliciesInWorld.Contains(policy)
                        && !Insurance.VehiclePickup.Matches(PlayerCharacter, policy)
                    )
                );
        }

        bool PolicyIsGaraged(Policy policy)
        {
            return policy.IsActive && policy.IsGaraged;
        }

        /// <summary>
        /// Scans every world vehicle of each active policy's model; the first match adds the policy
        /// once and stops the scan. The entry vehicle's policy is skipped because its vehicle is
        /// obviously present.
        /// </summary>
        internal void DeterminePoliciesInWorld()
        {
            PoliciesInWorld.Clear();
            PolicyList policies = PlayerData.Policies;
            for (int i = 0; i < policies.Count; i++)
            {
                Policy candidate = policies[i];
                if (!candidate.IsInactive && candidate != EntryVehiclePolicy)
                {
                    var vehicles = World.GetAllVehicles(new Model[] { candidate.GetModel() });
                    foreach (var vehicle in vehicles)
                    {
                        if (vehicle.Exists() && candidate.Matches(vehicle, true))
                        {
                            PoliciesInWorld.Add(candidate);
                            break;
                        }
                    }
                }
            }
        }

        internal void MarkAllAppropriatePoliciesGaraged()
        {
            ParkingMap.IterateSpecs(PolicyShouldBeGaraged, delegate (Policy policy)
            {
                policy.Status = PolicyState.Garaged;
            });
        }

        /// <summary>
        /// Marks every parked vehicle's policy Garaged except ExitVehicle. Vehicles with no policy
        /// are ignored.
        /// </summary>
        private void SetParkedVehiclesGaraged()
        {
            PolicyList policies = PlayerData.Policies;
            IReadOnlyList<Vehicle> parkedVehicles = FloorParking.ParkedVehicles;
            int count = parkedVehicles.Count;
            for (int i = 0; i < count; i++)
            {
                Vehicle vehicle = parkedVehicles[i];
                if (vehicle == ExitVehicle)
                {
                    continue;
                }
                Policy policy = policies.FindPolicyFor(vehicle);
                if (policy != null)
                {
                    policy.Status = PolicyState.Garaged;
                }
            }
        }

        /// <summary>
        /// Collects active policies whose dimensions are unknown. With none, no steps are added.
        /// Otherwise models are requested, awaited, measured and released in batches of 10, and
        /// then the parking map is rebuilt and saved. For example, with 23 models, a batch starting
        /// at 20 handles indexes 20 to 22, because the inner loops stop at modelCount, and it logs
        /// as batch 1 + 20/10 = 3.
        /// </summary>
        private void PolicyHousekeeping(ProgramExpression program)
        {
            PolicyList policies = PlayerData.Policies;
            int policyCount = policies.Count;
            List<Model> models = new List<Model>();
            List<Policy> modelPolicies = new List<Policy>();
            for (int i = 0; i < policyCount; i++)
            {
                Policy policy = policies[i];
                if (!policy.IsInactive && !policy.AreDimensionsKnown)
                {
                    models.Add(policy.GetModel());
                    modelPolicies.Add(policy);
                }
            }
            int modelCount = models.Count;
            if (modelCount == 0)
            {
                Logger?.Log("GarageVisit: policy housekeeping; all are up-to-date");
                return;
            }
            const int batchSize = 10;
            int batchCount = NumericValueUtil.GetBatchCount(modelCount, batchSize);
            Logger?.Log($"GarageVisit: policy housekeeping; policies-to-update({modelCount}); batch-size({batchSize})");
            program
                .Iterate(0, modelCount - 1, batchSize)
                .Begin
                    .Do(c =>
                    {
                        for (int j = 0, i = c.IteratorIndex; j < batchSize && i < modelCount; j++, i++)
                        {
                            Model model = models[i];
                            model.Request();
                        }
                    })
                    .Await(c =>
                    {
                        for (int j = 0, i = c.IteratorIndex; j < batchSize && i < modelCount; j++, i++)
                        {
                            Model model = models[i];
                            if (!model.IsLoaded)
                            {
                                // The whole batch must be loaded before any dimensions are read; a
                                // single unloaded model keeps the await pending.
                                return false;
                            }
                        }
                        return true;
                    })
                    .Do(c =>
                    {
                        for (int j = 0, i = c.IteratorIndex; j < batchSize && i < modelCount; j++, i++)
                        {
                            Model model = models[i];
                            Policy policy = modelPolicies[i];
                            policy.UpdateDimensions(model);
                            model.MarkAsNoLongerNeeded();
                            Logger?.Log($"GarageVisit: policy housekeeping vehicle({policy.LineItemText}) dimensions({policy.Dimensions})");
                        }
                        Logger?.Log($"GarageVisit: policy housekeeping batch complete ({1 + c.IteratorIndex / batchSize} of {batchCount})");
                    })
                .End
                .Do(c =>
                {
                    UpdateParkingMap();
                    Logger?.Log($"GarageVisit: rebuilt garage map on entry housekeeping; policies-updated({modelCount})");
                    Main.SaveMemory();
                });
        }

        /// <summary>
        /// Only policies in special storage are accepted, and they always leave through the main
        /// exit; any other policy returns false and the menu stays open.
        /// </summary>
        private bool ExitWith(Policy policy)
        {
            if (ParkingMap.IsSpecial(policy))
            {
                ExitPortal = Garage.GetMainExit();
                ExitWithPolicy = policy;
                Status = GarageVisitState.ExitChoiceMade;
                return true;
            }
            return false;
        }
    }
}
