using System.Drawing;
using GTA;
using GTA.UI;

namespace Selvedex.ModLib;

/// <summary>
/// Captured metrics about the screen.
/// </summary>
/// <remarks>
/// Initializes the metrics from the screen state.
/// </remarks>
public sealed class ScreenMetrics
{
    #region Main

    #region Public Fields

    /// <summary>
    /// The aspect ratio between width and height.
    /// </summary>
    public readonly float AspectRatio;

    /// <summary>
    /// The size of the safe zone.
    /// </summary>
    public readonly int SafeZoneSize;

    /// <summary>
    /// The display resolution.
    /// </summary>
    public readonly Size Resolution;

    /// <summary>
    /// The width of a screen when scaled.
    /// </summary>
    public readonly float ScaledWidth;

    /// <summary>
    /// The constant height of a screen when scaled.
    /// </summary>
    public readonly float ScaledHeight;

    /// <summary>
    /// Equal to percent of width.
    /// </summary>
    public readonly float PercentileX;

    /// <summary>
    /// Equal to percent of height.
    /// </summary>
    public readonly float PercentileY;

    /// <summary>
    /// Horizontal margin, in pixels, to the safe zone border.
    /// </summary>
    public readonly float SafeMarginX;

    /// <summary>
    /// Vertical margin, in pixels, to the safe zone border.
    /// </summary>
    public readonly float SafeMarginY;

    #endregion

    /// <summary>
    /// An initilizer factory method.
    /// </summary>
    /// <returns>Reference to an new <see cref="ScreenMetrics"/> object.</returns>
    public static ScreenMetrics Capture() => new ScreenMetrics();

    private ScreenMetrics()
    {
        Resolution = Screen.Resolution;
        AspectRatio = Screen.AspectRatio;
        ScaledWidth = Screen.ScaledWidth;
        // The scaled height is fixed at 720 while the scaled width follows the aspect ratio, e.g.
        // 1280 at 16:9.
        ScaledHeight = 720;
        // One percent of the scaled width, e.g. 12.8 units when the scaled width is 1280.
        PercentileX = ScaledWidth / 100f;
        PercentileY = ScaledHeight / 100f;
        SafeZoneSize = Screen.SafeZoneSizeProfile;
        // The safe zone value is halved so each margin covers one side: a SafeZoneSize of 10 gives
        // 0.05, so 64 of 1280 scaled units horizontally and 36 of 720 vertically.
        float safeZone = (SafeZoneSize / 200f);
        SafeMarginX = safeZone * ScaledWidth;
        SafeMarginY = safeZone * ScaledHeight;
    }
    #endregion
}
