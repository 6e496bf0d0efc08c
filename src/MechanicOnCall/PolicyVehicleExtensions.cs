namespace Selvedex.MechanicOnCall
{
	using GTA;

	internal static class PolicyVehicleExtensions
	{
		// Policy lookups use exact plate text; do not use PlateIdentity here.
		internal static (uint Model, string Plate) GetPolicyLookupKey(this Vehicle vehicle)
		{
			if (!vehicle.Exists())
				return (0, null);
			return ((uint)vehicle.Model.Hash, vehicle.Mods.LicensePlate);
		}
	}
}
