using GTA;
using Selvedex.Bebop;

namespace Selvedex.MechanicOnCall
{
	public sealed partial class LockPerformer
	{
		#region Performance

		/// <summary>
		/// Starts the lock or unlock sequence of option on vehicle: the player's current weapon is
		/// kept to be given back at the end, the fob model and the animation are requested, and a
		/// Bebop worker runs the program of cr. IsPerforming stays true until the sequence resets.
		/// </summary>
		internal void Perform(Vehicle vehicle, LockOption option)
		{
			PlayerCharacter = Game.Player.Character;
			PlayerWeapon = PlayerCharacter.Weapons.Current.Hash;
			TargetVehicle = vehicle;
			Option = option;
			EnterWhenDone = false;
			IsPerforming = true;

			FobModel.Request();
			Anim.ClipDictionary.Request();

			Bebop.Perform(cr);
		}

		/// <summary>
		/// Removes the fob prop, and releases the fob model and the animation set.
		/// </summary>
		private void ResetGameObjects()
		{
			FobProp?.Delete();
			FobProp = null;
			FobModel.MarkAsNoLongerNeeded();
			Anim.ClipDictionary.MarkAsNoLongerNeeded();
		}

		/// <summary>
		/// The last step of the sequence: gives back the weapon held before, enters the vehicle
		/// when Enter was pressed during an unlock, and resets.
		/// </summary>
		private void CompletePerformance(Continuity c)
		{
			PlayerCharacter.Weapons.Select(PlayerWeapon);
			if (EnterWhenDone)
			{
				PlayerCharacter.Task.EnterVehicle(TargetVehicle, VehicleSeat.Driver);
			}
			Reset();
		}

		#endregion
	}
}
