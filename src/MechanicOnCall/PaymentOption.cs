/*
 * Outcomes of a payment request, with None at zero and Pending listed last.
 */
namespace Selvedex.MechanicOnCall
{
    public enum PaymentOption
    {
        None = 0,
        Pay,
        PayLater,
        DontPay,
        Stall,
        Waived,
        Interrupted,
        SkippedByHack,
        Pending,
    }
}
