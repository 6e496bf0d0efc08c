/*
 * Adds an extension method that gives any Vehicle its engine layout through VehicleEngineInfo.For.
 */
using GTA;

namespace Selvedex.ModLib
{
	public static class VehicleEngineInfoExtensions
	{
		public static VehicleEngineInfo GetEngineInfo(this Vehicle vehicle)
		{
			return VehicleEngineInfo.For(vehicle);
		}
	}
}
