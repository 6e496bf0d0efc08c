/*
 * Three driving style flag masks stored as uint, written in binary and grouped by byte.
 */
namespace Selvedex.ModLib
{
    public enum DrivingStylePresets : uint
    {
        PlowThru = 0b_00000000_00001100_00000011_00101000U,
        Aggressive = 0b_00000000_00001100_01001010_00111100U,
        Normal = 0b_00000000_00001000_01001000_10101011U,
    }
}
