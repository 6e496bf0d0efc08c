// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// The game clock: one game minute passes every two seconds of game time.
using System;

namespace GTA.Chrono
{
	public static class GameClock
	{
		public static GameClockDateTime Now => new GameClockDateTime(StandIn.Host.ClockNow);
	}

	public readonly struct GameClockDateTime
	{
		internal readonly DateTime Value;

		internal GameClockDateTime(DateTime value)
		{
			Value = value;
		}

		public GameClockTime Time => new GameClockTime(Value.TimeOfDay);

		public static GameClockDateTime operator +(GameClockDateTime dateTime, GameClockDuration duration) => new GameClockDateTime(dateTime.Value.AddSeconds(duration.Seconds));
		public static GameClockDuration operator -(GameClockDateTime dt1, GameClockDateTime dt2) => new GameClockDuration((long)(dt1.Value - dt2.Value).TotalSeconds);

		public override string ToString() => Value.ToString("yyyy-MM-dd HH:mm");
	}

	public readonly struct GameClockTime
	{
		readonly TimeSpan value;

		internal GameClockTime(TimeSpan value)
		{
			this.value = value;
		}

		public int Hour => value.Hours;
	}

	public readonly struct GameClockDuration
	{
		internal readonly long Seconds;

		internal GameClockDuration(long seconds)
		{
			Seconds = seconds;
		}

		public static GameClockDuration FromMinutes(long minutes) => new GameClockDuration(minutes * 60);
		public static GameClockDuration FromHours(long hours) => new GameClockDuration(hours * 3600);

		public double TotalMinutes => Seconds / 60.0;

		public static GameClockDuration operator *(GameClockDuration duration, double factor) => new GameClockDuration((long)(duration.Seconds * factor));
	}
}
