/*
 * Garage visit stages, from None through entering, inside and changing floor to exiting.
 */
namespace Selvedex.MechanicOnCall
{
    public enum GarageVisitState
    {
        None = 0,
        Entering,
        Inside,
        ExitChoiceMade,
        ChangingFloor,
        Exiting,
    }
}
