/*
 * Manages the vehicles a player locks so they persist. While the player is on foot, an activation
 * zone offers to lock or unlock the nearest suitable vehicle. Each attempt is validated, and
 * accepted ones are handed to a LockPerformer. Locked entries live in a LockedVehicleDatabase. At
 * a set interval the manager rebuilds, from one StreamingData buffer into a second one, which
 * entries are spawned near the player, which are queued for model loads, and which are shown only
 * as placeholder blips; the two buffers are then swapped. Tick drives all of this each frame, and
 * Initialize must follow LoadSettings and Load, because it reads their key, prompt, interval and
 * entry values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using Selvedex.Core;
using Selvedex.LemonUI;
using Selvedex.ModLib;
using LemonMenu = global::LemonUI.Menus.NativeMenu;
using LemonItem = global::LemonUI.Menus.NativeItem;
using LemonListItem = global::LemonUI.Menus.NativeListItem<string>;
using LemonPanel = global::LemonUI.Menus.NativePanel;
using LemonActivatedEvent = global::LemonUI.Menus.ItemActivatedArgs; // sync with LemonUI.Menus.ItemActivatedEventHandler
using LemonSelectedEvent = global::LemonUI.Menus.SelectedEventArgs; // sync with LemonUI.Menus.SelectedEventHandler
using LemonProcessable = global::LemonUI.IProcessable;
using LemonObjectPool = global::LemonUI.ObjectPool;
using LemonBanner = global::LemonUI.Elements.ScaledRectangle;


namespace Selvedex.MechanicOnCall
{
	public sealed class LockedVehicleManager
	{
		/// <summary>
		/// Host script that supplies the config, the watchers, the help text, the menu notifier,
		/// insurance and memory saving used throughout.
		/// </summary>
		internal readonly IMainScript Main;
		ILogWriter Logger => Main.Logger;
		readonly MissionWatcher MissionWatch;
		readonly CharacterWatcher CharacterWatch;
		readonly IBlipUtility Blips;

		internal Ped PlayerCharacter;
		PlayerData PlayerData;

		/// <summary>
		/// Active database entries shown in the vehicle menu. Only the current character's entries
		/// are kept when BlipPlayerOnly is set; otherwise all active entries are kept.
		/// UpdatePlayerEntries rebuilds it, and Lock and Depersist keep it in step.
		/// </summary>
		readonly List<LockedVehicleData> PlayerEntries;
		public readonly LockedVehicleDatabase Database;

		public bool IsEnabled { get; private set; } = true;

		/// <summary>
		/// Passed to the zone as its SelectionKey in Initialize. It keeps the type's default value
		/// unless LoadSettings reads one.
		/// </summary>
		Keys lockCustomKey;

		bool enableLockPrompt = true;
		bool enableLockConfirm = true;
		bool lockPromptSound = true;
		bool lockConfirmSound = true;
		/// <summary>
		/// Created once in the constructor; its key and prompt flag are applied in Initialize, and
		/// its target is set and cleared by TickLockZone and the lock actions.
		/// </summary>
		readonly ActivationZone lockZone;
		const float lockZoneRadius_MIN = 2.0f;
		const float lockZoneRadius_MAX = 5.0f;
		float lockZoneRadius = 3.5f;
		/// <summary>
		/// Extra margin handed to SetTarget together with lockZoneRadius.
		/// </summary>
		const float lockZoneBuffer = 0.25f;

		/// <summary>
		/// In milliseconds; also used as the time the lock and unlock confirmation help stays on
		/// screen.
		/// </summary>
		const int lockConfirmationTime = 3 * 1000;

		/// <summary>
		/// 2.5 s plus the 3 s confirmation gives 5500 ms, so the zone stays closed for 2.5 s after
		/// the confirmation help ends.
		/// </summary>
		const float lockCooldownTime = 2.5f * 1000f + lockConfirmationTime;
		bool allowUnlockDuringMission = false;
		/// <summary>
		/// After a rejected attempt, the vehicle is left out of targeting and the zone predicate
		/// fails until this 5500 ms passes.
		/// </summary>
		const float problemCooldownTime = 5.5f * 1000;
		readonly LocalTimeout lockCooldown, problemCooldown;
		bool isInLockCooldown = false;
		bool isLockingDisabled = false;
		/// <summary>
		/// Kept as a lock candidate after an unlock, so the vehicle can be locked again even when
		/// it is not the character's last vehicle.
		/// </summary>
		Vehicle lastUnlockedVehicle = null;
		/// <summary>
		/// Set by a failed AttemptLockChange and cleared when problemCooldown elapses or the
		/// character changes.
		/// </summary>
		Vehicle problemVehicle = null;

		readonly LockPerformer LockAction;

		bool isStreamingDisabled = false;
		const float streamRadius_MIN = 50f;
		const float streamRadius_MAX = 500f;
		float streamRadius = 200f;
		const int streamLimit_MIN = 0;
		const int streamLimit_MAX = 50;
		/// <summary>
		/// A limit of 0 turns the per-area check off, because ValidateLockChangeAttempt tests
		/// streamLimit &gt; 0 first.
		/// </summary>
		int streamLimit = 20;
		const float streamIntervalLength_MIN = 250f;
		const float streamIntervalLength_MAX = 1500f;
		float streamIntervalLength = 500f;
		/// <summary>
		/// Not readonly: it is built in Initialize, after LoadSettings has set
		/// streamIntervalLength.
		/// </summary>
		LocalTimeout streamInterval;
		/// <summary>
		/// Now holds the current streaming state. UpdateStreaming clears Next, fills it from Now,
		/// then swaps them, so readers only ever see a finished state.
		/// </summary>
		readonly FrameSwap<StreamingData> streamingFrame;
		/// <summary>
		/// Blips for active entries that are not spawned, keyed by entry DisplayName, so each name
		/// has at most one placeholder.
		/// </summary>
		readonly Dictionary<string, Blip> placeholderBlips;

		LemonMenu LockMenu;
		LemonMenu VehicleMenu;
		LemonListItem BlipModeItem, BlipPlayerOnlyItem;

		readonly TextPanel VehiclePanel = new TextPanel() { Lateral = true };
		/// <summary>
		/// PlayerEntries in reverse order, rebuilt each time the vehicle menu opens; the position
		/// of each menu item equals its index here.
		/// </summary>
		readonly List<LockedVehicleData> SortedPlayerEntries = new List<LockedVehicleData>();

		/// <summary>
		/// Menu labels mapped to blip display types; the key order sets the order of the list
		/// item's choices.
		/// </summary>
		readonly Dictionary<string, BlipDisplayType> BlipModes = new Dictionary<string, BlipDisplayType>
		{
			{"Radar & Map", BlipDisplayType.FriendMap},
			{"Radar Only",  BlipDisplayType.FriendRadar},
			{"Neither",     BlipDisplayType.Hidden},
		};

		public BlipDisplayType BlipMode { get; private set; } = BlipDisplayType.FriendMap;

		readonly Dictionary<string, bool> BlipPlayerOnlyOptions = new Dictionary<string, bool>
		{
			{"Current Character", true},
			{"All Characters", false},
		};
		public bool BlipPlayerOnly { get; private set; } = true;
		/// <summary>
		/// Filled in SetupMenu from the option keys, in the same order as the list item shows them.
		/// </summary>
		string[] BlipPlayerOnlyKeys;

		internal LockedVehicleManager(IMainScript main)
		{
			Main			= main;
			MissionWatch	= main.MissionWatch;
			CharacterWatch	= main.CharacterWatch;
			Blips			= main.Blips;

			// The database's Capacity is read just below to pre-size every collection, so it has
			// to exist first.
			Database = new LockedVehicleDatabase(main.ModSubDirectory, main);

			LockAction = new LockPerformer(manager: this);
			lockCooldown = new LocalTimeout(intervalTime: lockCooldownTime);
			problemCooldown = new LocalTimeout(intervalTime: problemCooldownTime);

			lockZone = new ActivationZone
			{
				TextUI = Main,
				Predicate = LockZonePredicate,
				UndefineOnInactive = true,
			};

			// Both buffers are sized to the database capacity, because every streaming list holds
			// at most the database's entries.
			streamingFrame = new FrameSwap<StreamingData>(new StreamingData(Database.Capacity), new StreamingData(Database.Capacity));
			placeholderBlips = new Dictionary<string, Blip>(Database.Capacity);

			PlayerEntries = new List<LockedVehicleData>(Database.Capacity);
		}

		internal void Initialize()
		{
			// When the manager is disabled, the timer, zone settings and streaming lists stay
			// unset; Tick and DisableStreaming also return early in that case.
			if (!IsEnabled)
				return;

			PlayerCharacter = CharacterWatch.PlayerCharacter;
			PlayerData = Main.GetPlayerData();

			streamInterval = new LocalTimeout(intervalTime: streamIntervalLength);

			lockZone.SelectionKey = lockCustomKey;
			lockZone.PromptEnabled = enableLockPrompt;

			// Every active entry starts out as streamed out. The first UpdateStreaming moves the
			// nearby ones in and gives the rest placeholder blips.
			List<LockedVehicleData> streamedOut = streamingFrame.Now.StreamedOut;
			IReadOnlyList<LockedVehicleData> entries = Database.Entries;
			for (int i = 0, count = entries.Count; i < count; i++)
			{
				LockedVehicleData data = entries[i];
				if (data.IsActive)
				{
					streamedOut.Add(data);
				}
			}
		}

		public bool IsLockingEnabled => !isLockingDisabled;
		public void EnableLocking() { isLockingDisabled = false; }
		public void DisableLocking() { isLockingDisabled = true; }

		public bool IsStreamingEnabled => !isStreamingDisabled;
		public void EnableStreaming() { isStreamingDisabled = false; }
		/// <summary>
		/// The flag is set even when the manager is disabled, but streamed-in entries are only
		/// despawned when the manager is enabled and streamOutAll is true.
		/// </summary>
		public void DisableStreaming(bool streamOutAll = true)
		{
			isStreamingDisabled = true;

			if (!IsEnabled)
				return;

			if (streamOutAll)
				StreamOutAll();
		}

		internal LemonMenu SetupMenu(LemonObjectPool luiObjectPool)
		{
			Configuration config = Main.Config;

			LockMenu = new LemonMenu(Main.MenuTitleText, "Locked vehicles", "Managed vehicles locked for persistence.");
			// In safe mode the banner is swapped for a plain red rectangle.
			if (config.SafeMode)
			{
				LockMenu.Banner = new LemonBanner(new PointF(0f, 0f), new SizeF(100f, 100f)) { Color = Color.Red };
			}
			LockMenu.ItemActivated += (s, e) =>
			{
				Logger?.Log("Locked Vehicles Menu: activation(" + e.Item.Title + ")");
			};

			BlipModeItem = new LemonListItem("Show blips on", BlipModes.Keys.ToArray())
			{
				Description = "Change how (or if) locked vehicles are marked with blips.",
			};
			BlipModeItem.Activated += (s, e) =>
			{
				string selection = BlipModeItem.SelectedItem;
				// An unmatched selection does nothing: the mode, the notice and the save are all
				// skipped.
				if (BlipModes.TryGetValue(selection, out BlipDisplayType blipMode))
				{
					ChangeBlipMode(blipMode);
					Main.MenuNotifier.Show(LockMenu, message: "Blip display set to "+ selection +".");
					Main.SaveMemory(writeToDisk: false);
				}
			};
			// Several Opening handlers are attached: this one and UpdateBlipPlayerOnlyItem sync
			// the list items with the current settings, and the last one moves the selection to
			// the first item.
			LockMenu.Opening += (s, e) =>
			{
				if (BlipModes.TryFindKey(value: BlipMode, out string key))
				{
					BlipModeItem.SelectedItem = key;
				}
			};
			LockMenu.Add(BlipModeItem);

			BlipPlayerOnlyKeys = BlipPlayerOnlyOptions.Keys.ToArray();
			BlipPlayerOnlyItem = new LemonListItem("Show blips for", BlipPlayerOnlyKeys)
			{
				Description = "Select whose locked vehicles will be indicated with blips.",
			};
			BlipPlayerOnlyItem.Activated += (s, e) =>
			{
				string selection = BlipPlayerOnlyItem.SelectedItem;
				// The indexer cannot miss, because the list item was built from this dictionary's
				// own keys.
				ChangeBlipPlayerOnly(BlipPlayerOnlyOptions[selection]);
				Main.MenuNotifier.Show(LockMenu, message: BlipPlayerOnly
					? "Blips will indicate vehicles locked by the current character only."
					: "Blips will indicate vehicles locked by all characters.");
				Main.SaveMemory(writeToDisk: false);
			};
			LockMenu.Opening += UpdateBlipPlayerOnlyItem;
			LockMenu.Add(BlipPlayerOnlyItem);

			// SetupVehicleMenu also adds the vehicle menu to the pool, so both menus are
			// processed.
			LockMenu.AddSubMenu(SetupVehicleMenu(luiObjectPool));

			LemonItem backItem = new LemonItem("Back", "Go back to the previous menu.");
			backItem.Activated += (s, e) => { (s as LemonMenu).Back(); };
			LockMenu.Add(backItem);

			LockMenu.Opening += (s, e) => { (s as LemonMenu).SelectedIndex = 0; };

			luiObjectPool.Add(LockMenu);
			return LockMenu;
		}

		internal LemonMenu SetupVehicleMenu(LemonObjectPool luiObjectPool)
		{
			Configuration config = Main.Config;

			VehicleMenu = new LemonMenu(Main.MenuTitleText, "Locate Locked Vehicles", "Locate & review vehicles locked for persistence.");
			if (config.SafeMode)
			{
				VehicleMenu.Banner = new LemonBanner(new PointF(0f, 0f), new SizeF(100f, 100f)) { Color = Color.Red };
			}
			VehicleMenu.Opening += UpdateVehicleMenu;
			VehicleMenu.ItemActivated += (s, e) =>
			{
				Logger?.Log("Locate Locked Vehicle Menu: activation(" + e.Item.Title + ")");
			};
			luiObjectPool.Add(VehicleMenu);

			return VehicleMenu;
		}

		/// <summary>
		/// Walks PlayerEntries from the end. For example, [A, B, C] gives [C, B, A], so the last
		/// entry added is listed first.
		/// </summary>
		internal void UpdateSortedPlayerEntries()
		{
			// reverse chronological
			SortedPlayerEntries.Clear();
			for (int i = PlayerEntries.Count; i > 0; i--)
			{
				SortedPlayerEntries.Add(PlayerEntries[i-1]);
			}
		}

		/// <summary>
		/// Runs on every opening and rebuilds all items, so counts, names and lambdas always match
		/// the current SortedPlayerEntries.
		/// </summary>
		internal void UpdateVehicleMenu(object sender, CancelEventArgs eventArgs)
		{
			LemonMenu menu = sender as LemonMenu;
			menu.Items.Clear();
			UpdateSortedPlayerEntries();

			string charNameTerm = PlayerId.GetNameTermOf(PlayerCharacter, "this character");
			// The per-character count appears only when blips are filtered to the current
			// character, since PlayerEntries holds every character's entries otherwise.
			string summaryText = (BlipPlayerOnly
					? $"{SortedPlayerEntries.Count} vehicle(s) locked by {charNameTerm}.\n"
					: "") +
				$"{Database.Count} vehicle(s) locked overall.\n" +
				$"{Database.Capacity} total vehicle(s) can be locked at once.";

			string reviewText = $"Select a vehicle to set the map waypoint to its location.";

			string itemText = summaryText + "\n\n" + reviewText;

			// i holds the count and j walks 0 to count-1, so items are added in the same order as
			// SortedPlayerEntries.
			for (int i = SortedPlayerEntries.Count, j = 0; j < i; j++)
			{
				LemonItem mockup = new LemonItem(SortedPlayerEntries[j].DisplayName, itemText)
				{
					Panel = VehiclePanel,
				};
				mockup.Activated += (s, e) =>
				{
					// Uses the menu's selected index instead of a captured loop value; this works
					// because item positions equal list indices and the vehicle items come first.
					LockedVehicleData entry = SortedPlayerEntries[VehicleMenu.SelectedIndex];
					WaypointUtil.SetWaypoint(entry.Position);
					Main.MenuNotifier.Show(VehicleMenu, message: "Waypoint set to the location of "+ entry.DisplayName +".");
				};
				mockup.Selected += (s, e) =>
				{
					int index = (s as LemonMenu).SelectedIndex;
					// The range check hides the side panel when the selected index is not a
					// vehicle entry.
					if (0 <= index && index < SortedPlayerEntries.Count)
					{
						LockedVehicleData entry = SortedPlayerEntries[index];
						VehiclePanel.Text = GetSummaryText(entry);
						VehiclePanel.Visible = true;
					}
					else
					{
						VehiclePanel.Visible = false;
					}
				};

				menu.Add(mockup);
			}

			// With no entries, a disabled placeholder still shows the summary text, so the menu is
			// never just a Back item.
			if (SortedPlayerEntries.Count == 0)
			{
				LemonItem nullItem = new LemonItem("(None)", summaryText) { Enabled = false };
				menu.Add(nullItem);
			}

			LemonItem backItem = new LemonItem("Back", "Go back to the previous menu.");
			backItem.Activated += (s1, _) => { (s1 as LemonMenu).Back(); };
			menu.Add(backItem);

			// Resets the selection after the rebuild, so the previous index never points past the
			// new item list.
			menu.SelectedIndex = 0;
		}

		internal bool IsAnyMenuOpen
			=> (LockMenu?.Visible ?? false) || (VehicleMenu?.Visible ?? false);

		internal void TeardownMenus(LemonObjectPool luiObjectPool)
		{
			if (LockMenu != null)
				luiObjectPool.Remove(LockMenu);

			if (VehicleMenu != null)
				luiObjectPool.Remove(VehicleMenu);
		}

		/// <summary>
		/// Builds the multi-line side-panel text from the entry's stored build; it uses the game's
		/// ~h~ and ~g~ formatting codes. An inactive entry yields an empty string.
		/// </summary>
		public string GetSummaryText(LockedVehicleData entry)
		{
			if (!entry.IsActive)
				return "";

			VehicleBuild build = entry.Build;

			StringBuilder summary = new StringBuilder();

			Policy policy = default;
			// When there is no player data, the null-conditional falls through to false and the
			// plain header is used.
			if (Main.GetPlayerData()?.Policies.TryFindPolicyFor(entry.ModelHash, entry.LicensePlate, out policy) ?? false)
			{
				PlayerIdentity policyHolder = PlayerId.GetIdentityOf(policy.Holder);
				// Custom and Unknown holders have no printable identity, so only "(Insured)" is
				// shown.
				if (policyHolder == PlayerIdentity.Custom || policyHolder == PlayerIdentity.Unknown)
				{
					summary.Append("~h~Locked Vehicle~h~ ~g~(Insured)~s~\n");
				}
				else
				{
					summary.Append($"~h~Locked Vehicle~h~ ~g~(Insured by {policyHolder})~s~\n");
				}
			}
			else
			{
				summary.Append($"~h~Locked Vehicle~h~\n");
			}
			summary.Append("Location: " + entry.AreaName + "\n");
			// Entries in a disjoint dynamic interior skip the distance line.
			if (!entry.IsInDisjointDynamicInterior)
			{
				summary.Append("Distance: " + GameDistance.Format(entry.Position.DistanceTo(Game.Player.Character.Position)) + " away\n");
			}
			string ownerName = PlayerId.GetNameTermOf(entry.Owner, @default: "(Custom character)");
			summary.Append("Owner: " + ownerName + "\n");
			summary.Append("Plate: [" + entry.LicensePlate + "]\n");
			summary.Append("Vehicle: " + build.GetMakeAndModelName() + "\n");
			summary.Append("Class: " + entry.Class.GetDisplayName() + "\n");
			summary.Append("Color: " + (build.IsPrimaryColorCustom
				? "Custom"
				: build.PrimaryColor.ToString().SpacedWordsFromCamelCase()) + "\n");

			int armorPct = build.GetArmorPercent();
			// An armor percent of 0 prints "No"; any positive value prints the percent, such as
			// "60%".
			summary.Append("Armored: " + (armorPct > 0 ? $"{armorPct}%" : "No") + "\n");

			int engineLevel = build.GetEngineUpgradeLevel();
			bool hasTurbo = build.ToggleMods[VehicleToggleModType.Turbo];
			// The engine level and the turbo flag share one line, such as "Level 3 + Turbo" or
			// "Stock".
			summary.Append("Engine: " + (engineLevel > 0 ? $"Level {engineLevel}" : "Stock"));
			summary.Append((hasTurbo ? " + Turbo" : "") + "\n");

			int brakesLevel = build.GetBrakesUpgradeLevel();
			summary.Append("Brakes: " + (brakesLevel > 0 ? $"Level {brakesLevel}" : "Stock") + "\n");
			return summary.ToString();
		}

		#region Day-to-Day

		/// <summary>
		/// Drops all lock-zone, cooldown and problem state that belonged to the previous character,
		/// then restarts the stream timer. PlayerCharacter must be set before UpdatePlayerEntries
		/// and UpdateBlipVisibilities, because both filter by ownership.
		/// </summary>
		void UpdateCharacter()
		{
			isInLockCooldown = false;
			lockCooldown.Reset();
			lockZone.ClearTarget();
			lastUnlockedVehicle = null;

			problemVehicle = null;
			problemCooldown.Reset();

			streamInterval.Reset();

			PlayerCharacter = CharacterWatch.PlayerCharacter;
			PlayerData = Main.GetPlayerData();
			UpdatePlayerEntries();
			UpdateBlipVisibilities();
		}

		/// <summary>
		/// Uses the same filter as blips: inactive entries are always skipped, and other
		/// characters' entries only when BlipPlayerOnly is set.
		/// </summary>
		void UpdatePlayerEntries()
		{
			PlayerEntries.Clear();

			IReadOnlyList<LockedVehicleData> entries = Database.Entries;
			for (int i = 0, count = entries.Count; i < count; i++)
			{
				LockedVehicleData data = entries[i];

				if (data.IsInactive)
					continue;

				if (BlipPlayerOnly && !data.IsOwnedBy(PlayerCharacter))
					continue;

				PlayerEntries.Add(data);
			}
		}

		internal void Tick(float frameTime)
		{
			if (!IsEnabled)
				return;

			// A switch or a mission end refreshes the character and streams at once, outside the
			// interval. UpdateCharacter has just reset streamInterval, so the next timed update is
			// a full interval away.
			if (CharacterWatch.HasJustSwitched || MissionWatch.HasJustEnded)
			{
				UpdateCharacter();
				UpdateStreaming();
			}
			else if (streamInterval.CheckForElapse(frameTime))
			{
				UpdateStreaming();
			}

			// The lock zone runs every frame, whatever the streaming branch did.
			TickLockZone(frameTime);
		}

		bool IsLockableType(Vehicle vehicle)
		{
			// Limits locking to cars, motorcycles and quad bikes; the same test runs when a target
			// is picked and again in validation.
			return vehicle.IsAutomobile || vehicle.IsMotorcycle || vehicle.IsQuadBike;
		}

		/// <summary>
		/// Installed as the zone's Predicate. Every condition must hold for the zone to act.
		/// allowUnlockDuringMission only opens the zone during missions; ValidateLockChangeAttempt
		/// still rejects locking then.
		/// </summary>
		bool LockZonePredicate(ActivationZone zone)
		{
			return (MissionWatch.IsOffMission || allowUnlockDuringMission)
				&& Game.Player.CanControlCharacter
				&& !Game.Player.IsUsingPhone()
				&& !isLockingDisabled
				&& !isInLockCooldown
				&& !LockAction.IsPerforming
				&& problemVehicle == null
				&& (Main.GarageVisit.IsInert && Main.MechanicVisit.IsInert)
				&& !Main.IsAnyMenuOpen
				&& !PlayerCharacter.IsEnteringVehicle
				&& !PlayerCharacter.IsExitingVehicle
				&& !PlayerCharacter.IsInVehicle()
				&& zone.TryGetExtantAndAliveTargetEntity(out Vehicle targetVehicle)
				&& targetVehicle.Driver == null
				&& !Main.Insurance.VehiclePickup.Matches(targetVehicle);
		}

		void TickLockZone(float frameTime)
		{
			// Each cooldown timer advances only while its state is set, and clearing the flag ends
			// the cooldown.
			if (isInLockCooldown && lockCooldown.CheckForElapse(frameTime))
			{
				isInLockCooldown = false;
			}

			if (problemVehicle != null && problemCooldown.CheckForElapse(frameTime))
			{
				problemVehicle = null;
			}

			if (TryFindLockTarget(out Vehicle targetVehicle, out LockedVehicleData targetEntry,
				out LockOption targetOption, out LockSubject targetSubject))
			{
				// The target and prompt are set only when the target vehicle changes, not every
				// frame. The prompt wording depends on whether the vehicle would be unlocked or
				// locked.
				if (!lockZone.IsTargeting(targetVehicle))
				{
					lockZone.SetTarget(targetVehicle, lockZoneRadius, lockZoneBuffer);
					if (lockZone.PromptEnabled)
					{
						if (targetOption == LockOption.Unlock)
						{
							lockZone.SetPrompt("to unlock " + targetEntry.DisplayName, lockPromptSound ? BeepType.PressingUp : BeepType.None);
						}
						else
						{
							lockZone.SetPrompt("to lock " + LockedVehicleData.GetDisplayName(targetVehicle), lockPromptSound ? BeepType.Exit : BeepType.None);
						}
					}
				}
			}

			// targetOption comes from this frame's search. If no target was found, it is None and
			// AttemptLockChange returns false at once.
			if (lockZone.WatchForSelection(PlayerCharacter.Position))
			{
				AttemptLockChange(lockZone.TargetEntity as Vehicle, targetOption);
			}
		}

		/// <summary>
		/// Candidates are the character's last vehicle, the last unlocked vehicle, and the
		/// streamed-in entries this character owns. The nearest one is kept, then checked against
		/// the radius, the problem vehicle, being alive, its type and being still. For example,
		/// with a last vehicle at 3.0 m, an owned locked entry at 2.0 m and a 3.5 m radius, the
		/// entry wins and becomes an Unlock target.
		/// </summary>
		bool TryFindLockTarget(out Vehicle targetVehicle, out LockedVehicleData targetEntry, out LockOption targetOption, out LockSubject targetSubject)
		{
			if (!PlayerCharacter.IsOnFoot)
			{
				targetVehicle = null;
				targetEntry = null;
				targetOption = LockOption.None;
				targetSubject = LockSubject.None;
				return false;
			}

			Vector3 playerPos = PlayerCharacter.Position;
			Vehicle closest = null;
			float closestDistance = float.MaxValue;
			LockSubject closestSubject = LockSubject.None;

			Vehicle lastVeh = PlayerCharacter.LastVehicle;
			if (lastVeh?.Exists() == true)
			{
				float distance = lastVeh.Position.DistanceTo(playerPos);
				if (distance < closestDistance)
				{
					closest = lastVeh;
					closestDistance = distance;
					closestSubject = LockSubject.LastVehicle;
				}
			}

			// The last unlocked vehicle is skipped when it is the same as the last vehicle, so it
			// is not measured twice.
			if (lastUnlockedVehicle != lastVeh)
			{
				lastVeh = lastUnlockedVehicle;
				if (lastVeh?.Exists() == true)
				{
					float distance = lastVeh.Position.DistanceTo(playerPos);
					if (distance < closestDistance)
					{
						closest = lastVeh;
						closestDistance = distance;
						closestSubject = LockSubject.LastUnlockedVehicle;
					}
				}
			}

			for (int i = 0, count = StreamedIn.Count; i < count; i++)
			{
				LockedVehicleData entry = StreamedIn[i];
				if (entry.IsKnownAndExtant() && entry.IsOwnedBy(PlayerCharacter))
				{
					lastVeh = entry.Vehicle;
					float distance = lastVeh.Position.DistanceTo(playerPos);
					if (distance < closestDistance)
					{
						closest = lastVeh;
						closestDistance = distance;
					}
				}
			}

			if (closest != null && closestDistance <= lockZoneRadius && closest != problemVehicle && closest.IsAlive && IsLockableType(closest) && !closest.IsMoving(epsilon: 0.01f))
			{
				targetVehicle = closest;
				// An exact match for this character means the target is unlocked; anything else is
				// offered for locking, and validation decides later.
				if (Database.TryGetExact(closest, PlayerCharacter, out targetEntry))
				{
					targetOption = LockOption.Unlock;
					targetSubject = LockSubject.LockedVehicle;
				}
				else
				{
					targetOption = LockOption.Lock;
					targetSubject = closestSubject;
				}
				return true;
			}

			targetVehicle = null;
			targetEntry = null;
			targetOption = LockOption.None;
			targetSubject = LockSubject.None;
			return false;
		}

		#region Lock/Unlock actions

		/// <summary>
		/// On rejection, the reason is shown, the zone target is cleared, and the vehicle becomes
		/// the problem vehicle. That blocks both the predicate and target selection until
		/// problemCooldown elapses.
		/// </summary>
		bool AttemptLockChange(Vehicle vehicle, LockOption option)
		{
			if (option == LockOption.None)
				return false;

			if (ValidateLockChangeAttempt(vehicle, option, out string problem))
			{
				LockAction.Perform(vehicle, option);
				return true;
			}
			else
			{
				Main.ShowHelp(problem, beep: BeepType.Error);
				lockZone.ClearTarget();
				problemVehicle = vehicle;
				return false;
			}
		}

		/// <summary>
		/// Checks run in a fixed order: mission rules, then active garage and mechanic visits, then
		/// option-specific rules. The first failure sets the problem message that is shown.
		/// </summary>
		bool ValidateLockChangeAttempt(Vehicle vehicle, LockOption option, out string problem)
		{
			if (MissionWatch.IsOnMission)
			{
				// With unlock-during-mission allowed, only locking is rejected on a mission;
				// unlocking goes on to the later checks.
				if (allowUnlockDuringMission)
				{
					if (option == LockOption.Lock)
					{
						problem = "Cannot lock vehicles while a mission is active.";
						return false;
					}
				}
				else
				{
					problem = "Cannot lock or unlock vehicles while a mission is active.";
					return false;
				}
			}

			if (Main.GarageVisit.IsActive)
			{
				problem = "Cannot lock or unlock vehicles during a garage visit.";
				return false;
			}

			if (Main.MechanicVisit.IsActive)
			{
				problem = "Cannot lock or unlock vehicles until " + Main.MechanicSpec.PrettyName + "'s visit is over.";
				return false;
			}

			switch (option)
			{
					case LockOption.None:
					{
						problem = "Cannot lock or unlock " + LockedVehicleData.GetDisplayName(vehicle) + ".";
						return false;
					}
					case LockOption.Lock:
					{
						// A full database rejects new locks no matter where the vehicle is.
						if (Database.Count >= Database.Capacity)
						{
							problem = $"Can't lock {LockedVehicleData.GetDisplayName(vehicle)}. The limit of locked vehicles ({Database.Capacity}) has been reached.";
							return false;
						}

						// StreamedIn holds the entries kept near the player at the last streaming
						// update, so its count stands for the locked vehicles in the streamed
						// area.
						if (streamLimit > 0 && StreamedIn.Count >= streamLimit)
						{
							problem = $"Can't lock {LockedVehicleData.GetDisplayName(vehicle)} here. There are already {streamLimit} vehicles locked within a {GameDistance.Format(streamRadius)} area of it.";
							return false;
						}

						if (!IsLockableType(vehicle))
						{
							problem = "Can't lock a vehicle of this type.";
							return false;
						}

						// Vehicles whose doors are already locked or cannot be entered are turned
						// away.
						VehicleLockStatus lockStatus = vehicle.LockStatus;
						if (lockStatus == VehicleLockStatus.Locked
						 || lockStatus == VehicleLockStatus.LockedForPlayer
						 || lockStatus == VehicleLockStatus.CannotBeTriedToEnter)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + ".";
							return false;
						}

						if (Database.TryGet(vehicle, out LockedVehicleData lockedEntry))
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + ". It is already locked by " + PlayerId.GetNameTermOf(lockedEntry.Owner, "someone else") + ".";
							return false;
						}

						// An insured vehicle can only be locked by its policy holder's character.
						if (Main.Insurance.TryLookupPolicyHolder(vehicle, out uint policyHolder)
							&& !PlayerCharacter.IsSameAs(policyHolder))
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + ". It is insured by " + PlayerId.GetNameTermOf(policyHolder, "someone else") + ".";
							return false;
						}

						if (vehicle.Driver != null || vehicle.PassengerCount > 0)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + " while it's occupied.";
							return false;
						}

						if (vehicle.IsDead)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + ". It's totalled.";
							return false;
						}

						if (vehicle.IsInAir)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + " while it's in the air.";
							return false;
						}

						if (!vehicle.IsOnAllWheels)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + " while its wheels are off the ground.";
							return false;
						}

						if (vehicle.IsInWater)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + " while it's in the water.";
							return false;
						}

						if (vehicle.IsUpsideDown)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + " while it isn't upright.";
							return false;
						}

						if (vehicle.IsOnFire)
						{
							problem = "Can't lock " + LockedVehicleData.GetDisplayName(vehicle) + " while it's burning.";
							return false;
						}

						break;
					}
					case LockOption.Unlock:
					{
						// Unlock needs an exact database entry for this vehicle, and the entry
						// must be owned by the current character.
						if (!Database.TryGetExact(vehicle, out LockedVehicleData entry))
						{
							problem = "Can't unlock " + LockedVehicleData.GetDisplayName(vehicle) + ".";
							return false;
						}

						if (!entry.IsOwnedBy(PlayerCharacter))
						{
							problem = "Can't unlock " + entry.DisplayName + ". It was locked by someone else.";
							return false;
						}

						break;
					}
			}

			problem = null;
			return true;
		}

		/// <summary>
		/// Also takes the entry out of this frame's StreamedIn and PlayerEntries, so targeting and
		/// the menu drop it right away.
		/// </summary>
		internal void Depersist(Vehicle vehicle)
		{
			Database.Depersist(vehicle, out LockedVehicleData entry);
			PlayerEntries.Remove(entry);
			streamingFrame.Now.StreamedIn.Remove(entry);
		}

		internal void Depersist(LockedVehicleData entry)
		{
			// The placeholder blip is removed before the database call, because
			// ClearPlaceholderBlip only acts while the entry is still active.
			ClearPlaceholderBlip(entry);
			Database.Depersist(entry);
			PlayerEntries.Remove(entry);
			streamingFrame.Now.StreamedIn.Remove(entry);
		}

		internal void Unlock(Vehicle vehicle)
		{
			Depersist(vehicle);

			// The insurance policy, if any, is marked as being back with its owner.
			if (PlayerData.Policies.TryFindPolicyFor(vehicle, out Policy policy))
			{
				policy.Status = PolicyState.WasWithOwner;
			}

			// Keeps the freed vehicle as a lock candidate in TryFindLockTarget.
			lastUnlockedVehicle = vehicle;

			OnLockChangePerformed();
			if (enableLockConfirm)
			{
				Main.ShowHelp(LockedVehicleData.GetDisplayName(vehicle) + " is unlocked.", lockConfirmationTime, lockConfirmSound ? BeepType.PressingUp : BeepType.None);
			}
		}

		internal void Lock(Vehicle vehicle)
		{
			// Closes up and turns off the vehicle before it is stored.
			vehicle.CloseUpTurnOff();

			InsuredVehicleTracker tracker = Main.Insurance.VehiclePickup;
			// A vehicle that the insurance pickup tracker is following is released from it before
			// being locked.
			if (tracker.Matches(vehicle))
				tracker.Release();

			Database.Persist(PlayerCharacter, vehicle, out LockedVehicleData entry);
			UpdateBlipVisibility(entry);
			PlayerEntries.Add(entry);
			// The vehicle is already in the world, so its entry goes straight into StreamedIn,
			// with no spawn or placeholder.
			streamingFrame.Now.StreamedIn.Add(entry);

			if (PlayerData.Policies.TryFindPolicyFor(vehicle, out Policy policy))
			{
				policy.Status = PolicyState.Persisted;
			}

			PlayerCharacter.ForgetLastVehicle();

			OnLockChangePerformed();
			if (enableLockConfirm)
			{
				Main.ShowHelp(entry.DisplayName + " is locked.", lockConfirmationTime, lockConfirmSound ? BeepType.Exit : BeepType.None);
			}
		}

		internal void OnLockChangePerformed()
		{
			// Clears the target and starts the lock cooldown, which keeps the zone closed for
			// lockCooldownTime.
			lockZone.ClearTarget();
			isInLockCooldown = true;
			// The index of locked vehicles (and the policy status) is kept in the memory file.
			Main.SaveMemory(writeToDisk: false);
		}

		#endregion
		#region Streaming

		/// <summary>
		/// Exposes the buffer swap state, which flips on every completed UpdateStreaming.
		/// </summary>
		internal bool StreamingTickTock
			=> streamingFrame.SwapState;

		internal IReadOnlyList<LockedVehicleData> StreamedIn
			=> streamingFrame.Now.StreamedIn;

		internal IReadOnlyList<LockedVehicleData> StreamedOut
			=> streamingFrame.Now.StreamedOut;

		internal IReadOnlyDictionary<LockedVehicleData, int> QueuedSpawns
			=> streamingFrame.Now.SpawnQueue;

		/// <summary>
		/// Despawns every streamed-in entry, gives it a placeholder blip and marks it streamed out.
		/// It then releases the models held for queued spawns and empties the queue. Only the Now
		/// buffer is changed.
		/// </summary>
		internal void StreamOutAll()
		{
			List<LockedVehicleData> streamedIn  = streamingFrame.Now.StreamedIn;
			List<LockedVehicleData> streamedOut = streamingFrame.Now.StreamedOut;
			Dictionary<LockedVehicleData, int> spawnQueue = streamingFrame.Now.SpawnQueue;

			for (int count = streamedIn.Count, i = 0; i < count; i++)
			{
				LockedVehicleData entry = streamedIn[i];
				entry.Despawn();
				streamedOut.Add(entry);
				SetPlaceholderBlip(entry);
			}
			streamedIn.Clear();

			if (spawnQueue.Count > 0)
			{
				foreach (KeyValuePair<LockedVehicleData, int> kvp in spawnQueue)
				{
					ModelUtil.MarkAsNoLongerNeeded(hashKey: kvp.Value);
				}
			}
			spawnQueue.Clear();
		}

		/// <summary>
		/// Does nothing while streaming is disabled. Inactive entries are not carried into Next, so
		/// removed entries leave every list at the next update.
		/// </summary>
		void UpdateStreaming()
		{
			if (isStreamingDisabled)
				return;

			// current framestate
			IReadOnlyList<LockedVehicleData> curStreamin = streamingFrame.Now.StreamedIn;
			IReadOnlyList<LockedVehicleData> curStreamout = streamingFrame.Now.StreamedOut;
			IReadOnlyDictionary<LockedVehicleData, int> curQueue = streamingFrame.Now.SpawnQueue;
			List<LockedVehicleData> nextStreamin = streamingFrame.Next.StreamedIn;
			List<LockedVehicleData> nextStreamout = streamingFrame.Next.StreamedOut;
			Dictionary<LockedVehicleData, int> nextQueue = streamingFrame.Next.SpawnQueue;

			streamingFrame.Next.Clear();

			Vector3 playerPosition = PlayerCharacter.Position;
			// The player's interior is passed to each nearby check, together with the position and
			// the radius.
			int interior = GTA.Native.Function.Call<int>(GTA.Native.Hash.GET_INTERIOR_FROM_ENTITY, PlayerCharacter.Handle);

			// check streamed-in entries first
			for (int count = curStreamin.Count, j = 0; j < count; j++)
			{
				LockedVehicleData entry = curStreamin[j];

				// Inactive entries are left out of Next, which drops them from streaming.
				if (entry.IsInactive)
				{
					// do nothing
				}
				else if (!entry.IsNearbyAndPlacementAvailable(playerPosition, streamRadius, interior))
				{
					entry.Despawn();
					nextStreamout.Add(entry);
					SetPlaceholderBlip(entry);
				}
				else if (entry.IsKnownAndExtant() || curQueue.ContainsKey(entry) || entry.FindInWorld(out _))
				{
					nextStreamin.Add(entry);
				}
				else
				{
					// A nearby entry whose vehicle has gone is moved out. The next update sees it
					// as a nearby streamed-out entry and spawns it again.
					nextStreamout.Add(entry);
					SetPlaceholderBlip(entry);
				}
			}

			// then check streamed-out entries
			for (int count = curStreamout.Count, i = 0; i < count; i++)
			{
				LockedVehicleData entry = curStreamout[i];

				if (entry.IsInactive)
				{
					// do nothing
				}
				else if (!entry.IsNearbyAndPlacementAvailable(playerPosition, streamRadius, interior))
				{
					nextStreamout.Add(entry);
					SetPlaceholderBlip(entry);
				}
				else
				{
					ClearPlaceholderBlip(entry);

					// check to see if the vehicle has already been restored in the world (i.e. it's a player vehicle)
					if (!entry.IsKnownAndExtant() && !curQueue.ContainsKey(entry) && !entry.FindInWorld(out _))
					{
						// Failed to find the vehicle in the world, so it must be spawned
						int modelHash = (int)entry.ModelHash;
						ModelUtil.Request(modelHash);
						if (ModelUtil.IsLoaded(modelHash))
						{
							entry.Spawn();
							UpdateBlipVisibility(entry);
						}
						else
						{
							nextQueue.Add(entry, modelHash);
						}
					}
					nextStreamin.Add(entry);
				}
			}
			
			// then check for model loads from the spawn queue
			if (curQueue.Count > 0)
			{
				foreach (KeyValuePair<LockedVehicleData, int> kvp in curQueue)
				{
					LockedVehicleData entry = kvp.Key;
					int modelHash = kvp.Value;

					if (ModelUtil.IsLoaded(modelHash))
					{
						// A model that loaded for an entry which has since left the stream area is
						// released instead of spawned.
						if (nextStreamin.Contains(entry))
						{
							entry.Spawn();
							UpdateBlipVisibility(entry);
						}
						else
						{
							// streamed back out before the load could complete
							ModelUtil.MarkAsNoLongerNeeded(modelHash);
						}
					}
					else if (!nextQueue.ContainsKey(entry))
					{
						nextQueue.Add(entry, modelHash);
					}
				}
			}

			streamingFrame.Swap();
		}

		/// <summary>
		/// A spawned vehicle uses the entry's own blip, and an unspawned one uses its placeholder,
		/// which must still exist. Null or inactive entries have no blip.
		/// </summary>
		bool TryGetBlip(LockedVehicleData entry, out Blip blip)
		{
			if (entry == null || entry.IsInactive)
			{
				blip = null;
				return false;
			}

			if (entry.IsKnownAndExtant())
			{
				if (entry.TryGetBlip(out blip))
					return true;
			}
			else
			{
				if (placeholderBlips.TryGetValue(entry.DisplayName, out blip)
					&& blip != null && blip.Exists())
				{
					return true;
				}
			}
			blip = null;
			return false;
		}

		/// <summary>
		/// Entries in a disjoint dynamic interior are always hidden. Otherwise the mode applies,
		/// and under the current-character filter, other owners' entries are hidden.
		/// </summary>
		internal BlipDisplayType GetBlipDisplayFor(LockedVehicleData entry)
		{
			if (entry.IsInDisjointDynamicInterior)
				return BlipDisplayType.Hidden;

			if (!BlipPlayerOnly)
				return BlipMode;

			// by player
			if (!entry.IsOwnedBy(PlayerCharacter))
				return BlipDisplayType.Hidden;

			return BlipMode;
		}

		void UpdateBlipVisibilities()
		{
			IReadOnlyList<LockedVehicleData> entries = Database.Entries;
			for (int i = 0, count = entries.Count; i < count; i++)
			{
				UpdateBlipVisibility(entries[i]);
			}
		}

		void UpdateBlipVisibility(LockedVehicleData entry)
		{
			// The entry stores the unfiltered mode, while its live blip gets the filtered display
			// type.
			entry.BlipDisplay = BlipMode;
			if (TryGetBlip(entry: entry, blip: out Blip blip))
			{
				blip.DisplayType = GetBlipDisplayFor(entry);
			}
		}

		/// <summary>
		/// PlayerEntries is rebuilt too, because it uses the same ownership filter as the blips.
		/// </summary>
		void ChangeBlipPlayerOnly(bool flag)
		{
			BlipPlayerOnly = flag;
			UpdateBlipVisibilities();
			UpdatePlayerEntries();
			Main.SaveMemory(writeToDisk: false);
		}

		void ChangeBlipMode(BlipDisplayType blipMode)
		{
			BlipMode = blipMode;
			UpdateBlipVisibilities();
			Main.SaveMemory(writeToDisk: false);
		}

		void SetPlaceholderBlip(LockedVehicleData entry)
		{
			if (entry.IsInactive)
				return;

			// A placeholder is allocated the first time a name is seen and reused after that, with
			// its display type refreshed on every call.
			if (!placeholderBlips.TryGetValue(entry.DisplayName, out Blip blip))
			{
				blip = Blips.AllocatePersistentBlip(sprite: entry.BlipSprite, name: entry.BlipName, position: entry.Position);
				blip.IsShortRange = true;
				blip.Color = entry.BlipColor;
				placeholderBlips.Add(entry.DisplayName, blip);
			}
			blip.DisplayType = GetBlipDisplayFor(entry);
		}

		void ClearPlaceholderBlip(LockedVehicleData entry)
		{
			// Only active entries that have a placeholder are affected; the blip is freed and its
			// key removed together.
			if (entry.IsActive && placeholderBlips.TryGetValue(entry.DisplayName, out Blip blip))
			{
				Blips.RemovePersistentBlip(blip);
				placeholderBlips.Remove(entry.DisplayName);
			}
		}

		void UpdateBlipPlayerOnlyItem(object sender, CancelEventArgs eventArgs)
		{
			if (BlipPlayerOnlyOptions.TryFindKey(value: BlipPlayerOnly, out string key))
			{
				BlipPlayerOnlyItem.SelectedItem = key;
			}
		}

		/// <summary>
		/// Returns true for any policy with an entry, even if its vehicle is not spawned; in that
		/// case the vehicle is null.
		/// </summary>
		internal bool TryGetPolicyEntry(Policy policy, out LockedVehicleData entry, out Vehicle vehicle)
		{
			if (Database.TryGet(policy, out entry))
			{
				vehicle = entry.IsKnownAndExtant() ? entry.Vehicle : null;
				return true;
			}
			else
			{
				vehicle = null;
				return false;
			}
		}

		#endregion
		#region Settings

		internal void Load(DataFile file, string section, CultureInfo culture)
		{
			// The blip settings are read even when the manager is disabled, but the database is
			// loaded only when it is enabled.
			BlipMode = file.GetValue(section, "BlipMode", BlipMode);
			BlipPlayerOnly = file.GetValue(section, "BlipPlayerOnly", BlipPlayerOnly);
			if (!IsEnabled)
				return;

			Database.Load(file, section, culture);

			IReadOnlyList<LockedVehicleData> entries = Database.Entries;
			// Each loaded entry gets the current blip mode, since per-entry filtering happens only
			// when blips are updated.
			for (int i = 0, count = entries.Count; i < count; i++)
			{
				entries[i].BlipDisplay = BlipMode;
			}
		}

		internal void Save(DataFile file, string section, CultureInfo culture)
		{
			// The blip settings are saved even when the manager is disabled; the database is saved
			// only when it is enabled.
			file.SetValue(section, "BlipMode", BlipMode);
			file.SetValue(section, "BlipPlayerOnly", BlipPlayerOnly);
			if (!IsEnabled)
				return;

			Database.Save(file, section, culture);
		}

		internal void LoadSettings(DataFile file, string section, CultureInfo culture)
		{
			// A disabled manager makes Initialize, Tick and database loading return early.
			IsEnabled = file.GetValue(section, "Enabled", IsEnabled);

			lockCustomKey = file.GetValue(section, "LockCustomKey", lockCustomKey);

			enableLockPrompt = file.GetValue(section, "EnableLockPrompt", enableLockPrompt);
			enableLockConfirm = file.GetValue(section, "EnableLockConfirm", enableLockConfirm);
			lockPromptSound = file.GetValue(section, "LockPromptSound", lockPromptSound);
			lockConfirmSound = file.GetValue(section, "LockConfirmSound", lockConfirmSound);
			// Out-of-range values are clamped; a radius of 10 becomes 5.0, and one of 1 becomes
			// 2.0.
			lockZoneRadius = file.GetValue(section, "LockRadius", lockZoneRadius, culture).Bounded(min: lockZoneRadius_MIN, max: lockZoneRadius_MAX);

			allowUnlockDuringMission = file.GetValue(section, "AllowUnlockDuringMission", allowUnlockDuringMission);

			streamRadius = file.GetValue(section, "StreamRadius", streamRadius, culture).Bounded(min: streamRadius_MIN, max: streamRadius_MAX);
			// Clamped to 250–1500 ms, but only applied when Initialize builds the timer.
			streamIntervalLength = file.GetValue(section, "StreamInterval", streamIntervalLength, culture).Bounded(min: streamIntervalLength_MIN, max: streamIntervalLength_MAX);
			// Clamped to 0–50; 0 turns the area limit off.
			streamLimit = file.GetValue(section, "StreamLimit", streamLimit, culture).Bounded(min: streamLimit_MIN, max: streamLimit_MAX);
		}

		internal void SaveSettings(DataFile file, string section, CultureInfo culture)
		{
			file.SetValue(section, "Enabled", IsEnabled);

			file.SetValue(section, "LockCustomKey", lockCustomKey);

			file.SetValue(section, "EnableLockPrompt", enableLockPrompt);
			file.SetValue(section, "EnableLockConfirm", enableLockConfirm);
			file.SetValue(section, "LockPromptSound", lockPromptSound);
			file.SetValue(section, "LockConfirmSound", lockConfirmSound);
			file.SetValue(section, "LockRadius", lockZoneRadius, culture);

			file.SetValue(section, "AllowUnlockDuringMission", allowUnlockDuringMission);

			file.SetValue(section, "StreamRadius", streamRadius, culture);
			file.SetValue(section, "StreamInterval", streamIntervalLength, culture);
			file.SetValue(section, "StreamLimit", streamLimit, culture);
		}

		#endregion

		/// <summary>
		/// One buffer of streaming state. Clear empties all three collections but keeps their
		/// capacity, and UpdateStreaming calls it on Next before refilling.
		/// </summary>
		sealed class StreamingData
		{
			internal readonly List<LockedVehicleData> StreamedIn, StreamedOut;
			internal readonly Dictionary<LockedVehicleData, int> SpawnQueue;

			internal StreamingData(int capacity)
			{
				StreamedIn  = new List<LockedVehicleData>(capacity);
				StreamedOut = new List<LockedVehicleData>(capacity);
				SpawnQueue = new Dictionary<LockedVehicleData, int>(capacity);
			}

			internal void Clear()
			{
				StreamedIn.Clear();
				StreamedOut.Clear();
				SpawnQueue.Clear();
			}
		}

		#endregion
	}
}
