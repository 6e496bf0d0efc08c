/*
 * Where an insured vehicle stands, from being with its owner or garaged or totalled, through the
 * replaced and recovered pickup and delivery stages.
 */
namespace Selvedex.MechanicOnCall
{
    public enum PolicyState
    {
        Unknown = 0,
        WithOwner,
        WasWithOwner,
        Garaged,
        Persisted,
        Totalled,
        ReplacedAwaitingPickup,
        ReplacedInDelivery,
        ReplacedDelivered,
        RecoveredAwaitingPickup,
        RecoveredInDelivery,
        RecoveredDelivered,
    }
}
