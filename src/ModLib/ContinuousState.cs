using Selvedex.Bebop;

namespace Selvedex.ModLib;

/// <summary>
/// Provides logic to activate and deactivate a state for a length of continuity time to determine
/// a duration of gameplay before resuming normal play.
/// </summary>
public abstract class ContinuousState
{
    #region Main

    #region Public Fields

    /// <summary>
    /// Whether this state is currently activated.
    /// </summary>
    public bool IsActivated;

    /// <summary>
    /// The continuity assigned on activation.
    /// </summary>
    public Continuity Continuity;
    #endregion

    /// <summary>
    /// Activates this state with the given continuity and stores it for use by the timer methods.
    /// </summary>
    /// <param name="continuity"></param>
    protected void Activate(Continuity continuity)
    {
        this.Continuity = continuity;
        IsActivated = true;
    }

    /// <summary>
    /// Deactivates the state unless not currently active.
    /// </summary>
    public virtual bool Deactivate()
    {
        // Deactivating an inactive state returns false and changes nothing, which lets subclasses
        // skip their own cleanup.
        if (!IsActivated)
            return false;
        Continuity = null;
        IsActivated = false;
        return true;
    }
    #endregion
}
