// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// Entities: peds, vehicles, props and blips are plain objects held in the world's lists; properties keep what is set.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;
using GTA.Native;
using StandIn;

namespace GTA
{
	/// <summary>
	/// Models the game's entities as plain in-memory objects. Each Entity or Blip takes the next
	/// handle from Host.NextHandle when it is built and joins the host's list, and Exists only
	/// checks that list. Progress advances an entity's Job: it runs Step with the seconds passed
	/// and then runs Finish once game time reaches EndsAt. A ped and a vehicle keep seating in step
	/// through the vehicle's Seats map and the ped's own vehicle field, which PutInto and GetOut
	/// change together.
	/// </summary>
	public abstract class PoolObject
	{
		public int Handle { get; internal set; }
	}

	// A task an entity is busy with; it ends (Finish) once game time reaches EndsAt, or never when EndsAt < 0.
	internal sealed class Job
	{
		internal string Name;
		internal int EndsAt = -1;
		internal Action Finish;
		internal Action<float> Step;
		internal Entity Target;
		internal CrClipAsset Clip;
	}

	public abstract class Entity : PoolObject
	{
		Vector3 position;
		internal Job Job;
		internal Entity AttachedTo;
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		internal Entity(Model model, Vector3 position, float heading, int health)
		{
			Handle = ++Host.NextHandle;
			Model = model;
			this.position = position;
			Heading = heading;
			Health = MaxHealth = health;
			Host.Entities.Add(this);
		}

		public Model Model { get; }
		public virtual Vector3 Position
		{
			get => AttachedTo != null ? AttachedTo.Position : position;
			set => position = value;
		}
		public float Heading { get; set; }
		public float Speed { get; set; }
		public int Health { get; set; }
		public int MaxHealth { get; set; }
		public float HealthFloat => Health;
		public float MaxHealthFloat => MaxHealth;
		public bool IsPersistent { get; set; }
		public bool IsInvincible { get; set; }
		public bool IsVisible { get; set; } = true;
		public bool IsOnFire { get; set; }
		public bool IsInAir { get; set; }
		public bool IsInWater { get; set; }
		/// <summary>
		/// This has no setter here, so it is always false, unlike the game, which reports whether
		/// the entity is actually upside down.
		/// </summary>
		public bool IsUpsideDown { get; }
		public bool IsUpright => !IsUpsideDown;
		public bool IsDead => Health <= 0;
		public bool IsAlive => !IsDead;
		// The camera follows the player: what is near them is on screen.
		public bool IsOnScreen => IsVisible && Position.DistanceTo(Host.Player.Character.Position) < 40f;
		public abstract EntityType EntityType { get; }

		public Vector3 ForwardVector
		{
			get
			{
				double radians = Heading * System.Math.PI / 180.0;
				return new Vector3((float)-System.Math.Sin(radians), (float)System.Math.Cos(radians), 0f);
			}
		}
		public Vector3 RightVector => new Vector3(ForwardVector.Y, -ForwardVector.X, 0f);
		public Vector3 UpVector => new Vector3(0f, 0f, 1f);
		public Vector3 FrontPosition => Position + ForwardVector * HalfSize.Y;
		public Vector3 RearPosition => Position - ForwardVector * HalfSize.Y;
		public Vector3 LeftPosition => Position - RightVector * HalfSize.X;

		Vector3 HalfSize
		{
			get
			{
				Model.GetDimensions(out Vector3 min, out Vector3 max);
				return (max - min) * 0.5f;
			}
		}

		public EntityBoneCollection Bones => new EntityBoneCollection(this);
		public InteriorProxy CurrentInteriorProxy => InteriorProxy.FromHandle(Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, this));
		public Blip AttachedBlip => Host.Blips.FirstOrDefault(b => b.Entity == this);

		public Blip AddBlip() => new Blip(this, Position);

		public bool Exists() => Host.Entities.Contains(this);

		public virtual void Delete()
		{
			Host.Entities.Remove(this);
			AttachedBlip?.Delete();
			foreach (Entity attached in Host.Entities.Where(e => e.AttachedTo == this).ToArray())
			{
				attached.AttachedTo = null;
			}
		}

		public void MarkAsNoLongerNeeded()
		{
			IsPersistent = false;
		}

		/// <summary>
		/// This stub only tests for an existing target within 100 units. The game casts a real
		/// line-of-sight test, so walls and terrain block it there.
		/// </summary>
		public bool HasClearLineOfSightTo(Entity target)
		{
			return target != null && target.Exists() && Position.DistanceTo(target.Position) < 100f;
		}

		public bool IsInRange(Vector3 position, float range) => Position.DistanceTo(position) <= range;

		/// <summary>
		/// The animation type argument is ignored here. Only a PlayAnimation job with the same clip
		/// counts.
		/// </summary>
		public bool IsPlayingAnimation(CrClipAsset crClipAsset, EntityAnimationType type = EntityAnimationType.Default)
		{
			return Job != null && Job.Name == "PlayAnimation" && Job.Clip == crClipAsset;
		}

		public void AttachTo(EntityBone entityBone, Vector3 offset, Vector3 rotation)
		{
			// The bone, offset and rotation are ignored here, unlike the game: the attached entity
			// simply takes its owner's position.
			AttachedTo = entityBone.Owner;
		}

		internal void Progress(int ms)
		{
			Job?.Step?.Invoke(ms / 1000f);
			if (Job != null && Job.EndsAt >= 0 && Host.GameTime >= Job.EndsAt)
			{
				Job done = Job;
				Job = null;
				done.Finish?.Invoke();
			}
		}

		internal static Entity FromHandle(int handle) => Host.Entities.FirstOrDefault(e => e.Handle == handle);

		public static implicit operator InputArgument(Entity value) => new InputArgument(value?.Handle ?? 0);
	}

	public sealed class Ped : Entity
	{
		Vehicle vehicle;
		Vehicle lastVehicle;

		internal Ped(Model model, Vector3 position, float heading) : base(model, position, heading, 200)
		{
			Models.Of(model.Hash).HalfSize = new Vector3(0.3f, 0.3f, 0.9f);
			Task = new TaskInvoker(this);
			Weapons = new WeaponCollection();
			Style = new Style();
		}

		public override EntityType EntityType => EntityType.Ped;
		public override Vector3 Position
		{
			get => vehicle != null ? vehicle.Position : base.Position;
			set => base.Position = value;
		}
		public TaskInvoker Task { get; }
		public WeaponCollection Weapons { get; }
		public Style Style { get; }
		public new PedBoneCollection Bones => new PedBoneCollection(this);
		public Vehicle CurrentVehicle => vehicle;
		public Vehicle LastVehicle => vehicle ?? lastVehicle;
		public Vehicle VehicleTryingToEnter => IsEnteringVehicle ? (Vehicle)Job.Target : null;
		public bool IsEnteringVehicle => Job != null && Job.Name == "EnterVehicle";
		public bool IsExitingVehicle => Job != null && Job.Name == "LeaveVehicle";
		public bool IsOnFoot => vehicle == null;
		public bool IsInCombat => Job != null && Job.Name == "Combat";
		/// <summary>
		/// This is always false here, unlike the game, which reports whether the ped is really
		/// fleeing.
		/// </summary>
		public bool IsFleeing => false;
		public bool IsJacking => VehicleTryingToEnter?.Driver is Ped driver && driver != this;
		/// <summary>
		/// This is never set here, so it stays null even after the ped dies, unlike the game.
		/// </summary>
		public Entity Killer { get; }
		public int Money { get; set; }
		public int Armor { get; set; }
		public string Voice { get; set; }
		public bool CanBeTargetted { get; set; } = true;
		public bool CanRagdoll { get; set; } = true;
		public bool CanSufferCriticalHits { get; set; } = true;
		public bool KeepTaskWhenMarkedAsNoLongerNeeded { get; set; }

		public bool IsInVehicle() => vehicle != null;
		public bool IsInVehicle(Vehicle vehicle) => vehicle != null && this.vehicle == vehicle;
		public bool IsSittingInVehicle() => IsInVehicle();
		public bool IsSittingInVehicle(Vehicle vehicle) => IsInVehicle(vehicle);
		public bool IsInCombatAgainst(Ped target) => IsInCombat && Job.Target == target;
		/// <summary>
		/// This always returns RouteFound here, unlike the game, which reports the state of the
		/// ped's real navmesh route.
		/// </summary>
		public NavMeshRouteResult GetNavMeshRouteResult() => NavMeshRouteResult.RouteFound;

		public void PlayAmbientSpeech(string speechName)
		{
			Output.Print("speech", speechName);
		}

		// Nothing in the stand-in makes a ped flee, so this changes nothing.
		public void SetFleeAttributes(FleeAttributes attributes, bool activeSkill)
		{
		}

		internal void PutInto(Vehicle target, VehicleSeat seat)
		{
			GetOut();
			if (seat == VehicleSeat.Any)
			{
				seat = VehicleSeat.Driver;
				while (target.Seats.ContainsKey(seat)) seat++;
			}
			// Whoever sits in that seat is pulled out.
			if (target.Seats.TryGetValue(seat, out Ped occupant)) occupant.GetOut();
			target.Seats[seat] = this;
			vehicle = target;
			lastVehicle = target;
		}

		internal void GetOut()
		{
			if (vehicle == null) return;
			Vehicle from = vehicle;
			foreach (var seat in from.Seats.Where(s => s.Value == this).ToArray())
			{
				from.Seats.Remove(seat.Key);
			}
			vehicle = null;
			Position = from.LeftPosition;
			Heading = from.Heading;
		}

		internal void ForgetLastVehicle()
		{
			lastVehicle = null;
		}

		public override void Delete()
		{
			GetOut();
			base.Delete();
		}
	}

	public sealed class Vehicle : Entity
	{
		internal readonly Dictionary<VehicleSeat, Ped> Seats = new Dictionary<VehicleSeat, Ped>();

		internal Vehicle(Model model, Vector3 position, float heading) : base(model, position, heading, 1000)
		{
			Doors = new VehicleDoorCollection();
			Mods = new VehicleModCollection();
			Wheels = new VehicleWheelCollection();
			Windows = new VehicleWindowCollection();
			Mods.LicensePlate = (Handle * 7919 % 100000000).ToString("00000000");
		}

		public override EntityType EntityType => EntityType.Vehicle;
		public VehicleDoorCollection Doors { get; }
		public VehicleModCollection Mods { get; }
		public VehicleWheelCollection Wheels { get; }
		public VehicleWindowCollection Windows { get; }
		public Ped Driver => GetPedOnSeat(VehicleSeat.Driver);
		public int PassengerCount => Seats.Count(s => s.Key != VehicleSeat.Driver);
		public string DisplayName => Models.Of(Model.Hash).Label;
		public string LocalizedName => Models.Of(Model.Hash).Name;
		public VehicleClass ClassType => Models.Of(Model.Hash).Class;
		public VehicleType Type => Models.Of(Model.Hash).Type;
		public bool IsAutomobile => Type == VehicleType.Automobile;
		public bool IsMotorcycle => Type == VehicleType.Bike;
		public bool IsQuadBike => Type == VehicleType.QuadBike;
		public bool IsBicycle => Type == VehicleType.Bicycle;
		public bool IsBoat => Type == VehicleType.Boat;
		public bool IsHelicopter => Type == VehicleType.Helicopter;
		public bool IsPlane => Type == VehicleType.Plane;
		public bool IsConvertible => Models.Of(Model.Hash).Convertible;
		public bool HasSiren => ClassType == VehicleClass.Emergency;
		public float BodyHealth { get; set; } = 1000f;
		public float EngineHealth { get; set; } = 1000f;
		public float HeliEngineHealth { get; set; } = 1000f;
		public float HeliMainRotorHealth { get; set; } = 1000f;
		public float HeliTailRotorHealth { get; set; } = 1000f;
		/// <summary>
		/// This is fixed at 65 here, unlike the game, which reports the vehicle's real fuel level.
		/// </summary>
		public float FuelLevel { get; } = 65f;
		public float OilLevel { get; } = 5f;
		public float OilVolume => 5f;
		public float PetrolTankVolume => 65f;
		public float DirtLevel { get; set; }
		public bool HasDamageDecals { get; private set; }
		public bool CanBeVisiblyDamaged { get; set; } = true;
		public bool CanTiresBurst { get; set; } = true;
		public bool IsEngineRunning { get; set; }
		public bool IsStolen { get; set; }
		public bool NeedsToBeHotwired { get; set; }
		public bool IsSirenActive { get; set; }
		public bool IsLeftIndicatorLightOn { get; set; }
		public bool IsRightIndicatorLightOn { get; set; }
		public bool IsOnAllWheels => !IsInAir && !IsUpsideDown;
		public bool IsStopped => Speed == 0f;
		public bool IsDriveable => !IsDead && EngineHealth > 0f;
		public VehicleLockStatus LockStatus { get; set; } = VehicleLockStatus.Unlocked;
		public VehicleRoofState RoofState { get; set; }
		public RadioStation RadioStation { get; set; } = RadioStation.RadioOff;

		public Ped GetPedOnSeat(VehicleSeat seat) => Seats.TryGetValue(seat, out Ped ped) ? ped : null;

		public Ped CreatePedOnSeat(VehicleSeat seat, Model model)
		{
			Ped ped = new Ped(model, Position, Heading);
			ped.PutInto(this, seat);
			return ped;
		}

		/// <summary>
		/// This stub moves nothing and always returns true. The game places the vehicle on the
		/// ground and can fail.
		/// </summary>
		public bool PlaceOnGround() => true;

		public void BringToHalt(float stoppingDistance, int timeToStopFor, bool controlVerticalVelocity = false)
		{
			// The vehicle stops at once here. The stopping distance and time are ignored, unlike
			// the game, which brings it to a gradual halt.
			Speed = 0f;
		}

		/// <summary>
		/// This empty body does nothing here, so a halted vehicle keeps Speed 0 until something
		/// sets it again.
		/// </summary>
		public void StopBringingToHalt()
		{
		}

		public void SoundHorn(int duration)
		{
			Output.Print("sound", $"horn of {LocalizedName}");
		}

		public void Wash()
		{
			DirtLevel = 0f;
		}

		public void Repair()
		{
			BodyHealth = EngineHealth = HeliEngineHealth = HeliMainRotorHealth = HeliTailRotorHealth = 1000f;
			Health = MaxHealth;
			HasDamageDecals = false;
			IsOnFire = false;
			foreach (VehicleWheel wheel in Wheels)
			{
				wheel.Fix();
			}
		}

		// The stand-in's damage model: a knock dents the body, hurts the engine and, when hard, bursts a tyre.
		internal void ApplyDamage(float amount)
		{
			BodyHealth = System.Math.Max(0f, BodyHealth - amount);
			EngineHealth = System.Math.Max(-4000f, EngineHealth - amount * 0.5f);
			Health = System.Math.Max(0, Health - (int)(amount * 0.5f));
			HasDamageDecals = true;
			if (amount >= 300f) Wheels.First().IsBursted = true;
		}

		public override void Delete()
		{
			foreach (Ped ped in Seats.Values.ToArray())
			{
				ped.GetOut();
			}
			base.Delete();
		}
	}

	public sealed class Prop : Entity
	{
		internal Prop(Model model, Vector3 position, float heading) : base(model, position, heading, 1000)
		{
			Models.Of(model.Hash).HalfSize = new Vector3(0.2f, 0.2f, 0.2f);
		}

		public override EntityType EntityType => EntityType.Prop;
	}

	public sealed class Blip : PoolObject
	{
		Vector3 position;
		internal readonly Entity Entity;
		internal bool Announced;

		internal Blip(Entity entity, Vector3 position)
		{
			Handle = ++Host.NextHandle;
			Entity = entity;
			this.position = position;
			Host.Blips.Add(this);
		}

		public Vector3 Position
		{
			get => Entity != null ? Entity.Position : position;
			set => position = value;
		}
		public BlipSprite Sprite { get; set; } = BlipSprite.Standard;
		public BlipColor Color { get; set; }
		public BlipDisplayType DisplayType { get; set; } = BlipDisplayType.FriendMap;
		public BlipCategoryType CategoryType { get; set; }
		public string Name { get; set; }
		public float Scale { get; set; } = 1f;
		public bool IsFlashing { get; set; }
		public int FlashInterval { get; set; }
		public bool IsShortRange { get; set; }

		public bool Exists() => Host.Blips.Contains(this);

		public void Delete()
		{
			if (Host.Blips.Remove(this) && Announced) Output.Print("blip", $"removed {Describe()}");
		}

		internal string Describe()
		{
			Vector3 p = Position;
			return $"\"{Name ?? Sprite.ToString()}\" ({Sprite}, {Color}) at {p.X:0.0}, {p.Y:0.0}, {p.Z:0.0}";
		}
	}

	public class EntityBone
	{
		readonly string name;

		internal EntityBone(Entity owner, string name)
		{
			Owner = owner;
			this.name = name;
		}

		public Entity Owner { get; }
		public bool IsValid => Owner != null && Owner.Exists();

		// Bones sit on the owner; a bonnet or engine is at its front, a boot at its rear, a left wheel at that corner.
		public Vector3 Position
		{
			get
			{
				if (name.Contains("bonnet") || name.Contains("engine")) return Owner.FrontPosition;
				if (name.Contains("boot")) return Owner.RearPosition;
				if (name == "wheel_lf") return Owner.FrontPosition + Owner.LeftPosition - Owner.Position;
				if (name == "wheel_lr") return Owner.RearPosition + Owner.LeftPosition - Owner.Position;
				return Owner.Position;
			}
		}

		public static implicit operator InputArgument(EntityBone entityBone) => new InputArgument(entityBone.name);
	}

	public sealed class PedBone : EntityBone
	{
		internal PedBone(Ped owner, Bone bone) : base(owner, bone.ToString())
		{
		}
	}

	public class EntityBoneCollection
	{
		internal readonly Entity Owner;

		internal EntityBoneCollection(Entity owner)
		{
			Owner = owner;
		}

		public EntityBone this[string boneName] => new EntityBone(Owner, boneName);
	}

	public sealed class PedBoneCollection : EntityBoneCollection
	{
		internal PedBoneCollection(Ped owner) : base(owner)
		{
		}

		public PedBone this[Bone boneId] => new PedBone((Ped)Owner, boneId);
	}

	public sealed class Style
	{
		readonly Dictionary<PedComponentType, PedComponent> components = new Dictionary<PedComponentType, PedComponent>();

		public PedComponent this[PedComponentType componentId] => components.GetOrAdd(componentId);
	}

	// Nothing in the stand-in reads a ped's look, so a variation is only checked, not kept.
	public sealed class PedComponent
	{
		public bool IsVariationValid(int index, int textureIndex = 0) => index >= 0 && textureIndex >= 0;

		public bool SetVariation(int index, int textureIndex = 0) => IsVariationValid(index, textureIndex);
	}

	public sealed class Player
	{
		int money = 5000;

		internal Player(Ped character)
		{
			Character = character;
			Wanted = new Wanted();
		}

		public Ped Character { get; }
		public Wanted Wanted { get; }
		public int Money
		{
			get => money;
			set
			{
				if (value == money) return;
				money = value;
				Output.Print("money", $"${money}");
			}
		}
		/// <summary>
		/// This is always true here, unlike the game, where cutscenes or scripts can take control
		/// away from the player.
		/// </summary>
		public bool CanControlCharacter { get; } = true;
	}

	public sealed class Wanted
	{
		int level;

		public int WantedLevel
		{
			get => level;
			set
			{
				if (value == level) return;
				level = value;
				Output.Print("wanted", $"{level} stars");
			}
		}

		public void SetWantedLevelNoDrop(int newLevel)
		{
			WantedLevel = newLevel;
		}
	}

	public sealed class Weapon
	{
		internal Weapon(WeaponHash hash)
		{
			Hash = hash;
		}

		public WeaponHash Hash { get; }
		public int Ammo { get; set; }
		public bool IsHidden => Hash == WeaponHash.Unarmed;
	}

	public sealed class WeaponCollection
	{
		readonly List<Weapon> weapons = new List<Weapon> { new Weapon(WeaponHash.Unarmed) };

		public WeaponCollection()
		{
			Current = weapons[0];
		}

		public Weapon Current { get; private set; }
		public Weapon BestWeapon => weapons.Last();

		public Weapon Give(WeaponHash weaponHash, int ammoCount, bool equipNow, bool isAmmoLoaded)
		{
			Weapon weapon = weapons.FirstOrDefault(w => w.Hash == weaponHash);
			if (weapon == null) weapons.Add(weapon = new Weapon(weaponHash));
			weapon.Ammo += ammoCount;
			if (equipNow) Current = weapon;
			return weapon;
		}

		public bool Select(Weapon weapon)
		{
			if (weapon == null || !weapons.Contains(weapon)) return false;
			Current = weapon;
			return true;
		}

		public bool Select(WeaponHash weaponHash) => Select(weaponHash, true);

		public bool Select(WeaponHash weaponHash, bool equipNow) => Select(weapons.FirstOrDefault(w => w.Hash == weaponHash));
	}
}
