/*
 * Chooses between game-based and system-based frame timing, and the game timer is the default.
 */
namespace Selvedex.ModLib
{
    public enum FrameTimerOptions
    {
        GameFrameTimer = 0,
        SystemFrameTimer,
    }
}
