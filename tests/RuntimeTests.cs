/*
 * Drives the Runtime console commands through Host.Call and checks what they do to the player, the
 * world, the output lines and the files written into the session's scripts folder. Each test opens
 * a ScriptSession, which loads the script and runs frames. It then mixes string calls with key
 * presses and timed waits, because most effects only show after frames have run. Output is checked
 * against a mark taken before the action, so lines printed earlier in the session can't satisfy an
 * assertion. Most tests end with AssertNoErrors, which fails on any "[error]" line from the whole
 * session.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Selvedex.MechanicOnCall;
using Selvedex.ModLib;
using StandIn;
using Xunit;

namespace Selvedex.Tests
{
	/// <summary>
	/// The console commands of Selvedex.Runtime, typed as the host's console "call" does.
	/// </summary>
	public class RuntimeTests
	{
		/// <summary>
		/// Prefixes the class path so a test writes only the member expression: Call("Goto5Car()")
		/// evaluates Selvedex.Runtime.Goto5Car(). The result comes back as object, and the caller
		/// casts or compares it.
		/// </summary>
		static object Call(string expression) => Host.Call("Selvedex.Runtime." + expression);

		/// <summary>
		/// Evaluated on each use, so it follows whatever character Game.Player holds after a reset
		/// or restart.
		/// </summary>
		static Ped Player => Game.Player.Character;

		static void Key(Keys key)
		{
			// Runs 100 ms of frames after the press, so the script's key handling has seen it
			// before the caller's next assertion.
			Host.PressKey(key);
			Host.RunFor(100);
		}

		static void AssertAt(SpawnPoint point, Entity entity)
		{
			// Compares by a distance under 0.01 rather than exact equality; on failure the message
			// prints the actual position and the expected point.
			Assert.True(entity.Position.DistanceTo(point.Position) < 0.01f, $"at {entity.Position}, expected {point}");
		}

		[Fact]
		public void TeleportsMoveThePlayerAndLoadTheGarage()
		{
			using (var session = new ScriptSession())
			{
				// Slash form x/y/z/heading: here x=100, y=200, z=30 and heading 45, each checked
				// exactly below.
				Call("Goto(\"100/200/30/45\")");
				Assert.Equal(new Vector3(100f, 200f, 30f), Player.Position);
				Assert.Equal(45f, Player.Heading);

				Call("GotoShop(\"burton_shop_1\")");
				AssertAt(Runtime.Insurance.AutoShopSpawnPoints["burton_shop_1"], Player);
				// An unknown shop name leaves the player where the previous call put them, so the
				// same spawn point is asserted again.
				Call("GotoShop(\"nowhere\")");
				AssertAt(Runtime.Insurance.AutoShopSpawnPoints["burton_shop_1"], Player);

				Call("Goto5Car()");
				AssertAt(GarageInteriorLibrary.Nice5Car.ArrivalPointOnFoot, Player);
				// Arriving in the garage must also have made its interior IPL active.
				Assert.True(IPLProxy.FromIPL(GarageInteriorLibrary.Nice5Car.IPL).IsActive);

				// The pre-DLC garage the game may have left loaded is taken out again.
				IPLProxy.FromIPL(GarageInteriorLibrary.Nice5Car.UnloadIPL[0]).Request();
				Call("Fix6()");
				// Fix6 must have deactivated the first UnloadIPL entry that was requested just
				// before it.
				Assert.False(IPLProxy.FromIPL(GarageInteriorLibrary.Nice5Car.UnloadIPL[0]).IsActive);

				Vector3 before = Player.Position;
				Call("StepForward()");
				session.Wait(2000);
				// After 2 s of frames the step forward must have covered between 0.7 and 0.8.
				Assert.InRange(Player.Position.DistanceTo(before), 0.7f, 0.8f);
				session.AssertNoErrors();
			}
		}

		/// <summary>
		/// Only the slash form with four numbers and the comma form with a space after each comma
		/// move the player. A comma form without spaces, three values or a non-number value leave
		/// the player at the start.
		/// </summary>
		[Theory]
		[InlineData("10, 20, 30, 90", true)]
		[InlineData("10,20,30,90", false)]
		[InlineData("10/20/30", false)]
		[InlineData("10/20/x/90", false)]
		public void GotoTakesSlashOrCommaSpaceFormsAndIgnoresTheRest(string coords, bool moves)
		{
			using (var session = new ScriptSession())
			{
				Vector3 start = Player.Position;
				Call($"Goto(\"{coords}\")");
				// A rejected string must leave the position exactly at start; an accepted one
				// lands on (10, 20, 30).
				Assert.Equal(moves ? new Vector3(10f, 20f, 30f) : start, Player.Position);
			}
		}

		[Fact]
		public void ShopTourStepsWithBAndGUntilTourEnd()
		{
			using (var session = new ScriptSession())
			{
				var shops = Runtime.Insurance.AutoShopSpawnPoints;
				string[] keys = shops.Keys.ToArray();
				// Mark stores the current output line count, so Saw only looks at lines printed
				// from here on.
				int mark = session.Mark();
				Call("TourShops()");
				session.Wait(100);
				Assert.True(session.Saw("Tour ready", mark));

				// B steps forward from the dictionary's first key: the first press lands on
				// keys[0], and the notice shows "1 / count : key".
				Key(Keys.B);
				AssertAt(shops[keys[0]], Player);
				Assert.True(session.Saw($"1 / {keys.Length} : {keys[0]}", mark));
				Key(Keys.B);
				AssertAt(shops[keys[1]], Player);
				// G steps back: from keys[1], two presses pass keys[0] and then wrap to the last
				// key.
				Key(Keys.G);
				Key(Keys.G);
				AssertAt(shops[keys[keys.Length - 1]], Player);
				Assert.True(session.Saw($"{keys.Length} / {keys.Length} : {keys[keys.Length - 1]}", mark));

				Call("TourEnd()");
				session.Wait(100);
				Assert.True(session.Saw("Tour over", mark));
				// After TourEnd the B key no longer moves the player, who stays at the last shop.
				Key(Keys.B);
				AssertAt(shops[keys[keys.Length - 1]], Player);

				Call("TourGarages()");
				Key(Keys.B);
				// The garage tour counts from the MechanicOnCall garage library; the name after
				// the colon isn't checked.
				Assert.True(session.Saw($"1 / {MechanicOnCall.GarageLibrary.Entries.Count} : ", mark));
				Call("TourEnd()");
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void TourStartsWhereItIsAndWrapsBothWays()
		{
			using (var session = new ScriptSession())
			{
				// Three points one metre apart on x, keyed a, b and c in insertion order.
				var points = new Dictionary<string, SpawnPoint>
				{
					{ "a", new SpawnPoint(1f, 0f, 0f, 0f) },
					{ "b", new SpawnPoint(2f, 0f, 0f, 0f) },
					{ "c", new SpawnPoint(3f, 0f, 0f, 0f) },
				};
				var tour = new Runtime.SpawnPointTour(points);
				// The first step lands on the first point whichever way it goes. A second Back
				// wraps from a to c, and Next wraps from c back to a.
				tour.Back();
				AssertAt(points["a"], Player);
				tour.Back();
				AssertAt(points["c"], Player);
				tour.Next();
				AssertAt(points["a"], Player);
				tour.End();
			}
		}

		[Fact]
		public void BlipsShowForFiveSeconds()
		{
			using (var session = new ScriptSession())
			{
				Call("GotoShop(\"burton_shop_1\")");
				int mark = session.Mark();
				Call("ShopBlips(\"burton\")");
				Call("GarageBlips()");
				session.Wait(100);
				// Collects the blip additions from both commands: the name-filtered shop blips and
				// the garage blips.
				string[] added = session.Since(mark).Where(l => l.StartsWith("[blip] added")).ToArray();
				string[] burton = Runtime.Insurance.AutoShopSpawnPoints.Keys.Where(k => k.Contains("burton")).ToArray();
				// Only shop keys containing "burton" get blips. Their number must equal the added
				// lines containing "_shop_", and each key must appear quoted in one of them.
				Assert.Equal(burton.Length, added.Count(l => l.Contains("_shop_")));
				Assert.All(burton, k => Assert.Contains(added, l => l.Contains($"\"{k}\"")));
				// One blip per garage option, each named GarageName and carrying the "(Garage,
				// 66)" suffix.
				Assert.Equal(Runtime.Insurance.GarageOptions.Count, added.Count(l => l.Contains($"\"{Runtime.GarageVisit.GarageName}\" (Garage, 66)")));

				// After 5.2 s, just past the five-second display, every added blip must have a
				// matching removal line.
				session.Wait(5200);
				Assert.Equal(added.Length, session.Since(mark).Count(l => l.StartsWith("[blip] removed")));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void CapturesAppendLinesToTheCsv()
		{
			using (var session = new ScriptSession())
			{
				Call("Goto(\"100/200/30/90\")");
				// Before any laptop is placed, the distance reads 0.
				Assert.Equal(0f, Call("LaptopDistance()"));
				Call("CapturePointCSV(\"door\")");
				Call("Laptop()");
				// After Laptop() places the prop, its distance from the player must be about 1.06.
				Assert.InRange((float)Call("LaptopDistance()"), 1.05f, 1.07f);
				Call("CaptureLaptopCSV(\"desk\")");

				// The closest laptop prop within 5 m supplies the exact position and heading
				// expected on the desk line.
				Prop laptop = World.GetClosestProp(Player.Position, 5f, new Model("prop_laptop_01a"));
				string[] lines = File.ReadAllLines(Path.Combine(session.ScriptsDir, "CapturedPoints.csv"));
				// Lines are appended in call order. Each holds "Los Santos", the label, then x, y,
				// z and heading, here the values set by Goto.
				Assert.Equal("Los Santos,door,100,200,30,90", lines[0]);
				Assert.Equal($"Los Santos,desk,{laptop.Position.X},{laptop.Position.Y},{laptop.Position.Z},{laptop.Heading}", lines[1]);

				// Outdoors no interior line is written; inside the garage one is.
				string interiors = Path.Combine(session.ScriptsDir, "CapturedInteriors.csv");
				Call("CaptureInterior(\"street\")");
				Assert.False(File.Exists(interiors));
				Call("Goto5Car()");
				session.Wait(3000);
				Call("CaptureInterior(\"garage\")");
				// Exactly one interior line, the garage one, shows that the street call wrote
				// nothing to that file.
				Assert.StartsWith("Los Santos,garage,", File.ReadAllLines(interiors).Single());
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void DrawBoxOutlinesTheCornersSetWithGAndB()
		{
			using (var session = new ScriptSession())
			{
				// The player ends at (1,1,0) before DrawBox starts, and the first drawn segment
				// begins there.
				Call("Goto(\"0/0/0/0\")");
				Call("Goto(\"1/1/0/0\")");
				int mark = session.Mark();
				Call("DrawBox(true)");
				Host.MovePlayer(new Vector3(5f, 1f, 0f));
				session.Wait(100);
				// G fixes a corner at (5,1,0); moving on to (5,5,0) then draws a second segment
				// from that corner.
				Key(Keys.G);
				Host.MovePlayer(new Vector3(5f, 5f, 0f));
				session.Wait(100);
				Assert.Contains("[lines] 1.0, 1.0, 0.0 to 5.0, 1.0, 0.0; 5.0, 1.0, 0.0 to 5.0, 5.0, 0.0", session.Since(mark));
				Key(Keys.B);
				// After B, the latest lines output is a single line from the first corner to the
				// current position.
				Assert.Equal("[lines] 1.0, 1.0, 0.0 to 5.0, 5.0, 0.0", session.Since(mark).Last(l => l.StartsWith("[lines]")));
				Call("DrawBox(false)");
				session.Wait(100);
				// Turning the box off prints "[lines] none" as the very last output line.
				Assert.Equal("[lines] none", session.Since(mark).Last());
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void SpawnMechanicAndTestTextReachThePlayer()
		{
			using (var session = new ScriptSession())
			{
				Call("Goto(\"100/200/30/0\")");
				Call("SpawnMechanic()");
				Call("SendTextMessage()");
				session.Wait(300);
				// The console member M returns the spawned Ped. It must exist, use the configured
				// model and stand between 4.9 and 5.1 from the player.
				Ped mechanic = (Ped)Call("M");
				Assert.True(mechanic.Exists());
				Assert.Equal(new Model(Runtime.Main.MechanicSpec.Model), mechanic.Model);
				Assert.InRange(mechanic.Position.DistanceTo(Player.Position), 4.9f, 5.1f);

				int mark = session.Mark();
				session.Wait(6500);
				// The test text must arrive within 6.5 s of the mark; its body starts with a fixed
				// phrase and ends with a number.
				Assert.Contains(session.Since(mark), l => l.StartsWith($"[notification] {Runtime.Main.MechanicSpec.Name}: This is a random number "));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void ShowTextDrawsTheTextForItsDuration()
		{
			// The console's text element is kept in a static field; a new session needs a new one.
			Runtime.TextActivity = null;
			using (var session = new ScriptSession())
			{
				int mark = session.Mark();
				// Shown in red for 500 ms: the text appears within 100 ms, and its activity is
				// gone from the summary after a further 600 ms.
				Call("ShowText(\"hello\", Color.Red, 500)");
				session.Wait(100);
				Assert.Contains("[text] hello", session.Since(mark));
				// ActivitySummary is read as a member without parentheses and cast to string.
				Assert.Contains("RuntimeTest-Show", (string)Call("ActivitySummary"));
				session.Wait(600);
				Assert.DoesNotContain("RuntimeTest-Show", (string)Call("ActivitySummary"));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void EngineTestsShowTheirCounters()
		{
			using (var session = new ScriptSession())
			{
				int mark = session.Mark();
				Call("TestActivity()");
				session.Wait(4000);
				// The counting activity reaches 100 within 4 s and never shows 101.
				Assert.Contains("[text] Count:100", session.Since(mark));
				Assert.DoesNotContain("[text] Count:101", session.Since(mark));

				Call("TestTimeoutActivity()");
				session.Wait(7500);
				Call("TestDoOnceActivity()");
				session.Wait(2500);
				string[] texts = session.Since(mark).Where(l => l.StartsWith("[text] ") && !l.Contains("Count:")).ToArray();
				// The exact sequence once counter lines are filtered out: three timeout ticks,
				// then the do-once text and its timeout variant.
				Assert.Equal(new[] { "[text] Timeout:1", "[text] Timeout:2", "[text] Timeout:3", "[text] Done once", "[text] Done once (timeout)" }, texts);
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void DeferRunsLaterAndSummariesListTheWork()
		{
			using (var session = new ScriptSession())
			{
				Vector3 start = Player.Position;
				// Defer is passed a method group. Goto10Car runs only on a later frame, so the
				// position is unchanged straight after the call.
				Call("Defer(Selvedex.Runtime.Goto10Car)");
				Assert.Equal(start, Player.Position);
				session.Wait(200);
				AssertAt(GarageInteriorLibrary.Basic10Car.ArrivalPointOnFoot, Player);

				// BebopSummary must list the default-priority entry and the MechanicVisit worker.
				string workers = (string)Call("BebopSummary");
				Assert.Contains("~y~0:Default priority=", workers);
				Assert.Contains("MechanicVisit", workers);
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void BuildCaptureDiffAndSizeOfThePlayersVehicle()
		{
			using (var session = new ScriptSession())
			{
				// On foot, DiffBuild returns a message and VehicleSize returns an empty string.
				Assert.Equal("Not in vehicle", Call("DiffBuild()"));
				Assert.Equal("", Call("VehicleSize()"));

				Vehicle car = Host.SpawnPlayerVehicle("torero");
				Assert.Equal("No difference", Call("DiffBuild()"));
				Call("CaptureBuild()");
				Assert.Equal("No difference", Call("DiffBuild()"));
				car.Mods.LicensePlate = "CHANGED";
				// After CaptureBuild, changing only the plate gives one diff line, compared here
				// word for word.
				Assert.Equal("index:27 buildItem:LicensePlate mod:None extra:None", Call("DiffBuild()"));

				// The expected size text is built from the same TryGetSize3 result, so only the
				// format is checked.
				car.TryGetSize3(out var size);
				Assert.Equal($"Height:{size.Height} Width:{size.Width} Length:{size.Length}", Call("VehicleSize()"));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void PolicyLookupIsWrittenAndAnsweredForTheVehicle()
		{
			// The saved policy line holds the model hash as unsigned, a plate pattern and a third
			// value, all passed through unchanged.
			int torero = new Model("torero").Hash;
			using (var session = ScriptSession.WithSaveFile("MechanicOnCall.SAV",
				$"[Meta]\nSaveCulture=iv\n\n[Insurance]\nPolicyCount=1\nPolicy0={(uint)torero}/##INSURED##/225514697\n"))
			{
				// Insurance needs both the model and the plate: no vehicle gives false, a torero
				// with another plate gives false, and plate INSURED gives true.
				Assert.Equal(false, Call("IsInsured()"));
				Vehicle car = Host.SpawnPlayerVehicle("torero");
				Assert.Equal(false, Call("IsInsured()"));
				car.Mods.LicensePlate = "INSURED";
				Assert.Equal(true, Call("IsInsured()"));

				Call("WritePolicyLookup()");
				// The lookup file repeats the saved policy line under a [Policies] section.
				string written = File.ReadAllText(Path.Combine(session.ScriptsDir, "PolicyLookup.SAV"));
				Assert.Contains("[Policies]", written);
				Assert.Contains($"Policy0={(uint)torero}/##INSURED##/225514697", written);
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void RectifyRewritesTheMemoryFilesOfAnUnrectifiedSave()
		{
			// The save names de-DE as its culture, and the settings turn EnableMemoryRectify off.
			using (var session = ScriptSession.WithSaveFile("MechanicOnCall.SAV", "[Meta]\nSaveCulture=de-DE\n", "[Config]\nEnableMemoryRectify=False\n"))
			{
				string save = Path.Combine(session.SaveDir, "MechanicOnCall.SAV");
				// After the save is deleted and 500 ms of frames run, it is still gone. Rectify
				// then writes it again within 200 ms.
				File.Delete(save);
				session.Wait(500);
				Assert.False(File.Exists(save));
				Call("Rectify()");
				session.Wait(200);
				Assert.True(File.Exists(save));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void NoLastVehicleForgetsTheCarLeft()
		{
			using (var session = new ScriptSession())
			{
				Vehicle car = Host.SpawnPlayerVehicle("torero");
				Host.LeaveVehicle();
				session.Wait(500);
				// The game keeps the car that was left as LastVehicle until NoLastVehicle clears
				// it.
				Assert.Equal(car, Player.LastVehicle);
				Call("NoLastVehicle()");
				Assert.Null(Player.LastVehicle);
				session.AssertNoErrors();
			}
		}
	}
}
