/*
 * Tracks one insured vehicle slot for one holder and drives it through claim, delivery and garage
 * states. A policy is empty while ModelHash is zero. StartCoverage fills it from a live vehicle,
 * and StopCoverage clears it again. The vehicle's full build is kept in memory as LastKnownBuild
 * and mirrored to a per-slot file named from Holder and Index. That file is written by
 * StoreVehicleBuild, read back by LoadVehicleBuild and deleted by ForgetVehicle. The summary
 * fields go through LoadState/SaveState into a caller-supplied DataFile section. Most properties
 * are predicates over Status that menus and the company use to pick actions and text.
 */
using System;
using System.Drawing;
using GTA;
using GTA.Math;
using Selvedex.Core;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// One insurance slot: the readonly trio Company/Holder/Index identifies it for its lifetime,
    /// while every vehicle field is replaced on each start, stop or load.
    /// </summary>
    public sealed class Policy: ModLib.IGaragedVehicleSpec
    {
        public readonly InsuranceCompany Company;
        public readonly int Index;
        /// <summary>
        /// Compared against a ped's model hash in IsOwnedBy, and zero makes GetMemory return null.
        /// </summary>
        public readonly uint Holder;
        public PolicyState Status;
        public int ClaimCount;
        public int CoveragePercent;
        
        public uint ModelHash;
        public string LicensePlate;
        public string MakeName;
        public string ModelName;
        public string ClassName;
        public bool IsPrimaryColorCustom;
        public VehicleColor PrimaryColor;
        public Color CustomPrimaryColor;
        /// <summary>
        /// Size3.Zero doubles as the "not yet measured" marker checked by AreDimensionsKnown.
        /// </summary>
        public ModLib.Size3 Dimensions = ModLib.Size3.Zero;
        /// <summary>
        /// Vector3.Zero doubles as the "position unknown" marker, so a vehicle actually at the
        /// world origin reads as unknown.
        /// </summary>
        public Vector3 LastKnownPosition = Vector3.Zero;
        public ModLib.VehicleHealthTracker LastKnownVitals = new ModLib.VehicleHealthTracker();
        /// <summary>
        /// Set together with ModelHash and LicensePlate in StartCoverage and LoadState, and
        /// returned to EmptyModelPlateKey by Reset, so it stays in step with those two fields.
        /// </summary>
        public (uint ModelHash, string LicensePlate) ModelPlateKey = EmptyModelPlateKey;
        private ModLib.VehicleBuild _lastKnownBuild;
        
        public const string InactiveLineItem = " - ";

        public static readonly (uint ModelHash, string LicensePlate) EmptyModelPlateKey = (0u, "");

        public IMainScript Main => Company.Main;
        
        /// <summary>
        /// The setter copies the build's primary colour fields onto the policy so the summary can
        /// show colour without reloading the build; assigning null leaves the colour fields as they
        /// were.
        /// </summary>
        public ModLib.VehicleBuild LastKnownBuild
        {
            get => _lastKnownBuild;
            internal set
            {
                _lastKnownBuild = value;
                if (value != null)
                {
                    IsPrimaryColorCustom = value.IsPrimaryColorCustom;
                    PrimaryColor = value.PrimaryColor;
                    CustomPrimaryColor = value.CustomPrimaryColor;
                }
            }
        }
        
        /// <summary>
        /// Returns EmptyModelPlateKey for a null or no-longer-existing vehicle, so callers can
        /// compare keys without their own existence check.
        /// </summary>
        public static (uint ModelHash, string LicencePlate) GetModelPlateKey(Vehicle vehicle)
        {
            if (vehicle?.Exists() != true)
                return EmptyModelPlateKey;
            
            return ((uint)vehicle.Model.Hash, vehicle.Mods.LicensePlate);
        }

        /// <summary>
        /// Example: ModelHash 12345 with plate "ABC 123" gives "12345[ABC 123]"; an inactive slot
        /// gives an empty string.
        /// </summary>
        public string InsuranceCompanyKey => IsActive
            ? $"{ModelHash}[{LicensePlate}]"
            : "";
        
        /// <summary>
        /// Depends only on Holder and Index, so the path stays valid after Reset; this is what lets
        /// StopCoverage delete the file after clearing the fields.
        /// </summary>
        public string Filename => $"{ModLib.PlayerId.GetKeyName(Holder)}-Insured-{Index}.SAV";
        
        public string VehicleSummary => MakeName + " " + ModelName;
        
        public string LineItemText => IsActive
            ? $"{ModelName} [{LicensePlate}]"
            : InactiveLineItem;

        /// <summary>
        /// Totalled is tested before awaiting-pickup, and awaiting-pickup also covers the delivered
        /// states. Example: a ReplacedDelivered policy shows "Model [PLATE](...)", and a Totalled
        /// one shows "Model [PLATE] (!)".
        /// </summary>
        public string LineItemStatusText =>
            IsInactive
                ? InactiveLineItem
                :  Status == PolicyState.Totalled ? LineItemText + " (!)"
                : IsAwaitingPickup ? LineItemText + "(...)"
                : LineItemText;
        
        public static string GetLineItemText(Vehicle vehicle) =>
            $"{vehicle.LocalizedName} [{vehicle.Mods.LicensePlate}]";
        
        public static string GetLineItemText(ModLib.VehicleBuild build) =>
            $"{build.ModelName} [{build.LicensePlate}]";

        /// <summary>
        /// Converts the stored whole percent to a fraction, e.g. 75 becomes 0.75.
        /// </summary>
        public float CoverageFactor => CoveragePercent / 100f;
        
        /// <summary>
        /// Uses the same zero-vector sentinel as IsLastPositionKnown, so an unknown position yields
        /// the literal "Unknown" without a zone lookup.
        /// </summary>
        public string LastKnownPlace =>
            LastKnownPosition != Vector3.Zero
              ? World.GetZoneLocalizedName(LastKnownPosition)
              : "Unknown";

        public bool IsLastPositionKnown => LastKnownPosition != Vector3.Zero;
        public bool IsLastPositionUnknown => LastKnownPosition == Vector3.Zero;

        public bool AreDimensionsKnown => Dimensions != ModLib.Size3.Zero;
        
        /// <summary>
        /// A zero model hash is how an empty slot is represented throughout; Reset and LoadState of
        /// an empty section both leave it at zero.
        /// </summary>
        public bool IsActive => ModelHash != 0;
        public bool IsInactive => ModelHash == 0;
        public bool IsTotalled => Status == PolicyState.Totalled;

        /// <summary>
        /// Reading is broader than writing: the getter is also true for replaced and garaged
        /// states, but setting false only turns Totalled back into Unknown. So a ReplacedDelivered
        /// policy still reads true after being set false.
        /// </summary>
        public bool WasTotalled
        {
            get => Status == PolicyState.Totalled || WasReplaced || IsGaraged;
            set
            {
                if (value)
                    Status = PolicyState.Totalled;
                else
                {
                    if (Status == PolicyState.Totalled)
                        Status = PolicyState.Unknown;
                }
            }
        }

        /// <summary>
        /// Recovery applies to vehicles that were not totalled (unknown, with or away from owner,
        /// garaged) and to ones already in the recovered pipeline; Totalled and Persisted are
        /// excluded.
        /// </summary>
        public bool CanClaimRecovery => Status == PolicyState.Unknown
                                     || Status == PolicyState.WasWithOwner
                                     || Status == PolicyState.WithOwner
                                     || Status == PolicyState.Garaged
                                     || WasRecovered;

        public bool CanClaimReplacement => Status == PolicyState.Totalled
                                     || WasReplaced;

        public bool IsUnknownStatus => Status == PolicyState.Unknown;
        public bool IsWithOwner => Status == PolicyState.WithOwner;
        public bool WasWithOwner => Status == PolicyState.WasWithOwner;
        public bool IsOrWasWithOwner => Status == PolicyState.WithOwner || Status == PolicyState.WasWithOwner;
        public bool IsGaraged => Status == PolicyState.Garaged;
        public bool IsPersisted => Status == PolicyState.Persisted;

        /// <summary>
        /// IsAwaitingPickup already includes the two delivered states, so delivered vehicles count
        /// as ones that should be garaged.
        /// </summary>
        public bool ShouldBeGaraged =>
            Status == PolicyState.Garaged || Status == PolicyState.WasWithOwner ||
            IsAwaitingPickup || Status == PolicyState.Unknown;

        public bool CanBeSentToGarage => Status == PolicyState.Unknown
                                      || IsPersisted
                                      || IsTotalled
                                      || IsOrWasWithOwner
                                      || IsAwaitingPickup;

        /// <summary>
        /// The delivered states are folded in, so anything here is treated as sitting somewhere
        /// waiting for the holder.
        /// </summary>
        public bool IsAwaitingPickup => Status == PolicyState.RecoveredAwaitingPickup || Status == PolicyState.ReplacedAwaitingPickup || IsDelivered;
        public bool IsDelivered => Status == PolicyState.RecoveredDelivered || Status == PolicyState.ReplacedDelivered;
        public bool IsInDelivery => Status == PolicyState.RecoveredInDelivery || Status == PolicyState.ReplacedInDelivery;
        public bool WasRecovered => Status == PolicyState.RecoveredInDelivery || Status == PolicyState.RecoveredDelivered || Status == PolicyState.RecoveredAwaitingPickup;
        public bool WasReplaced => Status == PolicyState.ReplacedInDelivery || Status == PolicyState.ReplacedDelivered || Status == PolicyState.ReplacedAwaitingPickup;
        
        /// <summary>
        /// Moves loose vehicles into the garage: WasWithOwner and Unknown always move. An
        /// awaiting-pickup policy moves only when the company's current pickup does not match this
        /// policy, which keeps an active pickup in place. Totalled, WithOwner, in-delivery and
        /// Persisted policies are left unchanged.
        /// </summary>
        public void MakeGaragedIfAppropriate()
        {
            if (Status == PolicyState.WasWithOwner ||
                Status == PolicyState.Unknown ||
                (IsAwaitingPickup && !Company.VehiclePickup.Matches(Holder, this)))
            {
                Status = PolicyState.Garaged;
            }
        }
        
        /// <summary>
        /// Only the identity fields are set here; the slot starts inactive because ModelHash
        /// defaults to zero.
        /// </summary>
        internal Policy(InsuranceCompany company, uint holder, int index) => (Company, Holder, Index) = (company, holder, index);
        
        /// <summary>
        /// The unchecked uint-to-int cast reverses the (uint) cast used when the hash was stored,
        /// so the bit pattern survives.
        /// </summary>
        public GTA.Model GetModel() => new GTA.Model((int)ModelHash);
        /// <summary>
        /// A zero holder has no player data to look up, so it short-circuits to null, and callers
        /// use ?. on the result.
        /// </summary>
        public PlayerData GetMemory() => Holder != 0 ? Company.Main.GetPlayerData(Holder, false) : null;

        public bool IsOwnedBy(Ped ped) => ped != null && ped.Model.Hash == (int)Holder;

        /// <summary>
        /// Clears every vehicle-specific field but not LastKnownVitals, which keeps its own state.
        /// Setting LastKnownBuild to null does not touch the colours, so the colours are reset
        /// explicitly first.
        /// </summary>
        private void Reset()
        {
            ModelHash = 0;
            LicensePlate = null;
            MakeName = null;
            ModelName = null;
            ClassName = null;
            IsPrimaryColorCustom = false;
            PrimaryColor = VehicleColor.DefaultAlloyColor;
            CustomPrimaryColor = Color.FromArgb(0, 0, 0, 0);
            Dimensions = ModLib.Size3.Zero;
            ClaimCount = 0;
            CoveragePercent = 0;
            LastKnownBuild = null;
            LastKnownPosition = Vector3.Zero;
            Status = PolicyState.Unknown;
            ModelPlateKey = EmptyModelPlateKey;
        }

        /// <summary>
        /// Expects a live vehicle, since there is no null check. Identity fields and ModelPlateKey
        /// are set before UpdateCoverage writes the build file, and before the holder's lookups are
        /// refreshed, so the refresh sees the new key.
        /// </summary>
        internal void StartCoverage(Vehicle vehicle, int coverage)
        {
            ClaimCount = 0;
            CoveragePercent = coverage;
            Status = PolicyState.Unknown;
            
            ModelHash = (uint)vehicle.Model.Hash;
            LicensePlate = vehicle.Mods.LicensePlate;
            MakeName = vehicle.GetMake();
            ModelName = vehicle.LocalizedName;
            ClassName = vehicle.GetClassDisplayName();
            ModelPlateKey = (ModelHash, LicensePlate);
            // Captures the build, position, vitals and size, and writes the build file through
            // StoreVehicleBuild.
            UpdateCoverage(vehicle);

            GetMemory()?.Policies.RefreshLookups();
        }

        /// <summary>
        /// LastKnownBuild is assigned twice in effect: once here, and again inside
        /// StoreVehicleBuild, which saves to disk and then reassigns the same build.
        /// </summary>
        internal void UpdateCoverage(Vehicle vehicle)
        {
            LastKnownBuild = ModLib.VehicleBuild.Capture(vehicle, false);
            UpdateLocation(vehicle.Position);
            LastKnownVitals.Update(vehicle);
            StoreVehicleBuild(LastKnownBuild);
            UpdateDimensions(vehicle.Model);
        }
        
        /// <summary>
        /// Reset runs first so the lookup refresh sees an inactive slot. ForgetVehicle can still
        /// find the file because Filename uses only Holder and Index.
        /// </summary>
        internal void StopCoverage()
        {
            Reset();
            GetMemory()?.Policies.RefreshLookups();
            ForgetVehicle();
        }

        public InsuranceDelivery CreateDelivery() => new InsuranceDelivery(this);
        
        internal void UpdateLocation(Vector3 pos) => LastKnownPosition = pos;
        
        /// <summary>
        /// A null or despawned vehicle is ignored, leaving the last stored position and vitals.
        /// Dimensions are measured only once, then kept.
        /// </summary>
        internal void UpdateTracking(Vehicle vehicle)
        {
            if (vehicle == null || !vehicle.Exists())
                return;
            
            UpdateLocation(vehicle.Position);
            LastKnownVitals.Update(vehicle);

            if (!AreDimensionsKnown)
                UpdateDimensions(vehicle.Model);
        }
        
        /// <summary>
        /// The out argument writes straight into the Dimensions field and the success flag is
        /// discarded, so whatever the call assigns replaces the previous value.
        /// </summary>
        internal void UpdateDimensions(Model model) =>
            model.TryGetSize3(out Dimensions);
        
        internal void UpdateDimensions(Vehicle vehicle) =>
            vehicle.TryGetSize3(out Dimensions);

        /// <summary>
        /// Loads from disk only when nothing is in memory. Unlike LoadLastKnownBuild, it never
        /// discards a build already held.
        /// </summary>
        public bool AssureLastKnownBuild()
        {
            if (LastKnownBuild != null)
                return true;

            LastKnownBuild = LoadVehicleBuild(); 
            return LastKnownBuild != null;
        }

        /// <summary>
        /// Always replaces the in-memory build with the file contents. A missing file leaves
        /// LastKnownBuild null, but the colour fields keep their old values.
        /// </summary>
        public bool LoadLastKnownBuild()
        {
            LastKnownBuild = LoadVehicleBuild();
            return LastKnownBuild != null;
        }
        
        /// <summary>
        /// Reads the "Vehicle" section of the slot file under Company.SaveDirectory. It returns
        /// null when the file is absent and does not assign LastKnownBuild itself.
        /// </summary>
        public ModLib.VehicleBuild LoadVehicleBuild()
        {
            var log = Main.Logger;
            log?.Log($"Insurance: loading vehicle ({LineItemText}) for owner({ModLib.PlayerId.GetKeyName(Holder)}), policy({Index})");
            string filename = Filename;
            string path = System.IO.Path.Combine(Company.SaveDirectory, filename);
            var culture = MemoryCulture.Active;
            if (System.IO.File.Exists(path))
            {
                var file = ModLib.DataFile.Load(path);
                return ModLib.VehicleBuild.Load(file, "Vehicle", culture);
            }
            else
            {
                log?.Log($"Insurance: vehicle build file ({path}) NOT FOUND!");
                return null;
            }
        }

        public void StoreLastKnownBuild()
        {
            if (LastKnownBuild != null)
                StoreVehicleBuild(LastKnownBuild);
        }

        public void StoreVehicleBuild(Vehicle vehicle) =>
            StoreVehicleBuild(ModLib.VehicleBuild.Capture(vehicle, false));
        
        /// <summary>
        /// Creates the save directory on demand, writes the build under the "Vehicle" section that
        /// LoadVehicleBuild reads, and only after a successful save makes it the in-memory build.
        /// </summary>
        public void StoreVehicleBuild(ModLib.VehicleBuild build)
        {
            uint holder = Holder;
            int index = Index;
            var log = Main.Logger;
            log?.Log($"Insurance: saving vehicle({GetLineItemText(build)}) for owner({ModLib.PlayerId.GetKeyName(holder)}), policy({index})");
            if (!System.IO.Directory.Exists(Company.SaveDirectory))
            {
                log?.Log($"Insurance: creating directory {Company.SaveDirectory}");
                System.IO.Directory.CreateDirectory(Company.SaveDirectory);
            }
            string filename = Filename;
            var file = ModLib.DataFile.CreateNew(System.IO.Path.Combine(Company.SaveDirectory, filename));
            var culture = MemoryCulture.Active;
            build.SaveState(file, "Vehicle", culture);
            file.Save();
            LastKnownBuild = build;
        }

        /// <summary>
        /// Deletes the per-slot build file if present; a missing file is not an error.
        /// </summary>
        private void ForgetVehicle()
        {
            Main.Logger?.Log($"Insurance: forgetting vehicle for owner({ModLib.PlayerId.GetKeyName(Holder)}), policy({Index})");
            string filename = Filename;
            var info = new System.IO.FileInfo(System.IO.Path.Combine(Company.SaveDirectory, filename));
            if (info.Exists)
                info.Delete();
        }

        /// <summary>
        /// Prefers the in-memory build and falls back to the saved file. If neither exists,
        /// LastKnownBuild stays null and null is returned. On success the spawn point becomes the
        /// last known position and vitals are taken from the new vehicle.
        /// </summary>
        public Vehicle SpawnVehicle(
            ModLib.SpawnPoint point,
            Selvedex.ModLib.VehicleSpawnOptions options = null)
        {
            var log = Main.Logger;
            if (LastKnownBuild != null)
                log?.Log($"Insurance: spawning vehicle for owner({Holder}), policy({Index}), plate({LicensePlate}), source(memory-last-known)");
            else
            {
                log?.Log($"Insurance: spawning vehicle for owner({Holder}), policy({Index}), plate({LicensePlate}), source(file-last-saved)");
                LoadLastKnownBuild();
            }

            var vehicle = LastKnownBuild?.Spawn(point.Position, point.Heading, options);
            if (vehicle != null)
            {
                UpdateLocation(point.Position);
                LastKnownVitals.Update(vehicle);
            }
            return vehicle;
        }

        /// <summary>
        /// Matches on exact plate string and model hash. With matchDead false, dead vehicles are
        /// rejected; with the default true, liveness is ignored.
        /// </summary>
        public bool Matches(Vehicle v, bool matchDead = true)
        {
            if ((v.IsAlive || matchDead) &&
                LicensePlate == v.Mods.LicensePlate &&
                (int)ModelHash == v.Model.Hash)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans only vehicles of the insured model and takes the first match. Finding one also
        /// records its position as a side effect.
        /// </summary>
        public bool TryFindVehicleInWorld(out Vehicle found, bool matchDead = true)
        {
            foreach (var vehicle in World.GetAllVehicles(new GTA.Model((int)ModelHash)))
            {
                if (Matches(vehicle, matchDead))
                {
                    UpdateLocation(vehicle.Position);
                    found = vehicle;
                    return true;
                }
            }
            found = null;
            return false;
        }

        /// <summary>
        /// Reset runs first so every later read falls back to a cleared default. A zero ModelHash
        /// ends the read early and leaves an inactive slot.
        /// </summary>
        internal void LoadState(ModLib.DataFile file, string section, System.Globalization.CultureInfo culture)
        {
            Reset();
            ModelHash = file.GetValue(section, "ModelHash", (uint)0, culture);
            if (ModelHash == 0)
                return;
            // SaveState wraps the plate as "##PLATE##"; removing every '#' unwraps it, e.g. "##ABC
            // 123##" becomes "ABC 123".
            LicensePlate = file.GetValue(section, "LicensePlate", LicensePlate ?? "").Replace("#", "");
            MakeName = file.GetValue(section, "MakeName", MakeName);
            ModelName = file.GetValue(section, "ModelName", ModelName);
            ClassName = file.GetValue(section, "ClassName", ClassName);
            LastKnownPosition = file.GetVector3(section, "LastKnownPosition", LastKnownPosition, culture);
            IsPrimaryColorCustom = file.GetValue(section, "IsPrimaryColorCustom", IsPrimaryColorCustom);
            PrimaryColor = file.GetValue(section, "PrimaryColor", PrimaryColor);
            CustomPrimaryColor = file.GetColor(section, "CustomPrimaryColor", CustomPrimaryColor);
            Dimensions = file.GetSize3(section, "Dimensions", Dimensions, culture);
            ClaimCount = file.GetValue(section, "ClaimCount", ClaimCount, culture);
            CoveragePercent = file.GetValue(section, "CoveragePercent", CoveragePercent, culture);
            LastKnownVitals.LoadState(file, section, culture);
            // Status is read after the vitals, and ModelPlateKey is rebuilt last from the restored
            // hash and plate.
            Status = file.GetValue(section, "Status", Status);
            ModelPlateKey = (ModelHash, LicensePlate);
        }
        
        /// <summary>
        /// Mirrors LoadState key for key. An inactive slot writes only ModelHash = 0, which is what
        /// LoadState checks before reading the rest. The vehicle build is not written here; it
        /// lives in its own file through StoreVehicleBuild.
        /// </summary>
        internal void SaveState(ModLib.DataFile file, string section, System.Globalization.CultureInfo culture)
        {
            file.SetValue(section, "ModelHash", ModelHash, culture);
            if (ModelHash == 0)
                return;
            file.SetValue(section, "LicensePlate", "##" + LicensePlate + "##");
            file.SetValue(section, "MakeName", MakeName);
            file.SetValue(section, "ModelName", ModelName);
            file.SetValue(section, "ClassName", ClassName);
            file.SetVector3(section, "LastKnownPosition", LastKnownPosition, culture);
            file.SetValue(section, "IsPrimaryColorCustom", IsPrimaryColorCustom);
            file.SetValue(section, "PrimaryColor", PrimaryColor);
            file.SetColor(section, "CustomPrimaryColor", CustomPrimaryColor);
            file.SetSize3(section, "Dimensions", Dimensions, culture);
            file.SetValue(section, "ClaimCount", ClaimCount, culture);
            file.SetValue(section, "CoveragePercent", CoveragePercent, culture);
            LastKnownVitals.SaveState(file, section, culture);
            file.SetValue(section, "Status", Status);
        }
        
        public string GetTotalledHelpText()
        {
            return $"Your insured {ModelName} is totalled. To get a new one, you can make a claim to have it delivered, or you can send it directly to your {Company.Name} garage.";
        }

        public string GetManyTotalledHelpText()
        {
            return $"Multiple insured vehicles are totalled. You can make claims to have their replacements delivered, or you can send them directly to your {Company.Name} garage.";
        }
        
        public string GetUpdateActionTextFor(Vehicle vehicle)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("Update this policy. ");
            builder.Append($"This ensures that, in the event your {vehicle.LocalizedName} is totalled, its replacement will match the current build. ");
            builder.Append("There is no cost to update the policy.");
            return builder.ToString();
        }

        public string GetStopActionText()
        {
            return $"Cancel insurance of your {ModelName}.";
        }

        /// <summary>
        /// Branches on Status in a fixed order, and the delivery wording follows the player's
        /// delivery preferences. The mode flag only matters for WasWithOwner: without
        /// RepairLastVehicle it gets the recovery text, with it the on-site repair text.
        /// </summary>
        public string GetClaimActionText(PolicyClaimMode mode = PolicyClaimMode.Default)
        {
            // The return value of GetPlayerData is discarded and Main.PlayerData is read
            // afterwards. When the company's pickup already matches this policy, the text reports
            // a waiting pickup instead of offering one.
            string ArrangePickup(string adjective, string state)
            {
                Main.GetPlayerData();
                if (Company.VehiclePickup.Matches(Holder, this))
                    return $"Your {adjective} {ModelName} is awaiting pickup.";
                else if (Main.PlayerData.WillDeliverNearby)
                    return $"Arrange a pickup of your {adjective} {ModelName}. It will be {state} near your location.";
                else
                    return $"Arrange a pickup of your {adjective} {ModelName}. It will be {state} near its last known location.";
            }

            if (Status == PolicyState.Totalled)
            {
                // The DeliveryMode setting overrides the player data. AlwaysToParking wins even
                // over AlwaysOnSite or an on-site preference, so it skips the on-site text and
                // reaches the auto-shop texts.
                var hackMode = Main.Hacks.DeliveryMode;
                bool deliverOnSite = hackMode == DeliveryModes.AlwaysOnSite;
                bool deliverToAutoShop = hackMode == DeliveryModes.AlwaysToParking;
                var data = Main.GetPlayerData();
                if (!deliverToAutoShop && (deliverOnSite || data.WillDeliverOnSite))
                    return $"Replace your totalled {VehicleSummary}. {Company.Name} will source a replacement, then {Main.MechanicSpec.Name} will deliver it to your location.";
                if (data.WillDeliverNearby)
                    return $"Replace your totalled {VehicleSummary}. {Company.Name} will deliver a new one to an auto shop near your location.";
                return $"Replace your totalled {VehicleSummary}. {Company.Name} will deliver a new one to an auto shop near its last known location.";
            }
            else if (Status == PolicyState.ReplacedAwaitingPickup)
                return ArrangePickup("new", "at an auto shop");
            else if (Status == PolicyState.RecoveredAwaitingPickup)
                return ArrangePickup("recovered", "parked");
            else if (Status == PolicyState.RecoveredDelivered || Status == PolicyState.RecoveredInDelivery)
                return ArrangePickup("recovered", "parked");
            else if (Status == PolicyState.ReplacedDelivered || Status == PolicyState.ReplacedInDelivery)
                return ArrangePickup("new", "at an auto shop");
            else if ((Status == PolicyState.WasWithOwner && mode.Lacks(PolicyClaimMode.RepairLastVehicle)) ||
                Status == PolicyState.Unknown)
            {
                var data = Main.GetPlayerData();
                if (data.ShouldDeliverOnSite)
                    return $"Recover your {ModelName}. If lost, it will be recovered by {Company.Name}, then repaired and delivered to your location by {Main.MechanicSpec.Name}.";
                else if (data.WillDeliverNearby)
                    return $"Recover your {ModelName}. If lost, it will be recovered by {Company.Name}, repaired by {Main.MechanicSpec.Name}, then parked near your location for pickup.";
                else
                    return $"Recover your {ModelName}. If lost, it will be recovered by {Company.Name}, repaired by {Main.MechanicSpec.Name}, then parked near its last known location for pickup.";
            }
            else if (Status == PolicyState.Garaged)
            {
                var data = Main.GetPlayerData();
                if (data.ShouldDeliverOnSite)
                    return $"Deliver your {ModelName}. It will be delivered to your location by {Main.MechanicSpec.Name}.";
                else if (data.WillDeliverNearby)
                    return $"Deliver your {ModelName}. {Main.MechanicSpec.Name} will deliver it to a parking spot near your location for pickup.";
                else
                    return $"Deliver your {ModelName}. {Main.MechanicSpec.Name} will deliver it to a parking spot near its last known location for pickup.";
            }
            else if ((Status == PolicyState.WithOwner || (Status == PolicyState.WasWithOwner && mode.Has(PolicyClaimMode.RepairLastVehicle))))
            {
                return $"Repair your {ModelName}. {Main.MechanicSpec.Name} will come out to repair your vehicle on-site.";
            }
            else if (Status == PolicyState.Persisted)
                return $"Your {ModelName} is locked.";
            else
                return $"Make a claim on your {ModelName}.";
        }

        /// <summary>
        /// Builds a multi-line description. The ~h~, ~g~, ~b~, ~y~ and ~s~ tokens are passed
        /// through for the game's text formatting.
        /// </summary>
        public string GetSummaryText(Vector3? refPosition = null)
        {
            System.Text.StringBuilder infoBuilder = new System.Text.StringBuilder();

            infoBuilder.Append($"~h~{Company.Name} Insurance Policy~h~\n");

            // An owner line is shown only for non-custom identities, and that identity's name then
            // replaces "owner" in the status wording.
            var holderIdentity = ModLib.PlayerId.GetIdentityOf(Holder);
            string holderNoun = "owner";
            if (holderIdentity != ModLib.PlayerIdentity.Custom)
            {
                infoBuilder.Append($"Owner: {holderIdentity}\n");
                holderNoun = holderIdentity.ToString();
            }
            infoBuilder.Append($"Agent: {Main.MechanicSpec.Name}\n");
            infoBuilder.Append($"Claims: {ClaimCount}\n");
            infoBuilder.Append($"Plate: [{LicensePlate}]\n");
            infoBuilder.Append($"Vehicle: {VehicleSummary}\n");
            infoBuilder.Append($"Class: {ClassName}\n");
            infoBuilder.Append($"Color: {(IsPrimaryColorCustom ? "Custom" : PrimaryColor.ToString().SpacedWordsFromCamelCase())}\n");
            infoBuilder.Append($"Coverage: ~g~{CoveragePercent}% repairs, 100% replacement~s~\n");

            if (Status == PolicyState.WithOwner)
                infoBuilder.Append($"Status: With {holderNoun}\n");
            else if (Status == PolicyState.WasWithOwner)
            {
                if (Company.VehiclePickup.Matches(Holder, this))
                    infoBuilder.Append("Status: ~b~Located~s~\n");
                else
                    infoBuilder.Append($"Status: Was with {holderNoun}\n");
            }
            else if (Status == PolicyState.Totalled)
                infoBuilder.Append($"Status: ~y~Totalled~s~\n");
            else if (Status == PolicyState.ReplacedAwaitingPickup)
            {
                if (Company.VehiclePickup.Matches(Holder, this))
                    infoBuilder.Append($"Status: ~b~Replacement awaiting pickup~s~\n");
                else
                    infoBuilder.Append($"Status: ~y~Replacement available for pickup~s~\n");
            }
            else if (Status == PolicyState.ReplacedInDelivery)
                infoBuilder.Append($"Status: Replacement sourced\n");
            else if (Status == PolicyState.ReplacedDelivered)
            {
                if (Company.VehiclePickup.Matches(Holder, this))
                    infoBuilder.Append($"Status: ~b~Replacement delivered~s~\n");
                else
                    infoBuilder.Append($"Status: ~y~Replacement available for pickup~s~\n");
            }
            else if (Status == PolicyState.RecoveredAwaitingPickup)
            {
                if (Company.VehiclePickup.Matches(Holder, this))
                    infoBuilder.Append($"Status: ~b~Recovered and awaiting pickup~s~\n");
                else
                    infoBuilder.Append($"Status: ~y~Pickup arrangement available~s~\n");
            }
            else if (Status == PolicyState.RecoveredInDelivery)
                infoBuilder.Append($"Status: Recovered\n");
            else if (Status == PolicyState.RecoveredDelivered)
            {
                if (Company.VehiclePickup.Matches(Holder, this))
                    infoBuilder.Append($"Status: ~b~Recovered and delivered~s~\n");
                else
                    infoBuilder.Append($"Status: ~y~Available for pickup~s~\n");
            }
            else if (Status == PolicyState.Garaged)
                infoBuilder.Append($"Status: In {Company.Name} garage\n");
            else if (Status == PolicyState.Persisted)
                infoBuilder.Append($"Status: ~b~Locked~s~\n");
            else
                infoBuilder.Append($"Status: Unknown\n");

            // Garaged vehicles show no location. LastKnownPlace gives "Unknown" for a zero
            // position, so the "Last Seen: Unknown" branch is reached only when the zone lookup
            // returns a blank name.
            if (Status != PolicyState.Garaged)
            {
                if (!string.IsNullOrWhiteSpace(LastKnownPlace))
                {
                    // "Location" is used when the position is reliable (locked or matching the
                    // active pickup); otherwise "Last Seen".
                    if (Status == PolicyState.Persisted || Company.VehiclePickup.Matches(Holder, this))
                        infoBuilder.Append($"Location: {LastKnownPlace}\n");
                    else
                        infoBuilder.Append($"Last Seen: {LastKnownPlace}\n");
                    // Distance needs a reference point and is omitted while the vehicle is with
                    // its holder. For Persisted policies it also requires the position not to be
                    // disjoint.
                    if (Status != PolicyState.WithOwner && refPosition.HasValue &&
                          (Status != PolicyState.Persisted || !LastKnownPosition.IsDisjoint()))
                    {
                        infoBuilder.Append($"Distance: {ModLib.GameDistance.Format(LastKnownPosition.DistanceTo(refPosition.Value))}\n");
                    }
                }
                else
                    infoBuilder.Append($"Last Seen: Unknown\n");
            }

            // Health is hidden for totalled vehicles.
            if (Status != PolicyState.Totalled)
            {
                if (LastKnownVitals.VitalsKnown)
                {
                    infoBuilder.Append($"Health: {LastKnownVitals.HealthCategory} ({LastKnownVitals.HealthPercent}%)\n");
                }
                else
                    infoBuilder.Append($"Health: Unknown\n");
            }

            // May read the build file from disk as a side effect. If no build is available, the
            // armour, engine and brake lines are omitted.
            if (AssureLastKnownBuild())
            {
                var build = LastKnownBuild!;
                int armor = build.GetArmorPercent();
                infoBuilder.Append($"Armored: {(armor > 0 ? $"{armor}%" : "No")}\n");
                
                int engine = build.GetEngineUpgradeLevel();
                bool hasTurbo = build.ToggleMods[VehicleToggleModType.Turbo];
                // Example: engine level 3 with turbo prints "Engine: Level 3 + Turbo", and level 0
                // without turbo prints "Engine: Stock".
                infoBuilder.Append($"Engine: {(engine > 0 ? $"Level {engine}" : "Stock")}");
                infoBuilder.Append($"{(hasTurbo ? " + Turbo" : "")}\n");
                
                int brakes = build.GetBrakesUpgradeLevel();
                infoBuilder.Append($"Brakes: {(brakes > 0 ? $"Level {brakes}" : "Stock")}\n");
            }
            
            return infoBuilder.ToString();
        }
    }

    /// <summary>
    /// Bit-flag helpers for PolicyClaimMode, used by GetClaimActionText to test RepairLastVehicle.
    /// </summary>
    public static class PolicyClaimModeExtensions
    {
        public static PolicyClaimMode Add(this PolicyClaimMode mode, PolicyClaimMode flag)
            => mode | flag;

        public static PolicyClaimMode Remove(this PolicyClaimMode mode, PolicyClaimMode flag)
            => mode & ~flag;

        /// <summary>
        /// True only when every bit of flag is set. Example: for A|B, Has(A) is true but Is(A) is
        /// false. A zero flag always passes.
        /// </summary>
        public static bool Has(this PolicyClaimMode mode, PolicyClaimMode flag)
            => (mode & flag) == flag;

        public static bool Lacks(this PolicyClaimMode mode, PolicyClaimMode flag)
            => !mode.Has(flag);

        /// <summary>
        /// Exact equality of the whole value, unlike Has, which tests a subset of bits.
        /// </summary>
        public static bool Is(this PolicyClaimMode mode, PolicyClaimMode flag)
            => mode == flag;
    }
}
