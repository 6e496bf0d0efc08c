/*
 * Gathers and checks everything needed before a mechanic visit: which task was asked for, the
 * vehicle or player to visit, where the call came from, the nearest street, a spawn point for the
 * mechanic and the engine layout. InitializeForTask clears the per-task state and fills it through
 * the repair, delivery or remote initializer, and VerifyTaskConditions runs it before its own
 * checks. The other Verify methods show a help message and return false at the first failed
 * condition. The proximity checks and the work-position members read state that initialization
 * sets, and the engine layout is set only for repairs. ApplyTo copies this state into another
 * instance.
 */
using GTA;
using GTA.Math;
using GTA.UI;
using Selvedex.Core;
using Selvedex.ModLib;
using System;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// Service objects are taken from the main script once, at construction. The remaining fields
    /// are per-visit state that Reset and ClearForNextTask wipe.
    /// </summary>
    public class MechanicVisitProspect
    {
        internal readonly IMainScript Main;

        internal ILogWriter Logger => Main.Logger;

        internal readonly Configuration Config;

        internal readonly MechanicSpec MechanicSpec;

        internal readonly ScriptHacks Hacks;

        internal readonly MechanicData MechanicData;

        public MechanicTask Task;

        internal Ped PlayerCharacter;

        internal PlayerData PlayerData;

        internal Vehicle PlayerVehicle;

        internal string PlayerVehiclePhrase;

        internal InsuranceDelivery Delivery;

        public Entity VisitTarget;

        public Vector3 CallPosition;

        public SpawnPoint MechanicSpawnPoint;

        public float DistanceFromCallToSpawn;

        internal Vector3 StreetPositionNearestCall;

        internal VehicleEngineInfo Engine;

        /// <summary>
        /// Clearance distances passed to the vehicle obstruction checks in IsWorkObstructed, chosen
        /// by the side the mechanic works on.
        /// </summary>
        internal const float workClearanceLeft = 1;
        internal const float workClearanceRight = 1;
        internal const float workClearanceFront = 3;
        internal const float workClearanceRear = 3;

        public MechanicVisitProspect(IMainScript main, MechanicTask task)
        {
            // PlayerCharacter is captured here, not re-read later, so an instance keeps pointing
            // at the ped that was current when it was created.
            Main = main;
            PlayerCharacter = Game.Player.Character;
            Config = Main.Config;
            Hacks = Main.Hacks;
            MechanicSpec = Main.MechanicSpec;
            MechanicData = Main.MechanicData;
            Task = task;
        }

        public MechanicVisitProspect(IMainScript main, MechanicTask task, InsuranceDelivery delivery): this(main, task)
        {
            Delivery = delivery;
        }

        // doesn't draw new information from the new host Main script
        internal void ApplyTo(MechanicVisitProspect other)
        {
            // Copies every per-visit field, PlayerData included, but not the readonly services;
            // the target keeps the services from its own constructor.
            other.Task = Task;
            other.PlayerData = PlayerData;
            other.PlayerCharacter = PlayerCharacter;
            other.PlayerVehicle = PlayerVehicle;
            other.PlayerVehiclePhrase = PlayerVehiclePhrase;
            other.VisitTarget = VisitTarget;
            other.CallPosition = CallPosition;
            other.Delivery = Delivery;
            other.StreetPositionNearestCall = StreetPositionNearestCall;
            other.MechanicSpawnPoint = MechanicSpawnPoint;
            other.DistanceFromCallToSpawn = DistanceFromCallToSpawn;
            other.Engine = Engine;
        }

        /// <summary>
        /// Unlike ClearForNextTask, this also drops the task and the delivery, leaving no pending
        /// work.
        /// </summary>
        internal void Reset()
        {
            Task = MechanicTask.None;
            Delivery = null;
            ClearForNextTask();
        }

        /// <summary>
        /// Keeps Task, Delivery, PlayerCharacter and PlayerData. Each initializer calls this first
        /// so that, for example, a repair's vehicle can't leak into a later delivery.
        /// </summary>
        internal void ClearForNextTask()
        {
            PlayerVehicle = null;
            PlayerVehiclePhrase = null;
            CallPosition = Vector3.Zero;
            VisitTarget = null;
            StreetPositionNearestCall = Vector3.Zero;
            MechanicSpawnPoint = null;
            DistanceFromCallToSpawn = 0;
            Engine = null;
        }

        /// <summary>
        /// The remote tasks are RecoverRemote and ReplaceRemote; the on-site tasks are Repair,
        /// Recover and Replace.
        /// </summary>
        internal bool IsTaskRemote => Task == MechanicTask.RecoverRemote || Task == MechanicTask.ReplaceRemote;

        internal bool IsTaskOnSiteDelivery => Task == MechanicTask.Recover || Task == MechanicTask.Replace;

        internal bool IsTaskOnSite => Task == MechanicTask.Repair || IsTaskOnSiteDelivery;

        internal bool IsTaskReplacing => Task == MechanicTask.Replace || Task == MechanicTask.ReplaceRemote;

        internal bool IsTaskRecovering => Task == MechanicTask.Recover || Task == MechanicTask.RecoverRemote;

        /// <summary>
        /// Any task outside the five handled values, such as None, fails here.
        /// </summary>
        internal bool InitializeForTask()
        {
            if (Task == MechanicTask.Repair)
            {
                return InitializeRepairVisit();
            }
            else if (Task == MechanicTask.Recover || Task == MechanicTask.Replace)
            {
                return InitializeDeliveryVisit();
            }
            else if (Task == MechanicTask.RecoverRemote || Task == MechanicTask.ReplaceRemote)
            {
                return InitializeRemoteServiceVisit();
            }
            return false;
        }

        /// <summary>
        /// Remote tasks return true without a spawn point, so MechanicSpawnPoint stays null for
        /// them. A zero StreetPositionNearestCall is read elsewhere as "no street found".
        /// </summary>
        internal bool InitVisitTarget(Entity e)
        {
            VisitTarget = e;
            CallPosition = e.Position;
            StreetPositionNearestCall = e.GetNearestStreetPosition();
            if (IsTaskOnSite && !SetMechanicSpawnPointFrom(e))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The search starts from the entity, but the stored distance is always measured from
        /// CallPosition. If no point is found, the field becomes null while DistanceFromCallToSpawn
        /// keeps its previous value.
        /// </summary>
        internal bool SetMechanicSpawnPointFrom(Entity e)
        {
            MechanicSpawnPoint = FindMechanicSpawnPointFrom(e.Position);
            if (MechanicSpawnPoint == null)
            {
                return false;
            }
            DistanceFromCallToSpawn = CallPosition.DistanceTo(MechanicSpawnPoint.Position);
            return true;
        }

        /// <summary>
        /// Finds a point from the player when none is set, then searches again if the chosen point
        /// is within view. The second result is not checked for visibility again.
        /// </summary>
        internal bool AssureGoodMechanicSpawnPoint()
        {
            if (MechanicSpawnPoint == null)
            {
                if (!SetMechanicSpawnPointFrom(PlayerCharacter))
                {
                    return false;
                }
            }
            if (MechanicSpawnPoint.IsInView(5))
            {
                if (!SetMechanicSpawnPointFrom(PlayerCharacter))
                {
                    return false;
                }
            }
            return true;
        }

        internal bool InitializeRepairVisit()
        {
            ClearForNextTask();
            Ped c = PlayerCharacter;
            Vehicle v = c.CurrentVehicle;
            // The current vehicle counts only while the player drives it. A passenger falls
            // through to the last vehicle, which must be one they are not sitting in.
            if (v?.Exists() == true && v.GetPedOnSeat(VehicleSeat.Driver) == c)
            {
                PlayerVehiclePhrase = v.GetMakeAndModelName() + " you are using";
                PlayerVehicle = v;
            }
            else
            {
                v = c.LastVehicle;
                if (v?.Exists() == true && !c.IsSittingInVehicle(v))
                {
                    PlayerVehiclePhrase = v.GetMakeAndModelName() + " you were using";
                    PlayerVehicle = v;
                }
            }
            if (PlayerVehicle == null)
            {
                return false;
            }
            if (!InitVisitTarget(PlayerVehicle))
            {
                return false;
            }
            // Engine is set only on this path. IsWorkObstructed and the WorkPosition members read
            // it, so they apply to repairs only.
            Engine = PlayerVehicle.GetEngineInfo();
            PlayerData = Main.GetPlayerData();
            return true;
        }

        internal bool InitializeDeliveryVisit()
        {
            ClearForNextTask();
            // A delivery targets the player's own position rather than a vehicle, because the
            // vehicle is described by the delivery's Build.
            if (Delivery?.Build == null)
            {
                return false;
            }
            if (!InitVisitTarget(PlayerCharacter))
            {
                return false;
            }
            // Replace gives "your new X"; Recover gives "your X".
            PlayerVehiclePhrase = Task == MechanicTask.Replace ? "your new " + Delivery.Build.GetMakeAndModelName() : "your " + Delivery.Build.GetMakeAndModelName();
            PlayerData = Main.GetPlayerData();
            return true;
        }

        internal bool InitializeRemoteServiceVisit()
        {
            ClearForNextTask();
            if (Delivery?.Policy == null)
            {
                return false;
            }
            if (Delivery?.Build == null)
            {
                return false;
            }
            if (!InitVisitTarget(PlayerCharacter))
            {
                return false;
            }
            // Same as the delivery phrase, but tested with IsTaskReplacing, which also covers
            // ReplaceRemote.
            PlayerVehiclePhrase = IsTaskReplacing ? "your new " + Delivery.Build.GetMakeAndModelName() : "your " + Delivery.Build.GetMakeAndModelName();
            PlayerData = Main.GetPlayerData();
            return true;
        }

        internal SpawnPoint FindMechanicSpawnPointFrom(Vector3 fromPosition)
        {
            // Repairs use the spec's spawn radius; every other task uses a fixed 50. With 50, the
            // search covers radii from 50 to 100 in steps of 10 and skips points within a
            // visibility radius of 5.
            SpawnSpec spec = Task == MechanicTask.Repair ? MechanicSpec.SpawnInfo : new SpawnSpec { Radius = 50F };
            SpawnPointFinder spawnFinder = new SpawnPointFinder { From = fromPosition, RadiusMin = spec.Radius, RadiusMax = spec.Radius * 2, RadiusIncrement = 10, OutOfVisibilityRadius = 5 };
            SpawnPoint sp = spawnFinder.FromVehicleNodes();
            if (sp == null)
            {
                // The fallback allows switched-off vehicle nodes. The result can still be null,
                // which callers treat as failure.
                spawnFinder.SwitchedOffNodes = true;
                sp = spawnFinder.FromVehicleNodes();
            }
            return sp;
        }

        /// <summary>
        /// Gives how far the position lies from the nearest street, or defaultAmount when no street
        /// position was recorded (zero vector).
        /// </summary>
        internal float GetOffroadAmount(Vector3 callPosition, float defaultAmount)
        {
            return StreetPositionNearestCall != Vector3.Zero
                ? StreetPositionNearestCall.DistanceTo(callPosition)
                : defaultAmount;
        }

        internal bool IsVehicleDamaged()
        {
            return NeedsRepair(PlayerVehicle);
        }

        /// <summary>
        /// Decals and body health count only when the spec includes on-site body repairs. A dead
        /// vehicle, or overall or engine health below MaxHealthFloat, always counts as needing
        /// repair.
        /// </summary>
        private bool NeedsRepair(Vehicle v)
        {
            bool body = MechanicSpec.IncludeOnSiteBodyRepairs;
            if (body && v.HasDamageDecals)
            {
                return true;
            }
            if (v.IsDead)
            {
                return true;
            }
            if (v.HealthFloat < v.MaxHealthFloat)
            {
                return true;
            }
            if (v.EngineHealth < v.MaxHealthFloat)
            {
                return true;
            }
            if (body && v.BodyHealth < v.MaxHealthFloat)
            {
                return true;
            }
            return false;
        }

        internal bool IsVehicleMoving()
        {
            // Casting to int truncates, so any speed below 1 (for example 0.9) counts as
            // stationary.
            return (int)PlayerVehicle.Speed > 0;
        }

        internal bool IsPlayerNearTheirVehicle(float radius)
        {
            return PlayerVehicle.Position.DistanceTo(PlayerCharacter.Position) <= radius;
        }

        /// <summary>
        /// Quad bikes and motorcycles are excluded even when their Type reports Automobile.
        /// </summary>
        internal bool IsForAutomobile => PlayerVehicle.Type == VehicleType.Automobile && !IsForMotorBike;

        internal bool IsForMotorBike => PlayerVehicle.IsMotorcycle || PlayerVehicle.IsQuadBike;

        internal bool IsForAircraft => PlayerVehicle.IsPlane || PlayerVehicle.IsHelicopter;

        internal bool IsForPlane => PlayerVehicle.IsPlane;

        internal bool IsForHelicopter => PlayerVehicle.IsHelicopter;

        internal bool IsForBoat => PlayerVehicle.IsBoat;

        internal bool IsVehicleOfRepairableType()
        {
            return CheckVehicleClass(PlayerVehicle);
        }

        /// <summary>
        /// Road classes pass only when the model is an automobile, motorcycle or quad bike. Planes
        /// and helicopters always pass. Any class not listed, such as Boats, fails.
        /// </summary>
        private bool CheckVehicleClass(Vehicle v)
        {
            switch (v.ClassType)
            {
                case VehicleClass.Compacts:
                case VehicleClass.Sedans:
                case VehicleClass.SUVs:
                case VehicleClass.Coupes:
                case VehicleClass.Muscle:
                case VehicleClass.SportsClassics:
                case VehicleClass.Sports:
                case VehicleClass.Super:
                case VehicleClass.Motorcycles:
                case VehicleClass.OffRoad:
                case VehicleClass.Utility:
                case VehicleClass.Vans:
                case VehicleClass.Service:
                case VehicleClass.Emergency:
                case VehicleClass.Military:
                case VehicleClass.Commercial:
                case VehicleClass.OpenWheel:
                    return (v.IsAutomobile || v.IsMotorcycle || v.IsQuadBike);
                case VehicleClass.Planes:
                case VehicleClass.Helicopters:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Checks the side where the work happens. A front or rear engine with a reverse hinge is
        /// reached from the left, so the check runs left of the front-left or rear-left wheel bone.
        /// An unrecognized location falls back to the front check.
        /// </summary>
        internal bool IsWorkObstructed()
        {
            switch (Engine.Location)
            {
                case EngineLocationType.Left:
                    return PlayerVehicle.IsObstructedLeft(workClearanceLeft);
                case EngineLocationType.Front:
                    if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                    {
                        return PlayerVehicle.Bones["wheel_lf"].IsObstructedLeft(workClearanceFront);
                    }
                    return PlayerVehicle.IsObstructedForward(workClearanceFront);
                case EngineLocationType.Rear:
                    if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                    {
                        return PlayerVehicle.Bones["wheel_lr"].IsObstructedLeft(workClearanceRear);
                    }
                    return PlayerVehicle.IsObstructedRearward(workClearanceRear);
            }
            return PlayerVehicle.IsObstructedForward(workClearanceFront);
        }

        /// <summary>
        /// Must choose the same side as IsWorkObstructed, WorkAnimationPosition and
        /// WorkAnimationRotation so that the checked area, the position and the animation agree.
        /// </summary>
        internal Vector3 WorkPosition
        {
            get
            {
                switch (Engine.Location)
                {
                    case EngineLocationType.Left:
                        return PlayerVehicle.LeftPosition;
                    case EngineLocationType.Front:
                        if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                        {
                            return PlayerVehicle.Bones["wheel_lf"].Position;
                        }
                        return PlayerVehicle.FrontPosition;
                    case EngineLocationType.Rear:
                        if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                        {
                            return PlayerVehicle.Bones["wheel_lr"].Position;
                        }
                        return PlayerVehicle.RearPosition;
                }
                return PlayerVehicle.FrontPosition;
            }
        }

        /// <summary>
        /// Offsets the work position slightly: 0.5 to the left for a side engine, 0.1 left of a
        /// wheel bone for reverse hinges, and 0.1 ahead of the front or behind the rear.
        /// </summary>
        internal Vector3 WorkAnimationPosition
        {
            get
            {
                switch (Engine.Location)
                {
                    case EngineLocationType.Left:
                        return PlayerVehicle.LeftPosition + PlayerVehicle.RightVector * -0.5F;
                    case EngineLocationType.Front:
                        if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                        {
                            return PlayerVehicle.Bones["wheel_lf"].Position + PlayerVehicle.RightVector * -0.1F;
                        }
                        return PlayerVehicle.FrontPosition + PlayerVehicle.ForwardVector * 0.1F;
                    case EngineLocationType.Rear:
                        if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                        {
                            return PlayerVehicle.Bones["wheel_lr"].Position + PlayerVehicle.RightVector * -0.1F;
                        }
                        return PlayerVehicle.RearPosition + PlayerVehicle.ForwardVector * -0.1F;
                }
                return PlayerVehicle.FrontPosition + PlayerVehicle.ForwardVector * 0.1F;
            }
        }

        /// <summary>
        /// Gives -90 for every left-side case, -180 for the front and 0 for the rear, matching the
        /// branches of WorkAnimationPosition.
        /// </summary>
        internal float WorkAnimationRotation
        {
            get
            {
                switch (Engine.Location)
                {
                    case EngineLocationType.Left:
                        return -90F;
                    case EngineLocationType.Front:
                        if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                        {
                            return -90F;
                        }
                        return -180F;
                    case EngineLocationType.Rear:
                        if (Engine.DoorHinge == EngineDoorHingeType.Reverse)
                        {
                            return -90F;
                        }
                        return 0F;
                }
                return -180F;
            }
        }

        /// <summary>
        /// Aircraft get a larger approach distance (2) than other vehicles (1.2).
        /// </summary>
        internal float WorkProximity => IsForAircraft ? 2F : 1.2F;

        internal bool ShouldWorkKneltBeside => IsForMotorBike;

        internal bool ShouldFadeToBlack => IsForAircraft || IsForBoat;

        internal bool ShouldWorkUpward => IsForAircraft;

        /// <summary>
        /// Holds only for automobiles that are neither aircraft nor boats; motorbikes never
        /// qualify.
        /// </summary>
        internal bool ShouldWorkUnderHood => !IsForMotorBike && !ShouldFadeToBlack && IsForAutomobile;

        internal string WorkPositionPhrase
        {
            get
            {
                // Reverse-hinge layouts are described by the wheel they are worked from. Otherwise
                // the enum name is lowercased, so Front becomes "front".
                if (Engine.Location == EngineLocationType.Front && Engine.DoorHinge == EngineDoorHingeType.Reverse)
                {
                    return "front-left";
                }
                if (Engine.Location == EngineLocationType.Rear && Engine.DoorHinge == EngineDoorHingeType.Reverse)
                {
                    return "rear-left";
                }
                return Engine.Location.ToString().ToLower();
            }
        }

        /// <summary>
        /// The mission check runs before the wanted check; each can be skipped through Hacks.
        /// </summary>
        internal bool VerifyGameConditions()
        {
            if (!Hacks.SkipMissionCheck)
            {
                if (Main.MissionWatch.IsOnMission)
                {
                    Main.ShowHelp($"{MechanicSpec.Name} can't help while you're on a ~y~mission~w~.");
                    return false;
                }
            }
            if (!Hacks.SkipWantedCheck)
            {
                if (Game.Player.Wanted.WantedLevel > 0)
                {
                    Main.ShowHelp($"{MechanicSpec.Name} can't help while you are wanted.");
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// With no messenger, failures go to help text. InitializeForTask runs first and rebuilds
        /// the per-task state, so the later checks see fresh data.
        /// </summary>
        internal bool VerifyTaskConditions(Action<string> messenger = null)
        {
            if (messenger == null)
            {
                messenger = (message) => Main.ShowHelp(message);
            }
            if (!InitializeForTask())
            {
                if (Task == MechanicTask.Repair)
                {
                    messenger($"No vehicle was found for {MechanicSpec.Name} to repair.");
                }
                else
                {
                    messenger($"{MechanicSpec.Name} is currently unable to help.");
                }
                return false;
            }

            if (Task == MechanicTask.Repair)
            {
                if (!Hacks.SkipVehicleType && !IsVehicleOfRepairableType())
                {
                    messenger($"The {PlayerVehiclePhrase} isn't a vehicle {MechanicSpec.Name} can repair.");
                    return false;
                }
                // This runs before the damage check, which would pass for a dead vehicle and so
                // give no message about it.
                if (!Hacks.SkipTotalledCheck && PlayerVehicle.IsDead)
                {
                    messenger($"{MechanicSpec.Name} can't repair a totalled vehicle.");
                    return false;
                }
                // The messenger names "mechanical repair" when the spec excludes body repairs,
                // matching what NeedsRepair counts.
                if (!IsVehicleDamaged() && !Hacks.SkipDamageCheck)
                {
                    string bodyNoun = MechanicSpec.IncludeOnSiteBodyRepairs ? "" : "mechanical ";
                    messenger($"The {PlayerVehiclePhrase} isn't in need of {bodyNoun}repair.");
                    return false;
                }
                // The locked-vehicle and interior checks have no Hacks override.
                if (Main.LockedVehicles.Database.HasExact(PlayerVehicle))
                {
                    messenger($"{MechanicSpec.Name} can't repair a locked vehicle.");
                    return false;
                }
                // Only a vehicle fully inside an interior is refused; one partly inside passes.
                if (PlayerVehicle.IsWithinAnInterior(out _, out bool interiorFully) && interiorFully)
                {
                    messenger($"{MechanicSpec.Name} can't repair a vehicle while it's in this interior.");
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Passing false keeps Main null, so every ShowHelp call is skipped and only the result is
        /// returned. Needs PlayerVehicle, which only the repair initializer sets.
        /// </summary>
        internal bool VerifyPlayerVehicleConditions(bool message = false)
        {
            IMainScript main = message ? Main : null;

            if (PlayerVehicle.IsUpsideDown)
            {
                main?.ShowHelp($"The {PlayerVehiclePhrase} ~r~can't be repaired~w~ while it isn't upright.");
                return false;
            }
            if (!PlayerVehicle.IsUpright)
            {
                main?.ShowHelp($"The {PlayerVehiclePhrase} ~r~can't be repaired~w~ while at such an angle.");
                return false;
            }
            if (PlayerVehicle.IsInAir)
            {
                main?.ShowHelp($"The {PlayerVehiclePhrase} ~r~can't be repaired~w~ while in the air.");
                return false;
            }
            // The off-wheels test is skipped for a dead vehicle.
            if (!PlayerVehicle.IsDead && !PlayerVehicle.IsOnAllWheels)
            {
                main?.ShowHelp($"The {PlayerVehiclePhrase} ~r~can't be repaired~w~ while off its wheels.");
                return false;
            }
            if (PlayerVehicle.IsInWater)
            {
                main?.ShowHelp($"The {PlayerVehiclePhrase} ~r~can't be repaired~w~ while in water.");
                return false;
            }
            if (PlayerVehicle.IsWithinAnInterior(out _, out bool interiorFully) && interiorFully)
            {
                main?.ShowHelp($"The {PlayerVehiclePhrase} ~r~can't be repaired~w~ while within this interior.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads VisitTarget and StreetPositionNearestCall, so it must follow a successful
        /// initialization.
        /// </summary>
        internal bool VerifyProximityConditions()
        {
            if (Task == MechanicTask.Repair && IsVehicleMoving())
            {
                Main.ShowHelp($"{MechanicSpec.Name} can't find the {PlayerVehiclePhrase} while it is moving.");
                return false;
            }
            if (!Hacks.SkipNearRoadCheck)
            {
                // Fails when no street was found, or when the street is at least the spec's spawn
                // radius from the target (with radius 60, a street exactly 60 away fails).
                // Delivery tasks use this spec radius too, even though their spawn search uses 50.
                if (StreetPositionNearestCall == Vector3.Zero || StreetPositionNearestCall.DistanceTo(VisitTarget.Position) >= MechanicSpec.SpawnInfo.Radius)
                {
                    if (Task == MechanicTask.Repair)
                    {
                        Main.ShowHelp($"{MechanicSpec.Name} can't find the {PlayerVehiclePhrase} so far away from a road.");
                    }
                    else
                    {
                        Main.ShowHelp($"{MechanicSpec.Name} can't deliver {PlayerVehiclePhrase} so far away from a road.");
                    }
                    // Also queues a phone text from the mechanic, flagged to be delivered once the
                    // mechanic is gone.
                    Main.MessageSchedule.Add((message) =>
                    {
                        message.OfType(FutureMessageType.PhoneText).Meta("WhenMechanicGone", "True").Meta("FromMechanic", "True").From(MechanicSpec.Name).To(Game.Player.Character)
                        .Body(MechanicSpec.GetTextMessage("NoVisitForLocale")).DeliverASAP();
                    });
                    return false;
                }
            }
            if (Task == MechanicTask.Repair && !IsPlayerNearTheirVehicle(MechanicSpec.KeepWithinVisitRadius))
            {
                Main.ShowHelp($"You must be closer to the ~b~{PlayerVehiclePhrase}~s~ for {MechanicSpec.Name} to visit.");
                // A flashing blue temporary blip marks the vehicle so the player can find it.
                Main.Blips.IndicateWithTemporaryBlip($"Your {PlayerVehicle.GetMakeAndModelName()}", PlayerVehicle, BlipColor.Blue, flashing: true);
                return false;
            }
            // The obstruction check comes last, after the player is known to be near the vehicle.
            if (Task == MechanicTask.Repair && IsWorkObstructed())
            {
                Main.ShowHelp($"{MechanicSpec.Name} would be blocked from the vehicle's {WorkPositionPhrase} side.");
                return false;
            }
            return true;
        }
    }
}
