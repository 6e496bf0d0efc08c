using System.Diagnostics;

namespace Selvedex.ModLib;

/// <summary>
/// Utility class to provide information about the running game.
/// </summary>
public static class GameInfo
{
    #region Static

    /// <summary>
    /// Indicates whether this is GTA V Enhanced by checking the exe name.
    /// </summary>
    public static readonly bool IsGTAVEnhanced =
        Process.GetCurrentProcess().MainModule.ModuleName.Equals("GTA5_Enhanced.exe");

    /// <summary>
    /// Opposite of <see cref="IsGTAVEnhanced"/>.
    /// </summary>
    public static readonly bool IsGTAVLegacy = !IsGTAVEnhanced;
    #endregion
}
