/*
 * Builds the menu that sends the player's insured vehicles to the insurer's garage, and carries
 * out each send. Each time the menu opens, it is rebuilt with one item for every active policy
 * that can be sent, tagged with that policy's index. Activating an item calls TrySend, which
 * checks game and mod conditions and then picks a route by policy status: a replacement for a
 * totalled car, a vehicle matched or found in the world, or an unlocked persisted vehicle. A found
 * vehicle is either deleted at once or removed during a timed fade sequence, and IsSendingAsync
 * blocks new sends and keeps the menu open until that sequence ends. Each route that completes
 * marks the policy Garaged and saves memory.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GTA;
using GTA.UI;
using LemonUI;
using LemonUI.Elements;
using LemonUI.Menus;
using Selvedex.Bebop;
using Selvedex.LemonUI;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	/// <summary>
	/// The menu component for the send-vehicle-to-garage option.
	/// </summary>
	public sealed class GarageSender
	{
		internal readonly IMainScript Main;
		internal readonly InsuranceCompany Insurance;

		/// <summary>
		/// Null until SetupMenu runs; EnableMenu, CaptureSendCommand, RestoreSendCommand, HideMenus
		/// and IsAnyMenuOpen all read it without a null check.
		/// </summary>
		internal NativeMenu SendMenu;
		private readonly TextPanel PolicyInfoPanel;
		/// <summary>
		/// The item selected when an async send began, or null if the menu was hidden then, so
		/// RestoreSendCommand knows what to reselect.
		/// </summary>
		private NativeItem LastSendCommand;
		/// <summary>
		/// True from the start of Send_Async until the last step of its sequence; it blocks new
		/// sends and cancels menu closing.
		/// </summary>
		private bool IsSendingAsync;


		#region Properties

		/// <summary>
		/// Gets the name of the company.
		/// </summary>
		internal string CompanyName => Insurance.Name;
		internal Configuration Config => Main.Config;
		internal CharacterWatcher CharacterWatch => Main.CharacterWatch;
		internal Bebop.WorkSite Bebop => Main.Bebop;
		internal Core.ILogWriter Logger => Main.Logger;
		internal InsuredVehicleTracker VehiclePickup => Insurance.VehiclePickup;

		#endregion
		#region Constructor

		/// <summary>
		/// Constructs a new instance.
		/// </summary>
		internal GarageSender(IMainScript main, InsuranceCompany insurance)
		{
			Main = main;
			Insurance = insurance;
			PolicyInfoPanel = insurance.PolicyInfoPanel;
		}

		#endregion
		#region Public Functions

		internal NativeMenu SetupMenu(ObjectPool luiObjectPool)
		{
			// Define the details for the "Send to garage" submenu.
			var menu = new NativeMenu(Main.MenuTitleText, "Send to garage",
				$"Send insured vehicles to the {CompanyName} garage. This includes those that are locked, as well as replacements for those that are totalled.");
			// Safe mode replaces the banner with a plain red rectangle as a visible marker.
			if (Config.SafeMode)
			{
				menu.Banner = new ScaledRectangle(new PointF(0, 0), new SizeF(100, 100))
				{ Color = Color.Red };
			}
			SendMenu = menu;

			// Add event handlers.
			menu.Opening += (s, e) =>
			{
				// Items are rebuilt on every open, so titles and statuses reflect the current
				// policies.
				Menu_UpdateItems(s as NativeMenu);
			};
			menu.Closing += (s, e) =>
			{
				// Closing is cancelled during an async send, so the menu stays open until the
				// sequence restores it.
				if (IsSendingAsync)
				{
					e.Cancel = true;
				}
			};
			menu.ItemActivated += (s, e) =>
			{
				Logger?.Log($"SendToGarage Menu: activation({e.Item.Title})");
			};
			luiObjectPool.Add(menu);

			// Return the menu.
			return SendMenu;
		}


		/// <summary>
		/// Rebuilds every item from the current character's policies, skipping inactive policies
		/// and those that can't be sent, then appends Back.
		/// </summary>
		private void Menu_UpdateItems(NativeMenu menu)
		{
			// Acquire parameters.
			menu.Items.Clear();
			var owner = CharacterWatch.PlayerCharacter;
			var memberData = Main.GetPlayerData(owner, addIfNew: true);
			var policies = memberData.Policies;

			// Construct a command for each potential vehicle to send.
			var currentOption = policies.FindPolicyFor(owner.CurrentVehicle ?? owner.LastVehicle);
			// indexToStart counts only the items added, not the policy position. Example: policy 0
			// is inactive, 1 can be sent, and 2 is the current car; the current car's item lands
			// at position 1.
			var indexToStart = 0;
			var policyCount = policies.Count;
			var cmdCount = 0;
			for (var i = 0; i < policyCount; i++)
			{
				var policy = policies[i];
				if (!policy.IsInactive && policy.CanBeSentToGarage)
				{
					// Tag holds policy.Index; the handlers, EnableMenu and RefreshSendCommand read
					// it back to reach the policy.
					var cmd = new NativeItem(policy.LineItemStatusText, GetSendCommandText(policy))
					{
						Panel = PolicyInfoPanel,
						Tag = policy.Index,
					};

					cmd.Selected += (s, e) => Insurance.UpdatePolicyInfoPanel((int)(s as NativeMenu).SelectedItem.Tag);
					cmd.Activated += (s, e) => SendCommand_Activate(s as NativeMenu, (int)((s as NativeMenu).SelectedItem.Tag));
					menu.Add(cmd);

					if (currentOption != null && policy == currentOption)
					{ // Start the menu on the car that's in use (if any).
						indexToStart = cmdCount;
					}
					cmdCount++;
				}
			}
			// With no sendable policies, a disabled placeholder explains why the list is empty.
			if (cmdCount == 0)
			{
				var cmd = new NativeItem(
						"(No vehicles found to send)",
						$"Every insured vehicle that could or should be in the {CompanyName} garage is already there.")
				{ Enabled = false };
				menu.Add(cmd);
			}

			// Add a Back command.
			menu.SelectedIndex = indexToStart;
			var back = new NativeItem("Back", "Go back to the previous menu.");
			// Back has no Tag, so EnableMenu(true) always re-enables it.
			back.Activated += (s, _) => (s as NativeMenu).Back();
			menu.Add(back);
		}

		/// <summary>
		/// Runs TrySend for the chosen policy, then disables its item on success or shows the error
		/// message on failure.
		/// </summary>
		private void SendCommand_Activate(NativeMenu menu, int policyIndex)
		{
			// A second send is ignored while the fade sequence runs.
			if (IsSendingAsync)
			{
				return;
			}
			if (TrySend(policyIndex, out var msg))
			{
				var item = menu.SelectedItem;
				item.Enabled = false;
				// After an async send starts, the title refresh waits until RestoreSendCommand
				// runs at the end of the sequence; on that path msg is null, so no notice is shown
				// here.
				if (!IsSendingAsync)
				{
					RefreshSendCommand(item);
				}
				if (msg != null)
				{
					Main.MenuNotifier.Update(menu, msg, MenuNotificationType.Info);
				}
			}
			else if (msg != null)
			{
				Main.MenuNotifier.Show(menu, msg, MenuNotificationType.Error);
			}
		}

		/// <summary>
		/// Disabling turns off every item. Enabling re-enables untagged items and any tagged item
		/// whose policy can still be sent, so a just-garaged policy stays disabled.
		/// </summary>
		private void EnableMenu(bool enabled)
		{
			var menu = SendMenu;
			if (enabled)
			{
				var data = Main.GetPlayerData();
				var policies = data.Policies;
				foreach (var cmd in menu.Items)
				{
					cmd.Enabled = cmd.Tag == null ||
						policies[(int)cmd.Tag].CanBeSentToGarage;
				}
			}
			else
			{
				foreach (var cmd in menu.Items)
				{
					cmd.Enabled = false;
				}
			}
		}

		private void CaptureSendCommand()
		{
			// Records null when the menu is hidden, so RestoreSendCommand then does nothing.
			LastSendCommand = SendMenu.Visible ? SendMenu.SelectedItem : null;
		}
		private void RestoreSendCommand()
		{
			if (LastSendCommand != null) // prevents selection if the menu is not open
			{
				SendMenu.SelectedItem = LastSendCommand;
				RefreshSendCommand(LastSendCommand);
				LastSendCommand = null;
			}
		}
		/// <summary>
		/// Updates the item's title from its policy's status text and redraws the info panel for
		/// that policy.
		/// </summary>
		private void RefreshSendCommand(NativeItem item)
		{
			var index = (int)item.Tag;
			var policy = Main.GetPlayerData()?.Policies[index];
			if (policy != null)
			{
				item.Title = policy.LineItemStatusText;
			}
			Insurance.UpdatePolicyInfoPanel((int)item.Tag);
		}

		#endregion
		#region Internal Commands

		internal bool IsAnyMenuOpen => SendMenu.Visible;

		internal void HideMenus()
		{
			SendMenu.Visible = false;
		}

		internal void TeardownMenus(ObjectPool luiObjectPool)
		{
			// SendMenu is null if SetupMenu never ran.
			if (SendMenu != null)
			{
				luiObjectPool.Remove(SendMenu);
			}
		}

		#endregion
		#region Functions

		/// <summary>
		/// Refuses while a mechanic visit or a garage visit is active; the mechanic visit is
		/// checked first, so its message wins when both are active.
		/// </summary>
		private bool VerifyModConditions(out string message)
		{
			if (Main.MechanicVisit.IsActive)
			{
				message = $"Cannot send vehicles to the garage until {Main.MechanicSpec.PrettyName}'s visit is over.";
				return false;
			}
			if (Main.GarageVisit.IsActive)
			{
				message = $"Cannot send vehicles to the garage until outside the garage.";
				return false;
			}
			message = null;
			return true;
		}
		/// <summary>
		/// Hack flags can skip the mission check and the wanted check one by one; otherwise a
		/// mission or any wanted level above zero blocks the send.
		/// </summary>
		private bool VerifyGameConditions(out string message)
		{
			var hacks = Main.Hacks;
			if (!hacks.SkipMissionCheck && Main.MissionWatch.IsOnMission)
			{
				message = $"Cannot send vehicles to the garage while on a mission.";
				return false;
			}
			if (!hacks.SkipWantedCheck && Game.Player.Wanted.WantedLevel > 0)
			{
				message = $"Cannot send vehicles to the garage while wanted.";
				return false;
			}
			message = null;
			return true;
		}
		/// <summary>
		/// Checks run in order and the first failure sets the message. A dead vehicle skips every
		/// later check and passes, so a wreck can be sent even while burning or in water.
		/// </summary>
		private bool VerifyVehicleConditions(Ped owner, Vehicle vehicle, Policy policy, out string message)
		{
			message = null;
			if (vehicle == null || !vehicle.Exists())
			{
				message = $"Cannot find the vehicle to send to the {CompanyName} garage.";
				return false;
			}
			if (policy == null || policy.IsInactive)
			{
				message = $"{owner.GetNameTermOf("The current character")} is not insuring the {vehicle.GetModelName()}";
				return false;
			}
			if (vehicle.IsDead)
			{ // IsDestroyed just checks BodyHealth. This is the best test.
				// Do nothing.
			}
			else if (vehicle.IsInWater)
			{
				message = $"Cannot send {policy.LineItemText} to the garage while it is in the water.";
				return false;
			}
			else if (vehicle.IsOnFire)
			{
				message = $"Cannot send {policy.LineItemText} to the garage while it is burning.";
				return false;
			}
			else if (vehicle.IsInAir)
			{
				message = $"Cannot send {policy.LineItemText} to the garage while it is in the air.";
				return false;
			}
			else if (vehicle.Driver != null && vehicle.Driver != owner)
			{
				message = $"Cannot send {policy.LineItemText} to the garage with someone else at the wheel.";
				return false;
			}
			else if (vehicle.PassengerCount > 0)
			{
				message = $"Cannot send {policy.LineItemText} to the garage with passengers within.";
				return false;
			}
			else if (vehicle.IsMoving(0.01f))
			{
				message = $"Cannot send {policy.LineItemText} to the garage while it is moving.";
				return false;
			}
			return true;
		}

		#endregion
		#region Subprocedures

		/// <summary>
		/// Totalled takes precedence over persisted, so a totalled, locked vehicle is offered as a
		/// replacement.
		/// </summary>
		private string GetSendCommandText(Policy policy)
		{
			if (policy.IsTotalled)
			{
				return $"Send a replacement for {policy.LineItemText} to the {CompanyName} garage.";
			}
			if (policy.IsPersisted)
			{
				return $"Unlock & send {policy.LineItemText} to the {CompanyName} garage.";
			}
			return $"Send {policy.LineItemText} to the {CompanyName} garage.";
		}
		private string GetSentConfirmText(Policy policy)
		{
			if (policy.IsTotalled)
			{
				return $"{policy.LineItemText}'s replacement has been sent to the {CompanyName} garage.";
			}
			if (policy.IsPersisted)
			{
				return $"{policy.LineItemText} has been unlocked and sent to the {CompanyName} garage.";
			}
			return $"{policy.LineItemText} has been sent to the {CompanyName} garage.";
		}

		/// <summary>
		/// Attempts to store or unlock and store the policy vehicle in the company garage.
		/// </summary>
		public bool TrySend(int policyIndex, out string message)
		{
			// Game checks run first, so on a mission during a garage visit the mission message is
			// returned.
			if (!VerifyGameConditions(out message) || !VerifyModConditions(out message))
			{
				return false;
			}
			var owner = CharacterWatch.PlayerCharacter;
			var player = Main.GetPlayerData(owner, addIfNew: false);
			var policy = player.Policies[policyIndex];

			Logger?.Log($"SendToGarage: init-status({policy.Status}), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
			// The first status in this chain that matches picks the route: the current vehicle for
			// IsWithOwner, the last vehicle for WasWithOwner, the pickup vehicle for
			// IsAwaitingPickup. Each of these falls back to a world search if the candidate
			// doesn't match.
			if (policy.IsTotalled)
			{
				return Send_Replacement(policy, out message);
			}
			else if (policy.IsWithOwner)
			{
				return TrySend_ByMatchOrFind(owner, owner.CurrentVehicle, policy, out message);
			}
			else if (policy.WasWithOwner)
			{
				return TrySend_ByMatchOrFind(owner, owner.LastVehicle, policy, out message);
			}
			else if (policy.IsAwaitingPickup)
			{
				return TrySend_ByMatchOrFind(owner, VehiclePickup.Vehicle, policy, out message);
			}
			else if (policy.IsPersisted)
			{
				return TrySend_ByUnlock(owner, policy, out message);
			}
			// There are several other conditions that would lead here.
			Logger?.Log($"SendToGarage: init-fail({policy.Status}), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
			// Any other status goes straight to a world search.
			return TrySend_ByFind(owner, policy, out message);
		}

		private bool TrySend_ByMatchOrFind(Ped owner, Vehicle vehicle, Policy policy, out string message)
		{
			// The vehicle is accepted only if it exists and matches the policy, wrecked ones too;
			// otherwise the search runs across the world.
			Vehicle matched(Policy p, Vehicle v) => v?.Exists() == true && p.Matches(v, matchDead: true) ? v : null;
			// The vehicle sent is the candidate passed in, which matched has just confirmed exists
			// and belongs to the policy.
			if (matched(policy, vehicle)?.Exists() == true)
			{
				Logger?.Log($"SendToGarage: matched(existing-vehicle), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
				return Send(owner, vehicle, policy, out message);
			}
			return TrySend_ByFind(owner, policy, out message);
		}

		private bool TrySend_ByFind(Ped owner, Policy policy, out string message)
		{
			if (policy.TryFindVehicleInWorld(out Vehicle v, matchDead: true) && v.Exists())
			{
				Logger?.Log($"SendToGarage: found(existing-vehicle), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
				return Send(owner, v, policy, out message);
			}
			// When no vehicle is found, the policy is still marked Garaged without touching the
			// world.
			return Send_NoVehicle(policy, out message);
		}

		private bool TrySend_ByUnlock(Ped owner, Policy policy, out string message)
		{
			// A locked vehicle can have a lock entry but no live entity; that case is finished
			// from the entry alone.
			if (Main.LockedVehicles.TryGetPolicyEntry(policy, out var lockData, out var vehicle))
			{
				if (vehicle == null) // already gone, the global entity wasn't reset
				{
					// Depersisting by lock data removes the lock when no entity exists to pass.
					Main.LockedVehicles.Depersist(lockData);
					message = GetSentConfirmText(policy);
					policy.Status = PolicyState.Garaged;
					Logger?.Log($"SendToGarage: complete(streamed-out-locked-vehicle), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
					Main.SaveMemory(false);
					return true;
				}
				// The conditions are checked before depersisting, so a refused send leaves the
				// lock in place.
				if (!VerifyVehicleConditions(owner, vehicle, policy, out message))
				{
					return false;
				}
				Main.LockedVehicles.Depersist(vehicle);
				Logger?.Log($"SendToGarage: depersisted(streamed-in-locked-vehicle), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
				// Send checks the vehicle conditions again before removing it.
				return Send(owner, vehicle, policy, out message);
			}
			return Send_NoVehicle(policy, out message);
		}

		/// <summary>
		/// Example: the player is on foot and the vehicle is off-screen at 25 units, so the send is
		/// immediate; at 8 units it runs async.
		/// </summary>
		private bool ShouldSendAsync(Ped owner, Vehicle vehicle)
		{
			return vehicle == owner.CurrentVehicle
				|| vehicle.IsOnScreen
				|| vehicle.DistanceTo(owner) <= 10.0f;
		}

		/// <summary>
		/// Runs any of the post-unlock suggested operations.
		/// </summary>
		private bool Send(Ped owner, Vehicle vehicle, Policy policy, out string message)
		{
			// Sending a vehicle may seem simple, but there are many permuations and possibilities that should be addressed.
			// It's also important to quantify the amount of time that each scenario takes.
			//    instant: Owner is in a different vehicle (this includes the on-foot state), and the target vehicle is off-screen.
			//       Fades and delays should be avoided when possible, to preserve the illusion of real-world behaviors.
			//    async: Owner is in the target vehicle, or is on the same scene.

			if (!VerifyVehicleConditions(owner, vehicle, policy, out message))
			{
				return false;
			}
			if (!ShouldSendAsync(owner, vehicle))
			{
				return Send_Immediate(owner, vehicle, policy, out message);
			}
			// The confirmation is shown by the sequence's last step instead, once the fade is
			// over.
			message = null;
			return Send_Async(owner, vehicle, policy);
		}

		/// <summary>
		/// Nothing in the world changes; the claim count goes up by one for each replacement.
		/// </summary>
		private bool Send_Replacement(Policy policy, out string message)
		{
			message = GetSentConfirmText(policy);
			policy.Status = PolicyState.Garaged;
			policy.ClaimCount++;
			Logger?.Log($"SendToGarage: complete(replacement), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
			Main.SaveMemory(false);
			return true;
		}

		private bool Send_NoVehicle(Policy policy, out string message)
		{
			message = GetSentConfirmText(policy);
			policy.Status = PolicyState.Garaged;
			Logger?.Log($"SendToGarage: complete(vehicle-not-found), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
			Main.SaveMemory(false);
			return true;
		}
		/// <summary>
		/// Pickup tracking and the last-vehicle link are cleared before deleting, so neither still
		/// points at the deleted entity.
		/// </summary>
		private bool Send_Immediate(Ped owner, Vehicle vehicle, Policy policy, out string message)
		{
			VehiclePickup.Release(owner, vehicle);
			owner.ForgetLastVehicle();
			message = GetSentConfirmText(policy);
			policy.Status = PolicyState.Garaged;
			vehicle.MarkAsNoLongerNeeded();
			vehicle.Delete();
			Logger?.Log($"SendToGarage: complete(instant), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
			Main.SaveMemory(false);
			return true;
		}
		/// <summary>
		/// Returns true as soon as the sequence is queued; the status change and the save happen
		/// later, inside the sequence.
		/// </summary>
		private bool Send_Async(Ped owner, Vehicle vehicle, Policy policy)
		{
			// This method is imperfect, because the Continuity class doesn't pause for modal menus.
			// As a result, the confirmation and delays are only honored if the testing was already completed when the ensuing menu closes.
			IsSendingAsync = true;
			var confirmation = GetSentConfirmText(policy);
			// The earlier invincibility is restored in the last step rather than simply switched
			// off.
			var ownerWasInvincible = owner.IsInvincible;
			owner.IsInvincible = true;
			Logger?.Log($"SendToGarage: begun(fade-out), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
			// The watch disables all controls each frame. The steps are: leave the vehicle
			// (waiting up to 1500 ms), fade out for 750 ms, delete the vehicle and save, pause 500
			// ms, then fade in for 750 ms.
			Bebop.Perform("SendToGarage", Start => Start
				.withWatch(Watch => Game.DisableAllControlsThisFrame())

				.Do(_ =>
				{
					// The selection is captured before the items are disabled, so it can be put
					// back afterwards.
					CaptureSendCommand();
					EnableMenu(false);
					VehiclePickup.Release(owner, vehicle);
					// The last-vehicle link is cleared only when it points at this vehicle.
					if (vehicle == owner.LastVehicle)
					{
						owner.ForgetLastVehicle();
					}
					vehicle.MarkAsNoLongerNeeded();
				})
				.If(_ => vehicle == owner.CurrentVehicle).Begin
					.Do(_ => owner.Task.LeaveVehicle((LeaveVehicleFlags)512))
					.Await(_ => owner.IsOnFoot).withTimeout(1500)
				.End
				.Do(_ => Screen.FadeOut(750))
				.Wait(750).Do(_ =>
				{
					// The delete happens once the 750 ms fade-out has finished, so the vehicle
					// vanishes behind a black screen.
					vehicle.Delete();
					policy.Status = PolicyState.Garaged;
					Main.SaveMemory(false);
				})
				.Wait(500).Do(_ => Screen.FadeIn(750))
				.Wait(750)
				.Do(_ =>
				{
					owner.IsInvincible = ownerWasInvincible;
					EnableMenu(true);
					// RestoreSendCommand runs after EnableMenu so it works on items that are
					// enabled again.
					RestoreSendCommand();
					// If the menu was hidden meanwhile, the confirmation goes to a help text
					// instead.
					if (SendMenu.Visible)
					{
						Main.MenuNotifier.Update(SendMenu, confirmation, MenuNotificationType.Info);
					}
					else
					{
						((IModTextUI)Main).ShowHelp(confirmation);
					}
					// The flag is cleared last, so sends and menu closing stay blocked until the
					// restore work is done.
					IsSendingAsync = false;
					Logger?.Log($"SendToGarage: complete(fade-out), policy({policy.LineItemText}), owner({PlayerId.GetIdentityOf(policy.Holder)})");
				})
			);
			return true;
		}

		#endregion
	}
}
