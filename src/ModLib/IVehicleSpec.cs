namespace Selvedex.ModLib
{
    /// <summary>
    /// Marks a vehicle spec that a GarageMap can lay out; nothing is called through it.
    /// </summary>
    public interface IVehicleSpec
    {
    }
}
