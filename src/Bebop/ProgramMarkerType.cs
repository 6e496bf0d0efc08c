/*
 * Marks a begin or an end point, and None is zero.
 */
namespace Selvedex.Bebop
{
    public enum ProgramMarkerType
    {
        None = 0,
        Begin,
        End,
    }
}
