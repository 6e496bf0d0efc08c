/*
 * Says whether a zone targets a fixed position or an entity, and declares a zone test predicate.
 */
using GTA;

namespace Selvedex.ModLib
{
    public enum ActivationTargetType
    {
        FixedPosition = 0,
        Entity
    }

    public delegate bool ActivationPredicate(ActivationZone zone);
}
