/*
 * Tests locking a parked car with the context key so that it is kept. Locking writes a save file
 * for that car and lists it in the index, and unlocking deletes the file. A far-away locked car is
 * replaced by a named blip and comes back from its file after a restart, and the Locked vehicles
 * menu controls those blips and sets waypoints. Disabled persistence hides all of this, and
 * unkeepable cars are refused. The last test uses LockedVehicleDatabase directly to check that an
 * index entry whose file is gone is dropped.
 */
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using Selvedex.MechanicOnCall;
using Selvedex.ModLib;
using StandIn;
using Xunit;

namespace Selvedex.Tests
{
	public class LockTests
	{
		static readonly Vector3 Place = new Vector3(100f, 200f, 30f);

		/// <summary>
		/// One file per car, named from the model hash read as unsigned and from the plate. A hash
		/// of -1, for example, would give "Persist-4294967295-" followed by the plate.
		/// </summary>
		static string PersistFile(ScriptSession session, Vehicle car)
			=> Path.Combine(session.SaveDir, "Persist-" + (uint)car.Model.Hash + "-" + car.Mods.LicensePlate + ".SAV");

		// The player drives a car to the place, gets out beside it and locks it with the context key.
		static Vehicle LockCarAt(ScriptSession session, Vector3 place)
		{
			Host.MovePlayer(place);
			// The car spawns where the player stands, so it is locked exactly at place.
			Vehicle car = Host.SpawnPlayerVehicle("sultan");
			car.Mods.PrimaryColor = VehicleColor.HotPink;
			Host.LeaveVehicle();
			// The one-second wait lets the lock prompt appear once the player is out beside the
			// car.
			session.Wait(1000);
			Assert.True(session.Saw("[help] Press ~INPUT_CONTEXT~ to lock Sultan ["));
			session.Press(Control.Context);
			session.Wait(3000);
			return car;
		}

		[Fact]
		public void ContextKeyLocksTheCarAndUnlocksItAgain()
		{
			using (var session = new ScriptSession())
			{
				Vehicle car = LockCarAt(session, Place);
				string name = "Sultan [" + car.Mods.LicensePlate + "]";
				Assert.True(session.Saw($"[help] {name} is locked."));
				Assert.Equal(VehicleLockStatus.Locked, car.LockStatus);
				Assert.True(File.Exists(PersistFile(session, car)));
				string index = File.ReadAllText(Path.Combine(session.SaveDir, "MechanicOnCall.SAV"));
				// The index lists the car's file by name under Persisted0.
				Assert.Contains("Persisted0=" + Path.GetFileName(PersistFile(session, car)), index);

				// After the cooldown the same car is offered for unlocking; Enter held during the
				// key-fob animation gets the player in once it is unlocked.
				session.Wait(6000);
				int mark = session.Mark();
				Assert.True(session.Saw($"Press ~INPUT_CONTEXT~ to unlock {name}."));
				session.Press(Control.Context);
				session.Wait(300);
				// Enter comes 0.3 seconds after Context, inside the key-fob animation, and takes
				// effect once the car is unlocked.
				session.Press(Control.Enter);
				session.Wait(5000);
				Assert.True(session.Saw($"[help] {name} is unlocked.", mark));
				Assert.Equal(VehicleLockStatus.Unlocked, car.LockStatus);
				// Unlocking deletes the car's save file.
				Assert.False(File.Exists(PersistFile(session, car)));
				Assert.True(Game.Player.Character.IsInVehicle(car));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void LockedVehiclesMenuSwitchesTheBlipsAndSetsTheWaypoint()
		{
			using (var session = new ScriptSession())
			{
				Vehicle car = LockCarAt(session, Place);
				// 600 units away the car is no longer shown as itself; a single personal-vehicle
				// blip stands for it, starting as FriendMap.
				Host.MovePlayer(new Vector3(700f, 200f, 30f));
				session.Wait(1000);
				Blip placeholder = World.GetAllBlips(BlipSprite.PersonalVehicleCar).Single();
				Assert.Equal(BlipDisplayType.FriendMap, placeholder.DisplayType);

				session.MainMenu(6);
				Assert.Contains("Roxie On Call | Locked vehicles", Output.Lines.Last(l => l.StartsWith("[menu] Roxie On Call |")));
				// "Show blips on": Radar & Map -> Radar Only -> Neither.
				session.Press(Control.FrontendRight, 2);
				session.Press(Control.FrontendAccept);
				Assert.True(session.Saw("Blip display set to Neither."));
				Assert.Equal(BlipDisplayType.Hidden, placeholder.DisplayType);

				// Two steps down and Accept open the car's entry; the next Accept sets the
				// waypoint to where it was locked, (100, 200).
				session.Press(Control.FrontendDown, 2);
				session.Press(Control.FrontendAccept);
				int mark = session.Mark();
				session.Press(Control.FrontendAccept);
				Assert.True(session.Saw("[waypoint] 100.0, 200.0", mark));
				Assert.True(session.Saw("Waypoint set to the location of Sultan [" + car.Mods.LicensePlate + "].", mark));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void FarLockedCarStandsAsABlipAndComesBackFromItsSaveAfterARestart()
		{
			using (var session = new ScriptSession())
			{
				Vehicle car = LockCarAt(session, Place);
				string plate = car.Mods.LicensePlate;
				Host.MovePlayer(Place + new Vector3(250f, 0f, 0f));
				session.Wait(1000);
				// At 250 units the entity is removed, and only a blip named after the plate stays
				// at its exact spot.
				Assert.False(car.Exists());
				Assert.Contains(World.GetAllBlips(BlipSprite.PersonalVehicleCar), b => b.Name == "Locked Sultan [" + plate + "]" && b.Position == Place);

				// A new game: an empty world, the script loaded again in the same folder.
				session.Quit();
				Host.Reset();
				session.Start();
				Assert.Empty(World.GetAllVehicles());
				// Coming within 5 units brings the car back from its file with the same model,
				// plate, colour, exact position and lock state.
				Host.MovePlayer(Place + new Vector3(5f, 0f, 0f));
				session.Wait(1000);
				Vehicle back = World.GetAllVehicles().Single();
				Assert.Equal(car.Model, back.Model);
				Assert.Equal(plate, back.Mods.LicensePlate);
				Assert.Equal(VehicleColor.HotPink, back.Mods.PrimaryColor);
				Assert.Equal(Place, back.Position);
				Assert.Equal(VehicleLockStatus.Locked, back.LockStatus);
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void WithPersistenceOffThereIsNoLockPromptNorLockedVehiclesMenu()
		{
			using (var session = new ScriptSession(settings: "[Persistence]\nEnabled=False\n"))
			{
				Host.MovePlayer(Place);
				Host.SpawnPlayerVehicle("sultan");
				Host.LeaveVehicle();
				session.Wait(1000);
				session.Phone("Roxie");
				Assert.True(session.Saw("Roxie On Call | Main Menu"));
				// With persistence off, neither the menu item nor the lock prompt may appear
				// anywhere in the output.
				Assert.False(session.Saw("Locked vehicles"));
				Assert.False(session.Saw("to lock Sultan"));
			}
		}

		[Theory]
		[InlineData("fire", "while it's burning.")]
		[InlineData("water", "while it's in the water.")]
		[InlineData("air", "while it's in the air.")]
		[InlineData("passenger", "while it's occupied.")]
		[InlineData("game-locked", "].")]
		public void LockIsRefusedForACarThatCannotBeKept(string condition, string refusal)
		{
			using (var session = new ScriptSession())
			{
				Host.MovePlayer(Place);
				Vehicle car = Host.SpawnPlayerVehicle("sultan");
				Host.LeaveVehicle();
				switch (condition)
				{
					case "fire": car.IsOnFire = true; break;
					case "water": car.IsInWater = true; break;
					case "air": car.IsInAir = true; break;
					case "passenger": car.CreatePedOnSeat((VehicleSeat)0 /* front passenger */, new Model("a_m_y_business_01")); break;
					// For a car the game itself has locked, the refusal adds no reason: the line
					// is just "Can't lock Sultan [plate]." and ends in "].".
					case "game-locked": car.LockStatus = VehicleLockStatus.CannotBeTriedToEnter; break;
				}
				session.Wait(1000);
				int mark = session.Mark();
				session.Press(Control.Context);
				session.Wait(3000);
				string name = "Sultan [" + car.Mods.LicensePlate + "]";
				Assert.Contains(session.Since(mark), l => l.StartsWith("[help] Can't lock " + name) && l.EndsWith(refusal));
				Assert.DoesNotContain(session.Since(mark), l => l.Contains("is locked."));
				// A refused lock must not write the car's save file.
				Assert.False(File.Exists(PersistFile(session, car)));
			}
		}

		[Fact]
		public void ListedSaveFileThatIsGoneIsDroppedFromTheIndex()
		{
			// Reset clears the world before the database is used directly, with its own temporary
			// folder.
			Host.Reset();
			string dir = Path.Combine(Path.GetTempPath(), "moc-lock-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				var culture = System.Globalization.CultureInfo.InvariantCulture;
				var database = new LockedVehicleDatabase(dir, null);
				Vehicle kept = World.CreateVehicle(new Model("sultan"), Place);
				Vehicle gone = World.CreateVehicle(new Model("sultan"), Place + new Vector3(5f, 0f, 0f));
				Assert.True(database.Persist(Game.Player.Character, kept, out _));
				Assert.True(database.Persist(Game.Player.Character, gone, out LockedVehicleData goneEntry));
				var index = DataFile.CreateNew(Path.Combine(dir, "index.SAV"));
				// The index is written while both cars are listed; only then is the second car
				// unsaved, so the index names an entry that Unsave has since removed.
				database.Save(index, "Persistence", culture);
				database.Unsave(goneEntry);

				var loaded = new LockedVehicleDatabase(dir, null);
				// Loading keeps only the car that still has its save, and saving again writes a
				// count of 1.
				loaded.Load(index, "Persistence", culture);
				Assert.Equal(kept.Mods.LicensePlate, loaded.Entries.Single().LicensePlate);
				var saved = DataFile.CreateNew(Path.Combine(dir, "index2.SAV"));
				loaded.Save(saved, "Persistence", culture);
				Assert.Equal(1, saved.GetValue("Persistence", "PersistedCount", 0, culture));
			}
			finally
			{
				// The temporary folder is deleted recursively even when an assertion fails.
				Directory.Delete(dir, true);
			}
		}
	}
}
