/*
 * Tests insurance policies and claims by pressing through the mechanic's Insurance menu.
 * OpenInsurance and Insure are also used by the garage tests. What a claim does depends on where
 * the car is: a car in use gets a repair visit, a car left nearby gets a pickup blip, a deleted
 * car is recovered and billed, and a totalled car is replaced. Each of these paths is checked
 * through help texts, blips, money, the build file and the player data. The last tests check the
 * premium rules, how recovery cost scales, and a build restored after a restart.
 */
using System.IO;
using System.Linq;
using GTA;
using GTA.Math;
using StandIn;
using Xunit;

namespace Selvedex.Tests
{
	/// <summary>Insurance policies and claims, driven the way a player does.</summary>
	public class InsuranceTests
	{
		/// <summary>
		/// The player is moved here so the insured car is out of reach. The left car's blip shares
		/// its y and z, so the distance runs along x only.
		/// </summary>
		static readonly Vector3 Away = new Vector3(300f, -934f, 30f);

		// Phone the mechanic, open Insurance (6th item), then the given item of it.
		internal static void OpenInsurance(ScriptSession s, int item)
		{
			// Item 5 of the main menu is Insurance, and item counts Down presses within it: 0
			// starts or updates a policy, 1 claims, 2 stops, 3 picks the garage, 4 sends the car
			// to the garage.
			s.MainMenu(5);
			s.Press(Control.FrontendDown, item);
			s.Press(Control.FrontendAccept);
		}

		// In a new car of that model with money enough, "Start or update a policy" on it.
		internal static Vehicle Insure(ScriptSession s, string model = "adder")
		{
			Vehicle car = Host.SpawnPlayerVehicle(model);
			// Money is set after the spawn so the $5000 Adder premium is affordable: 100000
			// becomes 95000.
			Host.SetMoney(100000);
			OpenInsurance(s, 0);
			s.Press(Control.FrontendAccept);
			s.Wait(500);
			return car;
		}

		static void Claim(ScriptSession s)
		{
			OpenInsurance(s, 1);
			s.Press(Control.FrontendAccept);
		}

		/// <summary>
		/// The saved build of the first policy. The tests check that it is written, rewritten on
		/// update, absent on refusal and removed on stop.
		/// </summary>
		static string BuildFile(ScriptSession s) => Path.Combine(s.SaveDir, "Michael-Insured-0.SAV");

		static Vehicle CarWithPlate(string plate) => World.GetAllVehicles().FirstOrDefault(v => v.Mods.LicensePlate == plate);

		[Fact]
		public void StartingAPolicyPaysThePremiumAndWritesTheBuild_UpdatingRecordsTheNewBuild()
		{
			using (var s = new ScriptSession())
			{
				int mark = s.Mark();
				Vehicle car = Insure(s);
				// The first policy costs 5000 (100000 minus 95000), and the later update leaves
				// money unchanged.
				Assert.Equal(95000, Game.Player.Money);
				Assert.True(s.Saw("[help] Your Truffade Adder is now insured by StreetWise SA.", mark));
				Assert.True(File.Exists(BuildFile(s)));
				// HotPink is absent before the repaint, so finding it later shows that the update
				// rewrote the build.
				Assert.DoesNotContain("HotPink", File.ReadAllText(BuildFile(s)));

				car.Mods.PrimaryColor = VehicleColor.HotPink;
				mark = s.Mark();
				OpenInsurance(s, 0);
				Assert.True(s.Saw($"[menu] > Adder [{car.Mods.LicensePlate}]", mark));
				s.Press(Control.FrontendAccept);
				Assert.True(s.Saw("[help] Your Truffade Adder's policy with StreetWise SA has been updated.", mark));
				Assert.Equal(95000, Game.Player.Money);
				Assert.Contains("PrimaryColor=HotPink", File.ReadAllText(BuildFile(s)));
				s.AssertNoErrors();
			}
		}

		[Theory]
		[InlineData("uninsurable model", "StreetWise SA cannot insure")]
		[InlineData("uninsurable type", "StreetWise SA cannot insure vehicles of the \"Boats\" type.")]
		[InlineData("no money", "You cannot afford $5000 to insure the Truffade Adder.")]
		[InlineData("not in a car", "You must be in the driver's seat of a vehicle to start or update its policy.")]
		[InlineData("wanted", "StreetWise SA policy actions unavailable while wanted.")]
		[InlineData("on a mission", "StreetWise SA policy actions are unavailable while on a mission.")]
		[InlineData("visit running", "StreetWise SA policy actions are unavailable until ~q~Roxie~s~'s visit is over.")]
		public void StartingAPolicyIsRefused(string reason, string help)
		{
			using (var s = new ScriptSession())
			{
				Host.SetMoney(100000);
				switch (reason)
				{
					case "uninsurable model": Host.SpawnPlayerVehicle("taco"); break;
					case "uninsurable type": Host.SpawnPlayerVehicle("dinghy"); break;
					// 4999 is one dollar short of the Adder's $5000 premium, as the expected
					// refusal text states.
					case "no money": Host.SpawnPlayerVehicle("adder"); Host.SetMoney(4999); break;
					case "wanted": Host.SpawnPlayerVehicle("adder"); Host.SetWanted(2); break;
					// The wait gives the script a tick to see the mission flag before the menu is
					// used.
					case "on a mission": Host.SpawnPlayerVehicle("adder"); Game.IsMissionActive = true; s.Wait(500); break;
					case "visit running":
						Host.SpawnPlayerVehicle("adder");
						Host.DamagePlayerVehicle(300);
						// A damaged car plus a repair request starts a visit, and policy actions
						// are then blocked until it ends.
						s.MainMenu(0);
						Assert.True(s.Saw("is coming to repair"));
						break;
				}
				int money = Game.Player.Money;
				int mark = s.Mark();
				OpenInsurance(s, 0);
				s.Press(Control.FrontendAccept);
				Assert.True(s.Saw("[help] " + help, mark));
				Assert.DoesNotContain(s.Since(mark), l => l.Contains("is now insured"));
				// A refusal must charge nothing and write no build file.
				Assert.Equal(money, Game.Player.Money);
				Assert.False(File.Exists(BuildFile(s)));
			}
		}

		[Fact]
		public void ClaimOnTheCarInUseSendsTheMechanicToRepairIt()
		{
			using (var s = new ScriptSession())
			{
				Insure(s);
				// 300 damage is enough to need a repair but not to total the car.
				Host.DamagePlayerVehicle(300);
				int mark = s.Mark();
				Claim(s);
				Assert.True(s.Saw("[help] ~q~Roxie~s~ is coming to repair the", mark));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void ClaimOnALeftCarLocatesItWithAPickupBlip()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				Host.LeaveVehicle();
				s.Wait(500);
				Host.MovePlayer(Away);
				int mark = s.Mark();
				Claim(s);
				// The car was left at x 195 and the player stands at x 300, so it is 105 units
				// away; 105 times 3.28 is about 344, shown as 344ft.
				Assert.True(s.Saw("[help] Your ~b~Adder~s~ is 344ft away in the Los Santos area.", mark));
				Assert.True(s.Saw("[blip] added \"Your Truffade Adder\" (PersonalVehicleCar, Blue) at 195.0, -934.0, 30.0", mark));
			}
		}

		[Fact]
		public void ClaimOnALostCarRecoversItToAParkingSpotAndBillsTheDebt()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				string plate = car.Mods.LicensePlate;
				Host.LeaveVehicle();
				Host.MovePlayer(Away);
				// Deleting the entity makes the car lost. The six-second wait lets the policy
				// notice this before the claim is made.
				car.Delete();
				s.Wait(6000);
				int mark = s.Mark();
				Claim(s);
				s.Wait(10000);
				Assert.True(s.Saw("[help] Your ~b~Adder~s~ is available for pickup in the Los Santos area.", mark));
				Assert.True(s.Saw("[blip] added \"Your Truffade Adder\"", mark));
				Assert.True(CarWithPlate(plate)?.IsAlive);
				// Recovering the car is billed as debt rather than taken from cash.
				Assert.True(Runtime.PlayerData.Debt > 0);
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void ClaimOnATotalledCarReplacesItAtAnAutoShop()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				string plate = car.Mods.LicensePlate;
				// 3000 damage totals the car, while 300 elsewhere only calls for a repair; the
				// 1.5-second wait lets the total be detected.
				Host.DamagePlayerVehicle(3000);
				s.Wait(1500);
				Host.LeaveVehicle();
				Host.MovePlayer(Away);
				int mark = s.Mark();
				Claim(s);
				s.Wait(10000);
				Assert.True(s.Saw("[help] Please wait, StreetWise SA is sourcing your new Truffade Adder.", mark));
				Assert.True(s.Saw("[help] Your ~b~new Adder~s~ is available for pickup at an auto shop in the Los Santos area.", mark));
				Vehicle replacement = World.GetAllVehicles().Single(v => v.Mods.LicensePlate == plate && v.IsAlive);
				// The replacement is a new entity carrying the same plate.
				Assert.NotEqual(car, replacement);
				// The first replacement is free.
				Assert.Equal(0, Runtime.PlayerData.Debt);
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void ClaimWithOnSiteDeliveryHasTheMechanicBringTheReplacement()
		{
			using (var s = new ScriptSession("[Hacks]\nDeliveryMode=AlwaysOnSite\n"))
			{
				Insure(s);
				Host.DamagePlayerVehicle(3000);
				s.Wait(1500);
				Host.LeaveVehicle();
				int mark = s.Mark();
				Claim(s);
				// A full minute covers the mechanic driving out, delivering the car and opening
				// the payment menu.
				s.Wait(60000);
				Assert.True(s.Saw("[help] ~q~Roxie~s~ is coming to deliver your new Truffade Adder.", mark));
				Assert.True(s.Saw("[blip] added \"Your Truffade Adder\"", mark));
				Assert.True(s.Saw("[menu] Roxie On Call | Payment Menu", mark));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void StoppingAPolicyNotifiesAndRemovesItAndItsBuild()
		{
			using (var s = new ScriptSession())
			{
				Insure(s);
				int mark = s.Mark();
				OpenInsurance(s, 2);
				s.Press(Control.FrontendAccept);
				Assert.True(s.Saw("-- Your Truffade Adder is no longer insured by StreetWise SA.", mark));
				Assert.False(File.Exists(BuildFile(s)));
				Assert.True(Runtime.PlayerData.Policies[0].IsInactive);
				mark = s.Mark();
				s.Phone("Roxie");
				// With no active policy left, the main menu's first item goes back to the plain
				// repair request.
				Assert.True(s.Saw("[menu] > Ask Roxie to come fix your vehicle", mark));
			}
		}

		[Fact]
		public void UpkeepKeepsTheBuildTracksThePickupShowsInsuredAndWarnsOfATotalledCar()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Insure(s);
				car.Mods.PrimaryColor = VehicleColor.HotPink;
				// Eight seconds of upkeep writes the repaint into the build without any menu
				// action.
				s.Wait(8000);
				Assert.Contains("PrimaryColor=HotPink", File.ReadAllText(BuildFile(s)));

				Host.LeaveVehicle();
				s.Wait(500);
				Host.MovePlayer(Away);
				Claim(s);
				int mark = s.Mark();
				// Getting back into the car ends the pickup: the Insured text shows, the blip is
				// removed and the status returns to WithOwner.
				Host.MovePlayer(car.Position + new Vector3(2f, 0f, 0f));
				Game.Player.Character.Task.EnterVehicle(car, VehicleSeat.Driver);
				s.Wait(3000);
				Assert.True(s.Saw("[text] Insured", mark));
				Assert.True(s.Saw("[blip] removed \"Your Truffade Adder\"", mark));
				Assert.Equal(Selvedex.MechanicOnCall.PolicyState.WithOwner, Runtime.PlayerData.Policies[0].Status);

				mark = s.Mark();
				Host.DamagePlayerVehicle(3000);
				s.Wait(1500);
				Assert.True(s.Saw("[help] Your insured Adder is totalled. To get a new one, you can make a claim to have it delivered, or you can send it directly to your StreetWise SA garage.", mark));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void MainMenuOffersAClaimForAnInsuredCar()
		{
			using (var s = new ScriptSession())
			{
				Host.SpawnPlayerVehicle("sultan");
				int mark = s.Mark();
				s.Phone("Roxie");
				Assert.True(s.Saw("[menu] > Ask Roxie to come fix your vehicle", mark));
				s.Press(Control.FrontendCancel);
				Insure(s);
				mark = s.Mark();
				s.Phone("Roxie");
				// With an insured car the first main-menu item becomes a claim, and its
				// description still offers an on-site repair.
				Assert.True(s.Saw("[menu] > Make a claim on your vehicle", mark));
				Assert.True(s.Saw("-- Repair your Adder. Roxie will come out to repair your vehicle on-site.", mark));
			}
		}

		// The rules the jobs rest on.

		[Theory]
		[InlineData("maverick", "", -1)]
		[InlineData("blista", "Premium_Compacts=1234\n", 1234)]
		public void PremiumFollowsTheClassAndTheSettings(string model, string settings, int premium)
		{
			using (var s = new ScriptSession("[Insurance]\n" + settings))
			{
				Vehicle car = Host.SpawnPlayerVehicle(model);
				// The premium follows the model's class. A Premium_Compacts value of 1234 sets the
				// blista's premium, and maverick is expected to give -1.
				Assert.Equal(premium, Runtime.Insurance.GetPolicyPremium(car));
			}
		}

		[Fact]
		public void RecoveryCostGrowsWithDamageAndShrinksWithCoverage()
		{
			// Each call runs a whole fresh session (insure, damage, abandon, delete, claim) and
			// returns the debt left after recovery.
			int DebtAfterRecovery(float damage, int coverage)
			{
				using (var s = new ScriptSession($"[Insurance]\nCoveragePercent={coverage}\n"))
				{
					Vehicle car = Insure(s);
					Host.DamagePlayerVehicle(damage);
					s.Wait(1500);
					Host.LeaveVehicle();
					Host.MovePlayer(Away);
					car.Delete();
					s.Wait(6000);
					Claim(s);
					s.Wait(10000);
					return Runtime.PlayerData.Debt;
				}
			}

			int intact = DebtAfterRecovery(0, 50);
			int damaged = DebtAfterRecovery(400, 50);
			int covered = DebtAfterRecovery(400, 100);
			// With coverage held at 50, more damage costs more. With damage held at 400, full
			// coverage costs less than half coverage.
			Assert.True(intact > 0);
			Assert.True(damaged > intact, $"{damaged} > {intact}");
			Assert.True(covered < damaged, $"{covered} < {damaged}");
		}

		[Fact]
		public void SavedBuildIsRestoredAsTheSameCarAfterARestart()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = Host.SpawnPlayerVehicle("sultan");
				// The plate and colours are set before the policy starts, so the build records
				// them. The plate keeps its trailing space and is later matched exactly.
				car.Mods.LicensePlate = "MINE 42 ";
				car.Mods.PrimaryColor = VehicleColor.HotPink;
				car.Mods.SecondaryColor = VehicleColor.MatteBlack;
				Host.SetMoney(100000);
				OpenInsurance(s, 0);
				s.Press(Control.FrontendAccept);
				s.Wait(500);

				// A new session: the world is new, the policy and its build come from the files.
				s.Quit();
				// After Reset, only the saved policy and build can bring the car back.
				Host.Reset();
				s.Start();
				Host.MovePlayer(Away);
				s.Wait(6000);
				Claim(s);
				s.Wait(10000);

				Vehicle restored = CarWithPlate("MINE 42 ");
				Assert.NotNull(restored);
				Assert.Equal(new Model("sultan"), restored.Model);
				Assert.Equal(VehicleColor.HotPink, restored.Mods.PrimaryColor);
				Assert.Equal(VehicleColor.MatteBlack, restored.Mods.SecondaryColor);
			}
		}
	}
}
