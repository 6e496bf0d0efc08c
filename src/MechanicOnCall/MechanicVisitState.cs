/*
 * Mechanic visit stages, from the call through arrival, repair and billing to leaving, with
 * Cancelled and Interrupted as exits.
 */
namespace Selvedex.MechanicOnCall
{
    public enum MechanicVisitState
    {
        None = 0,
        Called,
        Locating,
        Dispatch,
        Arriving,
        Arrived,
        Repairing,
        Billing,
        AwaitingPayment,
        NonPayment,
        ThankingPayment,
        FightingPlayer,
        Leaving,
        Cancelled,
        Interrupted,
    }
}
