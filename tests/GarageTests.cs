/*
 * Runs the garage feature end to end in a script session: picking a garage, sending an insured car
 * there, going in on foot or by car, using the interior zones, and leaving. Each test first
 * insures a car with the helpers from InsuranceTests. The car then either goes ahead with
 * SendToGarage or is driven in through EnterAt, and later checks depend on it being parked at the
 * first spot. Helpers only press controls and wait, so the waits must be long enough for fades and
 * transitions to finish before the next assertion. The last tests cover the five-car setting,
 * oversized cars and the rear door.
 */
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using StandIn;
using Xunit;
using static Selvedex.Tests.InsuranceTests;

namespace Selvedex.Tests
{
	/// <summary>Garages: choosing one, sending a car there, visiting it.</summary>
	public class GarageTests
	{
		// The default garage (Burton - LS Customs): its main and rear (on-foot) entries and exits.
		static readonly Vector3 MainEntry = new Vector3(-401.8571f, -73.68471f, 42.87585f);
		static readonly Vector3 RearEntry = new Vector3(-380.4482f, -84.0406f, 45.6634f);
		/// <summary>
		/// Tests compare positions with IsNear, so the player or car only has to end up within one
		/// unit of these points.
		/// </summary>
		static readonly Vector3 MainExit = new Vector3(-401.8868f, -69.65986f, 43.21444f);
		static readonly Vector3 RearExit = new Vector3(-378.44f, -83.0407f, 45.6634f);
		// In its interior (Basic10Car): the first parking spot, the radio, the laptop and the door.
		static readonly Vector3 FirstSpot = new Vector3(223.4f, -1001f, -99.99999f);
		static readonly Vector3 RadioPoint = new Vector3(230.7708f, -975.9466f, -98.99995f);
		static readonly Vector3 LaptopPoint = new Vector3(235.909f, -977.7939f, -98.97997f);
		/// <summary>
		/// The door zone opens the exit menu. The tests count Down presses in it: one shows "Leave
		/// with" a stored car, two leaves on foot by the main exit, and three leaves by the rear
		/// exit.
		/// </summary>
		static readonly Vector3 DoorPoint = new Vector3(241.1046f, -1004.703f, -98.99996f);

		/// <summary>
		/// Item 4 is the fifth insurance entry: 0 starts a policy, 1 claims, 2 stops, 3 chooses the
		/// garage, 4 sends the car. The five-second wait covers the fade out and fade in around the
		/// car's removal.
		/// </summary>
		static void SendToGarage(ScriptSession s)
		{
			OpenInsurance(s, 4);
			s.Press(Control.FrontendAccept);
			s.Wait(5000);
		}

		// Walks up to the entry, presses the context key and chooses "Enter garage".
		static void EnterAt(ScriptSession s, Vector3 entry)
		{
			// The player is first put 15 units south of the entry (y minus 15) and only then onto
			// it. This way the entry is reached during the session, with a wait at each position.
			Host.MovePlayer(entry + new Vector3(0f, -15f, 0f));
			s.Wait(500);
			Host.MovePlayer(entry);
			s.Wait(1000);
			s.Press(Control.Context);
			s.Wait(500);
			s.Press(Control.FrontendAccept);
			// Six seconds covers the door sound, the transition inside and the placing of garaged
			// cars, which callers check right after this returns.
			s.Wait(6000);
		}

		/// <summary>
		/// Unlike EnterAt there is no approach and no menu choice; the zone's Context action opens
		/// its prompt or menu, and the caller presses on from there.
		/// </summary>
		static void UseZone(ScriptSession s, Vector3 point)
		{
			Host.MovePlayer(point);
			s.Wait(1000);
			s.Press(Control.Context);
			s.Wait(500);
		}

		/// <summary>
		/// Strictly less than one unit apart: a vehicle placed at 223.4, -1001 is near FirstSpot,
		/// one placed 1.5 units away is not.
		/// </summary>
		static bool IsNear(Vector3 a, Vector3 b) => a.DistanceTo(b) < 1f;

		[Fact]
		public void UseGarageShowsEachGarageAndSavesTheChoice()
		{
			using (var s = new ScriptSession())
			{
				int mark = s.Mark();
				OpenInsurance(s, 3);
				// Item 3 lists the garages with the current one selected first and marked in use.
				Assert.True(s.Saw("[menu] > Burton - LS Customs", mark));
				Assert.True(s.Saw("| ~h~Burton - LS Customs~h~", mark));
				Assert.True(s.Saw("| ~g~In use~s~", mark));
				mark = s.Mark();
				// After one step down the output since the new mark must not hold the in-use mark,
				// so it belongs only to the current garage.
				s.Press(Control.FrontendDown);
				Assert.True(s.Saw("| ~h~Burton - Mt. Zonah~h~", mark));
				Assert.True(s.Saw("| Capacity: 10 vehicles", mark));
				Assert.False(s.Saw("| ~g~In use~s~", mark));
				s.Press(Control.FrontendAccept);
				Assert.True(s.Saw("[help] Michael's StreetWise SA garage is now the one at the Mount Zonah Medical Center in Burton.", mark));
				s.Wait(1000);

				// The choice is kept with Michael's data: a new start places the garage there.
				s.Quit();
				// Reset empties the world, so the garage blip placed after Start can only come
				// from the choice read back from the saves.
				Host.Reset();
				s.Start();
				Assert.True(s.Saw("[blip] added \"StreetWise SA Garage\" (Garage, White) at -515.1, -296.7, 34.6"));
			}
		}

		[Fact]
		public void SendToGarageRemovesTheCarBehindAFadeAndGaragesThePolicy()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				int mark = s.Mark();
				SendToGarage(s);
				Assert.True(s.Saw("[screen] fade out", mark));
				Assert.True(s.Saw("[screen] fade in", mark));
				Assert.True(s.Saw($"-- Adder [{car.Mods.LicensePlate}] has been sent to the StreetWise SA garage.", mark));
				// The car entity is deleted, not just hidden, and the player is left on foot.
				Assert.False(car.Exists());
				Assert.False(Game.Player.Character.IsInVehicle());
				// The save file is read straight away, so the Garaged status must already be
				// written once the send and its fades finish.
				Assert.Contains("Status=Garaged", File.ReadAllText(Path.Combine(s.SaveDir, "Michael.SAV")));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void VisitOnFootShowsTheGaragedCarAndItsZonesThenLeavesOutside()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				string plate = car.Mods.LicensePlate;
				SendToGarage(s);
				int mark = s.Mark();
				EnterAt(s, MainEntry);
				Assert.True(s.Saw("[marker] VerticalCylinder at -401.9, -73.7, 42.8", mark));
				Assert.True(s.Saw("[help] Press ~INPUT_CONTEXT~ to use the StreetWise SA garage.", mark));
				Assert.True(s.Saw("[sound] GARAGE_DOOR_SCRIPTED_OPEN", mark));
				Assert.True(s.Saw("[text] Sublevel 1", mark));
				// Single fails on zero or several matches, so the garaged car must exist exactly
				// once, and at the first spot.
				Assert.True(IsNear(World.GetAllVehicles().Single(v => v.Mods.LicensePlate == plate).Position, FirstSpot));

				mark = s.Mark();
				UseZone(s, RadioPoint);
				s.Press(Control.FrontendDown);
				s.Press(Control.FrontendAccept);
				Assert.True(s.Saw("[help] Press ~INPUT_CONTEXT~ to change the radio station.", mark));
				// The station picked with Down and Accept has to be stored in the player data.
				Assert.Equal(RadioStation.NonStopPopFM, Runtime.PlayerData.GarageRadioStation);

				mark = s.Mark();
				UseZone(s, LaptopPoint);
				Assert.True(s.Saw("[help] Press ~INPUT_CONTEXT~ to review StreetWise SA insured vehicles.", mark));
				Assert.True(s.Saw($"-- This vehicle is on Sublevel 1.", mark));
				// Cancel closes the laptop list before the player moves to the door.
				s.Press(Control.FrontendCancel);

				mark = s.Mark();
				UseZone(s, DoorPoint);
				Assert.True(s.Saw("[help] Press ~INPUT_CONTEXT~ for exit options.", mark));
				s.Press(Control.FrontendDown, 2);
				s.Press(Control.FrontendAccept);
				s.Wait(5000);
				Assert.True(IsNear(Game.Player.Character.Position, MainExit));
				Assert.False(Game.Player.Character.IsInVehicle());
				// A normal exit must return the visit to its inert state and print nothing
				// "interrupted", so leaving is not handled like an aborted visit.
				Assert.True(Runtime.GarageVisit.IsInert);
				Assert.DoesNotContain(s.Since(mark), l => l.Contains("interrupted"));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void DrivingOffInsideLeavesInThatCar()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				// No SendToGarage here: the player is still driving, so entering takes the car in,
				// and the player ends up on foot with the car parked inside.
				EnterAt(s, MainEntry);
				Assert.False(Game.Player.Character.IsInVehicle());
				Vehicle parked = World.GetAllVehicles().Single(v => v.Mods.LicensePlate == car.Mods.LicensePlate);
				Game.Player.Character.Task.EnterVehicle(parked, VehicleSeat.Driver);
				s.Wait(3000);
				// A speed of 5 pushes the parked car forward and out. After six seconds the player
				// must be in it at the main exit, and the policy must be back with the owner.
				parked.Speed = 5f;
				s.Wait(6000);
				Assert.Equal(parked, Game.Player.Character.CurrentVehicle);
				Assert.True(IsNear(parked.Position, MainExit));
				Assert.Equal(Selvedex.MechanicOnCall.PolicyState.WithOwner, Runtime.PlayerData.Policies[0].Status);
				s.AssertNoErrors();
			}
		}

		// The rules the jobs rest on.

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void FiveCarGaragesAreOfferedOnlyWhenEnabled(bool enabled)
		{
			// The bool is written as True or False inside an INI-style section.
			using (var s = new ScriptSession($"[Insurance]\nEnable5CarGarages={enabled}\n"))
			{
				var all = Selvedex.MechanicOnCall.GarageLibrary.Entries;
				var offered = Runtime.Insurance.GarageOptions;
				int fiveCar = all.Count(e => e.Value.Interior == Selvedex.MechanicOnCall.GarageInteriorLibrary.Nice5Car);
				// Without at least one five-car entry in the library, both cases would pass
				// trivially.
				Assert.True(fiveCar > 0);
				// When the setting is off, every five-car entry is removed: with 12 entries of
				// which 2 are five-car, 10 are offered. The sorted location index must always have
				// the same length as the offered list.
				Assert.Equal(enabled ? all.Count : all.Count - fiveCar, offered.Count);
				Assert.Equal(offered.Count, Runtime.Insurance.GarageIndex.SortedLocations.Length);
				Assert.Equal(enabled, offered.Values.Any(g => g.Interior == Selvedex.MechanicOnCall.GarageInteriorLibrary.Nice5Car));
			}
		}

		[Fact]
		public void ACarTooBigForTheFloorGoesToSpecialStorageAndLeavesWithThePlayer()
		{
			// A size limit of 1/1/1 keeps the Adder off the ten-car floor, as the next check
			// expects.
			using (var s = new ScriptSession("[Insurance]\nMaxVehicleSize_10CarGarage=1/1/1\n"))
			{
				Vehicle car = Insure(s);
				string plate = car.Mods.LicensePlate;
				SendToGarage(s);
				EnterAt(s, MainEntry);
				Assert.False(World.GetAllVehicles().Any(v => v.Mods.LicensePlate == plate && IsNear(v.Position, FirstSpot)));

				int mark = s.Mark();
				UseZone(s, DoorPoint);
				s.Press(Control.FrontendDown);
				// The stored car shows as a selectable "Leave with" item; accepting it puts the
				// player in that car at the main exit.
				Assert.True(s.Saw($"[menu] > Leave with  < Adder [{plate}] >", mark));
				s.Press(Control.FrontendAccept);
				s.Wait(6000);
				Vehicle out_ = Game.Player.Character.CurrentVehicle;
				Assert.Equal(plate, out_?.Mods.LicensePlate);
				Assert.True(IsNear(out_.Position, MainExit));
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TheRearDoorIsForWalkingOnly(bool inCar)
		{
			using (var s = new ScriptSession())
			{
				Insure(s);
				// In the car case nothing is sent ahead and the player is still driving, so
				// entering at the rear must not reach the garage floor.
				if (!inCar)
				{
					SendToGarage(s);
				}
				int mark = s.Mark();
				EnterAt(s, RearEntry);
				Assert.Equal(!inCar, s.Saw("[text] Sublevel 1", mark));
				// With a car there is no visit to leave, so the test ends here.
				if (inCar) return;

				UseZone(s, DoorPoint);
				s.Press(Control.FrontendDown, 3);
				s.Press(Control.FrontendAccept);
				s.Wait(5000);
				Assert.True(IsNear(Game.Player.Character.Position, RearExit));
			}
		}
	}
}
