// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// Enumerations: only the members the script uses.
namespace GTA
{
	public enum AnimationFlags { None = 0, UpperBodyOnly = 1, UseFullBlending = 2 }
	public enum BlipCategoryType { }
	/// <summary>
	/// Unwritten values count up from 0 here (Blue is 1), not the game's colour indices that the
	/// real enum uses.
	/// </summary>
	public enum BlipColor { White, Blue, Michael, Franklin, Trevor }
	public enum BlipDisplayType { Hidden, FriendMap, FriendRadar }
	public enum BlipSprite { Standard, Garage, PersonalVehicleCar, PersonalVehicleBike, Mechanic }
	public enum Bone { SkelLeftHand, SkelRightHand }
	/// <summary>
	/// Numbered 0 upward in this order, not by the game's control indices as in the real enum, so a
	/// control cast to int gives other numbers here.
	/// </summary>
	public enum Control { Aim, CharacterWheel, Context, Cover, Detonate, Duck, Enter, Jump, MeleeAttackAlternate, MeleeAttackHeavy, MeleeAttackLight, Phone, SelectWeapon, SpecialAbility, SpecialAbilityPC, SpecialAbilitySecondary, VehicleAim, VehicleAttack,
		FrontendUp, FrontendDown, FrontendLeft, FrontendRight, FrontendAccept, FrontendCancel }
	public enum EnterVehicleFlags { None = 0, WarpIfDoorIsBlocked = 1, WarpIn = 2 }
	public enum EntityAnimationType { Any, Default }
	public enum EntityType { Ped, Vehicle, Prop }
	public enum FiringPattern { Default, FullAuto }
	public enum FleeAttributes { NeverFlee }
	public enum FollowNavMeshFlags { Default = 0, DontAvoidPeds = 1 }
	public enum GetClosestVehicleNodeFlags { None = 0, IncludeSwitchedOffNodes = 1 }
	public enum GetGroundHeightMode { Normal }
	public enum IntersectFlags { }
	public enum LeaveVehicleFlags { None = 0, WarpOut = 1 }
	public enum LicensePlateStyle { BlueOnWhite1 }
	public enum MarkerType { VerticalCylinder }
	public enum NavMeshRouteResult { RouteNotFound, RouteFound }
	public enum PedComponentType { Face, Hair, Torso, Legs, Special2 }
	public enum RadioStation
	{
		RadioOff = 255, LosSantosRockRadio = 0, NonStopPopFM, RadioLosSantos, ChannelX, WestCoastTalkRadio, RebelRadio, SoulwaxFM,
		EastLosFM, WestCoastClassics, BlaineCountyRadio, TheBlueArk, WorldWideFM, FlyloFM, TheLowdown, RadioMirrorPark, Space,
		VinewoodBoulevardRadio, SelfRadio, TheLab, BlondedLosSantos, LosSantosUndergroundRadio, iFruitRadio, StillSlippingLosSantos,
		KultFM, TheMusicLocker, MediaPlayer, MotomamiLosSantos
	}
	public enum ScriptedVehicleLightSetting { NoVehicleLightOverride, ForceVehicleLightsOn }
	public enum VehicleClass
	{
		/// <summary>
		/// Without Industrial and Trains, values from Utility on sit lower than the real enum's:
		/// Utility is 10 here and 11 in the game.
		/// </summary>
		Compacts, Sedans, SUVs, Coupes, Muscle, SportsClassics, Sports, Super, Motorcycles, OffRoad, Utility, Vans,
		Cycles, Boats, Helicopters, Planes, Service, Emergency, Military, Commercial, OpenWheel
	}
	public enum VehicleColor { DefaultAlloyColor, MatteBlack, HotPink }
	public enum VehicleDoorIndex { FrontLeftDoor, FrontRightDoor, BackLeftDoor, BackRightDoor, Hood, Trunk, EngineDoor }
	public enum VehicleDrivingFlags
	{
		SteerAroundStationaryVehicles = 1, SteerAroundObjects = 2, AllowGoingWrongWay = 4, GoOffRoadWhenAvoiding = 8,
		UseShortCutLinks = 16, ChangeLanesAroundObstructions = 32
	}
	public enum VehicleExtraIndex { Extra1 = 1 }
	public enum VehicleHash { }
	public enum VehicleLockStatus { None, Unlocked, Locked, LockedForPlayer, CannotBeTriedToEnter, CanBeBrokenInto }
	public enum VehicleModType { Engine = 11, Brakes = 12, Armor = 16 }
	public enum VehicleNeonLight { Left, Right, Front, Back }
	public enum VehicleRoofState { Raised = 0, Raising = 1, Lowered = 2, Lowering = 3 }
	public enum VehicleSeat { Any = -2, Driver = -1 }
	public enum VehicleToggleModType { Turbo = 18, TireSmoke = 20, XenonHeadlights = 22 }
	public enum VehicleType { None = -1, Automobile, Bike, QuadBike, Bicycle, Boat, Helicopter, Plane }
	public enum VehicleWheelType { Sport }
	public enum VehicleWindowIndex
	{
		FrontLeftWindow, FrontRightWindow, BackLeftWindow, BackRightWindow, ExtraWindow1, ExtraWindow2, ExtraWindow3, ExtraWindow4
	}
	public enum VehicleWindowTint { None }
	public enum WeaponHash { Unarmed, Pistol, SMG, PumpShotgunMk2, FireExtinguisher }
	public enum Weather { Clear, Raining, ThunderStorm, Snowing, Blizzard, Snowlight }
}

namespace GTA.UI
{
	public enum Alignment { Left, Right }
	public enum FeedTextIcon { ChatBox }
	public enum Font { HouseScript, ChaletComprimeCologne, Pricedown }
	public enum HudComponent { AreaName, Cash }
}

namespace GTA.Native
{
	public enum Hash : ulong
	{
		/// <summary>
		/// Numbered 1 upward here; the real members are the natives' hashes.
		/// </summary>
		ATTACH_ENTITY_TO_ENTITY = 1, BEGIN_TEXT_COMMAND_THEFEED_POST, CAN_VEHICLE_RECEIVE_CB_RADIO, CLEAR_ENTITY_LAST_VEHICLE, DOES_EXTRA_EXIST,
		END_TEXT_COMMAND_THEFEED_POST_MESSAGETEXT, END_TEXT_COMMAND_THEFEED_POST_TICKER, GET_DRIFT_TYRES_SET, GET_INTERIOR_FROM_ENTITY,
		GET_PLAYER_RADIO_STATION_NAME, GET_VEHICLE_NEON_ENABLED, GET_VEHICLE_XENON_LIGHT_COLOR_INDEX, HAS_MODEL_LOADED, IS_INTERIOR_READY,
		IS_IPL_ACTIVE, IS_MOBILE_PHONE_CALL_ONGOING, IS_PED_RUNNING_MOBILE_PHONE_TASK, IS_RADIO_RETUNING, IS_VALID_INTERIOR,
		IS_VEHICLE_EXTRA_TURNED_ON, REFRESH_WAYPOINT, REMOVE_IPL, REQUEST_IPL, REQUEST_MODEL, SET_DRIFT_TYRES, SET_EMITTER_RADIO_STATION,
		SET_INTERIOR_ACTIVE, SET_MODEL_AS_NO_LONGER_NEEDED, SET_NEW_WAYPOINT, SET_STATIC_EMITTER_ENABLED, SET_VEHICLE_ALARM, SET_VEHICLE_EXTRA,
		SET_VEHICLE_LIGHTS, SET_VEHICLE_NEON_ENABLED, SET_VEHICLE_RADIO_LOUD, SET_VEHICLE_XENON_LIGHT_COLOR_INDEX, SHOULD_USE_METRIC_MEASUREMENTS,
		STOP_ENTITY_FIRE, STOP_FIRE_IN_RANGE, _GET_MAKE_NAME_FROM_VEHICLE_MODEL, _GET_TEXT_SCALE_HEIGHT
	}
}
