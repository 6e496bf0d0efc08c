/*
 * Works out where a vehicle's engine sits and how it is reached, once, at construction. The engine
 * position comes from the "engine" bone. It falls back to the vehicle front for listed model
 * hashes, or when that bone is invalid or at zero. The position is then classed as front, rear or
 * left, the hood or trunk is chosen as the door over it, and the door's hinge is judged normal or
 * reversed. Each step uses the result of the one before, so the constructor's order matters.
 */
using GTA;
using GTA.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvedex.ModLib
{
  public sealed class VehicleEngineInfo
  {
    public readonly Vehicle Vehicle;
    public readonly Vector3 Position;
    public readonly EngineLocationType Location;
    public readonly EngineDoorIndexOption DoorIndex;
    public readonly EngineDoorHingeType DoorHinge;
    /// <summary>
    /// For model hashes listed here, the engine position is taken as the vehicle front without
    /// looking up the bone.
    /// </summary>
    public static int[] ForceFrontEngineHashes = {
      767087018
    };

    public static VehicleEngineInfo For(Vehicle vehicle)
    {
      return new VehicleEngineInfo(vehicle);
    }

    private VehicleEngineInfo(Vehicle vehicle)
    {
      this.Vehicle = vehicle;
      this.Position = this.GetEnginePosition();
      // Location must be set before GetEngineDoorIndex runs, because that method reads
      // this.Location rather than a parameter.
      this.Location = this.GetEngineLocation(this.Position);
      this.DoorIndex = this.GetEngineDoorIndex(this.Position);
      this.DoorHinge = this.GetEngineDoorHingeType(this.Location, this.DoorIndex);
    }

    private Vector3 GetEnginePosition()
    {
      if (ForceFrontEngineHashes.Contains(this.Vehicle.Model.Hash))
        return this.Vehicle.FrontPosition;
      EntityBone bone = this.Vehicle.Bones["engine"];
      return bone.IsValid && bone.Position != Vector3.Zero ? bone.Position : this.Vehicle.FrontPosition;
    }

    private EngineLocationType GetEngineLocation(Vector3 enginePos)
    {
      // Motorcycles and quad bikes are classed as Left without any measuring.
      if (this.Vehicle.IsMotorcycle || this.Vehicle.IsQuadBike)
        return EngineLocationType.Left;
      if (enginePos == Vector3.Zero)
        return EngineLocationType.None;
      // Automobiles choose only between front and rear, while other vehicles also weigh the left
      // side.
      List<(EngineLocationType location, float distance)> list = this.Vehicle.IsAutomobile ? new List<(EngineLocationType, float)>()
      {
        (EngineLocationType.Front, enginePos.DistanceTo(this.Vehicle.FrontPosition)),
        (EngineLocationType.Rear, enginePos.DistanceTo(this.Vehicle.RearPosition))
      } : new List<(EngineLocationType, float)>()
      {
        (EngineLocationType.Front, enginePos.DistanceTo(this.Vehicle.FrontPosition)),
        (EngineLocationType.Rear, enginePos.DistanceTo(this.Vehicle.RearPosition)),
        (EngineLocationType.Left, enginePos.DistanceTo(this.Vehicle.LeftPosition))
      };
      // Sorting by ascending distance puts the nearest reference point first. For example, 0.8 to
      // the front and 3.5 to the rear gives Front.
      list.Sort(((EngineLocationType location, float distance) a, (EngineLocationType location, float distance) b) => a.distance.CompareTo(b.distance));
      return list[0].location;
    }

    private EngineDoorIndexOption GetEngineDoorIndex(Vector3 enginePos)
    {
      EntityBone bonnet = this.Vehicle.Bones["bonnet"];
      EntityBone boot = this.Vehicle.Bones["boot"];
      // When both bones exist, the one closer to the engine is chosen as the door.
      if (bonnet.IsValid && boot.IsValid)
      {
        float bonnetDistance = enginePos.DistanceTo(bonnet.Position);
        float bootDistance = enginePos.DistanceTo(boot.Position);
        return bonnetDistance < bootDistance ? EngineDoorIndexOption.Hood : EngineDoorIndexOption.Trunk;
      }
      // When only one bone exists, it is used only if it lies at the same end as the engine
      // location; otherwise no door is chosen.
      if (bonnet.IsValid)
      {
        bool bonnetIsNearFront = bonnet.Position.DistanceTo(this.Vehicle.FrontPosition) < bonnet.Position.DistanceTo(this.Vehicle.RearPosition);
        if (this.Location == EngineLocationType.Front & bonnetIsNearFront)
          return EngineDoorIndexOption.Hood;
        return this.Location == EngineLocationType.Rear && !bonnetIsNearFront ? EngineDoorIndexOption.Hood : EngineDoorIndexOption.None;
      }
      if (!boot.IsValid)
        return EngineDoorIndexOption.None;
      bool bootIsNearFront = boot.Position.DistanceTo(this.Vehicle.FrontPosition) < boot.Position.DistanceTo(this.Vehicle.RearPosition);
      if (this.Location == EngineLocationType.Front & bootIsNearFront)
        return EngineDoorIndexOption.Trunk;
      return this.Location == EngineLocationType.Rear && !bootIsNearFront ? EngineDoorIndexOption.Trunk : EngineDoorIndexOption.None;
    }

    private EngineDoorHingeType GetEngineDoorHingeType(
      EngineLocationType engineLocation,
      EngineDoorIndexOption engineDoorIndex)
    {
      if (!this.Vehicle.IsAutomobile)
        return EngineDoorHingeType.None;
      if (engineDoorIndex == EngineDoorIndexOption.None)
        return EngineDoorHingeType.None;
      EntityBone bone = this.Vehicle.Bones[engineDoorIndex == EngineDoorIndexOption.Hood ? "bonnet" : "boot"];
      if (bone.IsValid)
      {
        // A door bone within 1.0 of the engine's end gives Reverse, so 0.6 gives Reverse and 1.4
        // gives Normal. Left engines fall through to None.
        if (engineLocation == EngineLocationType.Rear)
          return bone.Position.DistanceTo(this.Vehicle.RearPosition) <= 1.0 ? EngineDoorHingeType.Reverse : EngineDoorHingeType.Normal;
        if (engineLocation == EngineLocationType.Front)
          return bone.Position.DistanceTo(this.Vehicle.FrontPosition) <= 1.0 ? EngineDoorHingeType.Reverse : EngineDoorHingeType.Normal;
      }
      return EngineDoorHingeType.None;
    }
  }
}
