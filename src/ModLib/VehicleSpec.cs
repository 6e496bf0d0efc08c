using System.Drawing;
using Selvedex.Core;
using GTA;
using GVeh = GTA.Vehicle;
using GTA.Math;
using GTA.Native;

namespace Selvedex.ModLib;

/// <summary>
/// Describes an intended vehicle to spawn.
/// </summary>
public class VehicleSpec
{
	/// <summary>
	/// The model name
	/// </summary>
	public string Model;

	/// <summary>
	/// The license plate, or null.
	/// </summary>
	public string LicensePlate;

	/// <summary>
	/// The first color.
	/// </summary>
	public VehicleColor Color1;

	/// <summary>
	/// The second color.
	/// </summary>
	public VehicleColor Color2;

	/// <summary>
	/// Whether to use a custom color.
	/// </summary>
	public bool IsColor1Custom;

	/// <summary>
	/// The custom color if <see cref="IsColor1Custom"/> is true.
	/// </summary>
	public Color CustomColor1;

	/// <summary>
	/// Whether to use a custom color.
	/// </summary>
	public bool IsColor2Custom;

	/// <summary>
	/// The custom color if <see cref="IsColor2Custom"/> is true.
	/// </summary>
	public Color CustomColor2;
}

/// <summary>
/// Options applied when spawning a vehicle.
/// </summary>
public sealed class VehicleSpawnOptions
{
	/// <summary>
	/// Whether the vehicle spawns clean.
	/// </summary>
	public bool Clean;

	/// <summary>
	/// Whether to clear the area around the spawn.
	/// </summary>
	public bool ClearArea = true;

	/// <summary>
	/// Whether to include incidentals.
	/// </summary>
	public bool IncludeIncidentals = true;

	/// <summary>
	/// The default spawn options.
	/// </summary>
	public static readonly VehicleSpawnOptions Default = new VehicleSpawnOptions();
}
