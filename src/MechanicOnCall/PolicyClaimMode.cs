/*
 * Claim handling mode, where Default is zero and RepairLastVehicle is the only alternative.
 */
namespace Selvedex.MechanicOnCall
{
    public enum PolicyClaimMode
    {
        Default = 0,
        RepairLastVehicle,
    }
}
