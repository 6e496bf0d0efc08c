/*
 * Describes a garage as data: its entry and exit portals, parking points and interior layout, with
 * lookups that pick a portal by whether it is on-foot only. The interior part adds door proximity
 * tests, switches a static radio emitter through native calls, and turns its door points into
 * activation zones.
 */
using System;
using System.Collections.Generic;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Selvedex.ModLib;

public sealed class GarageInfo
{
    public string LocationPhrase;
    public GarageType Type;

    /// <summary>
    /// The localised zone name comes from the first vehicle entry's position, so EntryPoints must
    /// hold at least one portal that is not on-foot only.
    /// </summary>
    public string Zone
    {
        get
        {
            var entry = GetMainEntry();
            return World.GetZoneLocalizedName(entry.Position);
        }
    }
    public GarageInteriorInfo Interior;
    public List<GaragePortal> EntryPoints;
    public List<GaragePortal> ExitPoints;

    public SpawnPoint SafeParkPoint;
    public SpawnPoint DeliverParkPoint;

    /// <summary>
    /// Each of the four lookups returns the first portal in list order that matches, or null when
    /// none does, so list order decides which of several portals counts as the main one.
    /// </summary>
    public GaragePortal GetMainExit()
    {
        foreach (var o in ExitPoints)
            if (!o.IsOnFootOnly)
                return o;
        return null;
    }

    public GaragePortal GetOnFootOnlyExit()
    {
        foreach (var o in ExitPoints)
            if (o.IsOnFootOnly)
                return o;
        return null;
    }

    public GaragePortal GetMainEntry()
    {
        foreach (var o in EntryPoints)
            if (!o.IsOnFootOnly)
                return o;
        return null;
    }

    public GaragePortal GetOnFootOnlyEntry()
    {
        foreach (var o in EntryPoints)
            if (o.IsOnFootOnly)
                return o;
        return null;
    }
}

public sealed class GarageInteriorInfo : InteriorInfo
{
    public int Capacity;
    public bool AllowsBigVehicles;

    public string AmbientRadioEmitter;

    public SpawnPoint ArrivalPointWithVehicle;
    public SpawnPoint ArrivalPointOnFoot;

    public SpawnPoint PedDoorPoint;
    public float PedDoorRadius;
    public List<SpawnPoint> CarDoorPoints;
    public float CarDoorRadius;

    public SpawnPoint LaptopPoint;
    public SpawnPoint RadioPoint;
    public SpawnPoint ControlPoint;

    public List<SpawnPoint> ParkingSpots;

    public GarageInteriorInfo() { }

    public void ToggleAmbientRadio(bool toggle)
    {
        if (!string.IsNullOrEmpty(AmbientRadioEmitter))
            Function.Call(Hash.SET_STATIC_EMITTER_ENABLED, new InputArgument[2]
            {
                AmbientRadioEmitter,
                toggle
            });
    }

    /// <summary>
    /// A RadioOff station only disables the emitter. Any other station enables the emitter first
    /// and then sets it by the station's API name. Both steps are skipped when no emitter is named.
    /// </summary>
    public void SetAmbientRadioStation(RadioStation station)
    {
        if (string.IsNullOrEmpty(AmbientRadioEmitter))
            return;
        if (station == RadioStation.RadioOff)
            ToggleAmbientRadio(false);
        else
        {
            ToggleAmbientRadio(true);
            Function.Call(Hash.SET_EMITTER_RADIO_STATION, new InputArgument[2]
            {
                AmbientRadioEmitter,
                RadioStationUtil.GetAPIName(station)
            });
        }
    }

    public bool IsNearAnyDoor(Vector3 position)
        => IsNearPedDoor(position) || IsNearCarDoor(position);

    /// <summary>
    /// Distance checks are inclusive: with PedDoorRadius 2, a point exactly 2.0 units away counts
    /// as near.
    /// </summary>
    public bool IsNearPedDoor(Vector3 position)
        => position.DistanceTo(PedDoorPoint.Position) <= PedDoorRadius;

    public bool IsNearCarDoor(Vector3 position)
    {
        foreach (var carDoor in CarDoorPoints)
            if (position.DistanceTo(carDoor.Position) <= CarDoorRadius)
                return true;
        return false;
    }

    /// <summary>
    /// Appends one zone for the ped door and one for each car door, each using its door radius,
    /// then syncs the set once after all of them are added.
    /// </summary>
    public void AddExitZonesTo(ActivationZoneSet zoneSet)
    {
        zoneSet.List.Add(new (PedDoorPoint.Position, PedDoorRadius, 0.1f));
        foreach (var carDoor in CarDoorPoints)
            zoneSet.List.Add(new (carDoor.Position, CarDoorRadius, 0.1f));
        zoneSet.SyncZoneProperties();
    }
}
