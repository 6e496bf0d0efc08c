/*
 * Gathers and checks what is needed before the player enters an insurer's garage: the character,
 * their policies, the vehicle they are driving or one they left nearby, and a parking map of which
 * policies can be placed on which floor. A caller sets Garage and EntryPortal, calls
 * InitializeProspect, then runs the Verify methods. Each Verify method returns a player-facing
 * message through its out parameter when it fails. ApplyTo copies the gathered state into another
 * instance, and Reset clears it so the instance can be reused.
 */
using GTA;
using GTA.Math;
using LemonUI;
using GTA.UI;
using LemonUI.Menus;
using LemonUI.Scaleform;
using System.Windows.Forms;
using Screen = GTA.UI.Screen;
using Selvedex.Core;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public class GarageVisitProspect
	{
		public readonly IMainScript Main;
		public ILogWriter Logger { get { return Main.Logger; } }
		public readonly ScriptHacks Hacks;
		public InsuranceCompany Insurance { get { return Main.Insurance; } }

		public GarageSpec Garage;
		public GaragePortal EntryPortal;
		public Ped PlayerCharacter;
		public PlayerData PlayerData;
		public Vehicle EntryVehicle;
		public Policy EntryVehiclePolicy;
		public GarageParkingMap<Policy> ParkingMap = new GarageParkingMap<Policy>();
		public Vehicle PriorVehicle;
		public Policy PriorVehiclePolicy;
		public int EntryFloor;
		public int CurrentFloor;
		public bool IsOnline6CarGarage;



		/// <summary>
		/// InitializeProspect dereferences Garage and EntryPortal, so an instance built with the
		/// one-argument constructor needs both assigned before it is initialized.
		/// </summary>
		public GarageVisitProspect(IMainScript main, GarageSpec garage, GaragePortal entryPortal)
			: this(main)
		{
			Garage = garage;
			EntryPortal = entryPortal;
		}

		public GarageVisitProspect(IMainScript main)
		{
			Main = main;
			Hacks = Main.Hacks;
		}

		/// <summary>
		/// Assigns every visit field to other, including the ParkingMap instance itself rather than
		/// a rebuilt map; other keeps its own Main and Hacks.
		/// </summary>
		public void ApplyTo(GarageVisitProspect other)
		{
			other.Garage = Garage;
			other.EntryPortal = EntryPortal;
			other.PlayerCharacter = PlayerCharacter;
			other.PlayerData = PlayerData;
			other.EntryVehicle = EntryVehicle;
			other.EntryVehiclePolicy = EntryVehiclePolicy;
			other.ParkingMap = ParkingMap;
			other.EntryFloor = EntryFloor;
			other.CurrentFloor = CurrentFloor;
			other.PriorVehicle = PriorVehicle;
			other.PriorVehiclePolicy = PriorVehiclePolicy;
			other.IsOnline6CarGarage = IsOnline6CarGarage;
		}



		/// <summary>
		/// Main and Hacks are readonly and survive the reset; the map is reset in place instead of
		/// being replaced.
		/// </summary>
		public virtual void Reset()
		{
			Garage = null;
			EntryPortal = null;
			PlayerCharacter = null;
			PlayerData = null;
			EntryVehicle = null;
			EntryVehiclePolicy = null;
			ParkingMap.Reset();
			EntryFloor = 0;
			CurrentFloor = 0;
			IsOnline6CarGarage = false;
			PriorVehicle = null;
			PriorVehiclePolicy = null;

		}

		internal bool InitializeProspect()
		{
			PlayerCharacter = Game.Player.Character;
			PlayerData = Main.GetPlayerData();

			PolicyList policies = PlayerData.Policies;
			EntryVehicle = PlayerCharacter.CurrentVehicle;

			// Only a vehicle the player is sitting in counts as the entry vehicle; when it has no
			// matching policy, EntryVehiclePolicy stays null and VerifyEntryVehicle rejects it.
			EntryVehiclePolicy = EntryVehicle != null ? policies.FindPolicyFor(EntryVehicle) : null;

			Vehicle priorVehicle = PlayerCharacter.LastVehicle;

			// A prior vehicle is recorded only when the player is on foot and the last vehicle
			// still exists within 80 units of the portal: at 79.5 it is kept, at 81 it is ignored.
			if ((EntryVehicle == null) && (priorVehicle?.Exists() == true))
			{

				if (priorVehicle.Position.DistanceTo(EntryPortal.Position) <= 80)
				{
					PriorVehicle = priorVehicle;
					PriorVehiclePolicy = policies.FindPolicyFor(PriorVehicle);
				}
			}

			// Runs after EntryVehiclePolicy is known because Rebuild takes it and writes
			// CurrentFloor.
			UpdateParkingMap();

			IsOnline6CarGarage = Garage.Interior == GarageInteriorLibrary.Nice5Car;
			return true;
		}

		internal void UpdateParkingMap()
		{
			ParkingMap.Rebuild(
				Garage, PlayerData.Policies,
				IsPolicyFloorable, IsPolicyVacant,
				EntryVehiclePolicy, out CurrentFloor);



		}

		/// <summary>
		/// Inactive policies count as vacant spaces.
		/// </summary>
		protected bool IsPolicyVacant(Policy policy)
		{
			if (policy.IsInactive)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Inactive policies always pass; an active one passes only while its Dimensions do not
		/// exceed the interior's MaxVehicleSize.
		/// </summary>
		protected bool IsPolicyFloorable(Policy policy)
		{

			if (policy.IsInactive)
			{
				return true;
			}

			if (policy.Dimensions > Garage.Interior.MaxVehicleSize)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true at the first active policy with unknown dimensions, and false when
		/// PlayerData is null or no policy qualifies.
		/// </summary>
		public bool RequiresPolicyHousekeeping()
		{
			if (PlayerData == null)
			{

				return false;
			}

			PolicyList policies = PlayerData.Policies;
			int n = policies.Count;

			for (int i = 0; i < n; ++i)
			{

				Policy policy = policies[i];

				if (!policy.IsInactive && !policy.AreDimensionsKnown)
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Checks the mission first and the wanted level second, so only the first failing message
		/// is returned; each check can be skipped through a Hacks flag.
		/// </summary>
		internal bool VerifyGameStatus(out string problem)
		{
			if ((!Hacks.SkipMissionCheck) && Main.MissionWatch.IsOnMission)
			{

				problem = "The " + Insurance.Name + " garage can't be used while you're on a ~y~mission~w~.";
				return false;

			}

			if ((!Hacks.SkipWantedCheck) && (Game.Player.Wanted.WantedLevel > 0))
			{
				problem = "The " + Insurance.Name + " garage can't be used while you are wanted.";
				return false;
			}

			problem = null;
			return true;
		}



		internal bool VerifyModStatus(out string problem)
		{
			if (Main.MechanicVisit.IsActive)
			{

				problem = "The " + Insurance.Name + " garage can't be used until "
					+ Main.MechanicSpec.PrettyName + "'s visit is over.";
				return false;


			}

			problem = null;
			return true;
		}

		/// <summary>
		/// A player on foot passes; a vehicle is checked for a policy first, then for being dead,
		/// then for being on fire.
		/// </summary>
		internal bool VerifyEntryVehicle(out string problem)
		{
			if (EntryVehicle != null)
			{

				if (EntryVehiclePolicy == null)
				{
					problem = "Only vehicles insured by " + PlayerId.GetNameTermOf(Game.Player.Character, "this character") + " may enter.";
					return false;
				}

				if (EntryVehicle.IsDead)
				{
					problem = "A totalled vehicle cannot enter.";
					return false;
				}

				if (EntryVehicle.IsOnFire)
				{
					problem = "A burning vehicle cannot enter.";
					return false;
				}
			}
			problem = null;
			return true;
		}
	}
}
