using GTA.Math;

namespace Selvedex.ModLib;

/// <summary>
/// Used to provide important location points on a map for display or use.
/// </summary>
public static class Landmarks
{
    #region Main

    #region Static

    /// <summary>
    /// The top point of the clock tower landmark.
    /// </summary>
    public static readonly Vector3 ClockTowerTop = new Vector3(-1238, -848, 85);
    #endregion
    #endregion
}
