/*
 * Pairs a lock target, meaning which vehicle, with a lock action. Both enums default to None at
 * zero.
 */
namespace Selvedex.MechanicOnCall
{
    public enum LockSubject
    {
        None = 0,
        LastVehicle,
        LastUnlockedVehicle,
        LockedVehicle,
    }

    public enum LockOption
    {
        None = 0,
        Lock,
        Unlock,
    }
}
