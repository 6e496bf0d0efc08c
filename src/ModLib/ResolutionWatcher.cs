using GTA.UI;

namespace Selvedex.ModLib;

/// <summary>
/// Arguments for the resolution changed event.
/// </summary>
public sealed class ResolutionChangeArgs
{
    #region Main

    #region Public Fields

    /// <summary>
    /// The metrics prior to the resolution change.
    /// </summary>
    public readonly ScreenMetrics Prior;

    /// <summary>
    /// The metrics after to the resolution change.
    /// </summary>
    public readonly ScreenMetrics New;
    #endregion

    /// <summary>
    /// Initializes the change args with the old and new screen metrics.
    /// </summary>
    /// <param name="old"></param>
    /// <param name="current"></param>
    public ResolutionChangeArgs(ScreenMetrics old, ScreenMetrics current)
    {
        Prior = old;
        New = current;
    }
    #endregion
}

/// <summary>
/// A utility that's regularly updated once per game tick to determine if the resolution has been changed.
/// </summary>
public sealed class ResolutionWatcher
{
    #region Main

    #region Public Fields

    /// <summary>
    /// The last captured metrics.
    /// </summary>
    public ScreenMetrics Current;
    #endregion

    public ResolutionWatcher()
    {
        // Taking a baseline at construction keeps the first Watch from reporting a change.
        this.Current = ScreenMetrics.Capture();
    }
    
    #region Public Events

    /// <summary>
    /// Handles notifications when the resolution changes.
    /// </summary>
    public event ResolutionChangeHandler ResolutionChanged;
    #endregion
    #endregion

    #region Public Methods

    public void Watch()
    {
        ScreenMetrics old = Current;
        Current = ScreenMetrics.Capture();
        // ScaledWidth and margins are not compared directly, since they follow from these three
        // values.
        if (Current.AspectRatio != old.AspectRatio
            || Current.Resolution != old.Resolution
            || Current.SafeZoneSize != old.SafeZoneSize)
        {
            // Handlers get both snapshots and can compare the old and new layouts.
            if (ResolutionChanged != null)
                ResolutionChanged(this, new ResolutionChangeArgs(old, Current));
        }
    }
    #endregion
}
