/*
 * Keeps one vehicle locked and persistent for an owner, identified by its model hash and license
 * plate. Persist records the owner ped's model hash, the vehicle's model, plate, placement,
 * interior and captured build, then locks the vehicle, makes it invincible and gives it a named
 * short-range blip. A nonzero ModelHash marks the record as active: Reset zeroes it, and Spawn,
 * Despawn and Save do nothing for an inactive record. Spawn rebuilds the vehicle from Build at
 * Placement when no live handle exists, Despawn deletes the live vehicle but keeps the record, and
 * Depersist releases the vehicle and clears the record. Save and Load round-trip the fields
 * through the "Persist" section of a DataFile.
 */
using System;
using System.Globalization;

using GTA;
using GTA.Math;

using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Represents a locked vehicle that can be kept persistent, spawned, despawned
    /// and saved to or loaded from a file.
    /// </summary>
    public sealed class LockedVehicleData
    {
        /// <summary>
        /// Holds the owner ped's model hash stored as uint; IsOwnedBy casts it back to int, so any
        /// ped with the same model counts as the owner.
        /// </summary>
        public uint Owner;
        /// <summary>
        /// Zero means inactive (see IsActive); Persist and Load set it, Reset clears it.
        /// </summary>
        public uint ModelHash;
        /// <summary>
        /// Together with ModelHash this is the identity that Matches and GetLookupKey use.
        /// </summary>
        public string LicensePlate;
        public string ModelName;
        public SpawnPoint Placement;

        /// <summary>
        /// Zero means the vehicle was not inside an interior when persisted.
        /// </summary>
        public int InteriorId;
        public bool IsInteriorDynamic;

        public VehicleBuild Build;
        public VehicleClass Class;

        public string DisplayName;
        /// <summary>
        /// TryGetBlip compares the attached blip's name with this to recognise the blip that
        /// AddPersistence created.
        /// </summary>
        public string BlipName;
        public Vehicle Vehicle;

        public VehicleType Type;

        /// <summary>
        /// Succeeds only when the record is active, the vehicle and its blip both exist, and the
        /// blip's name equals BlipName; in every other case blip is null and the result is false.
        /// </summary>
        public bool TryGetBlip(out Blip blip)
        {
            if (IsActive &&
                Vehicle?.Exists() == true &&
                Vehicle.AttachedBlip?.Exists() == true &&
                Vehicle.AttachedBlip.Name == BlipName)
            {
                blip = Vehicle.AttachedBlip;
                return true;
            }

            blip = null;
            return false;
        }
        /// <summary>
        /// Passed to Build.Spawn whenever Spawn has to recreate the vehicle.
        /// </summary>
        private readonly VehicleSpawnOptions SpawnOptions = new VehicleSpawnOptions
        {
            Clean = false,
            ClearArea = true,
            IncludeIncidentals = true
        };
        public BlipDisplayType BlipDisplay;

        /// <summary>
        /// Only bikes get the bike sprite; every other type, including None, gets the car sprite.
        /// </summary>
        public BlipSprite BlipSprite => Type == VehicleType.Bike ? BlipSprite.PersonalVehicleBike : BlipSprite.PersonalVehicleCar;
        public BlipColor BlipColor => PlayerId.GetBlipColorFor(Owner);

        /// <summary>
        /// Used by the static Load, which fills the fields from a file instead of from a live
        /// vehicle.
        /// </summary>
        private LockedVehicleData()
        {
            this.Type = VehicleType.None;
        }
        /// <summary>
        /// If Persist rejects a null or missing owner or vehicle, the object is still created but
        /// stays inactive with ModelHash zero.
        /// </summary>
        public LockedVehicleData(Ped owner, Vehicle vehicle) : this()
        {
            this.Persist(owner, vehicle);
        }

        public Vector3 Position => this.Placement == null ? Vector3.Zero : this.Placement.Position;
        /// <summary>
        /// Also returns "Unknown" when the placement lies exactly at the world origin, because that
        /// position is treated as unset.
        /// </summary>
        public string AreaName => 
            this.Placement != null && this.Placement.Position != Vector3.Zero
                ? World.GetZoneLocalizedName(this.Placement.Position)
                : "Unknown";
        public bool IsOwnedBy(Ped ped) =>
            ped != null
                ? ped.Model.Hash == (int)this.Owner
                : false;

        public bool IsOfExact(Vehicle vehicle) =>
            vehicle != null && this.Vehicle == vehicle;
        /// <summary>
        /// True only when all four hold: a nonzero interior id, a dynamic interior, a placement,
        /// and a position that IsDisjoint accepts.
        /// </summary>
        public bool IsInDisjointDynamicInterior => 
            this.InteriorId != 0 && this.IsInteriorDynamic && 
            this.Placement != null && Vector3Extensions.IsDisjoint(this.Placement.Position);

        /// <summary>
        /// Nearby when the placement lies within radius of position. A placement in a disjoint
        /// dynamic interior is available only while interiorId is that same interior.
        /// </summary>
        public bool IsNearbyAndPlacementAvailable(Vector3 position, float radius, int interiorId) =>
            this.Placement != null && this.Placement.IsNear(position, radius) &&
            (!this.IsInDisjointDynamicInterior || this.InteriorId == interiorId);

        /// <summary>
        /// Clears every recorded field; BlipDisplay and SpawnOptions are not touched.
        /// </summary>
        private void Reset()
        {
            Owner = 0;
            ModelHash = 0;
            LicensePlate = null;
            ModelName = null;
            Placement = null;
            InteriorId = 0;
            IsInteriorDynamic = false;
            Build = null;
            Vehicle = null;
            DisplayName = null;
            BlipName = null;
            Class = 0;
            Type = VehicleType.None;
        }
        public bool IsActive => this.ModelHash != 0;
        public bool IsInactive => this.ModelHash == 0;

        /// <summary>
        /// Plate and model must both still match, so a vehicle whose plate has changed since
        /// Persist no longer counts as this one.
        /// </summary>
        public bool Matches(Vehicle vehicle)
        {
            if (vehicle?.Exists() == true &&
                this.LicensePlate == vehicle.Mods.LicensePlate &&
                (int)this.ModelHash == vehicle.Model.Hash)
            {
                return true;
            }
            return false;
        }
        public bool IsKnownAndExtant()
        {
            return this.Vehicle != null && this.Vehicle.Exists();
        }
        /// <summary>
        /// Scans every vehicle of the stored model and takes the first one that exists, is alive
        /// and matches. With adoptFound, it caches that vehicle and reapplies persistence, which
        /// replaces its blip. An inactive record finds nothing.
        /// </summary>
        public bool FindInWorld(out Vehicle found, bool adoptFound = true)
        {
            if (this.IsActive)
            {
                Vehicle[] vehicles = World.GetAllVehicles(new Model[1] { (int)this.ModelHash });
                foreach (Vehicle proto in vehicles)
                {
                    if (proto.Exists() &&
                        proto.IsAlive &&
                        this.Matches(proto))
                    {
                        if (adoptFound)
                        {
                            this.Vehicle = proto;
                            this.AddPersistence(proto);
                        }
                        found = proto;
                        return true;
                    }
                }
            }
            found = null;
            return false;
        }

        public bool Persist(Ped owner, Vehicle vehicle)
        {
            if (owner == null || !owner.Exists() ||
                vehicle == null || !vehicle.Exists())
            {
                return false;
            }
            // Hashes are stored as uint and cast back to int whenever they are compared.
            this.Owner = (uint)owner.Model.Hash;
            this.ModelHash = (uint)vehicle.Model.Hash;
            this.LicensePlate = vehicle.Mods.LicensePlate;
            
            this.ModelName = vehicle.LocalizedName;
            this.Placement = SpawnPoint.FromPlacementOf(vehicle);
            if (!vehicle.IsWithinAnInterior(out var interiorId, out var isDynamic))
            {
                this.InteriorId = 0; // Uses zero as “none” elsewhere
                this.IsInteriorDynamic = false;
            }
            else
            {
                this.InteriorId = interiorId;
                this.IsInteriorDynamic = isDynamic;
            }
            // Names are built from this captured build, not from the vehicle, so Build must be set
            // before UpdateNames runs.
            this.Build = VehicleBuild.Capture(vehicle, true);
            this.Vehicle = vehicle;

            // Reads from this.Vehicle, which was assigned just above; moving these lines earlier
            // would read a stale or null handle.
            this.Type = Vehicle.Type;
            this.Class = Vehicle.ClassType;
            UpdateNames();

            // Comes last because the blip takes its sprite from Type and its name from BlipName,
            // both set above.
            AddPersistence(vehicle);

            return true;
        }
        private void UpdateNames()
        {
            this.DisplayName = GetDisplayName(this.Build);
            this.BlipName = GetBlipName(this.DisplayName);
        }

        /// <summary>
        /// A vehicle that does not match is left untouched and the record stays active.
        /// </summary>
        public bool Depersist(Vehicle vehicle)
        {
            if (!this.Matches(vehicle))
                return false;

            RemovePersistence(vehicle);
            this.Reset();
            return true;
        }

        /// <summary>
        /// With a live cached vehicle this delegates and can return false if that vehicle no longer
        /// matches. Without one, the record is simply cleared.
        /// </summary>
        public bool Depersist()
        {
            if (this.Vehicle?.Exists() == true)
            {
                return this.Depersist(this.Vehicle);
            }
            this.Reset();
            return true;
        }
        /// <summary>
        /// Deletes any existing blip first, so calling this again, as FindInWorld does, leaves a
        /// single blip.
        /// </summary>
        private void AddPersistence(Vehicle vehicle)
        {
            vehicle.IsPersistent = true;
            vehicle.LockStatus = VehicleLockStatus.Locked;
            vehicle.IsEngineRunning = false;
            vehicle.IsInvincible = true;
            vehicle.CanBeVisiblyDamaged = false;
            // Make sure the blip that might exist is deleted
            vehicle.AttachedBlip?.Delete();

            var carBlip = vehicle.AddBlip();
            carBlip.IsShortRange = true;
            carBlip.Sprite = this.BlipSprite;
            carBlip.Color = this.BlipColor;
            carBlip.Name = this.BlipName;
            carBlip.DisplayType = this.BlipDisplay;
        }
        private void RemovePersistence(Vehicle vehicle)
        {
            vehicle.IsPersistent = false;
            vehicle.IsInvincible = false;
            vehicle.CanBeVisiblyDamaged = true;
            vehicle.LockStatus = VehicleLockStatus.Unlocked;
            // Make sure the blip that might exist is deleted
            vehicle.AttachedBlip?.Delete();
        }
        /// <summary>
        /// Returns true without spawning when the cached vehicle still exists. Otherwise it
        /// recreates the vehicle from Build at Placement and reapplies lock, invincibility and
        /// blip.
        /// </summary>
        public bool Spawn()
        {
            if (this.IsInactive) return false;

            if (IsKnownAndExtant())
                return true;

            this.Vehicle = this.Build.Spawn(this.Placement, this.SpawnOptions);
            if (this.Vehicle == null)
                return false;

            this.AddPersistence(this.Vehicle);
            return this.IsKnownAndExtant();
        }

        /// <summary>
        /// The record stays active, so a later Spawn can recreate the vehicle; the result is true
        /// even when there was no live vehicle to delete.
        /// </summary>
        public bool Despawn()
        {
            if (this.IsInactive) return false;

            if (this.IsKnownAndExtant())
            {
                this.RemovePersistence(this.Vehicle);
                // Persistence is removed before deletion, which also deletes the vehicle's blip.
                this.Vehicle.MarkAsNoLongerNeeded();
                this.Vehicle.Delete();
            }

            this.Vehicle = null;

            return true;
        }

        /// <summary>
        /// Produces "name [plate]"; for example, a vehicle named X with plate "AB 12" gives "X [AB
        /// 12]". A null vehicle gives an empty string.
        /// </summary>
        public static string GetDisplayName(Vehicle vehicle)
        {
            if (vehicle == null)
            {
                return "";
            }
            return vehicle.LocalizedName + " [" + vehicle.Mods.LicensePlate + "]";
        }
        public static string GetDisplayName(VehicleBuild build)
        {
            if (build == null)
            {
                return "";
            }
            return build.ModelName + " [" + build.LicensePlate + "]";
        }
        /// <summary>
        /// Replaces each space with an underscore, so "AB 12" becomes "AB_12"; a null plate gives
        /// an empty string.
        /// </summary>
        public string GetLicensePlateInFilenameFormat()
        {
            return (this.LicensePlate ?? "").Replace(" ", "_");
        }
        /// <summary>
        /// Reverses the filename form by turning underscores back into spaces, so "AB_12" gives "AB
        /// 12".
        /// </summary>
        public string GetLicensePlateFromFilenameStyle(string plateText)
        {
            return (plateText ?? "").Replace("_", " ");
        }
        private string GetBlipName(string buildDisplayName)
        {
            return "Locked " + buildDisplayName;
        }
        /// <summary>
        /// Returns the same (model hash as int, plate) pair that Matches compares against a live
        /// vehicle.
        /// </summary>
        internal (int, string) GetLookupKey()
        {
            return ((int)this.ModelHash, this.LicensePlate);
        }

        public static LockedVehicleData Load(string filename, CultureInfo culture)
        {
            var df = DataFile.Load(filename);
            LockedVehicleData note = new LockedVehicleData();
            note.Load(df, culture);
            return note;
        }
        /// <summary>
        /// Reset runs first, so a missing or unparsable Placement returns early and leaves the
        /// record inactive. Each later key falls back to the value Reset left.
        /// </summary>
        public void Load(DataFile file, CultureInfo culture)
        {
            this.Reset();
            string section = "Persist";

            if (!SpawnPoint.TryParse(
                file.GetValue(section, "Placement", ""),
                culture,
                out var placement
                )) return;
            this.Placement = placement;
            this.InteriorId = file.GetValue(section, "InteriorId", this.InteriorId, culture);
            this.IsInteriorDynamic = file.GetValue(section, "IsInteriorDynamic", this.IsInteriorDynamic);
            this.Owner = file.GetValue(section, "Owner", this.Owner, culture);
            this.ModelHash = file.GetValue(section, "ModelHash", this.ModelHash, culture);
            this.ModelName = file.GetValue(section, "ModelName", this.ModelName);
            // For example, the stored "##AB 12##" becomes "AB 12".
            this.LicensePlate = file.GetValue(section, "LicensePlate", this.LicensePlate ?? "").Replace("#", ""); // remove the pound signs added when saving
            this.Type = file.GetValue(section, "Type", this.Type);
            this.Class = file.GetValue(section, "Class", this.Class);
            // UpdateNames runs after the build is loaded, so DisplayName and BlipName come from
            // the build's model name and plate.
            this.Build = VehicleBuild.Load(file, "Build", culture);
            UpdateNames();
        }
        public void Save(DataFile file, CultureInfo culture)
        {
            // An active record is expected to have both Placement and Build, because both are
            // written without null checks.
            if (this.IsInactive) return;
            string section = "Persist";

            file.SetValue(section, "Owner", this.Owner, culture);
            file.SetValue(section, "ModelHash", this.ModelHash, culture);
            file.SetValue(section, "ModelName", this.ModelName);
            file.SetValue(section, "LicensePlate", "##" + this.LicensePlate + "##"); // wrapped in pound signs, stripped again when loading
            file.SetValue(section, "Type", this.Type);
            file.SetValue(section, "Class", this.Class);
            // Written with the same culture that Load passes to SpawnPoint.TryParse, so the value
            // can be read back.
            file.SetValue(section, "Placement", this.Placement.ToString(culture));
            file.SetValue(section, "InteriorId", this.InteriorId, culture);
            file.SetValue(section, "IsInteriorDynamic", this.IsInteriorDynamic);
            this.Build.SaveState(file, "Build", culture);
        }
    }
}
