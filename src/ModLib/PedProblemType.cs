/*
 * Kinds of ped trouble, from missing or dead to fleeing, fighting or killed.
 */
namespace Selvedex.ModLib
{
    public enum PedProblemType
    {
        None = 0,
        Nonexistent,
        Dead,
        KilledByPlayer,
        Fleeing,
        Fighting,
        FightingPlayer,
        WastedByMechanic,
        KilledByMechanic,
    }
}
