/*
 * Checks how the script marks stolen cars and how Runtime.Main's message schedule delivers:
 * timing, delivery after a restart, receivers, metadata actions and a location condition. It also
 * checks an ActivationZone's radius and buffer and the prompt for a custom lock key. Messages are
 * added straight into the schedule through its builder, and delivery is read from the output lines
 * after frames run.
 */
using System;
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
	public class ScheduleTests
	{
		/// <summary>
		/// Fixed position that the zone and away-from checks measure their offsets from.
		/// </summary>
		static readonly Vector3 Place = new Vector3(100f, 200f, 30f);

		/// <summary>
		/// Evaluated on each access, so after a restart it returns the schedule of the new start.
		/// </summary>
		static FutureMessageSchedule Schedule => Runtime.Main.MessageSchedule;

		/// <summary>
		/// Counts output lines containing the text. With the default mark 0 it counts from the
		/// first line of output.
		/// </summary>
		static int Count(ScriptSession session, string text, int mark = 0) => session.Since(mark).Count(l => l.Contains(text));

		[Fact]
		public void EnteringAParkedCarThatIsNotThePlayersMarksItStolen()
		{
			using (var session = new ScriptSession())
			{
				Host.MovePlayer(Place);
				Vehicle own = Host.SpawnPlayerVehicle("sultan");
				Host.LeaveVehicle();
				// A parked car that isn't the player's own is marked stolen once entered.
				Vehicle parked = Host.EnterParkedVehicle("sultan");
				session.Wait(3000);
				Assert.True(Game.Player.Character.IsInVehicle(parked));
				Assert.True(parked.IsStolen);

				// Going back to the player's own car must not mark it stolen.
				Game.Player.Character.Task.EnterVehicle(own, VehicleSeat.Driver);
				session.Wait(3000);
				Assert.True(Game.Player.Character.IsInVehicle(own));
				Assert.False(own.IsStolen);

				// A car taken from its driver is marked stolen as well.
				Vehicle jacked = Host.JackVehicle("sultan");
				session.Wait(3000);
				Assert.True(Game.Player.Character.IsInVehicle(jacked));
				Assert.True(jacked.IsStolen);
			}
		}

		[Fact]
		public void MechanicTextArrivesAtItsTimeAndAfterARestart()
		{
			using (var session = new ScriptSession())
			{
				int mark = session.Mark();
				Runtime.SendTextMessage();
				session.Wait(3000);
				// Texts are sent 3 s apart. After 5.5 s none has come and after 6.5 s exactly one,
				// so the first arrives between 5.5 and 6.5 s after sending.
				Runtime.SendTextMessage();
				session.Wait(2500);
				Assert.Equal(0, Count(session, "[notification] Roxie: This is a random number", mark));
				session.Wait(1000);
				Assert.Equal(1, Count(session, "[notification] Roxie: This is a random number", mark));

				// The second text is still due in 3 s when the game restarts; it comes all the same.
				session.Quit();
				Host.Reset();
				session.Start();
				// Counting from mark 0 must find exactly one text once the script has started
				// again.
				Assert.Equal(1, Count(session, "[notification] Roxie: This is a random number"));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void ReportedToThePoliceMessageBringsWantedStarsAndItsRegardNudgeIsSaved()
		{
			using (var session = new ScriptSession())
			{
				// The Meta entries make delivery raise the wanted level to 2 and nudge Roxie's
				// regard by -5; the new regard is then found in Michael's save.
				Schedule.Add(message => message
					.OfType(FutureMessageType.PhoneText)
					.From("Roxie")
					.To(Game.Player.Character)
					.Body("You stole that car.")
					.Meta("MakeWanted", "2")
					.Meta("NudgeRegard", "-5")
					.DeliverASAP());
				session.Wait(500);
				// A MakeWanted message also shows a subtitle saying Roxie reported the player.
				Assert.True(session.Saw("[subtitle] Roxie reported you to the police."));
				Assert.Equal(2, Game.Player.Wanted.WantedLevel);
				Assert.True(session.Saw("Roxie's regard -5"));
				Assert.True(session.Saw("[notification] Roxie: You stole that car."));
				Assert.Contains("Regard=45", File.ReadAllText(Path.Combine(session.SaveDir, "Michael.SAV")));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void MessagesComeInTheOrderOfTheirTimesAndOnlyToTheirCharacter()
		{
			using (var session = new ScriptSession())
			{
				int mark = session.Mark();
				// Added with the later timeout first; delivery follows the timeouts, so "sooner"
				// at 1 s shows before "later" at 2 s.
				Schedule.Add(m => m.OfType(FutureMessageType.Subtitle).To(Game.Player.Character).Body("later").DeliverOnTimeout(2000));
				Schedule.Add(m => m.OfType(FutureMessageType.Subtitle).To(Game.Player.Character).Body("sooner").DeliverOnTimeout(1000));
				// Addressed by a raw hash rather than the player's Ped, so it is held while this
				// character is played.
				Schedule.Add(m => m.OfType(FutureMessageType.Subtitle).To(0x9B22DBAFu).Body("for Franklin").DeliverASAP());
				Schedule.Add(m => m.OfType(FutureMessageType.Subtitle).Body("for no one").DeliverASAP());
				session.Wait(3000);
				string[] subtitles = session.Since(mark).Where(l => l.StartsWith("[subtitle]")).ToArray();
				Assert.Equal(new[] { "[subtitle] sooner", "[subtitle] later" }, subtitles);
				// Franklin's message waits for Franklin; the one with no receiver is dropped.
				Assert.Equal("for Franklin", Schedule.Messages.Single().BodyText);
			}
		}

		[Fact]
		public void MessageForWhenThePlayerIsAwayWaitsUntilThePlayerLeaves()
		{
			using (var session = new ScriptSession())
			{
				Host.MovePlayer(Place);
				// The away-from position is written with Vector3Format in the active memory
				// culture, so the schedule can read it back.
				Schedule.Add(m => m.OfType(FutureMessageType.Subtitle).To(Game.Player.Character).Body("gone now")
					.Meta("WhenPlayerAwayFrom", Vector3Format.ToString(Place, MemoryCulture.Active)).DeliverASAP());
				session.Wait(1000);
				Assert.False(session.Saw("[subtitle] gone now"));
				// 200 m along x counts as away, and the subtitle shows within 500 ms.
				Host.MovePlayer(Place + new Vector3(200f, 0f, 0f));
				session.Wait(500);
				Assert.True(session.Saw("[subtitle] gone now"));
			}
		}

		[Fact]
		public void ZoneActivatesInItsRadiusStaysOnWithinItsBufferAndIsSelectedByTheContextKey()
		{
			using (var session = new ScriptSession())
			{
				// Radius 2 and buffer 1. By the moves below, the zone is off at 2.5 from outside,
				// on at 1.5, still on at 2.8 and off at 3.2.
				var zone = new ActivationZone(Place, 2f, 1f) { TextUI = Runtime.Main, PromptPhrase = "to test" };
				bool selected = false;
				// A per-frame activity feeds the player's position to WatchForSelection and ORs
				// each frame's result into selected.
				Runtime.Activities.Add((frameTime, site) =>
				{
					selected |= zone.WatchForSelection(Game.Player.Character.Position);
					return ScriptActivityStatus.Continue;
				});
				Host.MovePlayer(Place + new Vector3(2.5f, 0f, 0f));
				session.Wait(300);
				Assert.False(zone.IsActive);
				Host.MovePlayer(Place + new Vector3(1.5f, 0f, 0f));
				session.Wait(300);
				Host.MovePlayer(Place + new Vector3(2.8f, 0f, 0f));
				session.Wait(300);
				Assert.True(zone.IsActive);
				// Exactly one help line over the whole session, although the player stays in the
				// zone for several frames.
				Assert.Equal(1, Count(session, "[help] Press ~INPUT_CONTEXT~ to test."));
				session.Press(Control.Context);
				Assert.True(selected);
				Host.MovePlayer(Place + new Vector3(3.2f, 0f, 0f));
				session.Wait(300);
				Assert.False(zone.IsActive);
			}
		}

		[Fact]
		public void LockZoneWithACustomKeyPromptsForThatKeyAndIgnoresTheContextKey()
		{
			// LockCustomKey=K makes the lock prompt name K instead of the context control.
			using (var session = new ScriptSession(settings: "[Persistence]\nLockCustomKey=K\n"))
			{
				Host.MovePlayer(Place);
				Vehicle car = Host.SpawnPlayerVehicle("sultan");
				Host.LeaveVehicle();
				session.Wait(1000);
				Assert.True(session.Saw("[help] Press K to lock Sultan [" + car.Mods.LicensePlate + "]."));
				// The context control leaves the car unlocked after 3 s; only the K key locks it.
				session.Press(Control.Context);
				session.Wait(3000);
				Assert.NotEqual(VehicleLockStatus.Locked, car.LockStatus);
				Host.PressKey(System.Windows.Forms.Keys.K);
				session.Wait(3000);
				Assert.Equal(VehicleLockStatus.Locked, car.LockStatus);
			}
		}
	}
}
