using System;
using System.Diagnostics;
using NETPath = System.IO.Path;
using Selvedex.Core;

namespace Selvedex.ModLib;

/// <summary>
/// A measure of <see cref="Stopwatch"/> that supports reporting the delta.
/// </summary>
public sealed class SystemFrameTimer : IFrameTimer
{
	/// <summary>
	/// Initializes this instance and sets the start time to the time of this initialization.
	/// </summary>
	public SystemFrameTimer()
	{
		// Milliseconds since the DateTime epoch, taken from local wall-clock time.
		Now = DateTime.Now.Ticks / (double)TimeSpan.TicksPerMillisecond;
	}

	/// <summary>
	/// The current time sync in millis from which to measure by adding a third party's Past
	/// measurement.
	/// </summary>
	public double Now;

	public float LastELapsed;

	private readonly Stopwatch _watch = Stopwatch.StartNew();

	private double _lastWatchMillis;

	public float Capture()
	{
		var now = DateTime.Now.Ticks / (double)TimeSpan.TicksPerMillisecond;
		// The delta follows the stopwatch, so a change to the system clock does not affect it.
		var watchMillis = _watch.Elapsed.TotalMilliseconds;
		LastELapsed = (float)(watchMillis - _lastWatchMillis);
		_lastWatchMillis = watchMillis;
		Now = now;
		return LastELapsed;
	}

	public float Elapsed => LastELapsed;
}
