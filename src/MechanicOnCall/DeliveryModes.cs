/*
 * Three vehicle delivery choices, with BasedOnRegard as the zero default.
 */
namespace Selvedex.MechanicOnCall
{
    public enum DeliveryModes
    {
        BasedOnRegard = 0,
        AlwaysOnSite = 1,
        AlwaysToParking = 2,
    }
}
