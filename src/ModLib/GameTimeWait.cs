using System;
using System.Globalization;
using GTA.Chrono;

namespace Selvedex.ModLib;

/// <summary>
/// Utility to calculate and manage a time wait given in-game time.
/// </summary>
public sealed class GameTimeWait
{
	/// <summary>
	/// The total wait time.
	/// </summary>
	public double WaitMinutes { get; private set; }

	/// <summary>
	/// The amount of time, in minutes, remaining until the wait is over. Zero indicates no wait time
	/// or waiting is over.
	/// </summary>
	public double RemainingMinutes
	{
		get
		{
			// A zero WaitMinutes means no wait is tracked, so the clock is not read.
			if (WaitMinutes == 0)
				return 0;

			double remaining = Math.Max(0d, (CompletionTime - GameClock.Now).TotalMinutes);

			// The first read after the wait runs out clears the wait, so a finished wait then
			// reports zero elapsed as well as zero remaining.
			if (remaining == 0 && WaitMinutes > 0d)
			{
				WaitMinutes = 0d;
				CompletionTime = GameClock.Now;
			}

			return remaining;
		}
		private set
		{
			double minutes = value;
			if (minutes < 0)
				minutes = 0;
			WaitMinutes = minutes;
			// Fractional minutes are truncated for the completion time, so a 2.9 minute wait
			// completes after 2 game minutes while WaitMinutes keeps 2.9.
			GameClockDuration duration = GameClockDuration.FromMinutes((long)Math.Max(0L, (long)minutes));
			CompletionTime = GameClock.Now + duration;
		}
	}

	/// <summary>
	/// The amount of elapsed time in minutes, meaning waiting time less time remaining. Or, zero
	/// if no wait being tracked.
	/// </summary>
	public double ElapsedMinutes => WaitMinutes - RemainingMinutes;

	/// <summary>
	/// Checks if wait is in progress.
	/// </summary>
	/// <value><c>true</c> if is waiting; otherwise, <c>false</c>.</value>
	public bool IsWaiting => RemainingMinutes > 0;

	/// <summary>
	/// Starts a length of time to wait.
	/// </summary>
	/// <param name="minutes">The duration of in-game time to wait using hours and minutes.</param>
	public void Start(double minutes)
	{
		RemainingMinutes = minutes;
	}

	/// <summary>
	/// Starts a wait for a length of time, and also specifying the original wait time in order
	/// to calculate elapsed time.
	/// </summary>
	/// <param name="remainingMinutes"></param>
	/// <param name="waitPeriodMinutes"></param>
	public void Start(double remainingMinutes, double waitPeriodMinutes)
	{
		RemainingMinutes = remainingMinutes;
		// Set after the remaining time so the original period overrides the value the setter
		// wrote, letting ElapsedMinutes report period minus remaining.
		WaitMinutes = waitPeriodMinutes;
	}

	/// <summary>
	/// Stops and clears the timer.
	/// </summary>
	public void Clear()
	{
		RemainingMinutes = 0;
	}

	/// <summary>
	/// Loads the wait time from the given datafile by reading
	/// <paramref name="remainingMinutesKey"/> and <paramref name="waitMinutesKey"/> keys in
	/// the given <paramref name="section"/>.
	/// </summary>
	/// <param name="file"></param>
	/// <param name="section"></param>
	/// <param name="remainingMinutesKey"></param>
	/// <param name="waitMinutesKey"></param>
	/// <param name="culture"></param>
	public void Load(DataFile file, string section, string remainingMinutesKey, string waitMinutesKey, System.Globalization.CultureInfo culture)
	{
		// Current values are the defaults, so missing keys keep the existing wait.
		double remaining = file.GetValue(section, remainingMinutesKey, RemainingMinutes, culture);
		double waitPeriod = file.GetValue(section, waitMinutesKey, WaitMinutes, culture);
		Start(remaining, waitPeriod);
	}

	/// <summary>
	/// Saves this time wait state to the given datafile into <paramref name="section"/> using
	/// the times in given default <paramref name="culture"/>.
	/// </summary>
	/// <param name="file"></param>
	/// <param name="section"></param>
	/// <param name="remainingMinutesKey"></param>
	/// <param name="waitMinutesKey"></param>
	/// <param name="culture"></param>
	public void Save(DataFile file, string section, string remainingMinutesKey, string waitMinutesKey, System.Globalization.CultureInfo culture)
	{
		file.SetValue(section, remainingMinutesKey, RemainingMinutes, culture);
		file.SetValue(section, waitMinutesKey, WaitMinutes, culture);
	}

	private GameClockDateTime CompletionTime = GameClock.Now;
}
