/*
 * Drives the mechanic's Hacks submenu the way a player would. Each test phones the mechanic and
 * enters Hacks. It reaches items by title, reading the latest selected menu line from the recorded
 * Output after each press. The tests cover toggles and one-off commands: the damage-check skip,
 * loading and saving every switch, safe-mode limits, logging, regard and debt written to the
 * player's save, and visit wait adjustments.
 */
using System.IO;
using System.Linq;
using GTA;
using StandIn;
using Xunit;

namespace Selvedex.Tests
{
	public class HacksTests
	{
		/// <summary>
		/// Every switch on, written in the same order and form as a saved settings file. The save
		/// test expects this whole text to appear as one unbroken substring of that file.
		/// </summary>
		const string AllHacksOn =
			"[Hacks]\nSkipNextVisitWait=True\nSkipDamageCheck=True\nSkipVehicleType=True\nSkipTotalledCheck=True\n" +
			"SkipBilling=True\nSkipPayPatience=True\nWarpToArrive=True\nWarpToDepart=True\nRideInvincible=True\n" +
			"RideJackable=True\nDeliveryMode=AlwaysToParking\nSkipRegardChange=True\nRegardChangeNotifications=True\n" +
			"SkipNearRoadCheck=True\nSkipMissionCheck=True\nSkipWantedCheck=True\nSkipStolenCheck=True\n" +
			"SkipBusinesHours=True\nSkipWeatherCheck=True\nShowWarningTimers=True\nShowHealthOnBill=True\n" +
			"SkipRecoveryCheck=True\nSkipTextMessages=True\nSkipMakeWanted=True\nShowLiveDiagInfo=True\n" +
			"SaveSettingsWithMemory=True\n";

		/// <summary>From the main menu at its first item: up twice to "Hacks", then in.</summary>
		static void EnterHacks(ScriptSession s)
		{
			s.Press(Control.FrontendUp, 2);
			s.Press(Control.FrontendAccept);
			// The last line ending in " | Hacks" must be the Hacks menu title, which confirms the
			// two presses landed on it.
			Assert.Contains("[menu] Roxie On Call | Hacks", s.Since(0).Last(l => l.EndsWith(" | Hacks")));
		}

		/// <summary>Moves down the open menu until the item with that title is selected.</summary>
		static void Select(ScriptSession s, string title)
		{
			// The loop is capped at 60 presses, so a title that is not in the menu fails with a
			// message instead of looping forever.
			for (int i = 0; i < 60; i++)
			{
				string line = Output.Lines.Last(l => l.StartsWith("[menu] > "));
				// A match is either the exact title or the title followed by two spaces, which is
				// how values and check boxes are appended, for example "Skip Damage Check  [x]".
				if (line == "[menu] > " + title || line.StartsWith("[menu] > " + title + "  ")) return;
				s.Press(Control.FrontendDown);
			}
			Assert.Fail("no menu item " + title);
		}

		static void Activate(ScriptSession s, string title)
		{
			Select(s, title);
			s.Press(Control.FrontendAccept);
		}

		[Fact]
		public void SkipDamageCheckLetsAVisitStartForAnUndamagedCarAndAbortVisitEndsIt()
		{
			using (var s = new ScriptSession())
			{
				Host.SpawnPlayerVehicle("sultan");
				int mark = s.Mark();
				// Asking for a repair in an undamaged car is refused first. This is the baseline
				// the damage-check switch then overrides.
				s.MainMenu(0);
				Assert.True(s.Saw("isn't in need of repair.", mark));

				s.Phone("Roxie");
				EnterHacks(s);
				Activate(s, "Skip Damage Check");
				Assert.Equal("[menu] > Skip Damage Check  [x]", Output.Lines.Last(l => l.StartsWith("[menu] > ")));
				// Cancel goes back to the main menu, where the repair item now starts a visit even
				// though the car is undamaged.
				s.Press(Control.FrontendCancel);
				Select(s, "Ask Roxie to come fix your vehicle");
				mark = s.Mark();
				s.Press(Control.FrontendAccept);
				s.Wait(500);
				Assert.True(s.Saw("is coming to repair the Karin Sultan", mark));

				s.Phone("Roxie");
				EnterHacks(s);
				mark = s.Mark();
				Activate(s, "Abort Visit");
				s.Wait(500);
				Assert.True(s.Saw("[subtitle] Roxie's visit has been ~r~interrupted~s~.", mark));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void HackSwitchesReadFromTheSettingsShowInTheMenuAndSaveBackAlike()
		{
			using (var s = new ScriptSession(AllHacksOn))
			{
				s.Phone("Roxie");
				int mark = s.Mark();
				EnterHacks(s);
				string[] menu = s.Since(mark);
				// No line ends in an empty box, so every switch read from AllHacksOn shows as
				// checked.
				Assert.DoesNotContain(menu, l => l.EndsWith("[ ]"));
				Assert.Contains(menu, l => l.Contains("Skip Business Hours  [x]"));
				Assert.Contains(menu, l => l.Contains("Mechanic Delivers  < AlwaysToParking >"));

				// The file is deleted first, so whatever is in it afterwards can only come from
				// Save Settings.
				File.Delete(s.SettingsPath);
				Activate(s, "Save Settings");
				Assert.True(s.Saw("[notification] Selvedex.MechanicOnCall 0.0.0.0 Settings saved.", mark));
				// CRLF is turned into LF so the expected text, which uses "\n", can match a file
				// written with Windows line endings.
				string saved = File.ReadAllText(s.SettingsPath).Replace("\r\n", "\n");
				Assert.Contains(AllHacksOn, saved);
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void SafeModeKeepsTheDiagnosticSwitchesForcedThroughUncheckAll()
		{
			using (var s = new ScriptSession("[Config]\nSafeMode=True\n[Hacks]\nWarpToArrive=True\nSaveSettingsWithMemory=True\n"))
			{
				// This test opens the menu with Shift+F10 instead of the phone; EnterHacks then
				// counts from the first item as usual.
				Host.PressKey(System.Windows.Forms.Keys.F10, shift: true);
				s.Wait(100);
				EnterHacks(s);
				Activate(s, "(Uncheck All)");
				int mark = s.Mark();
				s.Press(Control.FrontendUp);
				string[] menu = s.Since(mark);
				// In safe mode Uncheck All clears ordinary switches. Warning timers and live
				// diagnostics stay checked but disabled, Save Settings With Memory is cleared and
				// disabled, and Save Settings cannot be used.
				Assert.Contains("[menu]   Warp To Arrive  [ ]", menu);
				Assert.Contains("[menu]   Show Warning Timers  [x]  (disabled)", menu);
				Assert.Contains("[menu]   Show Live Diagnostics  [x]  (disabled)", menu);
				Assert.Contains("[menu]   Save Settings With Memory  [ ]  (disabled)", menu);
				Assert.Contains("[menu]   Save Settings  (disabled)", menu);
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void LoggingCommandsStartAndStopTheLogFileOnce()
		{
			using (var s = new ScriptSession())
			{
				// The log file lives in the scripts folder, not in the save folder.
				string logPath = Path.Combine(s.ScriptsDir, "Selvedex.MechanicOnCall.log");
				s.Phone("Roxie");
				EnterHacks(s);
				int mark = s.Mark();
				Activate(s, "Start Logging (Clean Slate)");
				Activate(s, "Start Logging (Append)");
				Activate(s, "Stop Logging");
				// The selection stays on Stop Logging, so this extra Accept gives the fourth
				// notice, "already stopped".
				s.Press(Control.FrontendAccept);
				string[] notes = s.Since(mark).Where(l => l.StartsWith("[notification]")).ToArray();
				Assert.Equal(new[] { "[notification] Log started in new file.", "[notification] Logging is already active.",
					"[notification] Log stopped.", "[notification] Log already stopped." }, notes);
				string log = File.ReadAllText(logPath);
				Assert.Contains("log started by manual hacks menu command", log);
				Assert.Contains("log stopped by manual hacks menu command", log);
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void RegardAndDebtCommandsReachTheSavesWithTheSettings()
		{
			using (var s = new ScriptSession())
			{
				s.Phone("Roxie");
				EnterHacks(s);
				Select(s, "Set Regard Level");
				// One step right and then Accept sets the regard that the save later shows as
				// Regard=70.
				s.Press(Control.FrontendRight);
				s.Press(Control.FrontendAccept);
				Activate(s, "Adjust Debt");
				Assert.Contains("[menu]   | Debt/Credit:  $1 / $3000", s.Since(0));
				// With this switch on, Save Memory also writes the settings file, which the last
				// assertion reads.
				Activate(s, "Save Settings With Memory");
				int mark = s.Mark();
				Activate(s, "Save Memory");
				Assert.True(s.Saw("Memory saved.", mark));
				string player = File.ReadAllText(Path.Combine(s.SaveDir, "Michael.SAV"));
				Assert.Contains("Regard=70", player);
				Assert.Contains("Debt=1", player);
				Assert.Contains("SaveSettingsWithMemory=True", File.ReadAllText(s.SettingsPath));
				s.AssertNoErrors();
			}
		}

		[Fact]
		public void VisitWaitAdjustsAddUpAndClearEndsThem()
		{
			using (var s = new ScriptSession())
			{
				s.Phone("Roxie");
				EnterHacks(s);
				Select(s, "Adjust Next Visit Wait");
				// Two Accepts add two adjustments. After 1.6 seconds the wait line must read 10 /
				// 10.
				s.Press(Control.FrontendAccept, 2);
				s.Wait(1600);
				Assert.Equal("[menu]   | Wait:  10 / 10", Output.Lines.Last(l => l.Contains("| Wait:")));
				// The item above is expected to clear the wait, leaving "None".
				s.Press(Control.FrontendUp);
				s.Press(Control.FrontendAccept);
				s.Wait(1600);
				Assert.Equal("[menu]   | Wait:  None", Output.Lines.Last(l => l.Contains("| Wait:")));
				s.AssertNoErrors();
			}
		}
	}
}
