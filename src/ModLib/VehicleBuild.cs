/*
 * Records a GTA vehicle's appearance and upgrades as a plain object, saves it to and loads it from
 * a sectioned data file, and rebuilds a matching vehicle from it. Capture reads a live vehicle
 * into a new build. LoadState and SaveState move the same fields to and from a file section using
 * matching keys, and Spawn creates a vehicle and hands it to ApplyTo. CompareTo walks the same
 * fields in a fixed order and reports the first mismatch as an integer code, which
 * GetDifferenceDetails turns back into an item kind plus a mod type or extra number. Roof state
 * and dirt level are incidentals: they are read, compared and applied only when the caller asks
 * for them.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selvedex.ModLib {
    /// <summary>
    /// Outside this assembly, instances come from Load or Capture, since the constructor is
    /// internal. All fields are public and mutable. ToggleMods and NeonLightDisable start with
    /// fixed keys, while Mods and Extras start empty and are filled by Capture or LoadState.
    /// </summary>
    public sealed class VehicleBuild {
        /// <summary>
        /// One installed mod slot. Index is the value read from or written to
        /// vehicle.Mods[modType].Index, and Variation is the matching variation flag.
        /// </summary>
        public class ModInfo
        {
            public int Index;
            public bool Variation;
        }
        /// <summary>
        /// Toggle mod types given by cast values. Each one serves as a ToggleMods key, as a
        /// vehicle.Mods index and, through its string form, in its Toggle_ file key.
        /// </summary>
        private const VehicleToggleModType NitrousToggle = (VehicleToggleModType)17;
        private const VehicleToggleModType SubwooferToggle = (VehicleToggleModType)19;
        private const VehicleToggleModType HydraulicsToggle = (VehicleToggleModType)21;
        /// <summary>
        /// Stored as uint for the file. CompareTo and Spawn cast it back to int, so a hash of -1 is
        /// stored as 4294967295 and compares equal to -1 again.
        /// </summary>
        public uint Model;
        public string Name;
        public string MakeName;
        public string ModelName;
        public System.Drawing.Color TireSmokeColor;
        /// <summary>
        /// Captured, saved and applied only while the xenon toggle is on. Capture and ApplyTo
        /// accept only 255 or values from 0 through 12.
        /// </summary>
        public int XenonColorIndex;
        /// <summary>
        /// Every key starts as false, so lookups by these six keys in Capture, CompareTo,
        /// LoadState, SaveState and ApplyTo always find an entry.
        /// </summary>
        public System.Collections.Generic.Dictionary<GTA.VehicleToggleModType, bool> ToggleMods = new System.Collections.Generic.Dictionary<GTA.VehicleToggleModType, bool> {
            { HydraulicsToggle, false },
            { NitrousToggle, false },
            { SubwooferToggle, false },
            { VehicleToggleModType.TireSmoke, false },
            { VehicleToggleModType.Turbo, false },
            { VehicleToggleModType.XenonHeadlights, false }
        };
        /// <summary>
        /// Holds only mod types in the 0 to 48 range that were present on the vehicle or in the
        /// file. A missing key means the slot was absent, not that it has a default index.
        /// </summary>
        public System.Collections.Generic.Dictionary<GTA.VehicleModType, ModInfo> Mods = new System.Collections.Generic.Dictionary<GTA.VehicleModType, ModInfo>();
        public int Livery;
        public int ColorCombination;
        /// <summary>
        /// Selects which field of the primary pair is used: when true, only CustomPrimaryColor is
        /// captured, saved, loaded and applied, otherwise only PrimaryColor. IsSecondaryColorCustom
        /// works the same way for the secondary pair.
        /// </summary>
        public bool IsPrimaryColorCustom;
        public bool IsSecondaryColorCustom;
        public GTA.VehicleColor PrimaryColor;
        public GTA.VehicleColor SecondaryColor;
        public System.Drawing.Color CustomPrimaryColor;
        public System.Drawing.Color CustomSecondaryColor;
        public GTA.VehicleColor PearlescentColor;
        public GTA.VehicleColor TrimColor;
        public GTA.VehicleColor DashboardColor;
        public GTA.VehicleWindowTint WindowTint;
        public GTA.VehicleWheelType WheelType;
        public GTA.VehicleColor RimColor;
        public bool CanTiresBurst;
        public bool HasDriftTires;
        /// <summary>
        /// Held without the surrounding # marks that SaveState adds.
        /// </summary>
        public string LicensePlate;
        public GTA.LicensePlateStyle LicensePlateStyle;
        public System.Drawing.Color NeonLightsColor;
        /// <summary>
        /// Capture fills each value from GET_VEHICLE_NEON_ENABLED, and a true value makes ApplyTo
        /// switch that neon on. All four start as true.
        /// </summary>
        public System.Collections.Generic.Dictionary<GTA.VehicleNeonLight, bool> NeonLightDisable = new System.Collections.Generic.Dictionary<GTA.VehicleNeonLight, bool>() {
            { VehicleNeonLight.Front, true },
            { VehicleNeonLight.Left, true },
            { VehicleNeonLight.Right, true },
            { VehicleNeonLight.Back, true }
        };
        /// <summary>
        /// Keyed by extra number, 1 to 16, with its on or off state. Only extras the vehicle has,
        /// or keys the file contains, get an entry.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, bool> Extras = new System.Collections.Generic.Dictionary<int, bool>();
        public bool IsConvertible;
        public GTA.VehicleRoofState RoofState;
        /// <summary>
        /// Set by Capture only when incidentals are requested; LoadState always reads it and
        /// SaveState always writes it.
        /// </summary>
        public float DirtLevel;
        internal VehicleBuild() {
        }

        /// <summary>
        /// Returns the Make and Model name if both exist, otherwise returns the Display Name
        /// </summary>
        public string GetMakeAndModelName() {
            // A null or empty part on either side falls back to Name, so a MakeName of "" with
            // ModelName set still returns Name.
            if(string.IsNullOrEmpty(MakeName) || string.IsNullOrEmpty(ModelName)) return Name;
            return MakeName + " " + ModelName;
        }

        /// <summary>
        /// Derives a percentage from the stored armour index: index 0 gives 20, index 4 gives 100,
        /// and a build with no Armor entry gives 0.
        /// </summary>
        public int GetArmorPercent()
        {
            if (Mods.ContainsKey(GTA.VehicleModType.Armor))
                return (Mods[GTA.VehicleModType.Armor].Index + 1) * 20;
            return 0;
        }        
        /// <summary>
        /// The level is the stored index plus one, so index 2 reads as level 3 and a missing Engine
        /// entry reads as 0.
        /// </summary>
        public int GetEngineUpgradeLevel()
        {
            if (Mods.ContainsKey(GTA.VehicleModType.Engine))
                return (Mods[GTA.VehicleModType.Engine].Index + 1);
            return 0;
        }        
        /// <summary>
        /// Uses the same index-plus-one rule as the engine level, applied to the Brakes entry.
        /// </summary>
        public int GetBrakesUpgradeLevel()
        {
            if (Mods.ContainsKey(GTA.VehicleModType.Brakes))
                return (Mods[GTA.VehicleModType.Brakes].Index + 1);
            return 0;
        }

        /// <summary>
        /// Creates an empty instance and fills it through LoadState. Any key missing from the
        /// section leaves that field at its default, because the current value is passed as the
        /// fallback.
        /// </summary>
        public static VehicleBuild Load(DataFile file, string section, System.Globalization.CultureInfo culture) {
            var build = new VehicleBuild();
            build.LoadState(file, section, culture);
            return build;
        }
        /// <summary>
        /// Returns null for a null vehicle or one that no longer exists. Fields are read in the
        /// same order CompareTo checks them. With incidentals, roof state and dirt level are added;
        /// otherwise they stay at their defaults.
        /// </summary>
        public static VehicleBuild Capture(GTA.Vehicle v, bool incidentals = false) {
            if(v == null || !v.Exists()) return null;
            // The model hash, display name and localized name come from vehicle properties; the
            // make comes from GetMake.
            var build = new VehicleBuild {
                Model = (uint)v.Model.Hash,
                Name = v.DisplayName,
                ModelName = v.LocalizedName,
                MakeName = v.GetMake()
            };
            build.ToggleMods[VehicleToggleModType.Turbo] = v.Mods[VehicleToggleModType.Turbo].IsInstalled;
            build.ToggleMods[VehicleToggleModType.TireSmoke] = v.Mods[VehicleToggleModType.TireSmoke].IsInstalled;
            build.TireSmokeColor = v.Mods.TireSmokeColor;
            build.ToggleMods[HydraulicsToggle] = v.Mods[HydraulicsToggle].IsInstalled;
            build.ToggleMods[NitrousToggle] = v.Mods[NitrousToggle].IsInstalled;
            build.ToggleMods[VehicleToggleModType.XenonHeadlights] = v.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled;
            // The colour index is kept only when the native returns 255 or a value from 0 to 12.
            // Any other value leaves XenonColorIndex at 0.
            if(v.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled) {
                int xenonColorIndex = Function.Call<int>(Hash.GET_VEHICLE_XENON_LIGHT_COLOR_INDEX, v.Handle);
                if(xenonColorIndex == 255 || (xenonColorIndex >= 0 && xenonColorIndex <= 12))
                    build.XenonColorIndex = xenonColorIndex;
            }
            build.ToggleMods[SubwooferToggle] = v.Mods[SubwooferToggle].IsInstalled;
            // Scans mod types 0 through 48 and records only those that vehicle.Mods reports as
            // present, so Mods never gets a key for an absent slot.
            for(int modTypeIndex = 0; modTypeIndex < 49; modTypeIndex++) {
                VehicleModType modType = (VehicleModType)modTypeIndex;
                if(v.Mods.Contains(modType))
                    build.Mods.Add(modType, new ModInfo { Index = v.Mods[modType].Index, Variation = v.Mods[modType].Variation });
            }
            build.Livery = v.Mods.Livery;
            build.IsPrimaryColorCustom = v.Mods.IsPrimaryColorCustom;
            // Only the colour in use is captured; the other field of the pair keeps its default.
            if(v.Mods.IsPrimaryColorCustom)
                build.CustomPrimaryColor = v.Mods.CustomPrimaryColor;
            else
                build.PrimaryColor = v.Mods.PrimaryColor;
            build.IsSecondaryColorCustom = v.Mods.IsSecondaryColorCustom;
            if(v.Mods.IsSecondaryColorCustom)
                build.CustomSecondaryColor = v.Mods.CustomSecondaryColor;
            else
                build.SecondaryColor = v.Mods.SecondaryColor;
            build.PearlescentColor = v.Mods.PearlescentColor;
            build.TrimColor = v.Mods.TrimColor;
            build.ColorCombination = v.Mods.ColorCombination;
            build.DashboardColor = v.Mods.DashboardColor;
            build.WindowTint = v.Mods.WindowTint;
            build.WheelType = v.Mods.WheelType;
            build.RimColor = v.Mods.RimColor;
            build.CanTiresBurst = v.CanTiresBurst;
            build.HasDriftTires = v.HasDriftTires();
            build.LicensePlate = v.Mods.LicensePlate;
            build.LicensePlateStyle = v.Mods.LicensePlateStyle;
            build.NeonLightsColor = v.Mods.NeonLightsColor;
            // Each flag is the enabled state read from the native, true when that side's neon is
            // enabled.
            build.NeonLightDisable[VehicleNeonLight.Front] = Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Front);
            build.NeonLightDisable[VehicleNeonLight.Left] = Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Left);
            build.NeonLightDisable[VehicleNeonLight.Right] = Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Right);
            build.NeonLightDisable[VehicleNeonLight.Back] = Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Back);
            // Extras 1 through 16 that exist on this vehicle are recorded with their current on
            // state. Extras that do not exist get no entry.
            for(int extraIndex = 1; extraIndex < 17; extraIndex++) {
                if(Function.Call<bool>(Hash.DOES_EXTRA_EXIST, v.Handle, extraIndex))
                    build.Extras.Add(extraIndex, Function.Call<bool>(Hash.IS_VEHICLE_EXTRA_TURNED_ON, v.Handle, extraIndex));
            }
            build.IsConvertible = v.IsConvertible;
            if(incidentals) {
                // Raising counts as Raised and every other state as Lowered, so a roof on its way
                // down is stored as Lowered.
                if(v.IsConvertible)
                    build.RoofState = (v.RoofState == VehicleRoofState.Raised || v.RoofState == VehicleRoofState.Raising) ? VehicleRoofState.Raised : VehicleRoofState.Lowered;
                build.DirtLevel = v.DirtLevel;
            }
            return build;
        }

        /// <summary>
        /// Sets firstDiffIndex to the CompareTo code and returns true for any nonzero code,
        /// including 1 for a missing vehicle.
        /// </summary>
        public bool DiffersWith(GTA.Vehicle v, out int firstDiffIndex, bool incidentals = false) {
            firstDiffIndex = CompareTo(v, incidentals);
            return firstDiffIndex != 0;
        }

        /// <summary>
        /// Decodes a CompareTo code by range, checked from the top. 400 and above is an extra, 300
        /// to 399 a mod variation, 200 to 299 a mod index, 100 to 199 a mod's presence, and
        /// anything lower is cast straight to VehicleBuildItem. For example, 215 gives ModIndex
        /// with mod type 15, and 403 gives Extra with extra 3.
        /// </summary>
        public static void GetDifferenceDetails(int diffIndex, out VehicleBuildItem? diffBuildItem, out VehicleModType? diffModType, out VehicleExtraIndex? diffExtra) {
            if(diffIndex >= 400) {
                diffBuildItem = VehicleBuildItem.Extra;
                diffModType = null;
                diffExtra = (VehicleExtraIndex)(diffIndex - 400);
            }
            else if(diffIndex >= 300) {
                diffBuildItem = VehicleBuildItem.ModVariation;
                diffModType = (VehicleModType)(diffIndex - 300);
                diffExtra = null;
            }
            else if(diffIndex >= 200) {
                diffBuildItem = VehicleBuildItem.ModIndex;
                diffModType = (VehicleModType)(diffIndex - 200);
                diffExtra = null;
            }
            else if(diffIndex >= 100) {
                diffBuildItem = VehicleBuildItem.ModInstalled;
                diffModType = (VehicleModType)(diffIndex - 100);
                diffExtra = null;
            }
            else {
                diffBuildItem = (VehicleBuildItem)diffIndex;
                diffModType = null;
                diffExtra = null;
            }
        }

        /// <summary>
        /// Returns 0 when the live vehicle matches this build. Otherwise it returns the code of the
        /// first differing item in a fixed order: 1 for a missing vehicle, small numbers for single
        /// fields, 100, 200 or 300 plus the mod type number for mod presence, index and variation,
        /// and 400 plus the extra number for extras. Checking stops at the first mismatch, so later
        /// differences are not reported.
        /// </summary>
        public int CompareTo(GTA.Vehicle v, bool incidentals = false) {
            if(v == null || !v.Exists()) return 1;
            VehicleBuild build = this;
            // The stored uint is cast to int before it is compared with the signed model hash.
            if((int)build.Model != v.Model.Hash) return 2;
            if(build.Name != v.DisplayName) return 3;
            if(build.ToggleMods[VehicleToggleModType.Turbo] != v.Mods[VehicleToggleModType.Turbo].IsInstalled) return 4;
            if(build.ToggleMods[VehicleToggleModType.TireSmoke] != v.Mods[VehicleToggleModType.TireSmoke].IsInstalled) return 5;
            if(build.TireSmokeColor != v.Mods.TireSmokeColor) return 6;
            if(build.ToggleMods[HydraulicsToggle] != v.Mods[HydraulicsToggle].IsInstalled) return 7;
            if(build.ToggleMods[NitrousToggle] != v.Mods[NitrousToggle].IsInstalled) return 8;
            if(build.ToggleMods[VehicleToggleModType.XenonHeadlights] != v.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled) return 9;
            // The xenon colour is compared only when the live vehicle has xenons and reports a
            // value in the accepted range. Any other live value skips this check.
            if(v.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled) {
                int xenonColorIndex = Function.Call<int>(Hash.GET_VEHICLE_XENON_LIGHT_COLOR_INDEX, v.Handle);
                if(xenonColorIndex == 255 || (xenonColorIndex >= 0 && xenonColorIndex <= 12)) {
                    if(build.XenonColorIndex != xenonColorIndex)
                        return 10;
                }
            }
            if(build.ToggleMods[SubwooferToggle] != v.Mods[SubwooferToggle].IsInstalled) return 11;
            // A mod type is checked when either side has it. Presence is compared first, so the
            // index and variation reads on the next lines run only when both sides have the slot.
            // For example, mod type 11 differing only by index gives 211.
            for(int modTypeIndex = 0; modTypeIndex < 49; modTypeIndex++) {
                VehicleModType modType = (VehicleModType)modTypeIndex;
                if(build.Mods.ContainsKey(modType) || v.Mods.Contains(modType)) {
                    if(build.Mods.ContainsKey(modType) != v.Mods.Contains(modType)) return 100 + modTypeIndex;                    
                    if(build.Mods[modType].Index != v.Mods[modType].Index) return 200 + modTypeIndex;
                    if(build.Mods[modType].Variation != v.Mods[modType].Variation) return 300 + modTypeIndex;
                }
            }
            if(build.Livery != v.Mods.Livery) return 12;
            if(build.IsPrimaryColorCustom != v.Mods.IsPrimaryColorCustom) return 13;
            // The comparison uses whichever colour field the live vehicle is using; the custom
            // flags were already found equal one line above.
            if(v.Mods.IsPrimaryColorCustom) {
                if(build.CustomPrimaryColor != v.Mods.CustomPrimaryColor) return 14;
            }
            else if(build.PrimaryColor != v.Mods.PrimaryColor) return 15;
            if(build.IsSecondaryColorCustom != v.Mods.IsSecondaryColorCustom) return 16;
            if(v.Mods.IsSecondaryColorCustom) {
                if(build.CustomSecondaryColor != v.Mods.CustomSecondaryColor) return 17;
            }
            else if(build.SecondaryColor != v.Mods.SecondaryColor) return 18;
            if(build.PearlescentColor != v.Mods.PearlescentColor) return 19;
            if(build.TrimColor != v.Mods.TrimColor) return 20;
            if(build.ColorCombination != v.Mods.ColorCombination) return 21;
            if(build.DashboardColor != v.Mods.DashboardColor) return 22;
            if(build.WindowTint != v.Mods.WindowTint) return 23;
            if(build.WheelType != v.Mods.WheelType) return 24;
            if(build.RimColor != v.Mods.RimColor) return 25;
            if(build.CanTiresBurst != v.CanTiresBurst) return 26;
            // Drift tyres return 37 although they are checked between codes 26 and 27, so code
            // numbers do not follow check order here.
            if(build.HasDriftTires != v.HasDriftTires()) return 37;
            if(build.LicensePlate != v.Mods.LicensePlate) return 27;
            if(build.LicensePlateStyle != v.Mods.LicensePlateStyle) return 28;
            if(build.NeonLightsColor != v.Mods.NeonLightsColor) return 29;
            // Each neon side is compared with its live enabled state, giving codes 30 to 33 for
            // front, left, right and back.
            if(build.NeonLightDisable[VehicleNeonLight.Front] != Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Front)) return 30;
            if(build.NeonLightDisable[VehicleNeonLight.Left] != Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Left)) return 31;
            if(build.NeonLightDisable[VehicleNeonLight.Right] != Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Right)) return 32;
            if(build.NeonLightDisable[VehicleNeonLight.Back] != Function.Call<bool>(Hash.GET_VEHICLE_NEON_ENABLED, v.Handle, VehicleNeonLight.Back)) return 33;
            // Only extras the live vehicle has are checked, so a build entry for an extra the
            // vehicle lacks does not count as a difference.
            for(int extraIndex = 1; extraIndex < 17; extraIndex++) {
                if(Function.Call<bool>(Hash.DOES_EXTRA_EXIST, v.Handle, extraIndex)) {
                    bool extraInstalled = Function.Call<bool>(Hash.IS_VEHICLE_EXTRA_TURNED_ON, v.Handle, extraIndex);
                    // An extra on the live vehicle that this build holds no entry for, such as one
                    // loaded from a section with no matching Extra_ key, is reported as a
                    // difference.
                    if(!build.Extras.TryGetValue(extraIndex, out bool buildExtraInstalled) || buildExtraInstalled != extraInstalled) return 400 + extraIndex;
                }
            }
            if(build.IsConvertible != v.IsConvertible) return 34;
            // Roof state is checked only when the live vehicle is convertible. The build's state
            // and the live state are each reduced to a lowered-or-raised group before they are
            // compared.
            if(incidentals) {
                if(v.IsConvertible) {
                    int buildRoofStateGroup = (build.RoofState == VehicleRoofState.Lowered || build.RoofState == VehicleRoofState.Lowering) ? 2 : 0;
                    VehicleRoofState roofState = v.RoofState;
                    VehicleRoofState actualRoofStateGroup = (roofState == VehicleRoofState.Lowered || roofState == VehicleRoofState.Lowering) ? VehicleRoofState.Lowered : VehicleRoofState.Raised;
                    if(buildRoofStateGroup != (int)actualRoofStateGroup) return 35;
                }
                // Dirt is compared with exact float equality, so any change in dirt since the
                // build was taken reports code 36 when incidentals are on.
                if(build.DirtLevel != v.DirtLevel) return 36;
            }
            return 0;
        }

        /// <summary>
        /// Fills this build from one section, passing each field's current value as the fallback,
        /// so keys missing from the section leave those fields as they were. Mods and Extras
        /// differ: both are cleared and rebuilt only from keys that exist.
        /// </summary>
        public void LoadState(DataFile file, string section, System.Globalization.CultureInfo culture) {
            this.Model = file.GetValue<uint>(section, "Model", this.Model, culture);
            this.Name = file.GetValue<string>(section, "Name", this.Name ?? "");
            this.ModelName = file.GetValue<string>(section, "ModelName", this.ModelName ?? "");
            this.MakeName = file.GetValue<string>(section, "MakeName", this.MakeName ?? "");
            this.ToggleMods[VehicleToggleModType.Turbo] = file.GetValue<bool>(section, $"Toggle_{VehicleToggleModType.Turbo}", this.ToggleMods[VehicleToggleModType.Turbo]);
            this.ToggleMods[VehicleToggleModType.TireSmoke] = file.GetValue<bool>(section, $"Toggle_{VehicleToggleModType.TireSmoke}", this.ToggleMods[VehicleToggleModType.TireSmoke]);
            this.TireSmokeColor = file.GetColor(section, "TireSmokeColor", this.TireSmokeColor);
            this.ToggleMods[HydraulicsToggle] = file.GetValue<bool>(section, $"Toggle_{HydraulicsToggle}", this.ToggleMods[HydraulicsToggle]);
            this.ToggleMods[NitrousToggle] = file.GetValue<bool>(section, $"Toggle_{NitrousToggle}", this.ToggleMods[NitrousToggle]);
            this.ToggleMods[VehicleToggleModType.XenonHeadlights] = file.GetValue<bool>(section, $"Toggle_{VehicleToggleModType.XenonHeadlights}", this.ToggleMods[VehicleToggleModType.XenonHeadlights]);
            // The colour index is read only when the xenon toggle loaded as true, matching
            // SaveState, which writes it only then.
            if(this.ToggleMods[VehicleToggleModType.XenonHeadlights])
                this.XenonColorIndex = file.GetValue<int>(section, "XenonColorIndex", this.XenonColorIndex, culture);
            this.ToggleMods[SubwooferToggle] = file.GetValue<bool>(section, $"Toggle_{SubwooferToggle}", this.ToggleMods[SubwooferToggle]);
            // Cleared first so mods from an earlier load into this instance do not linger.
            this.Mods.Clear();
            // A mod is restored only when its Mod_{type}_index key exists; the key uses the enum's
            // string form, as SaveState does. A missing variation key gives false.
            for(int modTypeIndex = 0; modTypeIndex < 49; modTypeIndex++) {
                VehicleModType modType = (VehicleModType)modTypeIndex;
                string modIndexKey = $"Mod_{modType}_index";
                string modVariationKey = $"Mod_{modType}_variation";
                if(file.ContainsKey(section, modIndexKey))
                    this.Mods.Add(modType, new ModInfo { Index = file.GetValue<int>(section, modIndexKey, 0, culture), Variation = file.GetValue<bool>(section, modVariationKey, false) });
            }
            this.Livery = file.GetValue<int>(section, "Livery", this.Livery, culture);
            this.IsPrimaryColorCustom = file.GetValue<bool>(section, "IsPrimaryColorCustom", this.IsPrimaryColorCustom);
            // Reads only the colour field that matches the loaded custom flag, mirroring
            // SaveState.
            if(this.IsPrimaryColorCustom)
                this.CustomPrimaryColor = file.GetColor(section, "CustomPrimaryColor", this.CustomPrimaryColor);
            else
                this.PrimaryColor = file.GetValue<GTA.VehicleColor>(section, "PrimaryColor", this.PrimaryColor);
            this.IsSecondaryColorCustom = file.GetValue<bool>(section, "IsSecondaryColorCustom", this.IsSecondaryColorCustom);
            if(this.IsSecondaryColorCustom)
                this.CustomSecondaryColor = file.GetColor(section, "CustomSecondaryColor", this.CustomSecondaryColor);
            else
                this.SecondaryColor = file.GetValue<GTA.VehicleColor>(section, "SecondaryColor", this.SecondaryColor);
            this.PearlescentColor = file.GetValue<GTA.VehicleColor>(section, "PearlescentColor", this.PearlescentColor);
            this.TrimColor = file.GetValue<GTA.VehicleColor>(section, "TrimColor", this.TrimColor);
            this.ColorCombination = file.GetValue<int>(section, "ColorCombination", this.ColorCombination, culture);
            this.DashboardColor = file.GetValue<GTA.VehicleColor>(section, "DashboardColor", this.DashboardColor);
            this.WindowTint = file.GetValue<GTA.VehicleWindowTint>(section, "WindowTint", this.WindowTint);
            this.WheelType = file.GetValue<GTA.VehicleWheelType>(section, "WheelType", this.WheelType);
            this.RimColor = file.GetValue<GTA.VehicleColor>(section, "RimColor", this.RimColor);
            this.CanTiresBurst = file.GetValue<bool>(section, "CanTiresBurst", this.CanTiresBurst);
            this.HasDriftTires = file.GetValue<bool>(section, "HasDriftTires", this.HasDriftTires);
            // Strips every # mark, undoing the wrapping that SaveState adds. A plate saved as
            // "##AB12##" loads as "AB12", and any # inside the plate text itself is removed as
            // well.
            this.LicensePlate = file.GetValue<string>(section, "LicensePlate", this.LicensePlate ?? "").Replace("#", "");
            this.LicensePlateStyle = file.GetValue<GTA.LicensePlateStyle>(section, "LicensePlateStyle", this.LicensePlateStyle);
            this.NeonLightsColor = file.GetColor(section, "NeonColor", this.NeonLightsColor);
            this.NeonLightDisable[VehicleNeonLight.Front] = file.GetValue<bool>(section, $"Neon_{VehicleNeonLight.Front}", this.NeonLightDisable[VehicleNeonLight.Front]);
            this.NeonLightDisable[VehicleNeonLight.Left] = file.GetValue<bool>(section, $"Neon_{VehicleNeonLight.Left}", this.NeonLightDisable[VehicleNeonLight.Left]);
            this.NeonLightDisable[VehicleNeonLight.Right] = file.GetValue<bool>(section, $"Neon_{VehicleNeonLight.Right}", this.NeonLightDisable[VehicleNeonLight.Right]);
            this.NeonLightDisable[VehicleNeonLight.Back] = file.GetValue<bool>(section, $"Neon_{VehicleNeonLight.Back}", this.NeonLightDisable[VehicleNeonLight.Back]);
            // Cleared for the same reason as Mods, so only extras with a key in this section
            // remain.
            this.Extras.Clear();
            // Extra keys are formatted with the given culture, as in SaveState, so saving and
            // loading must use the same culture.
            for(int extraIndex = 1; extraIndex < 17; extraIndex++) {
                string key = "Extra_" + extraIndex.ToString(culture);
                if(file.ContainsKey(section, key))
                    this.Extras.Add(extraIndex, file.GetValue<bool>(section, key, false));
            }
            this.IsConvertible = file.GetValue<bool>(section, "IsConvertible", this.IsConvertible);
            // Roof state is read only for a build marked as convertible.
            if(this.IsConvertible)
                this.RoofState = file.GetValue<VehicleRoofState>(section, "RoofState", this.RoofState);
            this.DirtLevel = file.GetValue<float>(section, "DirtLevel", this.DirtLevel, culture);
        }
        /// <summary>
        /// Writes the same keys LoadState reads. The xenon index, one colour of each pair and the
        /// roof state are written only when their flags call for them. Mods and Extras write one
        /// entry per dictionary item, so slots or extras without an entry produce no key.
        /// </summary>
        public void SaveState(DataFile file, string section, System.Globalization.CultureInfo culture) {            
            file.SetValue<uint>(section, "Model", this.Model, culture);
            file.SetValue<string>(section, "Name", this.Name);
            file.SetValue<string>(section, "ModelName", this.ModelName);
            file.SetValue<string>(section, "MakeName", this.MakeName);
            file.SetValue<bool>(section, $"Toggle_{VehicleToggleModType.Turbo}", this.ToggleMods[VehicleToggleModType.Turbo]);
            file.SetValue<bool>(section, $"Toggle_{VehicleToggleModType.TireSmoke}", this.ToggleMods[VehicleToggleModType.TireSmoke]);
            file.SetColor(section, "TireSmokeColor", this.TireSmokeColor);
            file.SetValue<bool>(section, $"Toggle_{HydraulicsToggle}", this.ToggleMods[HydraulicsToggle]);
            file.SetValue<bool>(section, $"Toggle_{NitrousToggle}", this.ToggleMods[NitrousToggle]);
            file.SetValue<bool>(section, $"Toggle_{VehicleToggleModType.XenonHeadlights}", this.ToggleMods[VehicleToggleModType.XenonHeadlights]);
            if(this.ToggleMods[VehicleToggleModType.XenonHeadlights])
                file.SetValue<int>(section, "XenonColorIndex", this.XenonColorIndex, culture);
            file.SetValue<bool>(section, $"Toggle_{SubwooferToggle}", this.ToggleMods[SubwooferToggle]);            
            foreach(KeyValuePair<VehicleModType, ModInfo> item in this.Mods) {
                VehicleModType modType = item.Key;
                ModInfo mod = item.Value;
                file.SetValue<int>(section, $"Mod_{modType}_index", mod.Index, culture);
                file.SetValue<bool>(section, $"Mod_{modType}_variation", mod.Variation);
            }
            file.SetValue<int>(section, "Livery", this.Livery, culture);
            file.SetValue<bool>(section, "IsPrimaryColorCustom", this.IsPrimaryColorCustom);
            if(this.IsPrimaryColorCustom)
                file.SetColor(section, "CustomPrimaryColor", this.CustomPrimaryColor);
            else
                file.SetValue<GTA.VehicleColor>(section, "PrimaryColor", this.PrimaryColor);
            file.SetValue<bool>(section, "IsSecondaryColorCustom", this.IsSecondaryColorCustom);
            if(this.IsSecondaryColorCustom)
                file.SetColor(section, "CustomSecondaryColor", this.CustomSecondaryColor);
            else
                file.SetValue<GTA.VehicleColor>(section, "SecondaryColor", this.SecondaryColor);
            file.SetValue<GTA.VehicleColor>(section, "PearlescentColor", this.PearlescentColor);
            file.SetValue<GTA.VehicleColor>(section, "TrimColor", this.TrimColor);
            file.SetValue<int>(section, "ColorCombination", this.ColorCombination, culture);
            file.SetValue<GTA.VehicleColor>(section, "DashboardColor", this.DashboardColor);
            file.SetValue<GTA.VehicleWindowTint>(section, "WindowTint", this.WindowTint);
            file.SetValue<GTA.VehicleWheelType>(section, "WheelType", this.WheelType);
            file.SetValue<GTA.VehicleColor>(section, "RimColor", this.RimColor);
            file.SetValue<bool>(section, "CanTiresBurst", this.CanTiresBurst);
            file.SetValue<bool>(section, "HasDriftTires", this.HasDriftTires);
            // Wraps the plate in ## on each side; LoadState strips every # when reading it back.
            file.SetValue<string>(section, "LicensePlate", "##" + this.LicensePlate + "##");
            file.SetValue<GTA.LicensePlateStyle>(section, "LicensePlateStyle", this.LicensePlateStyle);
            file.SetColor(section, "NeonColor", this.NeonLightsColor);
            file.SetValue<bool>(section, $"Neon_{VehicleNeonLight.Front}", this.NeonLightDisable[VehicleNeonLight.Front]);
            file.SetValue<bool>(section, $"Neon_{VehicleNeonLight.Left}", this.NeonLightDisable[VehicleNeonLight.Left]);
            file.SetValue<bool>(section, $"Neon_{VehicleNeonLight.Right}", this.NeonLightDisable[VehicleNeonLight.Right]);
            file.SetValue<bool>(section, $"Neon_{VehicleNeonLight.Back}", this.NeonLightDisable[VehicleNeonLight.Back]);
            foreach(KeyValuePair<int, bool> item in this.Extras) {
                int extraIndex = item.Key;
                bool extraEnabled = item.Value;
                file.SetValue<bool>(section, "Extra_" + extraIndex.ToString(culture), extraEnabled);
            }
            file.SetValue<bool>(section, "IsConvertible", this.IsConvertible);
            if(this.IsConvertible)
                file.SetValue<GTA.VehicleRoofState>(section, "RoofState", (this.RoofState == VehicleRoofState.Raised || this.RoofState == VehicleRoofState.Raising) ? VehicleRoofState.Raised : VehicleRoofState.Lowered);
            file.SetValue<float>(section, "DirtLevel", this.DirtLevel, culture);
        }

        /// <summary>
        /// Creates the vehicle at the given position and heading, sets it on the ground, applies
        /// the build and returns it, or returns null when creation fails. A null options argument
        /// falls back to VehicleSpawnOptions.Default.
        /// </summary>
        public GTA.Vehicle Spawn(Vector3 position, float heading, VehicleSpawnOptions options = null) {
            if(options == null)
                options = VehicleSpawnOptions.Default;
            // When ClearArea is set, a 3 unit radius around the spawn point is cleared before the
            // vehicle is created.
            if(options.ClearArea )
                GTA.World.ClearArea(position, 3f, true, false, false);
            GTA.Model model = new GTA.Model((int)this.Model);
            GTA.Vehicle vehicle = GTA.World.CreateVehicle(model, position, heading);
            if(vehicle == null || !vehicle.Exists()) return null;
            vehicle.PlaceOnGround();
            // The build is applied after PlaceOnGround and before the lock, visibility and
            // persistence settings below.
            this.ApplyTo(vehicle, options.IncludeIncidentals);
            vehicle.LockStatus = VehicleLockStatus.Unlocked;
            vehicle.IsVisible = true;
            vehicle.IsPersistent = false;
            // Runs after ApplyTo, so Clean overrides any dirt level set from incidentals.
            if(options.Clean)
                vehicle.DirtLevel = 0f;
            // The model is marked as no longer needed once the vehicle has been created from it.
            model.MarkAsNoLongerNeeded();
            return vehicle;
        }

        /// <summary>
        /// Spawns at the point's position and heading with the same options handling.
        /// </summary>
        public GTA.Vehicle Spawn(SpawnPoint point, VehicleSpawnOptions options = null) {
            return this.Spawn(point.Position, point.Heading, options);
        }

        /// <summary>
        /// Writes the stored fields onto the vehicle. The mod kit is installed first, ahead of the
        /// mod indexes and toggle mods set further down. With incidentals, roof and dirt come from
        /// the build; without them, dirt is reset to 0.
        /// </summary>
        private void ApplyTo(GTA.Vehicle vehicle, bool incidentals = false) {
            vehicle.Mods.InstallModKit();
            vehicle.Mods.ColorCombination = this.ColorCombination;
            if(this.IsPrimaryColorCustom)
                vehicle.Mods.CustomPrimaryColor = this.CustomPrimaryColor;
            else
                vehicle.Mods.PrimaryColor = this.PrimaryColor;
            if(this.IsSecondaryColorCustom)
                vehicle.Mods.CustomSecondaryColor = this.CustomSecondaryColor;
            else
                vehicle.Mods.SecondaryColor = this.SecondaryColor;
            vehicle.Mods.PearlescentColor = this.PearlescentColor;
            vehicle.Mods[VehicleToggleModType.Turbo].IsInstalled = this.ToggleMods[VehicleToggleModType.Turbo];
            vehicle.Mods[HydraulicsToggle].IsInstalled = this.ToggleMods[HydraulicsToggle];
            vehicle.Mods[NitrousToggle].IsInstalled = this.ToggleMods[NitrousToggle];
            vehicle.Mods[SubwooferToggle].IsInstalled = this.ToggleMods[SubwooferToggle];
            vehicle.Mods[VehicleToggleModType.TireSmoke].IsInstalled = this.ToggleMods[VehicleToggleModType.TireSmoke];
            vehicle.Mods[VehicleToggleModType.XenonHeadlights].IsInstalled = this.ToggleMods[VehicleToggleModType.XenonHeadlights];
            // Sets the xenon colour only for a stored index of 255 or 0 through 12. Any other
            // stored value leaves the vehicle's colour unchanged.
            if(this.ToggleMods[VehicleToggleModType.XenonHeadlights]) {
                int xenonColorIndex = this.XenonColorIndex;
                if(xenonColorIndex == 255 || (xenonColorIndex >= 0 && xenonColorIndex <= 12))
                    Function.Call(Hash.SET_VEHICLE_XENON_LIGHT_COLOR_INDEX, vehicle.Handle, xenonColorIndex);
            }
            vehicle.Mods.TrimColor = this.TrimColor;
            vehicle.Mods.DashboardColor = this.DashboardColor;
            vehicle.Mods.NeonLightsColor = this.NeonLightsColor;
            // A neon is switched on for each true flag. A false flag makes no call, so that side
            // keeps whatever state the vehicle already had.
            if(NeonLightDisable[VehicleNeonLight.Front])
                Function.Call(Hash.SET_VEHICLE_NEON_ENABLED, vehicle.Handle, VehicleNeonLight.Front, true);
            if(NeonLightDisable[VehicleNeonLight.Left])
                Function.Call(Hash.SET_VEHICLE_NEON_ENABLED, vehicle.Handle, VehicleNeonLight.Left, true);
            if(NeonLightDisable[VehicleNeonLight.Right])
                Function.Call(Hash.SET_VEHICLE_NEON_ENABLED, vehicle.Handle, VehicleNeonLight.Right, true);
            if(NeonLightDisable[VehicleNeonLight.Back])
                Function.Call(Hash.SET_VEHICLE_NEON_ENABLED, vehicle.Handle, VehicleNeonLight.Back, true);
            vehicle.Mods.Livery = this.Livery;
            vehicle.Mods.WindowTint = this.WindowTint;
            vehicle.Mods.RimColor = this.RimColor;
            vehicle.Mods.WheelType = this.WheelType;
            vehicle.Mods.TireSmokeColor = this.TireSmokeColor;
            vehicle.CanTiresBurst = this.CanTiresBurst;
            vehicle.SetDriftTires(this.HasDriftTires);
            vehicle.Mods.LicensePlate = this.LicensePlate;
            vehicle.Mods.LicensePlateStyle = this.LicensePlateStyle;
            // Sets index and variation for each stored mod slot; slots without an entry keep the
            // vehicle's own values.
            foreach(KeyValuePair<VehicleModType, ModInfo> item in this.Mods) {
                VehicleModType modType = item.Key;
                ModInfo mod = item.Value;
                vehicle.Mods[modType].Index = mod.Index;
                vehicle.Mods[modType].Variation = mod.Variation;
            }
            // The native's third argument disables the extra, hence the negation: a stored true
            // turns the extra on.
            foreach(KeyValuePair<int, bool> item in this.Extras) {
                int extraIndex = item.Key;
                bool extraEnabled = item.Value;
                Function.Call<bool>(Hash.SET_VEHICLE_EXTRA, vehicle.Handle, extraIndex, !extraEnabled);
            }
            if(incidentals) {
                // The roof is set only on a convertible vehicle, with Raising counted as Raised.
                if(vehicle.IsConvertible)
                    vehicle.RoofState = (this.RoofState == VehicleRoofState.Raised || this.RoofState == VehicleRoofState.Raising) ? VehicleRoofState.Raised : VehicleRoofState.Lowered;
                vehicle.DirtLevel = this.DirtLevel;
            }
            else
                vehicle.DirtLevel = 0f;
        }
    }
}
