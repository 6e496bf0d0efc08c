/*
 * Tracks one vehicle waiting to be collected by a given owner, marking it with a flashing blue
 * blip and keeping it persistent. Each Update call drops the tracking when a mission is active,
 * the vehicle is gone or dead, or the character is not the owner. When the character is in the
 * tracked vehicle, Update resets the tracker, sets the matching insurance policy to WithOwner and
 * saves memory. Reset releases both the vehicle and the blip, and every other ending leads to it.
 */
using GTA;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public sealed class VehiclePickupTracker
	{
		public Ped Owner;
		public Vehicle Vehicle;
		public Blip Blip;
		public bool IsActive => Vehicle != null;

		public bool Matches(Ped ped, Policy policy)
		{
			return Matches(ped) && policy != null && policy.Matches(Vehicle, false);
		}

		public bool Matches(uint ped, Policy policy)
		{
			return Matches(ped) && policy != null && policy.Matches(Vehicle, false);
		}

		public bool Matches(uint ped, Vehicle vehicle)
		{
			return Matches(ped) && Matches(vehicle);
		}

		public bool Matches(Ped ped, Vehicle vehicle)
		{
			return Matches(ped) && Matches(vehicle);
		}

		/// <summary>
		/// Every match test fails while no vehicle is tracked.
		/// </summary>
		public bool Matches(Ped ped)
		{
			if (IsActive)
			{
				return Owner == ped;				
			}
			return false;
		}

		public bool Matches(uint ped)
		{
			if (IsActive)
			{
				return Owner.Model.Hash == (int)ped;
			}
			return false;
		}

		public bool Matches(Vehicle vehicle)
		{
			return IsActive && Vehicle == vehicle;
		}

		/// <summary>
		/// Persistence is cleared first either way; a hard reset then deletes the vehicle, and
		/// otherwise it is handed back to the game.
		/// </summary>
		public void Reset(bool hard = false)
		{
			Owner = null;
			if (Vehicle != null)
			{
				Vehicle.IsPersistent = false;
				if (hard)
				{
					Vehicle.Delete();
				}
				else
				{
					Vehicle.MarkAsNoLongerNeeded();
				}
				Vehicle = null;
			}
			if ((object)Blip != null)
			{
				Blip.Delete();
				Blip = null;
			}
		}

		public void MarkTaken()
		{
			if (!IsActive) { return; }
			Reset();
		}

		public void MarkTotalled()
		{
			if (!IsActive) { return; }
			Reset();
		}

		public void Activate(Ped owner, Vehicle vehicle, string blipName)
		{
			// Any vehicle tracked earlier is released first so its blip and persistence do not
			// linger.
			if (IsActive) { Reset(); }
			Owner = owner;
			Vehicle = vehicle;
			Blip = Vehicle.AddBlip();
			Blip.Sprite = vehicle.IsMotorcycle ? BlipSprite.PersonalVehicleBike : BlipSprite.PersonalVehicleCar;
			Blip.Color = BlipColor.Blue;
			Blip.FlashInterval = 500;
			Blip.IsFlashing = true;
			if (!string.IsNullOrEmpty(blipName))
			{
				Blip.Name = blipName;
			}
			vehicle.IsPersistent = true;
		}

		public void Deactivate()
		{
			Reset();
		}

		public void Update(Ped character, Vehicle currentVehicle, InsuranceCompany insurance)
		{
			if (Game.IsMissionActive)
			{
				Deactivate();
				return;
			}
			if (Vehicle.Exists() == false)
			{
				Deactivate();
				return;
			}
			if (Vehicle.IsDead)
			{
				MarkTotalled();
				return;
			}
			if (Matches(character) == false)
			{
				Deactivate();
				return;
			}
			// Sitting in the tracked vehicle counts as collection; the policy lookup runs after
			// Reset, using the vehicle the character is in.
			if (Matches(currentVehicle))
			{
				MarkTaken();
				Policy policy = insurance.GetPolicy(character, currentVehicle);
				if (policy is null) { return; }
				policy.Status = PolicyState.WithOwner;
				insurance.Main.SaveMemory(false);
			}
		}
	}
}
