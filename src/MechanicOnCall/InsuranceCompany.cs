/*
 * Runs the vehicle insurance feature. It keeps each character's fixed-size list of policies in
 * step with vehicles in the world, builds the LemonUI menus for starting, claiming and stopping
 * policies and for choosing a storage garage, and spawns recovered or replacement vehicles at
 * parking or auto shop spawn points. Tick drives the work: a character switch reapplies that
 * character's saved garage, then three timeouts run a fast pass (location, vitals and totalling of
 * the current and last vehicle), a mid pass (a world search for the character's tracked policies)
 * and a slow pass (build changes). PolicyHolderLookup maps vehicle keys to holders; StartPolicy
 * and TryStopPolicy keep it in step, and Load rebuilds it when none was saved. In the policy
 * menus, item i stands for policy slot i, and the handlers depend on that.
 */
namespace Selvedex.MechanicOnCall
{
   using GTA;
   using GTA.Math;
   using GTA.UI;
   using GTA.Native;
   using global::LemonUI;
   using global::LemonUI.Elements;
   using global::LemonUI.Menus;
   using Selvedex.Core;
   using Selvedex.LemonUI;
   using Selvedex.ModLib;

   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Drawing;
   using System.Globalization;
   using System.Linq;
   using System.Text;

   public sealed partial class InsuranceCompany
   {
      /// <summary>
      /// Shared services taken from the main script in the constructor; Config, Bebop,
      /// CharacterWatch and MissionWatch are cached copies of its properties.
      /// </summary>
      internal readonly IMainScript Main;
      internal readonly Configuration Config;
      internal readonly Bebop.WorkSite Bebop;
      internal readonly CharacterWatcher CharacterWatch;
      internal readonly MissionWatcher MissionWatch;

      /// <summary>
      /// Folder the main script reports as its mod subdirectory, captured once at construction.
      /// </summary>
      public readonly String SaveDirectory;
      /// <summary>
      /// Upper bound that LoadSettings clamps MaxPolicies to; a configured 80 becomes 50.
      /// </summary>
      public const Int32 MaxPoliciesLimit = 50;

      internal ILogWriter Logger => this.Main.Logger;

      /// <summary>
      /// Right-aligned on-screen text used by ShowMessage; its screen position is bound in
      /// SetupMessager during Initialize.
      /// </summary>
      internal readonly TextElementActivity MessagesActivity;

      /// <summary>
      /// Candidate spawn spots keyed by name: auto shops receive replacement vehicles and parking
      /// spots receive recovered ones, both found through the distance-sorted lookups near the end
      /// of the class.
      /// </summary>
      public readonly IReadOnlyDictionary<String, SpawnPoint> AutoShopSpawnPoints;
      public readonly IReadOnlyDictionary<String, SpawnPoint> ParkingSpawnPoints;

      /// <summary>
      /// Maps the key Policy.GetModelPlateKey derives from a vehicle to the holder's id;
      /// StartPolicy adds entries, TryStopPolicy removes them, and Load restores or rebuilds the
      /// whole map.
      /// </summary>
      public readonly PolicyHolderDict PolicyHolderLookup;
      public readonly GarageVisit GarageVisit;

      /// <summary>
      /// Garages the player may choose from, possibly filtered by ApplyGarageOptions; GarageIndex
      /// is rebuilt from it each time, so menu ordering matches the current options.
      /// </summary>
      public IReadOnlyDictionary<String, GarageSpec> GarageOptions;
      public GarageLibrarySubsetIndex GarageIndex;

      /// <summary>
      /// Garage id used at Initialize and whenever a character's saved garage id is empty or no
      /// longer among GarageOptions.
      /// </summary>
      public const String DefaultGarageId = "Burton";

      /// <summary>
      /// Set only through UseGarage, which also keeps Garage pointing at the matching spec.
      /// </summary>
      public String CurrentGarageId { get; private set; }

      public GarageSpec Garage;

      /// <summary>
      /// Defaults that LoadSettings may overwrite; CoveragePercent is clamped to at least 1 and
      /// MaxPolicies to the range 1..MaxPoliciesLimit.
      /// </summary>
      public String Name = "StreetWise SA";
      public Int32 CoveragePercent = 50;
      public Int32 MaxPolicies = 50;

      /// <summary>
      /// Enable5CarGarages decides whether garages with the Nice5Car interior stay in
      /// GarageOptions; EnableInsuredMessage gates the notice shown while entering an insured
      /// vehicle.
      /// </summary>
      public Boolean Enable5CarGarages = true;
      public Boolean EnableInsuredMessage = true;
      public Boolean EnableGarageInteriorInterrupts = true;

      /// <summary>
      /// One-time premium per vehicle class. GetPolicyPremium returns -1 for any class absent from
      /// this table, and LoadSettings clamps configured values to -1 or more, so configuring -1
      /// makes that class uninsurable.
      /// </summary>
      public Dictionary<VehicleClass, Int32> Premiums = new Dictionary<VehicleClass, Int32>()
      {
         { VehicleClass.Compacts, 1000 },
         { VehicleClass.Coupes, 1000 },
         { VehicleClass.Muscle, 2000 },
         { VehicleClass.OffRoad, 750 },
         { VehicleClass.OpenWheel, 5000 },
         { VehicleClass.Sedans, 1000 },
         { VehicleClass.Sports, 2000 },
         { VehicleClass.SportsClassics, 2500 },
         { VehicleClass.Super, 5000 },
         { VehicleClass.SUVs, 2000 },
         { VehicleClass.Vans, 1500 },
         { VehicleClass.Motorcycles, 750 },
         { VehicleClass.Service, 3000 },
         { VehicleClass.Emergency, 5000 },
         { VehicleClass.Military, 10000 },
      };

      /// <summary>
      /// Models refused by VerifyPolicyStartPossible whatever their class; checked against the
      /// vehicle's model hash.
      /// </summary>
      public List<VehicleHash> CannotInsureList = new List<VehicleHash>()
      {
         (VehicleHash)1951180813,
         unchecked((VehicleHash)(-1987130134)),
         unchecked((VehicleHash)(-233098306)),
         (VehicleHash)121658888,
         (VehicleHash)444171386,
         (VehicleHash)682434785,
         unchecked((VehicleHash)(-842765535)),
      };

      /// <summary>
      /// Tracks the vehicle currently hailed for pickup; claims and deliveries activate it, Reset
      /// deactivates it, and Tick updates it on the fast cycle.
      /// </summary>
      public readonly InsuredVehicleTracker VehiclePickup = new InsuredVehicleTracker();

      /// <summary>
      /// Periods of the three Tick cycles, in the same units as the elapsed value Tick receives;
      /// LoadSettings may replace them and then recreates the timeouts.
      /// </summary>
      private Int32 FastUpdateInterval = 1000;
      private Int32 MidUpdateInterval = 5000;
      private Int32 SlowUpdateInterval = 7500;

      private ITimeout FastUpdateCycle;
      private ITimeout MidUpdateCycle;
      private ITimeout SlowUpdateCycle;

      /// <summary>
      /// Created by SetupMenu and null until then, which is why TeardownMenus checks each one.
      /// </summary>
      internal NativeMenu InsureMenu;
      internal NativeMenu PolicyStartMenu;
      internal NativeMenu PolicyClaimMenu;
      internal NativeMenu PolicyStopMenu;

      internal NativeMenu GarageMenu;
      public readonly GarageSender SendToGarage;

      /// <summary>
      /// Side panels reused by every item of their menus: the garage panel describes the
      /// highlighted garage, the policy panel the highlighted policy.
      /// </summary>
      internal readonly TextPanel GarageInfoPanel = new TextPanel()
      {
         Lateral = true,
      };

      internal readonly TextPanel PolicyInfoPanel = new TextPanel()
      {
         Lateral = true,
      };

      /// <summary>
      /// Chooses among the nearest auto shop points in GetRandomAutoShopPointNearestPosition.
      /// </summary>
      private readonly Random RestoreRandom = new Random();
      /// <summary>
      /// Spawn options for recovered vehicles placed by DeliverRecoveredToParking.
      /// </summary>
      private readonly VehicleSpawnOptions ParkedVehicleSpawnOptions = new VehicleSpawnOptions()
      {
         ClearArea = true,
         IncludeIncidentals = true, // to create a more lived-in feel
         Clean = false, // to create a more lived-in feel
      };

      /// <summary>
      /// Spawn options for replacement vehicles placed by DeliverReplacementToAutoShop.
      /// </summary>
      private readonly VehicleSpawnOptions ReplacementVehicleSpawnOptions = new VehicleSpawnOptions()
      {
         ClearArea = true,
         IncludeIncidentals = false, // to create a new purchase feel
         Clean = true, // to create a new purchase feel
      };

      /// <summary>
      /// Wires the dependencies. ApplyGarageOptions runs before GarageSender is built, so
      /// GarageOptions and GarageIndex already exist when it receives this instance; the timeouts
      /// start from the default intervals and LoadSettings recreates them.
      /// </summary>
      internal InsuranceCompany(
         IMainScript main,
         IReadOnlyDictionary<String, SpawnPoint> autoShops,
         IReadOnlyDictionary<String, SpawnPoint> parkingSpots,
         IReadOnlyDictionary<String, GarageSpec> garages)
      {
         this.Main = main;
         this.Config = main.Config;
         this.Bebop = main.Bebop;
         this.CharacterWatch = main.CharacterWatch;
         this.MissionWatch = main.MissionWatch;

         this.SaveDirectory = this.Main.ModSubDirectory;
         this.AutoShopSpawnPoints = autoShops;
         this.ParkingSpawnPoints = parkingSpots;
         this.ApplyGarageOptions(garages);
         this.PolicyHolderLookup = new PolicyHolderDict(main.PlayerDatabase);
         this.GarageVisit = new GarageVisit(main);
         this.SendToGarage = new GarageSender(main, this);
         this.FastUpdateCycle = new LocalTimeout(this.FastUpdateInterval);
         this.MidUpdateCycle = new LocalTimeout(this.MidUpdateInterval);
         this.SlowUpdateCycle = new LocalTimeout(this.SlowUpdateInterval);
         this.MessagesActivity = new TextElementActivity(
            this.Main.Activities, "InsuranceMessages",
            new TextFormat()
            {
               Color = Color.White,
               Scale = 0.66F,
               Font = GTA.UI.Font.HouseScript,
               Outline = true,
               Shadow = true,
               Alignment = GTA.UI.Alignment.Right,
            });
      }

      /// <summary>
      /// Drops any active pickup tracking; it does nothing when none is active.
      /// </summary>
      internal void Reset()
      {
         if ( this.VehiclePickup.IsActive)
         {
            this.VehiclePickup.Deactivate();
         }
      }

      /// <summary>
      /// GarageVisit.Initialize runs first, so the visit is set up before UseGarage loads the
      /// default garage's entry zones into it.
      /// </summary>
      internal void Initialize()
      {
         this.GarageVisit.Initialize();
         this.UseGarage(DefaultGarageId);
         this.SetupMessager();
      }

      public void ShowMessage(string text)
      {
         // The text is handed to the message activity with a display duration of 4500.
         this.MessagesActivity.Show(text, 4500);
      }

      private void SetupMessager()
      {
         // The callback is bound to the resolution watcher and computes the position from the
         // screen metrics it receives: x stays at the scaled right edge, since the X term is
         // multiplied by zero, and y sits 14.35 PercentileY units above the bottom; both are
         // pulled in by the safe margins.
         this.MessagesActivity.BindScreenPosition(this.Main.ResolutionWatch, (ScreenMetrics screen) =>
         {
            Single x = screen.ScaledWidth - (screen.PercentileX * 0);
            Single y = screen.ScaledHeight - (screen.PercentileY * 14.35F);
            return new PointF(x - screen.SafeMarginX, y - screen.SafeMarginY);
         });
      }

      /// <summary>
      /// Gets Policy at index for the owner, or <see langword="null"/>.
      /// </summary>
      public Policy GetPolicy(Ped owner, Int32 policyIndex)
      {
         // Indices failing this guard return null without reading player data; a null PlayerData
         // from GetPlayerData also yields null through the null-conditional.
         if (policyIndex < 0 || policyIndex > MaxPolicies)
         {
            return null;
         }

         return this.Main.GetPlayerData(owner, false)?.Policies[policyIndex];
      }

      /// <summary>
      /// Gets Policy for the vehicle of owner, or <see langword="null"/>.
      /// </summary>
      public Policy GetPolicy(Ped owner, Vehicle vehicle)
      {
         // Searches the owner's policy list for the policy covering this vehicle; null when the
         // owner has no data or no policy matches.
         return this.Main.GetPlayerData(owner, false)?.Policies.FindPolicyFor(vehicle);
      }

      /// <summary>
      /// If there's a policy on the vehicle, returns <see langword="true"/> and sets the holder parameter.
      /// Returns <see langword="false"/> if vehicle is not insured.
      /// </summary>
      /// <param name="vehicle"></param>
      /// <param name="holder"></param>
      /// <returns></returns>
      public Boolean TryLookupPolicyHolder(Vehicle vehicle, out uint holder)
      {
         // Reads only the holder lookup, not any player's policies; the holder id returned here is
         // compared elsewhere with Ped.IsSameAs and named with PlayerId.GetNameTermOf.
         var key = Policy.GetModelPlateKey(vehicle);
         return this.PolicyHolderLookup.TryGetValue(key, out holder);
      }

      internal void Tick(Single elapsed)
      {
         // Runs before the control check, so a switched-to character's garage is applied even
         // while control is not yet available.
         if (CharacterWatch.HasJustSwitched)
         {
            this.TickCharacterSwitch();
         }

         // Everything below needs a controllable character; while control is lost the timeouts are
         // not advanced either, because CheckForElapse is only reached past this point.
         if (!Game.Player.CanControlCharacter)
         {
            return;
         }

         Ped player = this.CharacterWatch.PlayerCharacter;
         Vehicle currentVehicle = player.CurrentVehicle;
         Vehicle lastVehicle = player.LastVehicle;

         // Garage entry is watched only when a garage is set, no garage visit is in progress and
         // the player is off mission.
         if (this.Garage != null && this.GarageVisit.IsInert && this.MissionWatch.IsOffMission)
         {
            this.GarageVisit.TickEntryRequest(player, currentVehicle);
         }

         // ShowMessage is called on each tick for as long as the player is entering a vehicle the
         // character holds a policy on.
         if (this.EnableInsuredMessage
             && player.IsEnteringVehicle
             && this.GetPolicy(player, player.VehicleTryingToEnter) != null)
         {
            this.ShowMessage("Insured");
         }

         // Pickup tracking is updated first, then the current and the last vehicle each get a fast
         // pass; either may be null, which TickFastPolicyUpdate ignores.
         if (this.FastUpdateCycle.CheckForElapse(elapsed))
         {
            if (this.VehiclePickup.IsActive)
            {
               this.VehiclePickup.Update(player, currentVehicle, this);
            }

            this.TickFastPolicyUpdate(player, currentVehicle);
            this.TickFastPolicyUpdate(player, lastVehicle);
         }

         if (this.MidUpdateCycle.CheckForElapse(elapsed))
         {
            // The mid pass works from the character's whole policy list rather than from the
            // vehicles at hand.
            this.TickMidPolicyUpdate(player);
         }

         if (this.SlowUpdateCycle.CheckForElapse(elapsed))
         {
            // The slow pass compares the stored build of the current and the last vehicle against
            // the live one.
            this.TickSlowPolicyUpdate(player, currentVehicle);
            this.TickSlowPolicyUpdate(player, lastVehicle);
         }
      }

      /// <summary>
      /// Each character keeps its own garage id in PlayerData. An empty id, or one that is no
      /// longer in GarageOptions (for example a 5-car garage after Enable5CarGarages is turned
      /// off), is replaced by DefaultGarageId and marked for saving before it is applied.
      /// </summary>
      private void TickCharacterSwitch()
      {
         PlayerData data = this.Main.GetPlayerData();
         if (String.IsNullOrEmpty(data.GarageId) || !this.GarageOptions.ContainsKey(data.GarageId))
         {
            data.GarageId = DefaultGarageId;
            data.MarkToSave();
         }

         this.UseGarage(data.GarageId);
      }

      /// <summary>
      /// Fast pass for one vehicle: records its position on its policy; while the vehicle is alive
      /// it refreshes status, build, vitals and dimensions, and once it is dead it raises the
      /// totalled notice a single time.
      /// </summary>
      private void TickFastPolicyUpdate(Ped player, Vehicle vehicle)
      {
         // not valid
         if (vehicle == null || !vehicle.Exists())
         {
            return;
         }

         // no policy
         Policy policy = this.GetPolicy(player, vehicle);
         if (policy == null)
         {
            return;
         }

         // The location is recorded before the alive/dead split, so a wreck's position is kept
         // too.
         policy.UpdateLocation(vehicle.Position);

         // update vitals
         if (vehicle.IsAlive)
         {
            // Status is driven from here only while no garage visit runs and the policy is not
            // persisted, so those states are not overwritten; being inside the vehicle gives
            // WithOwner, otherwise WasWithOwner.
            if (this.GarageVisit.IsInert && !policy.IsPersisted)
            {
               policy.Status = vehicle == player.CurrentVehicle
                  ? PolicyState.WithOwner
                  : PolicyState.WasWithOwner;
            }

            // Loads the stored build on first need, so TickSlowPolicyUpdate has something to
            // compare against.
            if (policy.LastKnownBuild == null)
            {
               policy.LoadLastKnownBuild();
            }

            policy.LastKnownVitals.Update(vehicle);

            // On the first pass, update the last known dimensions of the vehicle
            // for use when the player is hailing the policy for pickup.
            if (!policy.AreDimensionsKnown)
            {
               policy.UpdateDimensions(vehicle.Model);
            }
         }
         else if (vehicle.IsDead && !policy.WasTotalled)
         {
            // WasTotalled latches the notice: once set, later fast passes over the same wreck skip
            // this branch, and the save is requested at once so the flag persists.
            this.Main.ShowHelp(policy.GetTotalledHelpText(), -1, BeepType.Info);
            policy.WasTotalled = true;
            this.Main.SaveMemory(false);
         }
      }

      /// <summary>
      /// Mid pass: for each active policy not already totalled, garaged or persisted, searches the
      /// world for vehicles of its model that the policy matches. A live match refreshes tracking,
      /// dead matches alone mark the policy totalled, and no match lets the policy decide whether
      /// it becomes garaged. All policies totalled in one pass are announced together in a single
      /// help message.
      /// </summary>
      private void TickMidPolicyUpdate(Ped player)
      {
         PlayerData data = this.Main.GetPlayerData(player, false);
         if (data == null)
         {
            return;
         }

         PolicyList policies = data.Policies;
         List<Policy> totalled = null;

         // The count is read once; the loop never adds or removes policies.
         for (Int32 i = 0, count = policies.Count; i < count; ++i)
         {
            Policy policy = policies[i];
            if (policy.IsInactive)
            {
               continue;
            }

            if (policy.Status is PolicyState.Totalled
                or PolicyState.Garaged
                or PolicyState.Persisted)
            {
               continue;
            }

            Model intendedModel = policy.GetModel();

            // When the policy's model is not loaded the world search is skipped, and the policy is
            // handled as if no vehicle had been found.
            if (!intendedModel.IsLoaded)
            {
               policy.MakeGaragedIfAppropriate();
               continue;
            }

            // Every vehicle of the model is fetched and then filtered with policy.Matches, passing
            // true as the second argument.
            Vehicle[] vehicles = World.GetAllVehicles(intendedModel);

            VehicleState state = VehicleState.NotFound;
            Vehicle foundVehicle = null;
            foreach (Vehicle vehicle in vehicles)
            {
               if (!policy.Matches(vehicle, true))
               {
                  continue;
               }

               // The first live match wins and ends the search; a dead match only records
               // FoundDead, so a wreck plus a live matching copy still ends as FoundLive.
               if (vehicle.IsAlive)
               {
                  state = VehicleState.FoundLive;
                  foundVehicle = vehicle;
                  break;
               }

               state = VehicleState.FoundDead;
               // keep searching for a matching live vehicle
            }

            if (state == VehicleState.FoundLive)
            {
               // totalled -> not-totalled
               if (policy.Status == PolicyState.Totalled)
               {
                  policy.WasTotalled = false;
               }

               policy.UpdateTracking(foundVehicle);
            }
            else if (state == VehicleState.FoundDead)
            {
               policy.Status = PolicyState.Totalled;

               // The list is created only when needed, so a pass with nothing totalled allocates
               // nothing; Contains keeps the same policy from being added twice.
               totalled ??= new List<Policy>();
               if (!totalled.Contains(policy))
               {
                  totalled.Add(policy);
               }
            }
            else
            {
               policy.MakeGaragedIfAppropriate();
            }
         }

         // Example: two policies found dead in one pass produce one help message, built from the
         // first policy's many-totalled text, and one save.
         if (totalled?.Count > 0)
         {
            this.Main.ShowHelp(this.GetTotalledHelpText(totalled), -1, BeepType.Info);
            this.Main.SaveMemory(false);
         }
      }

      /// <summary>
      /// Slow pass: when a living vehicle's build differs from the policy's last known build, the
      /// differing item is logged and the current build is stored. Nothing happens until the fast
      /// pass has loaded LastKnownBuild.
      /// </summary>
      private void TickSlowPolicyUpdate(Ped player, Vehicle vehicle)
      {
         if (vehicle == null || !vehicle.Exists())
         {
            return;
         }

         Policy policy = this.GetPolicy(player, vehicle);
         if (policy == null)
         {
            return;
         }

         VehicleBuild lastKnown = policy.LastKnownBuild;

         if (!vehicle.IsDead && lastKnown != null && lastKnown.DiffersWith(vehicle, out var item, false))
         {
            // The differing item is logged twice, once as a VehicleBuildItem and once as its raw
            // value.
            this.Logger?.Log($"Insurance: detected build difference ({(VehicleBuildItem)item}:{item}) vehicle({policy.LineItemText}) - updating.");
            policy.StoreVehicleBuild(vehicle);
         }
      }

      /// <summary>
      /// Wrapper that shows the refusal reason as an error help message and returns false; menu
      /// actions and claims call this form.
      /// </summary>
      internal Boolean VerifyInsuranceActionsAvailable()
      {
         if (!this.VerifyInsuranceActionsAvailable(out String message))
         {
            this.Main.ShowHelp(message, -1, BeepType.Error);
            return false;
         }

         return true;
      }

      /// <summary>
      /// Checks run in a fixed order and the first failure supplies the message: an ongoing
      /// mechanic visit, an active garage visit, then being on a mission and being wanted, the last
      /// two skippable through Hacks flags. On success message is null.
      /// </summary>
      internal Boolean VerifyInsuranceActionsAvailable(out String message)
      {
         if (this.Main.MechanicVisit.Status != MechanicVisitState.None)
         {
            message = $"{this.Name} policy actions are unavailable until {this.Main.MechanicSpec.PrettyName}'s visit is over.";
            return false;
         }

         if (this.Main.GarageVisit.IsActive)
         {
            message = $"{this.Name} policy actions are unavailable while inside the garage.";
            return false;
         }

         ScriptHacks hax = this.Main.Hacks;
         if (!hax.SkipMissionCheck && this.Main.MissionWatch.IsOnMission)
         {
            message = $"{this.Name} policy actions are unavailable while on a mission.";
            return false;
         }

         if (!hax.SkipWantedCheck && Game.Player.Wanted.WantedLevel > 0)
         {
            message = $"{this.Name} policy actions unavailable while wanted.";
            return false;
         }

         message = null;
         return true;
      }

      /// <summary>
      /// Checks in order that the owner has data and a free slot, and that the vehicle exists, is
      /// alive, has a premium, has an insurable body type, is not on CannotInsureList, is not
      /// stolen (unless Hacks skips this), is not already insured and is not locked. Each refusal
      /// shows its own help text and returns false; nothing is charged or changed here.
      /// </summary>
      internal Boolean VerifyPolicyStartPossible(Ped owner, Vehicle vehicle)
      {
         PlayerData data = this.Main.GetPlayerData(owner, false);
         if (data == null)
         {
            return false;
         }

         if (!data.Policies.HasAvailablePolicy())
         {
            this.Main.ShowHelp($"You already have the maximum number of allowed policies with {this.Name}. ({this.MaxPolicies})", -1, BeepType.Error);
            return false;
         }

         if (vehicle == null || !vehicle.Exists())
         {
            this.Main.ShowHelp("Unable to identify a vehicle to insure.", -1, BeepType.Error);
            return false;
         }

         if (vehicle.IsDead)
         {
            this.Main.ShowHelp($"{this.Name} cannot start a policy on a totalled vehicle.", -1, BeepType.Error);
            return false;
         }

         if (this.GetPolicyPremium(vehicle) == -1)
         {
            this.Main.ShowHelp($"{this.Name} cannot insure vehicles of the \"{vehicle.GetClassDisplayName()}\" type.", -1, BeepType.Error);
            return false;
         }

         if (!this.IsInsurableType(vehicle))
         {
            String value = vehicle.Type.ToString().SpacedWordsFromCamelCase();
            this.Main.ShowHelp($"{this.Name} cannot insure vehicles of the \"{value}\" type.", -1, BeepType.Error);
            return false;
         }

         if (this.CannotInsureList.Contains((VehicleHash)vehicle.Model.Hash))
         {
            this.Main.ShowHelp($"{this.Name} cannot insure {vehicle.GetMakeAndModelName()} vehicles.", -1, BeepType.Error);
            return false;
         }

         if (!this.Main.Hacks.SkipStolenCheck && vehicle.IsStolen)
         {
            this.Main.ShowHelp($"{this.Name} cannot insure a stolen vehicle.", -1, BeepType.Error);
            return false;
         }

         // An existing holder is named in the message: the current character's term when the ids
         // match, otherwise the holder's name or a generic term.
         if (this.TryLookupPolicyHolder(vehicle, out UInt32 currentHolder))
         {
            if (owner.IsSameAs(currentHolder))
            {
               this.Main.ShowHelp($"{Policy.GetLineItemText(vehicle)} is already insured by {PlayerId.GetNameTermOf(owner, "the current character")}.", -1, BeepType.Error);
            }
            else
            {
               this.Main.ShowHelp($"{Policy.GetLineItemText(vehicle)} is already insured by {PlayerId.GetNameTermOf(currentHolder, "someone else")}.", -1, BeepType.Error);
            }

            return false;
         }

         if (this.Main.LockedVehicles.Database.TryGet(vehicle, out LockedVehicleData lockedData))
         {
            this.Main.ShowHelp($"{Policy.GetLineItemText(vehicle)} cannot be insured by {this.Name} while it's locked. {PlayerId.GetNameTermOf(lockedData.Owner, "Someone")} locked it.", -1, BeepType.Error);
            return false;
         }

         return true;
      }

      /// <summary>
      /// Determines if the provided vehicle is considered of a type that can be insured.
      /// </summary>
      /// <param name="vehicle"></param>
      /// <returns></returns>
      public Boolean IsInsurableType(Vehicle vehicle)
      {
         // Only cars, motorcycles and quad bikes pass, whatever the vehicle's class in the premium
         // table.
         return vehicle.IsAutomobile || vehicle.IsMotorcycle || vehicle.IsQuadBike;
      }

      /// <summary>
      /// Determines the one time fee for insuring a vehicle of the provided type.
      /// </summary>
      /// <param name="vehicle"></param>
      /// <returns>-1 if the type is not insurable, otherwise the one-time fee in game money.</returns>
      public Int32 GetPolicyPremium(Vehicle vehicle)
      {
         // Example with default settings: a Super-class vehicle returns 5000; a class missing from
         // Premiums returns -1, which VerifyPolicyStartPossible treats as uninsurable.
         return this.Premiums.TryGetValue(vehicle.ClassType, out Int32 value)
            ? value
            : -1;
      }

      /// <summary>
      /// With Enable5CarGarages off, garages whose interior is Nice5Car are left out. The index is
      /// rebuilt from the result each time, so menu ordering and id lookups match the current
      /// options.
      /// </summary>
      internal void ApplyGarageOptions(IReadOnlyDictionary<String, GarageSpec> garages)
      {
         if (this.Enable5CarGarages)
         {
            this.GarageOptions = garages;
         }
         else
         {
            this.GarageOptions = GarageLibrary.Select(garages,
               entry => entry.Value.Interior != GarageInteriorLibrary.Nice5Car);
         }

         this.GarageIndex = new GarageLibrarySubsetIndex(this.GarageOptions);
      }

      /// <summary>
      /// Returns the key unchanged when it names an option, otherwise the first key in
      /// GarageOptions' enumeration order; the fallback needs GarageOptions to hold at least one
      /// entry.
      /// </summary>
      internal String GetSafeGarageOption(String key)
      {
         if (this.GarageOptions.ContainsKey(key))
         {
            return key;
         }

         return this.GarageOptions.First().Key;
      }

      /// <summary>
      /// Null or empty ids are refused; repeating the current id returns true without reloading
      /// entry zones. Any other id passes through GetSafeGarageOption, so an unknown id selects the
      /// fallback garage and still returns true.
      /// </summary>
      public Boolean UseGarage(String id)
      {
         if (String.IsNullOrEmpty(id))
         {
            return false;
         }

         if (id == this.CurrentGarageId)
         {
            return true;
         }

         this.CurrentGarageId = this.GetSafeGarageOption(id);
         this.Garage = this.GarageOptions[this.CurrentGarageId];
         this.GarageVisit.LoadEntryZones(this.Garage);
         return true;
      }

      /// <summary>
      /// Reads each menu with no null check, so it needs SetupMenu to have run; the send-to-garage
      /// menus are included through SendToGarage.
      /// </summary>
      public Boolean IsAnyMenuOpen =>
         this.InsureMenu.Visible
         || this.PolicyStartMenu.Visible
         || this.PolicyClaimMenu.Visible
         || this.PolicyStopMenu.Visible
         || this.GarageMenu.Visible
         || this.SendToGarage.IsAnyMenuOpen;

      /// <summary>
      /// Sets the five menus hidden directly, so like IsAnyMenuOpen it expects SetupMenu to have
      /// run; the garage visit and sender hide their own menus.
      /// </summary>
      internal void HideMenus()
      {
         this.InsureMenu.Visible = false;
         this.PolicyStartMenu.Visible = false;
         this.PolicyClaimMenu.Visible = false;
         this.PolicyStopMenu.Visible = false;
         this.GarageMenu.Visible = false;

         this.GarageVisit?.HideMenus();
         this.SendToGarage.HideMenus();
      }

      /// <summary>
      /// Each of the five menus is removed from the pool only if it was created; the garage visit
      /// and sender then remove their own.
      /// </summary>
      internal void TeardownMenus(ObjectPool luiObjectPool)
      {
         if (this.InsureMenu != null)
         {
            luiObjectPool.Remove(this.InsureMenu);
         }

         if (this.PolicyStartMenu != null)
         {
            luiObjectPool.Remove(this.PolicyStartMenu);
         }

         if (this.PolicyClaimMenu != null)
         {
            luiObjectPool.Remove(this.PolicyClaimMenu);
         }

         if (this.PolicyStopMenu != null)
         {
            luiObjectPool.Remove(this.PolicyStopMenu);
         }

         if (this.GarageMenu != null)
         {
            luiObjectPool.Remove(this.GarageMenu);
         }

         this.GarageVisit?.TeardownMenus(luiObjectPool);
         this.SendToGarage.TeardownMenus(luiObjectPool);
      }

      internal void DoHousekeeping()
      {
         // Works on the current player's data and the current vehicle of Game.Player.Character;
         // nothing happens without data.
         PlayerData data = this.Main.GetPlayerData();
         if (data == null)
         {
            return;
         }

         Vehicle currentVehicle = Game.Player.Character.CurrentVehicle;
         this.DoHousekeeping(data.Policies, currentVehicle);
      }

      /// <summary>
      /// Only WithOwner policies change: when the player is on foot or in a vehicle the policy does
      /// not match, the policy becomes WasWithOwner. Example: after leaving an insured car and
      /// opening the insurance menu on foot, its policy goes from WithOwner to WasWithOwner.
      /// </summary>
      internal void DoHousekeeping(PolicyList policies, Vehicle currentVehicle)
      {
         // reset with-owner status
         foreach (Policy policy in policies)
         {
            if (policy.Status is not PolicyState.WithOwner)
            {
               continue;
            }

            if (currentVehicle == null || !policy.Matches(currentVehicle, true))
            {
               policy.Status = PolicyState.WasWithOwner;
            }
         }
      }

      /// <summary>
      /// Builds the root insurance menu and adds, in order, the start, claim, stop, garage choice
      /// and send-to-garage submenus and a Back item; each menu goes into the same object pool.
      /// </summary>
      internal NativeMenu SetupMenu(ObjectPool luiObjectPool)
      {
         InsureMenu = new NativeMenu(
            this.Main.MenuTitleText,
            "Insurance",
            "Manage " + this.Name + " insurance policies and more.");

         // put an obvious indicator that we are in test mode
         if (this.Config.SafeMode)
         {
            InsureMenu.Banner = new ScaledRectangle(new System.Drawing.PointF(0, 0), new SizeF(100, 100))
            {
               Color = System.Drawing.Color.Red,
            };
         }

         // Opening resets the selection to the top and runs housekeeping, so policy statuses
         // reflect the vehicle the player is in at that moment.
         this.InsureMenu.Opening += (s, e) =>
         {
            // reset to the first menu item
            (s as NativeMenu).SelectedIndex = 0;
            this.DoHousekeeping();
         };
         this.InsureMenu.Closing += (s, e) => { };
         this.InsureMenu.ItemActivated += (s, e) => { this.Logger?.Log($"Insurance Menu: activation({e.Item.Title})"); };
         luiObjectPool.Add(InsureMenu);

         this.PolicyStartMenu = this.SetupPolicyStartMenu(luiObjectPool);
         this.InsureMenu.Add(this.PolicyStartMenu);

         this.PolicyClaimMenu = this.SetupPolicyClaimMenu(luiObjectPool);
         this.InsureMenu.Add(this.PolicyClaimMenu);

         this.PolicyStopMenu = this.SetupPolicyStopMenu(luiObjectPool);
         this.InsureMenu.Add(this.PolicyStopMenu);

         this.InsureMenu.Add(this.SetupGarageMenu(luiObjectPool));

         this.InsureMenu.Add(this.SendToGarage.SetupMenu(luiObjectPool));

         NativeItem back = new NativeItem("Back", "Go back to the previous menu.");
         back.Activated += (s, e) => { (s as NativeMenu).Back(); };
         this.InsureMenu.Add(back);

         return InsureMenu;
      }

      /// <summary>
      /// Garage choice menu: items are rebuilt on each opening, and moving the selection refreshes
      /// the shared info panel.
      /// </summary>
      private NativeMenu SetupGarageMenu(ObjectPool luiObjectPool)
      {
         this.GarageMenu = new NativeMenu(
            this.Main.MenuTitleText,
            "Use garage",
            "Select which " + this.Name + " garage will store insured vehicles not in use.");

         if (this.Config.SafeMode)
         {
            this.GarageMenu.Banner = new ScaledRectangle(new System.Drawing.PointF(0, 0), new SizeF(100, 100))
            {
               Color = System.Drawing.Color.Red,
            };
         }

         this.GarageMenu.Opening += (s, e) =>
         {
            this.GarageMenu_UpdateItems(s as NativeMenu);
         };
         this.GarageMenu.SelectedIndexChanged += (s, e) =>
         {
            this.GarageMenuItem_Select(s as NativeMenu);
         };
         this.GarageMenu.ItemActivated += (s, e) => { this.Logger?.Log($"Garage Menu: activation({e.Item.Title})"); };

         luiObjectPool.Add(this.GarageMenu);
         return this.GarageMenu;
      }

      /// <summary>
      /// Maps the selected index to a sorted location, then to an id and a spec. The Back item sits
      /// at index GarageOptions.Count, which fails the range test, so the panel hides on it.
      /// </summary>
      private void GarageMenuItem_Select(NativeMenu menu)
      {
         Int32 index = menu.SelectedIndex;
         Int32 size = this.GarageOptions.Count;

         String location = (index >= 0 && index < size)
            ? this.GarageIndex.SortedLocations[index]
            : null;

         if (location != null
             && this.GarageIndex.TryGetIdOfLocation(location, out String garageId)
             && this.GarageOptions.TryGetValue(garageId, out GarageSpec spec))
         {
            this.GarageInfoPanel.Text = this.GetGarageInfoText(spec);
            this.GarageInfoPanel.Visible = true;
         }
         else
         {
            this.GarageInfoPanel.Visible = false;
         }
      }

      /// <summary>
      /// Items are rebuilt from GarageIndex.SortedLocations so item i matches location i, with Back
      /// appended last. The current garage is preselected by going from id to location to sorted
      /// index; -1 results if either lookup fails.
      /// </summary>
      private void GarageMenu_UpdateItems(NativeMenu menu)
      {
         menu.Items.Clear();

         foreach (String location in this.GarageIndex.SortedLocations)
         {
            NativeItem item = new NativeItem(location, "Select which " + this.Name + " garage will store insured vehicles not in use.")
            {
               Panel = this.GarageInfoPanel,
            };
            item.Activated += (s, e) =>
            {
               // Resolves the garage from the menu's selected index at activation, which is the
               // index of the activated item.
               String selectedLocation = this.GarageIndex.SortedLocations[this.GarageMenu.SelectedIndex];
               if (this.GarageIndex.TryGetIdOfLocation(selectedLocation, out String garageId))
               {
                  this.GarageMenuItem_Activate(this.GarageMenu, garageId);
               }
            };
            menu.Add(item);
         }

         NativeItem back = new NativeItem("Back", "Go back to the previous menu.");
         back.Activated += (s, e) => { (s as NativeMenu).Back(); };
         this.GarageMenu.Add(back);

         var safeGarage = this.GetSafeGarageOption(this.CurrentGarageId);
         menu.SelectedIndex = (this.GarageIndex.TryGetLocationOfId(safeGarage, out String currentLocation)
                               && this.GarageIndex.TryGetIndexOfSortedLocation(currentLocation, out Int32 index))
            ? index
            : -1;
      }

      /// <summary>
      /// Applies a chosen garage. It refuses while insurance actions are blocked (closing the menu)
      /// or when the garage is already current (staying open with an error notice); otherwise it
      /// switches, stores the id in the character's PlayerData for TickCharacterSwitch to reapply
      /// later, and announces the change.
      /// </summary>
      private void GarageMenuItem_Activate(NativeMenu menu, String selectedEntry)
      {
         String selectedOption = this.GetSafeGarageOption(selectedEntry);

         if (!this.VerifyInsuranceActionsAvailable())
         {
            menu.Exit();
            return;
         }

         if (selectedOption == this.CurrentGarageId)
         {
            this.Main.MenuNotifier.Show(menu, selectedOption + " is already the garage in use.", MenuNotificationType.Error);
            return;
         }

         this.UseGarage(selectedOption);

         PlayerData data = this.Main.GetPlayerData();
         data.GarageId = selectedOption;
         data.MarkToSave();

         // Main characters are named by identity in the message; other characters get a generic
         // wording.
         if (PlayerId.IsPlayerMainCharacter())
         {
            this.Main.ShowHelp($"{this.CharacterWatch.CurrentIdentity}'s {this.Main.Insurance.Name} garage is now the one {this.Garage.LocationPhrase}.", -1, BeepType.Info);
         }
         else
         {
            this.Main.ShowHelp($"The {this.Main.Insurance.Name} garage is now the one {this.Garage.LocationPhrase}.", -1, BeepType.Info);
         }

         menu.Exit();
      }

      /// <summary>
      /// Callback that fills one menu item from the policy in the same slot.
      /// </summary>
      private delegate void PolicyItemUpdater(Policy policy, NativeItem policyItem);

      /// <summary>
      /// Expects items 0..MaxPolicies-1 of the menu to be the policy items added by
      /// SetupPolicyMenuItems. The slot covering the current vehicle, or else the last one, is
      /// preselected; without such a slot the selection goes to the first item.
      /// </summary>
      private void UpdatePolicyMenuItems(NativeMenu menu, PolicyItemUpdater policyItemUpdater)
      {
         Ped player = this.CharacterWatch.PlayerCharacter;
         PlayerData data = this.Main.GetPlayerData(player, false);
         if (data == null)
         {
            return;
         }

         Vehicle vehicle = player.CurrentVehicle ?? player.LastVehicle;
         Policy target = data.Policies.FindPolicyFor(vehicle);
         Int32 targetIndex = -1;

         for (Int32 i = 0; i < this.MaxPolicies; i++)
         {
            NativeItem menuItem = menu.Items[i];
            Policy policy = data.Policies[i];

            if (target != null && policy == target)
            {
               targetIndex = i;
            }

            policyItemUpdater(policy, menuItem);
         }

         if (targetIndex != -1)
         {
            menu.SelectedIndex = targetIndex;
         }
         else
         {
            menu.SelectedIndex = 0;
         }
      }

      /// <summary>
      /// Adds MaxPolicies blank items sharing one panel and one handler; they are filled on
      /// opening, through UpdatePolicyMenuItems or the start menu's own loop. Back is added after
      /// them, so it sits at index MaxPolicies.
      /// </summary>
      private void SetupPolicyMenuItems(NativeMenu menu, NativePanel itemPanel, EventHandler activated)
      {
         for (Int32 planIndex = 0; planIndex < this.MaxPolicies; ++planIndex)
         {
            NativeItem menuItem = new NativeItem("", "")
            {
               Panel = itemPanel,
            };

            menuItem.Activated += activated;
            menu.Add(menuItem);
         }
      }

      private void OnPolicySelectionChange(object s, SelectedEventArgs e)
      {
         // Menu index equals policy slot index, so the event's index is passed straight through.
         this.UpdatePolicyInfoPanel(e.Index);
      }

      /// <summary>
      /// Indices outside the slot range, such as the Back item at MaxPolicies, hide the panel.
      /// Active slots show a summary computed against the player's position; inactive slots clear
      /// and hide it.
      /// </summary>
      internal void UpdatePolicyInfoPanel(Int32 policyIndex)
      {
         if (policyIndex < 0 || policyIndex >= this.MaxPolicies)
         {
            this.PolicyInfoPanel.Visible = false;
            return;
         }

         PlayerData data = this.Main.GetPlayerData();
         if (data == null)
         {
            return;
         }

         var policy = data.Policies[policyIndex];
         if (policy.IsActive)
         {
            this.PolicyInfoPanel.Text = policy.GetSummaryText(this.Main.CharacterWatch.PlayerCharacter.Position);
            this.PolicyInfoPanel.Visible = true;
         }
         else
         {
            this.PolicyInfoPanel.Text = "";
            this.PolicyInfoPanel.Visible = false;
         }
      }

      /// <summary>
      /// Claim menu: opening turns live stats on and refreshes every slot, closing turns them off.
      /// Activating a slot calls TryClaimPolicy with the selected index and then exits the menu
      /// whatever the outcome.
      /// </summary>
      private NativeMenu SetupPolicyClaimMenu(ObjectPool luiObjectPool)
      {
         NativeMenu menu = new NativeMenu(
            this.Main.MenuTitleText,
            "Make a claim",
            "Make a claim on a vehicle insured by " + this.Name + ".");

         menu.Opening += (s, e) =>
         {
            this.Main.ActivateLiveStats(true);

            this.UpdatePolicyMenuItems(s as NativeMenu, (Policy policy, NativeItem policyItem) =>
            {
               MechanicSpec serviceman = this.Main.MechanicSpec;
               Ped player = Game.Player.Character;

               // Inactive slots are disabled with no description; active ones describe the default
               // claim action.
               policyItem.Title = policy.LineItemStatusText;
               if (!policy.IsActive)
               {
                  policyItem.Enabled = false;
                  policyItem.Description = "";
               }
               else
               {
                  policyItem.Enabled = true;
                  policyItem.Description = policy.GetClaimActionText(PolicyClaimMode.Default);

                  // If the vehicle is already awaiting pickup or was last with the owner, its location is
                  // already known, so the item is made unselectable; the same goes for a locked persisted vehicle.
                  if ((((policy.IsAwaitingPickup || policy.WasWithOwner)) && this.VehiclePickup.Matches(player, policy))
                      || (policy.IsPersisted && this.Main.LockedVehicles.Database.Has(policy)))
                  {
                     policyItem.Enabled = false;
                  }
               }
            });
         };
         menu.Closing += (s, e) => { this.Main.ActivateLiveStats(false); };
         menu.SelectedIndexChanged += this.OnPolicySelectionChange;
         menu.ItemActivated += (s, e) => { this.Logger?.Log($"Policy Claim Menu: activation({e.Item.Title})"); };

         // The claim items carry both the policy summary and the mechanic stats panel.
         this.SetupPolicyMenuItems(menu, new MultiPanel(this.PolicyInfoPanel, this.Main.MechanicStatsPanel), (s, e) =>
         {
            NativeMenu nativeMenuS = s as NativeMenu;

            Ped p = Game.Player.Character;

            this.TryClaimPolicy(p, nativeMenuS.SelectedIndex);

            nativeMenuS.Exit();
         });

         NativeItem back = new NativeItem("Back", "Go back to the previous menu.");
         back.Activated += (s, e) => { (s as NativeMenu).Back(); };
         menu.Add(back);

         luiObjectPool.Add(menu);
         return menu;
      }

      /// <summary>
      /// Stop menu: active slots are enabled with their stop description and inactive ones
      /// disabled; activating a slot tries to stop that policy and reports the result inside the
      /// menu.
      /// </summary>
      private NativeMenu SetupPolicyStopMenu(ObjectPool luiObjectPool)
      {
         NativeMenu menu = new NativeMenu(
            this.Main.MenuTitleText,
            "Stop a policy",
            "Cancel an insurance policy with " + this.Name + ".");

         menu.Opening += (s, e) =>
         {
            this.UpdatePolicyMenuItems(s as NativeMenu, (policy, policyItem) =>
            {
               policyItem.Title = policy.LineItemStatusText;
               if (!policy.IsActive)
               {
                  policyItem.Description = "";
                  policyItem.Enabled = false;
               }
               else
               {
                  policyItem.Description = policy.GetStopActionText();
                  policyItem.Enabled = true;
               }
            });
         };
         menu.ItemActivated += (s, e) => { this.Logger?.Log($"Policy Stop Menu: activation({e.Item.Title})"); };
         menu.SelectedIndexChanged += this.OnPolicySelectionChange;
         this.SetupPolicyMenuItems(menu, this.PolicyInfoPanel, (s, e) =>
         {
            NativeMenu stopMenu = s as NativeMenu;
            Int32 index = stopMenu.SelectedIndex;
            Ped p = Game.Player.Character;
            Boolean okay = this.TryStopPolicy(p, index, out String message);

            // On success the item is blanked and disabled, the info panel hidden and memory saved;
            // any message is then shown, as Info on success and Error on failure.
            if (okay)
            {
               // for a slightly more interesting & helpful experience, replace the line item with a blank action
               // to prevent the player from stopping it a second time
               NativeItem item = stopMenu.SelectedItem;

               item.Title = " - ";
               item.Description = "";
               item.Enabled = false;
               this.PolicyInfoPanel.Text = "";
               this.PolicyInfoPanel.Visible = false;
               this.Main.SaveMemory(false);
            }

            if (message != null)
            {
               this.Main.MenuNotifier.Show(stopMenu, message, okay ? MenuNotificationType.Info : MenuNotificationType.Error);
            }
         });

         NativeItem back = new NativeItem("Back", "Go back to the previous menu.");
         back.Activated += (s, e) => { (s as NativeMenu).Back(); };
         menu.Add(back);

         luiObjectPool.Add(menu);
         return menu;
      }

      /// <summary>
      /// Start or update menu. Opening is cancelled unless the player has data and is the driver of
      /// an existing vehicle. For an uninsured vehicle every free slot offers insuring at the
      /// premium shown in AltTitle, and the first free slot is preselected; for an insured vehicle
      /// only its own slot is enabled, for updating.
      /// </summary>
      private NativeMenu SetupPolicyStartMenu(ObjectPool luiObjectPool)
      {
         NativeMenu menu = new NativeMenu(
            this.Main.MenuTitleText,
            "Start or update a policy",
            "Start or update an insurance policy on your current vehicle with " + this.Name + ".");

         menu.Opening += (s, e) =>
         {
            NativeMenu nativeMenuS = s as NativeMenu;

            var player = Game.Player.Character;

            // ensure the player is in a vehicle...and a somewhat usable vehicle
            PlayerData data = this.Main.GetPlayerData();
            if (data == null)
            {
               // Cancelling the event keeps this submenu from opening.
               e.Cancel = true;
               return;
            }

            Vehicle vehicle = player.CurrentVehicle;
            if (vehicle == null || !vehicle.Exists() || vehicle.GetPedOnSeat(VehicleSeat.Driver) != player)
            {
               this.Main.ShowHelp("You must be in the driver's seat of a vehicle to start or update its policy.", -1, BeepType.Info);
               e.Cancel = true;
               return;
            }

            Policy vehiclePolicy = data.Policies.FindPolicyFor(vehicle);
            String selectedPlate = vehicle.Mods.LicensePlate;
            Boolean freePolicyRoom = vehiclePolicy == null;
            if (freePolicyRoom)
            {
               // VerifyPolicyStartPossible has already shown its own help text, so a refusal only
               // cancels the opening.
               if (!this.VerifyPolicyStartPossible(player, vehicle))
               {
                  e.Cancel = true;
                  return;
               }

               Int32 cost = this.GetPolicyPremium(vehicle);
               String benefitDescription = this.GetPolicyBenefitTextFor(vehicle);
               var target = -1;
               // Example: with slots 0 and 1 active and slot 2 free, slot 2 is preselected; slots
               // 0 and 1 show their status and are disabled, and every free slot shows the plate
               // and the premium.
               for (Int32 i = 0; i < this.MaxPolicies; i++)
               {
                  NativeItem menuItem = nativeMenuS.Items[i];
                  Policy policy = data.Policies[i];

                  if (policy.IsInactive)
                  {
                     // set up default
                     if (target < 0)
                     {
                        target = i;
                     }

                     // have options
                     menuItem.Title = freePolicyRoom ? "(Insure [" + selectedPlate + "])" : policy.LineItemText;
                     menuItem.AltTitle = $"${cost}";
                     menuItem.Description = freePolicyRoom ? benefitDescription : "";
                     menuItem.Enabled = freePolicyRoom;
                  }
                  else
                  {
                     menuItem.Title = policy.LineItemStatusText;
                     menuItem.AltTitle = "";
                     menuItem.Description = "";
                     menuItem.Enabled = false;
                  }
               }

               if (target != -1)
               {
                  nativeMenuS.SelectedIndex = target;
               }
               else
               {
                  nativeMenuS.SelectedIndex = 0;
               }
            }
            else
            {
               // The insured vehicle's policy gets highlighted; only that policy is enabled for updating.
               this.UpdatePolicyMenuItems(nativeMenuS, (policy, policyItem) =>
               {
                  policyItem.Title = policy.LineItemStatusText;
                  policyItem.AltTitle = "";
                  if (policy.IsInactive)
                  {
                     policyItem.Description = "";
                     policyItem.Enabled = false;
                  }
                  else if (policy == vehiclePolicy)
                  {
                     policyItem.Description = policy.GetUpdateActionTextFor(vehicle);
                     policyItem.Enabled = true;
                  }
                  else
                  {
                     policyItem.Description = "";
                     policyItem.Enabled = false;
                  }
               });
            }
         };
         // Clears every item's AltTitle on closing, including the premium labels set on free
         // slots.
         menu.Closing += (s, e) =>
         {
            foreach (NativeItem item in (s as NativeMenu).Items)
            {
               item.AltTitle = "";
            }
         };
         menu.ItemActivated += (s, e) => { this.Logger?.Log($"Policy Start Menu: activation({e.Item.Title})"); };
         menu.SelectedIndexChanged += this.OnPolicySelectionChange;
         // Activation reads the player's current vehicle again, starts or updates the policy in
         // the selected slot, saves on success and closes the menu.
         this.SetupPolicyMenuItems(menu, this.PolicyInfoPanel, (s, e) =>
         {
            NativeMenu nativeMenuS = s as NativeMenu;
            Int32 selectedIndex = nativeMenuS.SelectedIndex;

            var p = Game.Player.Character;
            var vehicle = p.CurrentVehicle;

            if (this.TryStartOrUpdatePolicy(p, vehicle, selectedIndex) != null)
            {
               this.Main.SaveMemory(false);
            }

            nativeMenuS.Exit();
         });

         NativeItem back = new NativeItem("Back", "Go back to the previous menu.");
         back.Activated += (s, e) => { (s as NativeMenu).Back(); };
         menu.Add(back);
         luiObjectPool.Add(menu);

         return menu;
      }

      /// <summary>
      /// Returns null for no policies, the single policy's own text for one, and for two or more
      /// the first policy's many-totalled text.
      /// </summary>
      public String GetTotalledHelpText(List<Policy> policies)
      {
         if (policies == null || policies.Count == 0)
         {
            return null;
         }
         else if (policies.Count == 1)
         {
            return policies[0].GetTotalledHelpText();
         }

         return policies[0].GetManyTotalledHelpText();
      }

      /// <summary>
      /// Three lines of text: the make and model, the premium for the vehicle's class, and
      /// CoveragePercent. Example with defaults: a Sedans-class car reads $1000 and 50% coverage.
      /// </summary>
      public String GetPolicyBenefitTextFor(Vehicle vehicle)
      {
         Int32 premium = this.GetPolicyPremium(vehicle);
         String name = vehicle.GetMakeAndModelName();
         String category = vehicle.GetClassDisplayName();

         StringBuilder builder = new StringBuilder();
         builder.Append($"This policy is available to begin coverage of the {name}.\n");
         builder.Append($"${premium} is the one-time insurance premium for \"{category}\"-type vehicles.\n");
         builder.Append($"Benefits of the policy will include: {this.CoveragePercent}% coverage of repair costs & fully covered replacement of a totalled vehicle.");

         return builder.ToString();
      }

      /// <summary>
      /// Returns the policy in the given slot after updating or starting it, or null when actions
      /// are blocked, there is no vehicle, the slot is invalid or the premium cannot be paid. A
      /// slot whose policy already matches the vehicle is updated at no cost; otherwise the premium
      /// is charged through AttemptToPayCash before StartPolicy runs.
      /// </summary>
      internal Policy TryStartOrUpdatePolicy(Ped owner, Vehicle vehicle, Int32 policyIndex)
      {
         if (!this.VerifyInsuranceActionsAvailable())
         {
            return null;
         }

         if (vehicle == null || !vehicle.Exists())
         {
            this.Main.ShowHelp("To start or update a policy, first enter a vehicle.", -1, BeepType.Info);
            return null;
         }

         Policy policy = GetPolicy(owner, policyIndex);
         if (policy == null)
         {
            return null;
         }

         if (policy.Matches(vehicle, true))
         {
            policy = this.UpdatePolicy(owner, vehicle, policyIndex);
            this.Main.ShowHelp($"Your {policy.VehicleSummary}'s policy with {this.Name} has been updated.", -1, BeepType.Info);
            return policy;
         }

         Int32 cost = this.GetPolicyPremium(vehicle);
         if (!this.Main.AttemptToPayCash(cost))
         {
            this.Main.ShowHelp($"You cannot afford ${cost} to insure the {vehicle.GetMakeAndModelName()}.", -1, BeepType.Info);
            return null;
         }

         policy = this.StartPolicy(owner, vehicle, policyIndex);
         this.Main.ShowHelp($"Your {policy.VehicleSummary} is now insured by {this.Name}.", -1, BeepType.Info);
         return policy;
      }

      /// <summary>
      /// Starts coverage in a slot with no payment and no eligibility checks of its own;
      /// TryStartOrUpdatePolicy and the start menu run those first.
      /// </summary>
      public Policy StartPolicy(Ped owner, Vehicle vehicle, Int32 policyIndex)
      {
         Policy policy = this.GetPolicy(owner, policyIndex);
         if (policy == null)
         {
            return null;
         }

         // it's insurance not grand theft auto
         if (String.IsNullOrWhiteSpace(vehicle.Mods.LicensePlate))
         {
            vehicle.Mods.LicensePlate = $"insured{policyIndex}";
         }

         // Coverage starts before the lookup entry is added, and the entry is built from the
         // started policy.
         policy.StartCoverage(vehicle, this.CoveragePercent);
         this.PolicyHolderLookup.Add(policy);

         this.Logger?.Log($"Insurance: policy started for owner({(UInt32)owner.Model.Hash}), policy({policyIndex}), vehicle({vehicle.LocalizedName}), plate({vehicle.Mods.LicensePlate})");
         return policy;
      }

      /// <summary>
      /// Refreshes an existing slot's coverage from the vehicle without charging; returns null for
      /// an invalid slot.
      /// </summary>
      public Policy UpdatePolicy(Ped owner, Vehicle vehicle, Int32 policyIndex)
      {
         Policy policy = this.GetPolicy(owner, policyIndex);
         if (policy == null)
         {
            return null;
         }

         policy.UpdateCoverage(vehicle);

         this.Logger?.Log($"Insurance: policy updated for owner({(UInt32)owner.Model.Hash}), policy({policyIndex}), vehicle({vehicle.LocalizedName}), plate({vehicle.Mods.LicensePlate})");
         return policy;
      }

      /// <summary>
      /// Returns true with a confirmation or false with the reason; on every path message ends up
      /// set.
      /// </summary>
      private Boolean TryStopPolicy(Ped owner, Int32 policyIndex, out String message)
      {
         message = null;

         if (!this.VerifyInsuranceActionsAvailable(out message))
         {
            return false;
         }

         Policy policy = this.GetPolicy(owner, policyIndex);
         if (policy == null || policy.IsInactive)
         {
            message = "There is no active policy to stop.";
            return false;
         }

         // The summary and the pickup match are read before the lookup entry is removed and
         // coverage stops, so both describe the policy while it was still active.
         String vehicleSummary = policy.VehicleSummary;
         Boolean removePickup = this.VehiclePickup.IsActive && this.VehiclePickup.Matches(owner, policy);
         this.PolicyHolderLookup.Remove(policy);
         policy.StopCoverage();

         // An active pickup for this vehicle keeps running, and the message names the area the
         // vehicle is in now.
         if (removePickup)
         {
            var newZone = World.GetZoneLocalizedName(this.VehiclePickup.Vehicle.Position);
            message = $"Your {vehicleSummary} is no longer insured by {this.Name}, but it is still available for ~b~pickup~s~ in the {newZone} area.";
         }
         else
         {
            message = $"Your {vehicleSummary} is no longer insured by {this.Name}.";
         }

         return true;
      }

      /// <summary>
      /// Tries claim routes in order and returns at the first that applies: repair when the owner
      /// sits in the matching vehicle; for the matching last vehicle, repair if RepairLastVehicle
      /// is set, otherwise a distance hint and a pickup; a live copy found in the world becomes a
      /// pickup; a persisted locked vehicle only has its area reported; then replacement, then
      /// recovery. Returns false when actions are blocked, the slot is inactive or no route
      /// applies.
      /// </summary>
      public Boolean TryClaimPolicy(Ped owner, Int32 policyIndex, PolicyClaimMode mode = PolicyClaimMode.Default)
      {
         if (!this.VerifyInsuranceActionsAvailable())
         {
            return false;
         }

         MechanicVisit visit = this.Main.MechanicVisit;

         Policy policy = this.GetPolicy(owner, policyIndex);
         if (!policy.IsActive)
         {
            return false;
         }

         Vehicle vehicle;

         // 1.3.3.4: Repair the Last Vehicle is broken out from the rest; too powerful of an action to lump with the rest of non-local vehicle actions
         if ((vehicle = owner.CurrentVehicle) != null && policy.Matches(vehicle, false))
         {
            policy.ClaimCount++;

            return visit.AttemptStart(MechanicTask.Repair, null);
         }

         if ((vehicle = owner.LastVehicle) != null && vehicle.Exists() && policy.Matches(vehicle, false))
         {
            // By default the last-vehicle route starts no mechanic visit; it reports distance and
            // area and hails the vehicle for pickup.
            if (mode.Has(PolicyClaimMode.RepairLastVehicle))
            {
               return visit.AttemptStart(MechanicTask.Repair, null);
            }

            this.Main.ShowHelp(
               $"Your ~b~{policy.ModelName}~s~ is {GameDistance.Format(vehicle.DistanceTo(owner))} away in the {World.GetZoneLocalizedName(vehicle.Position)} area.", -1, BeepType.Info);
            this.VehiclePickup.Activate(owner, vehicle, $"Your {policy.VehicleSummary}");
            policy.ClaimCount++;
            return true;
         }

         // A matching live vehicle elsewhere clears WasTotalled and marks the policy
         // RecoveredAwaitingPickup before tracking switches to it.
         if (policy.TryFindVehicleInWorld(out vehicle, true) && vehicle.Exists() && !vehicle.IsDead)
         {
            this.Main.ShowHelp(
               $"Your ~b~{policy.VehicleSummary}~s~ is {GameDistance.Format(vehicle.DistanceTo(owner))} away in the {World.GetZoneLocalizedName(vehicle.Position)} area.", -1, BeepType.Info);
            this.VehiclePickup.Activate(owner, vehicle, $"Your {policy.VehicleSummary}");
            policy.WasTotalled = false;
            policy.Status = PolicyState.RecoveredAwaitingPickup;
            policy.ClaimCount++;
            policy.UpdateTracking(vehicle);

            return true;
         }

         // Here vehicle holds whatever TryFindVehicleInWorld wrote to its out parameter on the
         // failed search above; when it is missing, the last known position gives the zone name.
         if (policy.IsPersisted && this.Main.LockedVehicles.Database.Has(policy))
         {
            Boolean hasVehicle = vehicle != null && vehicle.Exists();
            Vector3 position = hasVehicle ? vehicle.Position : policy.LastKnownPosition;
            this.Main.ShowHelp(
               $"Your ~b~{policy.VehicleSummary}~s~ is in the {World.GetZoneLocalizedName(position)} area.", -1, BeepType.Info);
            policy.ClaimCount++;
            if (hasVehicle)
            {
               policy.UpdateTracking(vehicle);
            }
            return true;
         }

         PlayerData data = this.Main.GetPlayerData(owner, false);
         // Replacement is checked before recovery; ShouldDeliverOnSite chooses between the on-site
         // and the remote task.
         if (policy.CanClaimReplacement)
         {
            policy.ClaimCount++;

            return data.ShouldDeliverOnSite
               ? visit.AttemptStart(MechanicTask.Replace, policy.CreateDelivery())
               : visit.AttemptStart(MechanicTask.ReplaceRemote, policy.CreateDelivery());
         }

         // Recovery goes on site only for a vehicle never recovered before and with on-site
         // delivery chosen; otherwise the remote task is used.
         if (policy.CanClaimRecovery)
         {
            policy.ClaimCount++;

            return !policy.WasRecovered && data.ShouldDeliverOnSite
               ? visit.AttemptStart(MechanicTask.Recover, policy.CreateDelivery())
               : visit.AttemptStart(MechanicTask.RecoverRemote, policy.CreateDelivery());
         }

         return false;
      }

      /// <summary>
      /// Usability is judged from the player's position with the two distance thresholds, while
      /// sorting uses distance to target. Example: target T with usable points A at 20 and B at 5
      /// and an unusable C gives [(B,5),(A,20)].
      /// </summary>
      public List<(SpawnPoint point, Single distance)> GetDistanceSortedSpawnPoints(
         IEnumerable<SpawnPoint> points,
         Vector3 player,
         Vector3 target,
         Single outOfView = 5, Single awayFromPlayer = 10)
      {
         List<(SpawnPoint point, Single distance)> pairs = new List<(SpawnPoint point, Single distance)>();

         foreach (SpawnPoint point in points)
         {
            var dist = target.DistanceTo(point.Position);
            if (this.Main.IsUsableSpawnPoint(point, player, outOfView, awayFromPlayer))
            {
               pairs.Add((point, dist));
            }
         }

         pairs.Sort((a, b) => a.distance.CompareTo(b.distance));

         return pairs;
      }

      public SpawnPoint GetParkingPointNearestPosition(Vector3 player, Vector3 target, Single outOfView = 5, Single awayFromPlayer = 10)
      {
         List<(SpawnPoint point, Single distance)> parkingPointPairs
            = this.GetDistanceSortedSpawnPoints(this.ParkingSpawnPoints.Values, player, target, outOfView, awayFromPlayer);

         // Takes the first entry, the usable parking point nearest to target.
         SpawnPoint found = parkingPointPairs[0].point;
         return found;
      }

      public SpawnPoint GetAutoShopPointNearestPosition(Vector3 player, Vector3 target, Single outOfView = 5, Single awayFromPlayer = 10)
      {
         List<(SpawnPoint point, Single distance)> carLotPointPairs
            = this.GetDistanceSortedSpawnPoints(this.AutoShopSpawnPoints.Values, player, target, outOfView, awayFromPlayer);

         // Takes the first entry, the usable auto shop point nearest to target.
         SpawnPoint found = carLotPointPairs[0].point;
         return found;
      }

      public SpawnPoint GetRandomAutoShopPointNearestPosition(Vector3 player, Vector3 target, Int32 topN = 3, Single outOfView = 5, Single awayFromPlayer = 10)
      {
         List<(SpawnPoint point, Single distance)> carLotPointPairs
            = this.GetDistanceSortedSpawnPoints(this.AutoShopSpawnPoints.Values, player, target, outOfView, awayFromPlayer);

         // topN is clamped to between 1 and the number of usable points, and the upper bound of
         // Random.Next is exclusive. Example: topN 3 with only 2 usable points becomes 2, so index
         // 0 or 1 is chosen.
         if (topN < 1)
         {
            topN = 1;
         }
         else if (topN > carLotPointPairs.Count)
         {
            topN = carLotPointPairs.Count;
         }

         var randomized = this.RestoreRandom.Next(0, topN);
         SpawnPoint spawnPoint = carLotPointPairs[randomized].point;
         return spawnPoint;
      }

      public SpawnPoint GetAutoShopPointFarthestFromPosition(Vector3 player, Vector3 target, Single outOfView = 5, Single awayFromPlayer = 10)
      {
         List<(SpawnPoint point, Single distance)> carLotPointPairs
            = this.GetDistanceSortedSpawnPoints(this.AutoShopSpawnPoints.Values, player, target, outOfView, awayFromPlayer);

         // The last entry of the ascending list is the farthest usable point.
         SpawnPoint spawnPoint = carLotPointPairs[carLotPointPairs.Count - 1].point;
         return spawnPoint;
      }

      /// <summary>
      /// Spawns a recovered vehicle at a parking spot and hails it for pickup. The spot is near the
      /// player if the character chose nearby delivery; otherwise, for a garaged vehicle or one
      /// with an unknown position, it is the garage delivery point if usable from the player, else
      /// parking nearest the garage's main entry; for the rest, parking nearest the last known
      /// position.
      /// </summary>
      public Vehicle DeliverRecoveredToParking(Ped owner, Policy policy)
      {
         if (policy == null)
         {
            return null;
         }

         Vector3 ourLoc = owner.Position;

         SpawnPoint spot;
         PlayerData data = this.Main.GetPlayerData(owner, false);
         // Comparing with true makes missing player data fall through to the garage or
         // last-position choice.
         if (data?.WillDeliverNearby == true)
         {
            spot = this.GetParkingPointNearestPosition(ourLoc, ourLoc);
         }
         else
         {
            if (policy.IsGaraged || policy.IsLastPositionUnknown)
            {
               SpawnPoint garageEntrance = this.Garage.DeliverParkPoint;
               if (this.Main.IsUsableSpawnPoint(garageEntrance, owner.Position))
               {
                  spot = garageEntrance;
               }
               else
               {
                  SpawnPoint garageMainEntry = this.Garage.GetMainEntry();
                  spot = this.GetParkingPointNearestPosition(ourLoc, garageMainEntry.Position);
               }
            }
            else
            {
               spot = this.GetParkingPointNearestPosition(ourLoc, policy.LastKnownPosition);
            }
         }

         Vehicle vehicle = policy.SpawnVehicle(spot, this.ParkedVehicleSpawnOptions);

         this.VehiclePickup.Activate(owner, vehicle, $"Your {vehicle.GetMakeAndModelName()}");
         policy.Status = PolicyState.RecoveredAwaitingPickup;

         return vehicle;
      }

      /// <summary>
      /// Spawns a clean replacement at an auto shop and hails it. The search is centred on the
      /// player unless the character declines nearby delivery or has no data; then it uses the last
      /// known position when known, else the player's position. Usability is judged from the
      /// player's position in both cases.
      /// </summary>
      public Vehicle DeliverReplacementToAutoShop(Ped owner, Policy policy)
      {
         if (policy == null)
         {
            return null;
         }

         // cannot use the last known position, because it's totalled, and not hailed for pickup...so the player isn't anywhere close to it
         Vector3 ourPos;
         PlayerData data = this.Main.GetPlayerData(owner, false);
         if (data == null || data.WontDeliverNearby)
         {
            ourPos = policy.IsLastPositionKnown ? policy.LastKnownPosition : owner.Position;
         }
         else
         {
            ourPos = owner.Position;
         }

         SpawnPoint spot = this.GetAutoShopPointNearestPosition(owner.Position, ourPos);

         Vehicle vehicle = policy.SpawnVehicle(spot, this.ReplacementVehicleSpawnOptions);
         this.VehiclePickup.Activate(owner, vehicle, $"Your new {vehicle.GetMakeAndModelName()}");
         policy.Status = PolicyState.ReplacedAwaitingPickup;
         return vehicle;
      }

      /// <summary>
      /// Reads each setting over its current value, so missing keys keep it. Premiums are re-read
      /// only for classes already in the table and clamped to -1 or more; the intervals rebuild the
      /// timeouts; garage options are reapplied after Enable5CarGarages is read.
      /// </summary>
      internal void LoadSettings(DataFile file, String section, CultureInfo culture)
      {
         this.Name = file.GetValue(section, "CompanyName", this.Name);
         this.CoveragePercent = Math.Max(
            1,
            file.GetValue(section, "CoveragePercent", this.CoveragePercent, culture));

         // Keys are copied to an array first, so the writes to Premiums inside the loop do not
         // touch the collection being enumerated.
         foreach (VehicleClass key in this.Premiums.Keys.ToArray())
         {
            this.Premiums[key] = Math.Max(
               -1,
               file.GetValue(section, $"Premium_{key}", this.Premiums[key], culture));
         }

         this.FastUpdateInterval = file.GetValue(section, "FastUpdateInterval", this.FastUpdateInterval, culture);
         this.MidUpdateInterval = file.GetValue(section, "MidUpdateInterval", this.MidUpdateInterval, culture);
         this.SlowUpdateInterval = file.GetValue(section, "SlowUpdateInterval", this.SlowUpdateInterval, culture);
         this.FastUpdateCycle = new LocalTimeout(this.FastUpdateInterval);
         this.MidUpdateCycle = new LocalTimeout(this.MidUpdateInterval);
         this.SlowUpdateCycle = new LocalTimeout(this.SlowUpdateInterval);

         // Example: 0 leaves MaxPolicies unchanged, 20 is kept and 80 becomes 50.
         Int32 maxPolicies = file.GetValue(section, "MaxPolicies", this.MaxPolicies, culture);
         if (maxPolicies > 0)
         {
            this.MaxPolicies = (maxPolicies > MaxPoliciesLimit)
               ? MaxPoliciesLimit
               : maxPolicies;
         }

         this.Enable5CarGarages = file.GetValue(section, "Enable5CarGarages", this.Enable5CarGarages);
         // Filters the current GarageOptions rather than the set passed to the constructor.
         this.ApplyGarageOptions(this.GarageOptions);
         this.EnableInsuredMessage = file.GetValue(section, "EnableInsuredMessage", this.EnableInsuredMessage);
         this.EnableGarageInteriorInterrupts = file.GetValue(section, "EnableGarageInteriorInterrupts", this.EnableGarageInteriorInterrupts);
         // Size limits are written into the shared GarageInteriorLibrary interiors, so they apply
         // to every garage that uses those interiors.
         GarageInteriorLibrary.Nice5Car.MaxVehicleSize = file.GetSize3(section, "MaxVehicleSize_5CarGarage", GarageInteriorLibrary.Nice5Car.MaxVehicleSize, culture);
         GarageInteriorLibrary.Basic10Car.MaxVehicleSize = file.GetSize3(section, "MaxVehicleSize_10CarGarage", GarageInteriorLibrary.Basic10Car.MaxVehicleSize, culture);
      }

      /// <summary>
      /// Writes the same keys LoadSettings reads, so saving and then loading restores these values.
      /// </summary>
      internal void SaveSettings(DataFile file, String section, CultureInfo culture)
      {
         file.SetValue(section, "CompanyName", this.Name);
         file.SetValue(section, "CoveragePercent", this.CoveragePercent, culture);

         foreach (VehicleClass key in this.Premiums.Keys.ToArray())
         {
            file.SetValue(section, $"Premium_{key}", this.Premiums[key], culture);
         }

         file.SetValue(section, "FastUpdateInterval", this.FastUpdateInterval, culture);
         file.SetValue(section, "MidUpdateInterval", this.MidUpdateInterval, culture);
         file.SetValue(section, "SlowUpdateInterval", this.SlowUpdateInterval, culture);
         file.SetValue(section, "MaxPolicies", this.MaxPolicies, culture);
         file.SetValue(section, "Enable5CarGarages", this.Enable5CarGarages);
         file.SetValue(section, "EnableInsuredMessage", this.EnableInsuredMessage);
         file.SetValue(section, "EnableGarageInteriorInterrupts", this.EnableGarageInteriorInterrupts);
         file.SetSize3(section, "MaxVehicleSize_5CarGarage", GarageInteriorLibrary.Nice5Car.MaxVehicleSize, culture);
         file.SetSize3(section, "MaxVehicleSize_10CarGarage", GarageInteriorLibrary.Basic10Car.MaxVehicleSize, culture);
      }

      internal void Load(DataFile file, String section, CultureInfo culture)
      {
         // When no saved lookup loads, a one-time rebuild is scheduled on the main activities,
         // twice the brief wait later.
         if (this.PolicyHolderLookup.TryLoad(file, section, culture))
         {
            this.Logger?.Log($"Insurance: {this.PolicyHolderLookup.Count} policy(ies)");
         }
         else
         {
            this.Logger?.Log("Insurance: policy lookup not saved; rebuild scheduled");
            this.Main.Activities.DoOnce(ScriptActivity.BRIEF_WAIT * 2, (frame, site) =>
            {
               this.Logger?.Log("Insurance: policy lookup building...");
               this.PolicyHolderLookup.Rebuild();
               this.Logger?.Log("Insurance: policy lookup rebuilt");
            });
         }
      }

      internal void Save(DataFile file, String section, CultureInfo culture)
      {
         // Only the holder lookup is persisted here; settings go through SaveSettings.
         this.PolicyHolderLookup.Save(file, section, culture);
      }

      /// <summary>
      /// Outcome of the mid-pass world search for one policy; NotFound is the starting value.
      /// </summary>
      private enum VehicleState : Byte
      {
         NotFound = 0x0,
         FoundLive = 0x1,
         FoundDead = 0x2,
      }
   }
}
