/*
 * A coarse vehicle size class, with Unknown as the zero default.
 */
namespace Selvedex.MechanicOnCall
{
    public enum VehicleSize
    {
        Unknown = 0,
        Basic,
        Big,
    }
}
