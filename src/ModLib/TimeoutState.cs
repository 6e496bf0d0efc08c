using System;
using LemonUI.TimerBars;
using GTA;
using GTA.Math;
using Selvedex.Core;
using Selvedex.Bebop;

namespace Selvedex.ModLib;

/// <summary>
/// A continuous state that can timeout after a duration of time has elapsed.
/// </summary>
public sealed class TimeoutState : ContinuousState
{
    #region Main

    #region Public Fields

    /// <summary>
    /// The timeout structure.
    /// </summary>
    public ITimeout Timeout;

    /// <summary>
    /// A timer bar indicating the elapsed time.
    /// </summary>
    public TimerBarProgress timeBar;

    /// <summary>
    /// The timerbars that 'timeBar' was added to.
    /// </summary>
    public TimerBarCollection timeBars;

    /// <summary>
    /// When to give warning about an impending timeout.
    /// </summary>
    public float WarnAfter;

    /// <summary>
    /// Whether this state has yet given its specified warning.
    /// </summary>
    public bool WarningGiven;

    /// <summary>
    /// A map blip indicating a destination.
    /// </summary>
    public Blip Blip;

    #endregion

    /// <summary>
    /// Initializes a new instance of <see cref="TimeoutState"/>.
    /// </summary>
    public TimeoutState()
    {
    }

    /// <summary>
    /// Activates this timer to timeout at the end of some seconds.
    /// </summary>
    /// <param name="continuity"></param>
    /// <param name="duration">Duration of timer, in seconds.</param>
    /// <param name="warnAt">A time to warn that the timeout is near.</param>
    public void Activate(Continuity continuity, float duration, float warnAt = 1000)
    {
        // The base call stores the continuity and sets IsActivated; the timeout and warning fields
        // are reset after it, so reactivating an active state restarts both.
        Activate(continuity);
        Timeout = new LocalTimeout(duration);
        WarnAfter = warnAt;
        WarningGiven = false;
    }

    /// <summary>
    /// Updates every frame to set elements that rely on a changing state.
    /// </summary>
    public void Update()
    {
        // Null until ShowTimebar has been called, so Update is safe to poll every frame before a
        // bar exists.
        if (timeBar != null)
            timeBar.Progress = PercentElapsed;
    }

    /// <summary>
    /// Gets the seconds remaining.
    /// </summary>
    public double RemainingTime
    {
        get { return Timeout.Remaining; }
    }

    /// <summary>
    /// Gets the seconds remaining.
    /// </summary>
    public int RemainingSeconds
    {
        // Remaining is treated as milliseconds here; for example 2500 ms left rounds up to 3
        // seconds, and 1 ms left still shows 1.
        get { return (int)Math.Ceiling(Timeout.Remaining / 1000); }
    }

    /// <summary>
    /// Gets the percentage of time elapsed.
    /// </summary>
    public int PercentElapsed
    {
        // Despite the name this is the remaining share, not the elapsed one: 30000 ms left of
        // 60000 gives 50, and a fresh timeout gives 100.
        get { return (int)Math.Ceiling((RemainingTime / Duration) * 100); }
    }

    /// <summary>
    /// Gets the duration of time to wait.
    /// </summary>
    public double Duration
    {
        get { return Timeout.Length; }
    }

    /// <summary>
    /// Gets the duration, in whole seconds.
    /// </summary>
    public int DurationSeconds
    {
        get { return (int)Math.Ceiling(Timeout.Length / 1000); }
    }

    /// <summary>
    /// Returns true if this state uses <see cref="Continuity.LastElapsed"/> to count towards when
    /// the state times out.
    /// </summary>
    /// <returns></returns>
    public bool CheckForTimeout()
    {
        // LastElapsed is the frame delta in milliseconds; call this once per frame, since each
        // call adds another delta to the timeout.
        Timeout.Elapse(Continuity.LastElapsed); // in millis
        return Timeout.IsElapsed;
    }

    /// <summary>
    /// Shows a timer bar for the duration of this timeout.
    /// </summary>
    /// <param name="timeBars">A set of timerbars to display on.</param>
    public void ShowTimebar(TimerBarCollection timeBars, string title)
    {
        // The first call creates the bar and remembers the collection it went into; later calls
        // only retitle it and re-add it to the given collection if missing.
        if (this.timeBar == null)
        {
            timeBar = new TimerBarProgress(title);
            timeBars.Add(timeBar);
            // Deactivate removes the bar from this stored collection, so a bar moved to another
            // collection on a later call is not removed from that one.
            this.timeBars = timeBars;
        }
        else
        {
            timeBar.Title = title;
            if (!timeBars.Contains(timeBar))
            {
                timeBars.Add(timeBar);
            }
        }

        timeBar.Progress = PercentElapsed;
        timeBars.Visible = true;
    }

    /// <summary>
    /// A poll to check for impending timeout warning.
    /// </summary>
    /// <returns></returns>
    public bool CheckForWarning()
    {
        if (WarningGiven)
            return false;

        // WarnAfter is compared against elapsed milliseconds, so the default of 1000 fires one
        // second after activation.
        if (Timeout.Elapsed >= WarnAfter)
        {
            WarningGiven = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spawns a map blip and associates it to this state so it's cleared when deactivated.
    /// </summary>
    public void CreateBlip(Vector3 position, string name = null)
    {
        // Only one blip per activation; a second call keeps the existing blip and ignores the new
        // position and name.
        if (Blip != null)
            return;
        Blip = World.CreateBlip(position);
        Blip.Color = BlipColor.Blue;
        if (!string.IsNullOrEmpty(name))
            Blip.Name = name;
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Deactivate the timeout state <see cref="ContinuousState"/>.
    /// </summary>
    /// <returns></returns>
    public override bool Deactivate()
    {
        // Returns false without touching the bar or blip when the state was not active.
        if (!base.Deactivate())
            return false;

        // Properties that read Timeout throw after this point until Activate is called again.
        Timeout = null;

        if (timeBar != null)
        {
            timeBars.Remove(timeBar);
            // The collection is hidden only once no bars are left in it, so bars from other states
            // keep it visible.
            timeBars.Visible = timeBars.TimerBars.Count > 0;
        }

        if (Blip != null && Blip.Exists())
        {
            Blip.Delete();
            Blip = null;
        }

        return true;
    }
    #endregion
}
