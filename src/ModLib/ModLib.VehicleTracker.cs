/*
 * Tracks one owner ped with its vehicle and a flashing map blip, and keeps the vehicle persistent
 * while it is tracked. Activate binds them, and the Matches overloads test against the current
 * binding. Update is called with the current character and clears the binding when a mission
 * starts, the vehicle no longer exists or is dead, or the owner changes. Reset and Release both
 * clear the state, but they treat the vehicle differently.
 */
using GTA;

namespace Selvedex.ModLib
{
	public class VehicleTracker
	{
		public Ped Owner;
		public Vehicle Vehicle;
		public Blip Blip;

		public bool IsActive { get { return Vehicle != null; } }

		public VehicleTracker() { }

		public bool Matches(uint ped, Vehicle vehicle)
		{
			return Matches(ped) && Matches(vehicle);
		}

		public bool Matches(Ped ped, Vehicle vehicle)
		{
			return Matches(ped) && Matches(vehicle);
		}

		public bool Matches(Ped ped)
		{
			return IsActive && Owner == ped;
		}

		public bool Matches(uint ped)
		{
			if (IsActive)
				return Owner.Model.Hash == unchecked((int)ped);
			return false;
		}

		public bool Matches(Vehicle vehicle)
		{
			return IsActive && Vehicle == vehicle;
		}

		public void Reset(bool hard = false)
		{
			this.Owner = null;

			if (this.Vehicle != null)
			{
				this.Vehicle.IsPersistent = false;
				// A hard reset deletes the vehicle from the world; otherwise the vehicle is handed
				// back to the game to clean up.
				if (hard)
					this.Vehicle.Delete();
				else
					this.Vehicle.MarkAsNoLongerNeeded();
				this.Vehicle = null;
			}

			if (this.Blip != null)
				this.Blip.Delete();
			this.Blip = null;
		}

		public void MarkTaken()
		{
			if (!this.IsActive)
				return;
			this.Reset();
		}

		public void MarkTotalled()
		{
			if (!this.IsActive)
				return;
			this.Reset();
		}

		public void Activate(Ped owner, Vehicle vehicle, string blipName)
		{
			// Clears any earlier vehicle and blip first, so they are not left persistent.
			if (this.IsActive)
				this.Reset();
			this.Owner = owner;
			this.Vehicle = vehicle;
			this.Blip = this.Vehicle.AddBlip();
			this.Blip.Sprite = vehicle.IsMotorcycle ? BlipSprite.PersonalVehicleBike : BlipSprite.PersonalVehicleCar;
			this.Blip.Color = BlipColor.Blue;
			this.Blip.FlashInterval = 500;
			this.Blip.IsFlashing = true;
			if (!string.IsNullOrEmpty(blipName))
				this.Blip.Name = blipName;
			vehicle.IsPersistent = true;
		}

		public void Deactivate()
		{
			this.Reset();
		}

		public void Release()
		{
			// Clearing Vehicle before Reset stops Reset from deleting or marking the vehicle, so
			// Reset clears only the blip and owner.
			this.Vehicle.IsPersistent = false;
			this.Vehicle = null;
			this.Reset();
		}

		public bool Release(Ped owner, Vehicle vehicle)
		{
			if (this.Matches(owner, vehicle))
			{
				this.Release();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true when this call cleared the tracking and false while it is still valid. The
		/// checks run in the order shown.
		/// </summary>
		public bool Update(Ped character, Vehicle currentVehicle)
		{
			if (Game.IsMissionActive)
			{
				this.Deactivate();
				return true;
			}

			if (!this.Vehicle.Exists())
			{
				this.Deactivate();
				return true;
			}

			if (this.Vehicle.IsDead)
			{
				this.MarkTotalled();
				return true;
			}

			if (!this.Matches(character))
			{
				this.Deactivate();
				return true;
			}

			return false;
		}
	}
}
