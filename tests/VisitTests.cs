/*
 * Plays the mechanic's visit end to end through the phone and menus, checking money, debt, regard,
 * the bill and the messages printed on the way. Helpers create a damaged player car, wait for the
 * payment menu, read the Pay now amount from the menu text and read Debt from Michael's save file.
 * Menu items are reached by pressing FrontendDown the item's index in times, so each test depends
 * on the menu orders listed above. The Wait lengths cover the mechanic's travel, patience and
 * countdowns.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GTA;
using GTA.Math;
using StandIn;
using Xunit;

namespace Selvedex.Tests
{
	/// <summary>
	/// The mechanic's visit, from the main menu to the bill, played through the phone and the menus.
	/// Main menu: 0 Ask/Claim, 1 Cancel, 2 Repay, 3 Estimate, 4 Prior bills.
	/// Payment menu: [Bribe], Tip, Pay now, Pay later, Don't pay.
	/// </summary>
	public class VisitTests
	{
		// A scripts folder holding Michael's save as an earlier game left it (section = Michael's model hash).
		internal static ScriptSession WithSave(string keys, string settings = null) =>
			ScriptSession.WithSaveFile("Michael.SAV", "[225514697]\n" + keys.Replace(";", "\n") + "\n", settings);

		/// <summary>
		/// Spawns the model with the player inside, then has the host damage it by 300 so there is
		/// something to repair and bill.
		/// </summary>
		internal static Vehicle DamagedCar(string model = "adder")
		{
			Vehicle car = Host.SpawnPlayerVehicle(model);
			Host.DamagePlayerVehicle(300);
			return car;
		}

		// Runs the frames until the payment menu shows; returns the bill's total as "Pay now" shows it.
		internal static int AwaitBill(ScriptSession s, int mark)
		{
			// Polls in 500 ms steps for up to 30 s of frames; the assertion after the loop fails
			// the test if the menu never showed.
			for (int waited = 0; waited < 30000 && !s.Saw("| Payment Menu", mark); waited += 500) s.Wait(500);
			Assert.True(s.Saw("| Payment Menu", mark));
			return PayNowAmount(s, mark);
		}

		internal static int PayNowAmount(ScriptSession s, int mark)
		{
			// Takes the latest Pay now line, because a tip or bribe prints it again. For example
			// "Pay now  $1,250" gives 1250 once the commas are dropped.
			string line = s.Since(mark).Last(l => l.Contains("Pay now  $"));
			return int.Parse(Regex.Match(line, @"Pay now  \$([\d,]+)").Groups[1].Value.Replace(",", ""));
		}

		/// <summary>
		/// Reads the saved file, not memory. The pattern needs Debt= at the start of a line, so
		/// keys that only end in Debt don't match.
		/// </summary>
		internal static int Debt(ScriptSession s) =>
			int.Parse(Regex.Match(File.ReadAllText(Path.Combine(s.SaveDir, "Michael.SAV")), @"\nDebt=(\d+)").Groups[1].Value);

		[Fact]
		public void AskForRepairSendsTheMechanicWhoRepairsAndBills()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				// Right after the request, the car is named, the vehicle and mechanic blips are
				// added and a text arrives; the mechanic drives a torero.
				Assert.True(s.Saw("[help] ~q~Roxie~s~ is coming to repair the Truffade Adder you are using.", mark));
				Assert.True(s.Saw("[blip] added \"Your Vehicle\" (Standard, Blue)", mark));
				Assert.True(s.Saw("[notification] Roxie: ", mark));
				Assert.True(s.Saw("[blip] added \"Roxie the Mechanic\"", mark));
				Ped mechanic = Runtime.MechanicVisit.Mechanic;
				Vehicle ride = Runtime.MechanicVisit.MechanicVehicle;
				Assert.True(ride.Model == new Model("torero"));

				int total = AwaitBill(s, mark);
				// Parked near the car, got out and walked to it; the car is repaired.
				Assert.True(ride.Position.DistanceTo(car.Position) <= 15.5f);
				Assert.True(mechanic.IsOnFoot);
				Assert.True(s.Saw("[subtitle] ~q~Roxie~s~ fully repaired your vehicle.", mark));
				Assert.Equal(1000f, car.BodyHealth);
				Assert.Equal(1000f, car.EngineHealth);
				Assert.False(car.HasDamageDecals);
				Assert.False(car.Wheels.Any(w => w.IsBursted));
				// The bill's lines add up to its total; no bribe for a car that isn't stolen.
				int lines = s.Since(mark).Select(l => Regex.Match(l, @"\| \$(\d+) - ")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).Sum();
				Assert.Equal(total, lines);
				Assert.DoesNotContain(s.Since(mark), l => l.Contains("Bribe"));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void AnEmptyGroupOfTextsSendsNoneAndTheMechanicStillComes()
		{
			// With zero on-the-way texts configured, the visit must still start.
			using (var s = new ScriptSession("[Mechanic]\nTxtMsg_Count_OnTheWay=0\n"))
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				s.Wait(3000);
				Assert.True(s.Saw("[blip] added \"Roxie the Mechanic\"", mark));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void PayNowTakesTheBillFromTheCashAndPaysTheMechanic()
		{
			using (var s = new ScriptSession())
			{
				Host.SetMoney(5000);
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				int total = AwaitBill(s, mark);
				Ped mechanic = Runtime.MechanicVisit.Mechanic;
				int before = mechanic.Money;
				// Without a bribe Tip is the first item, so one press down reaches Pay now; the
				// total moves from the player's cash to the mechanic's.
				s.Press(Control.FrontendDown);
				s.Press(Control.FrontendAccept);
				s.Wait(1000);
				Assert.Equal(5000 - total, Game.Player.Money);
				Assert.Equal(before + total, mechanic.Money);
				s.Wait(15000);
				Assert.True(s.Saw("[blip] removed \"Roxie the Mechanic\"", mark));
				// Paying in full leaves Debt at 0 in the save.
				Assert.Equal(0, Debt(s));
			}
		}

		[Fact]
		public void PayLaterPutsTheBillOnTheDebt()
		{
			// A new character: the credit limit is the Neutral level's from the start.
			using (var s = new ScriptSession())
			{
				Host.SetMoney(5000);
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				// A new character's main menu shows no debt and a $1000 credit limit.
				Assert.True(s.Saw("| Debt/Credit:  None / $1000", mark));
				int total = AwaitBill(s, mark);
				// Two down from Tip is Pay later: the cash stays at 5000 and the whole total
				// becomes the debt.
				s.Press(Control.FrontendDown, 2);
				s.Press(Control.FrontendAccept);
				s.Wait(3000);
				Assert.Equal(5000, Game.Player.Money);
				Assert.Equal(total, Debt(s));
			}
		}

		[Fact]
		public void TipRaisesTheTotalAndTheRegard()
		{
			using (var s = new ScriptSession())
			{
				Host.SetMoney(5000);
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				int subtotal = AwaitBill(s, mark);
				s.Press(Control.FrontendRight, 2); // 10%
				int total = PayNowAmount(s, mark);
				// The tip is rounded up: a subtotal of 333 gives a 34 tip and a 367 total.
				Assert.Equal(subtotal + (int)Math.Ceiling(subtotal * 0.10), total);
				s.Press(Control.FrontendDown);
				s.Press(Control.FrontendAccept);
				s.Wait(3000);
				Assert.Equal(5000 - total, Game.Player.Money);
				// Paying with a tip raises regard by 1.
				Assert.True(s.Saw("[text] Roxie's regard +1", mark));
			}
		}

		[Fact]
		public void BribeIsOfferedForAStolenCarAndAddsTheDiscretionFee()
		{
			using (var s = new ScriptSession())
			{
				Host.SetMoney(5000);
				// The car is entered as a parked car that isn't the player's own, so it counts as
				// stolen; the damage comes after 3 s inside.
				Host.EnterParkedVehicle("blista");
				s.Wait(3000);
				Host.DamagePlayerVehicle(300);
				int mark = s.Mark();
				s.MainMenu(0);
				int total = AwaitBill(s, mark);
				// With a stolen car Bribe is the first item and is selected; accepting ticks it.
				Assert.True(s.Saw("[menu] > Bribe  [ ]", mark));
				s.Press(Control.FrontendAccept);
				Assert.Equal(total + 50, PayNowAmount(s, mark)); // the Neutral discretion fee
				// With Bribe first, Pay now is two presses down instead of one.
				s.Press(Control.FrontendDown, 2);
				s.Press(Control.FrontendAccept);
				s.Wait(1000);
				Assert.Equal(5000 - total - 50, Game.Player.Money);
			}
		}

		[Fact]
		public void DontPayAtNeutralRegardExpectsPaymentLaterAndAddsTheHassleFee()
		{
			using (var s = new ScriptSession())
			{
				Host.SetMoney(5000);
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				int total = AwaitBill(s, mark);
				// Three down from Tip is Don't pay. At Neutral regard the bill plus a $50 hassle
				// fee goes to debt, regard drops 10 and the cash is untouched.
				s.Press(Control.FrontendDown, 3);
				s.Press(Control.FrontendAccept);
				s.Wait(15000);
				Assert.True(s.Saw("[subtitle] ~q~Roxie~s~ expects you'll pay later.", mark));
				Assert.True(s.Saw("[text] Roxie's regard -10", mark));
				Assert.True(s.Saw("[blip] removed \"Roxie the Mechanic\"", mark));
				Assert.Equal(5000, Game.Player.Money);
				Assert.Equal(total + 50, Debt(s));
			}
		}

		[Fact]
		public void MechanicWarnsThenLosesPatienceWhenNothingIsChosen()
		{
			// The warning comes at 2 s and the giving up at 3 s, so both fall inside the waits
			// below.
			using (var s = new ScriptSession("[Mechanic]\nPaymentPatienceWarn=2000\nPaymentPatienceOver=3000\n"))
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				AwaitBill(s, mark);
				s.Wait(2500);
				Assert.True(s.Saw("[subtitle] Warning: Roxie won't wait forever.", mark));
				Assert.False(s.Saw("lost patience", mark));
				s.Wait(1000); // patience runs out 3 s after it starts, the warning included
				Assert.True(s.Saw("[subtitle] Roxie ~r~lost patience~s~.", mark));
				Assert.True(s.Saw("[text] Roxie's regard -5", mark));
				Assert.True(s.Saw("Payment Menu: closed", mark));
				s.Wait(15000);
				Assert.True(s.Saw("[blip] removed \"Roxie the Mechanic\"", mark));
				// Losing patience still leaves an unpaid debt above zero.
				Assert.True(Debt(s) > 0);
			}
		}

		[Fact]
		public void CancelBillsTheDonePartToDebtAndTheMechanicLeaves()
		{
			using (var s = new ScriptSession())
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				s.Wait(500);
				// Cancel is chosen 500 ms after the request, before any repair. The part already
				// done goes to debt, and the notice shows the same amount as the saved Debt.
				s.MainMenu(1);
				s.Wait(15000);
				Assert.True(s.Saw("[subtitle] You have ~r~cancelled~w~ Roxie's visit.", mark));
				Assert.True(s.Saw("[text] Roxie's regard -1", mark));
				Assert.True(s.Saw("[blip] removed \"Roxie the Mechanic\"", mark));
				Assert.DoesNotContain(s.Since(mark), l => l.Contains("repaired your vehicle"));
				Assert.True(Debt(s) > 0);
				Assert.True(s.Saw("[text] Roxie debt\n + $" + Debt(s), mark));
			}
		}

		[Fact]
		public void RepayTakesTheCashCappedAtTheDebt()
		{
			// The save starts with regard 50, a 1000 limit and a debt of 52.
			using (var s = WithSave("Regard=50;CreditLimit=1000;Debt=52"))
			{
				Host.SetMoney(5000);
				s.MainMenu(2);                     // $1: a part payment
				// Choosing Repay pays the default $1 at once, leaving 51 owed.
				Assert.Equal(4999, Game.Player.Money);
				s.Press(Control.FrontendRight, 3);  // $100, more than the $51 owed
				int mark = s.Mark();
				s.Press(Control.FrontendAccept);
				s.Wait(4000);
				// 4999 - 51 = 4948: only the remaining debt is taken, not the $100 chosen.
				Assert.Equal(4948, Game.Player.Money);
				Assert.True(s.Saw("[subtitle] Your debt to Roxie~w~ is ~g~repaid~w~.", mark));
				Assert.True(s.Saw("[text] Roxie's regard +5", mark));
				Assert.True(s.Saw("[notification] Roxie: ", mark));
				// Once the debt is repaid, the Repay item shows as disabled at the chosen $100.
				Assert.True(s.Saw("[menu] > Repay Roxie~w~  < $100 >  (disabled)", mark));
				Assert.Equal(0, Debt(s));
			}
		}

		[Fact]
		public void RepayWithoutTheCashIsRefused()
		{
			using (var s = WithSave("Regard=50;CreditLimit=1000;Debt=52"))
			{
				Host.SetMoney(3);
				int mark = s.Mark();
				s.Phone("Roxie");
				s.Press(Control.FrontendDown, 2);
				s.Press(Control.FrontendRight);     // $5
				s.Press(Control.FrontendAccept);
				s.Wait(500);
				Assert.True(s.Saw("[subtitle] You don't have $5 to pay Roxie~w~.", mark));
				Assert.Equal(3, Game.Player.Money);
				// Debt is read from memory here; nothing was paid, so it stays at 52.
				Assert.Equal(52, Runtime.PlayerData.Debt);
			}
		}

		[Fact]
		public void EstimateShowsTheItemisedLinesOrTheReason()
		{
			using (var s = new ScriptSession())
			{
				int mark = s.Mark();
				s.MainMenu(3);
				// Without a vehicle the estimate shows the reason instead of bill lines.
				Assert.True(s.Saw("| ~y~No vehicle was found for Roxie to repair.~s~", mark));
				s.Press(Control.FrontendCancel);
				DamagedCar();
				mark = s.Mark();
				s.MainMenu(3);
				string[] seen = s.Since(mark);
				// With the damaged car the estimate lists a fixed $50 service fee, a repairs line,
				// one tire at $25 and the estimated total.
				Assert.Contains(seen, l => l.EndsWith("| $50 - Service fee"));
				Assert.Contains(seen, l => Regex.IsMatch(l, @"\| \$\d+ - Repairs$"));
				Assert.Contains(seen, l => l.EndsWith("| $25 - Tires x 1"));
				Assert.Contains(seen, l => Regex.IsMatch(l, @"\| \$\d+ Estimated"));
			}
		}

		[Fact]
		public void PriorBillsShowTheSavedBillsAfterARestart()
		{
			using (var s = new ScriptSession())
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				int total = AwaitBill(s, mark);
				s.Press(Control.FrontendDown, 3);
				s.Press(Control.FrontendAccept);
				s.Wait(15000);
				// A refused bill survives quitting, resetting and starting again, and then shows
				// as Denied with the total plus the $50 hassle fee.
				s.Quit();
				Host.Reset();
				s.Start();
				mark = s.Mark();
				s.MainMenu(4);
				Assert.True(s.Saw("| Payment: Denied", mark));
				Assert.True(s.Saw($"| ~h~${total + 50} Total: ~h~", mark));
				Assert.True(s.Saw("| ~y~$50 - Hassle fee~s~", mark));
				// One step right shows the bill from two visits ago, and there is none.
				s.Press(Control.FrontendRight);
				Assert.True(s.Saw("[menu] > See prior bills  < 2 Ago >", mark));
				Assert.Equal("[menu]   | (None)", s.Since(mark).Last(l => l.StartsWith("[menu]   |")));
			}
		}

		[Fact]
		public void MechanicGivesUpWhenThePlayerLeavesTheCarBehind()
		{
			using (var s = new ScriptSession())
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				Host.LeaveVehicle();
				// The player walks away from the car; within 3 s a subtitle asks them to return.
				Host.MovePlayer(new Vector3(195f, -880f, 30f));
				s.Wait(3000);
				Assert.True(s.Saw("[subtitle] Return to ~b~", mark));
				s.Wait(8000); // the 7 s countdown runs from the warning
				Assert.True(s.Saw("[help] Roxie's visit has been ~r~abandoned~w~.", mark));
				Assert.True(s.Saw("[text] Roxie's regard -10", mark));
				Assert.DoesNotContain(s.Since(mark), l => l.Contains("repaired your vehicle"));
			}
		}

		[Fact]
		public void MechanicGivesUpWhenTheWorkSideStaysBlocked()
		{
			using (var s = new ScriptSession())
			{
				Vehicle car = DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				// Parked after the call, just off the front-left corner where the mechanic works on this car.
				World.CreateVehicle(new Model("blista"), car.Position + new Vector3(-2.5f, 2.3f, 0f), 0f);
				s.Wait(3000);
				Assert.True(s.Saw("[help] The front-left of your vehicle is blocked.", mark));
				s.Wait(8000); // the 7 s countdown, warning included, runs while the mechanic is on the way
				Assert.True(s.Saw("[help] Roxie was blocked from continuing.", mark));
				// Being blocked costs 1 regard, and the mechanic leaves without repairing.
				Assert.True(s.Saw("[text] Roxie's regard -1", mark));
				s.Wait(8000);
				Assert.True(s.Saw("[blip] removed \"Roxie the Mechanic\"", mark));
				Assert.DoesNotContain(s.Since(mark), l => l.Contains("repaired your vehicle"));
			}
		}
	}
}
