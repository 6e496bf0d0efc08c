namespace Selvedex.ModLib
{
    /// <summary>
    /// Marks a vehicle spec that a GarageParkingMap can park; nothing is called through it.
    /// </summary>
    public interface IGaragedVehicleSpec : IVehicleSpec
    {
    }
}
