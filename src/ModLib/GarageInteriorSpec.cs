using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;
using GHash = GTA.Native.Hash;
using GNative = GTA.Native.Function;
using GScreen = GTA.UI.Screen;
using GWorld = GTA.World;

namespace Selvedex.ModLib;

/// <summary>
/// Defines an interior portion of <see cref="GarageSpec"/> on a a GTA V environment.
/// </summary>
public sealed class GarageInteriorSpec : InteriorSpec
{
	/// <summary>
	/// The maximum amount of vehicles that can operate with full modifications. Choose -1 for unlimited.
	/// </summary>
	public int Capacity;

	/// <summary>
	/// The maximum size that a vehicle can be in order to be parked.
	/// </summary>
	/// <remarks>
	/// Defaults to enough space for any vehicle in single file width and two-level height.
	/// </remarks>
	public Size3 MaxVehicleSize = new Size3(3.0f, 3.0f, 6.75f);

	/// <summary>
	/// Indicates whether to allow big vehicles such as trucks and semis.
	/// </summary>
	public bool AllowsBigVehicles;

	/// <summary>
	/// The locator for the ambient radio emitter.
	/// </summary>
	public string AmbientRadioEmitter;

	/// <summary>
	/// When a vehicle driver arrives, the place to which they'd arrive.
	/// </summary>
	public SpawnPoint ArrivalPointWithVehicle;

	/// <summary>
	/// When a pedestrian arrives, the place to which they'd arrive.
	/// </summary>
	public SpawnPoint ArrivalPointOnFoot;

	/// <summary>
	/// The center of the door.
	/// </summary>
	public SpawnPoint PedDoorPoint;
	/// <summary>
	/// The radius of the doortal where a pedestrian may exit.
	/// </summary>
	public float PedDoorRadius;

	/// <summary>
	/// The center of the garage point.
	/// </summary>
	public List<SpawnPoint> CarDoorPoints;
	/// <summary>
	/// The radius of the doortal where a vehicle may exit.
	/// </summary>
	public float CarDoorRadius;

	/// <summary>
	/// The vehicle laptop management position and heading.
	/// </summary>
	public SpawnPoint LaptopPoint;

	/// <summary>
	/// The position and heading of the radio.
	/// </summary>
	public SpawnPoint RadioPoint;

	/// <summary>
	/// An interaction point to talk to the manager.
	/// </summary>
	public SpawnPoint ControlPoint;

	/// <summary>
	/// Places where vehicles can be parked.
	/// </summary>
	public List<SpawnPoint> ParkingSpots;

	/// <summary>
	/// Sets the ambient radio on or off.
	/// </summary>
	/// <param name="toggle"></param>
	public void ToggleAmbientRadio(bool toggle)
	{
		// Garages without a named emitter silently skip all radio control.
		if (!string.IsNullOrEmpty(AmbientRadioEmitter))
		{
			GNative.Call(GHash.SET_STATIC_EMITTER_ENABLED, AmbientRadioEmitter, toggle);
		}
	}

	/// <summary>
	/// Sets the Ambient Radio to play a radio station here.
	/// </summary>
	/// <param name="station"></param>
	public void SetAmbientRadioStation(RadioStation station)
	{
		if (string.IsNullOrEmpty(AmbientRadioEmitter))
			return;

		// RadioOff is mapped to disabling the emitter rather than tuning it to the off station.
		if (station == RadioStation.RadioOff)
		{
			ToggleAmbientRadio(false);
			return;
		}
		// The emitter is enabled before the station is set so that the station change applies to
		// an active emitter.
		ToggleAmbientRadio(true);
		GNative.Call(GHash.SET_EMITTER_RADIO_STATION, AmbientRadioEmitter, station.GetAPIName());
	}

	/// <summary>
	/// Checks if the given position is near any door in this garage.
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	public bool IsNearAnyDoor(Vector3 position)
	{
		return IsNearPedDoor(position) || IsNearCarDoor(position);
	}

	/// <summary>
	/// Checks if the given position is near the primary pedestrian door.
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	public bool IsNearPedDoor(Vector3 position)
	{
		// The boundary is inclusive: a position exactly PedDoorRadius away counts as near.
		return position.DistanceTo(PedDoorPoint.Position) <= PedDoorRadius;
	}

	/// <summary>
	/// Checks if the given position is near any of the vehicle doors for this garage.
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	public bool IsNearCarDoor(Vector3 position)
	{
		// All vehicle doors share one radius; the first door within range returns true.
		foreach (SpawnPoint carDoor in CarDoorPoints)
		{
			if (position.DistanceTo(carDoor.Position) <= CarDoorRadius)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Adds all known exit zones to the given activation zone set.
	/// </summary>
	public void AddExitZonesTo(ActivationZoneSet zoneSet, Selvedex.ModLib.IModTextUI textUI)
	{
		// The pedestrian door zone is always added first, followed by one zone per vehicle door,
		// all with the same 0.10 value and text UI.
		zoneSet.List.Add(new ActivationZone(PedDoorPoint.Position, PedDoorRadius, 0.10f) { TextUI = textUI });
		foreach (var doorPoint in CarDoorPoints)
		{
			zoneSet.List.Add(new ActivationZone(doorPoint.Position, CarDoorRadius, 0.10f) { TextUI = textUI });
		}
		// Called after all zones are added so the set applies its shared properties to the new
		// entries too.
		zoneSet.SyncZoneProperties();
	}
}
