using GTA;
using Selvedex.ModLib;

namespace Selvedex.ModLib;

/// <summary>
/// Utility class to control the gameplay camera.
/// </summary>
public static class GameplayCameraUtils
{
    public static void LookDeadAhead()
    {
        // Zero relative heading and pitch point the camera straight along the character's facing.
        GameplayCamera.RelativeHeading = 0f;
        GameplayCamera.RelativePitch = 0f;
    }
}
