/*
 * Sound cues for messages, tick and tock beats, and input. None is zero.
 */
namespace Selvedex.ModLib
{
    public enum BeepType
    {
        None = 0,
        Info,
        Error,

        Tick,
        Tock,

        PressingUp,
        Exit,
    }
}
