/*
 * Snapshots screen metrics at the moment Capture is called, deriving a scaled layout 720 units
 * tall, one-percent steps and safe-zone margins.
 */
using System.Drawing;
using GTA.UI;

namespace Selvedex.ModLib;

public sealed class ScreenInfo
{
    public readonly float AspectRatio;
    public readonly int SafeZoneSize;

    public readonly Size Resolution;
    public readonly float ScaledWidth;
    public readonly float ScaledHeight;
    public readonly float PercentileX;
    public readonly float PercentileY;
    public readonly float SafeMarginX;
    public readonly float SafeMarginY;

    public static ScreenInfo Capture()
    {
        return new();
    }

    private ScreenInfo()
    {
        Resolution = Screen.Resolution;
        AspectRatio = Screen.AspectRatio;
        ScaledWidth = Screen.ScaledWidth;
        ScaledHeight = 720f;
        PercentileX = ScaledWidth / 100f;
        PercentileY = ScaledHeight / 100f;
        SafeZoneSize = Screen.SafeZoneSizeProfile;
        // Dividing by 200 gives the margin on one side. A size of 10 yields 0.05, which is 64
        // units across a 1280-wide layout and 36 units down its 720 height.
        var pct = SafeZoneSize / 200f;
        SafeMarginX = pct * ScaledWidth;
        SafeMarginY = pct * ScaledHeight;
    }
}
