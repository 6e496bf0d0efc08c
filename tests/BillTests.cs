/*
 * Runs the visit against saved player data given as key=value pairs and drives it through the main
 * menu, the phone and controls. Each test first builds its state through Host (a damaged car, a
 * wanted level, money, a position). It then takes a mark and checks only the output lines printed
 * since that mark, so earlier output cannot satisfy an assertion.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GTA;
using GTA.Math;
using StandIn;
using Xunit;
using static Selvedex.Tests.VisitTests;

namespace Selvedex.Tests
{
	/// <summary>
	/// The rules the visit rests on: the start's refusals, regard levels, the credit limit, the bill's items
	/// and the reaction to an unpaid bill by regard.
	/// </summary>
	public class BillTests
	{
		[Theory]
		[InlineData("undamaged", "[help] The Truffade Adder you are using isn't in need of repair.")]
		[InlineData("wanted", "[help] Roxie can't help while you are wanted.")]
		[InlineData("away", "[help] You must be closer to the ~b~Truffade Adder you were using~s~ for Roxie to visit.")]
		[InlineData("blocked", "[help] Roxie would be blocked from the vehicle's front-left side.")]
		[InlineData("running", "[help] ~q~Roxie~s~ is already responding to your call.")]
		[InlineData("debt", "[help] You are in too much debt to Roxie.")]
		[InlineData("wait", "[help] Roxie isn't available for another ")]
		public void StartIsRefusedWithItsHelpText(string reason, string help)
		{
			// Only the debt and wait cases need more than a regard. Debt puts 1001 owed against a
			// limit of 1000, one over it, and wait leaves 30 of 60 minutes before the next visit.
			string save = reason == "debt" ? "Regard=50;CreditLimit=1000;Debt=1001"
				: reason == "wait" ? "Regard=50;MinutesUntilNextVisit=30;OriginalMinutesUntilNextVisit=60"
				: "Regard=50";
			using (var s = WithSave(save))
			{
				if (reason == "blocked")
				{
					// A parked car just off the front-left corner of the car to be repaired.
					Host.SpawnPlayerVehicle("blista");
					Host.LeaveVehicle();
					Host.MovePlayer(new Vector3(197.5f, -936.3f, 30f));
				}
				// The adder is spawned after the blocking car, so it is the player's vehicle that
				// each refusal names.
				Host.SpawnPlayerVehicle("adder");
				// Every case but undamaged needs a damaged car, so that missing damage is not the
				// reason given.
				if (reason != "undamaged") Host.DamagePlayerVehicle(300);
				if (reason == "wanted") Host.SetWanted(2);
				if (reason == "away")
				{
					Host.LeaveVehicle();
					Host.MovePlayer(new Vector3(195f, -900f, 30f));
				}
				// The first call starts a visit, so the second one, after the mark, finds that
				// visit already running.
				if (reason == "running") s.MainMenu(0);
				int mark = s.Mark();
				s.MainMenu(0);
				Assert.True(s.Saw(help, mark));
				Assert.DoesNotContain(s.Since(mark), l => l.Contains("is coming to repair"));
				if (reason == "away") Assert.True(s.Saw("[blip] added \"Your Truffade Adder\" (Standard, Blue)", mark));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void DebtAtTheCreditLimitDoesNotRefuse()
		{
			// Debt equal to the limit is allowed; only debt above it refuses, as 1001 does in the
			// theory above.
			using (var s = WithSave("Regard=50;CreditLimit=1000;Debt=1000"))
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				Assert.False(s.Saw("too much debt", mark));
				Assert.True(s.Saw("is coming to repair", mark));
			}
		}

		[Theory]
		[InlineData(20, "Lowest")]
		[InlineData(40, "Low")]
		[InlineData(60, "Neutral")]
		[InlineData(80, "High")]
		[InlineData(100, "Highest")]
		public void RegardValueFallsInItsLevel(int regard, string level)
		{
			using (var s = WithSave($"Regard={regard}"))
			{
				int mark = s.Mark();
				s.Phone("Roxie");
				// The menu shows the level with the raw regard in brackets; for example, 60 gives
				// "Neutral (60)".
				Assert.True(s.Saw($"[menu]   | {level} ({regard})", mark));
			}
		}

		[Fact]
		public void CreditLimitFollowsTheRegardLevelOnAChange()
		{
			using (var s = WithSave("Regard=58;CreditLimit=1000;Debt=10"))
			{
				// This is enough money to repay the $10 debt in full.
				Host.SetMoney(100);
				s.MainMenu(2);
				s.Press(Control.FrontendRight, 2); // $10 repays it all: regard +5 crosses into High
				int mark = s.Mark();
				s.Press(Control.FrontendAccept);
				s.Wait(500);
				// The panel line and the stored player data must both show the new limit.
				Assert.True(s.Saw("| Debt/Credit:  None / $3000", mark));
				Assert.Equal(3000, Runtime.PlayerData.CreditLimit);
			}
		}

		[Fact]
		public void EstimateChargesTheServiceFeeOfTheRegardLevelAndAddsUp()
		{
			using (var s = WithSave("Regard=10"))
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(3);
				// Keeps the estimate panel's lines from its heading up to, but not including, the
				// total line.
				string[] panel = s.Since(mark).SkipWhile(l => !l.Contains("~h~Estimate:~h~")).TakeWhile(l => !l.Contains(" Estimated")).ToArray();
				Assert.Contains("[menu]   | $200 - Service fee", panel);
				// Adds every dollar amount listed as an item. The test then holds for whatever
				// items the damage brings, as long as they add up to the printed total.
				int sum = panel.Select(l => Regex.Match(l, @"\| \$(\d+) - ")).Where(m => m.Success).Sum(m => int.Parse(m.Groups[1].Value));
				Assert.True(s.Saw($"| ${sum} Estimated", mark));
			}
		}

		[Theory]
		[InlineData(10, "[subtitle] ~q~Roxie~s~ is pissed at you!", null)]
		[InlineData(30, "[subtitle] ~q~Roxie~s~ expects you'll pay later.", "[speech] GENERIC_CURSE_HIGH")]
		[InlineData(70, "[subtitle] ~q~Roxie~s~ expects you'll pay later.", "[speech] GENERIC_CURSE_MED")]
		[InlineData(90, "[subtitle] ~q~Roxie~s~ expects you'll pay later.", null)]
		public void DontPayReactionFollowsTheRegardLevel(int regard, string reaction, string speech)
		{
			using (var s = WithSave($"Regard={regard}"))
			{
				DamagedCar();
				int mark = s.Mark();
				s.MainMenu(0);
				AwaitBill(s, mark);
				mark = s.Mark();
				// Moves three entries down the bill to the don't-pay choice and takes it.
				s.Press(Control.FrontendDown, 3);
				s.Press(Control.FrontendAccept);
				s.Wait(3000);
				Assert.True(s.Saw(reaction, mark));
				// At regard 10 and 90 no curse may be heard, while 30 and 70 curse at different
				// strengths.
				if (speech != null) Assert.True(s.Saw(speech, mark));
				else Assert.DoesNotContain(s.Since(mark), l => l.StartsWith("[speech] GENERIC_CURSE"));
			}
		}
	}
}
