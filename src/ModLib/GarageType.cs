/*
 * Garage layout kinds, with Unknown at zero.
 */
namespace Selvedex.ModLib
{
    public enum GarageType
    {
        Unknown = 0,
        Normal,
        Tower,
        Underground,
    }
}
