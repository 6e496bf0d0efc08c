/*
 * Sorts what is wrong with a ped or vehicle into one problem value, testing conditions in a fixed
 * order so the first match wins. For a ped the order is missing, dead (split by killer), fleeing,
 * then in combat (split by whether the player is the opponent), so a fleeing ped that is also
 * fighting reports Fleeing. A vehicle is only ever missing, dead or fine.
 */
using GTA;

namespace Selvedex.ModLib
{
    /// <summary>
    /// "Because grammar isn't what's important."
    /// </summary>
    public static class ProblemDetection
    {
        public static PedProblemType DetectPedProblem(this Ped p, Ped mechanic = null)
        {
            // Null and no-longer-existing peds are caught first, so the later property reads never
            // run on a missing ped.
            if (p == null || !p.Exists())
            {
                return PedProblemType.Nonexistent;
            }
            else if (p.IsDead)
            {
                // A player kill is tested before the mechanic, so it wins even when a mechanic is
                // given.
                if (p.Killer == Game.Player.Character) { return PedProblemType.KilledByPlayer; }
                // The player's character is wasted by the mechanic; any other ped is killed by it.
                else if (mechanic != null && p.Killer == mechanic) { return p == Game.Player.Character ? PedProblemType.WastedByMechanic : PedProblemType.KilledByMechanic; }
                else { return PedProblemType.Dead; }
            }
            else if (p.IsFleeing)
            {
                return PedProblemType.Fleeing;
            }
            else if (p.IsInCombat)
            {
                if (p.IsInCombatAgainst(Game.Player.Character))
                {
                    return PedProblemType.FightingPlayer;
                }
                else
                {
                    return PedProblemType.Fighting;
                }
            }
            else
            {
                return PedProblemType.None;
            }
        }

        public static VehicleProblemType DetectVehicleProblem(this Vehicle v)
        {
            if (v == null || !v.Exists())
            {
                return VehicleProblemType.Nonexistent;
            }
            else if (v.IsDead)
            {
                return VehicleProblemType.Dead;
            }
            else
            {
                return VehicleProblemType.None;
            }
        }
    }
}
