/*
 * Vehicle problem kinds, plus a health grade scale from Great down to Trashed. Both have a zero
 * None or Unknown value.
 */
namespace Selvedex.ModLib
{
    public enum VehicleProblemType
    {
        None = 0,
        Nonexistent,
        Dead,
    }

    public enum VehicleHealthCategory
    {
        Unknown = 0,
        Great,
        Good,
        Fair, 
        Poor,
        Terrible,
        Trashed,
    }
}
