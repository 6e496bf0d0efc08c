/*
 * Plays a key-fob lock or unlock performance by the player character and then asks the
 * LockedVehicleManager to lock or unlock the target vehicle. cr builds a timed sequence: holster
 * any weapon, attach a fob prop to the right hand with a short upper-body animation, signal with
 * horn and lights, then delete the prop, apply Option and wait for the animation to end. Watch
 * runs each frame of the sequence, suppressing player inputs and aborting with Reset if the
 * character or vehicle stops existing. The fields hold the state of the one current performance.
 */
using GTA;
using GTA.Native;
using LemonUI;
using LemonUI.Menus;
using Selvedex.Bebop;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
	public sealed partial class LockPerformer
	{
		private readonly IMainScript Main;
		private readonly WorkSite Bebop;
		private readonly LockedVehicleManager Manager;

		#region Properties

		private Ped PlayerCharacter;
		private WeaponHash PlayerWeapon;
		private Vehicle TargetVehicle;
		private LockOption Option;
		internal bool IsPerforming { get; private set; }
		/// <summary>
		/// Set by Watch when Enter is pressed during an unlock.
		/// </summary>
		private bool EnterWhenDone;
		/// <summary>
		/// Created in cr and deleted before the lock operation runs.
		/// </summary>
		private Prop FobProp;

		#endregion
		#region Import

		private readonly CrClipAsset Anim = new CrClipAsset("anim@mp_player_intmenu@key_fob@", "fob_click");
		private readonly Model FobModel = new Model("lr_prop_carkey_fob");

		#endregion
		#region Constructor

		internal LockPerformer(LockedVehicleManager manager)
		{
			Main = manager.Main;
			Bebop = Main.Bebop;
			Manager = manager;
		}

		/// <summary>
		/// Game objects are cleaned up first, then every performance field goes back to its idle
		/// value.
		/// </summary>
		internal void Reset()
		{
			ResetGameObjects();

			IsPerforming = false;
			PlayerCharacter = null;
			PlayerWeapon = WeaponHash.Unarmed;
			TargetVehicle = null;
			Option = LockOption.None;
			EnterWhenDone = false;
		}
		#endregion
		#region Routines

		/// <summary>
		/// DisableControlThisFrame lasts one frame, so the same inputs are disabled again on every
		/// frame of the sequence.
		/// </summary>
		private void Watch(Continuity c)
		{
			// Suspend inputs until this sequence is over.
			Game.DisableControlThisFrame(GTA.Control.Enter);
			Game.DisableControlThisFrame(GTA.Control.SelectWeapon);
			Game.DisableControlThisFrame(GTA.Control.Aim);
			Game.DisableControlThisFrame(GTA.Control.Jump);
			Game.DisableControlThisFrame(GTA.Control.Phone);
			Game.DisableControlThisFrame(GTA.Control.CharacterWheel);
			Game.DisableControlThisFrame(GTA.Control.MeleeAttackLight);
			Game.DisableControlThisFrame(GTA.Control.MeleeAttackAlternate);
			Game.DisableControlThisFrame(GTA.Control.MeleeAttackHeavy);
			Game.DisableControlThisFrame(GTA.Control.Cover);
			Game.DisableControlThisFrame(GTA.Control.VehicleAim);
			Game.DisableControlThisFrame(GTA.Control.VehicleAttack);
			Game.DisableControlThisFrame(GTA.Control.SpecialAbility);
			Game.DisableControlThisFrame(GTA.Control.SpecialAbilitySecondary);
			Game.DisableControlThisFrame(GTA.Control.SpecialAbilityPC);
			Game.DisableControlThisFrame(GTA.Control.Duck);
			Game.DisableControlThisFrame(GTA.Control.Detonate);

			// NOTE: Teardown is dependent on the PlayerCharacter and the TargetVehicle being accessible.
			if (PlayerCharacter != null && PlayerCharacter.Exists() && TargetVehicle != null && TargetVehicle.Exists())
			{
				if (Option == LockOption.Unlock && !EnterWhenDone && Game.IsControlPressed(GTA.Control.Enter))
				{ // Pressing Enter during unlock performs entry after the animation finishes.
					EnterWhenDone = true;
				}
			}
			else
			{
				// The abort stops the sequence before Reset clears the fields its later steps
				// would use.
				c.DeclareAbort();
				Reset();
			}
		}

		/// <summary>
		/// Timing: the fob clicks during a 700 ms animation, and the lights start 500 ms in. A lock
		/// signals once for 200 ms. An unlock signals twice with a 50 ms gap (450 ms in total)
		/// before the operation runs.
		/// </summary>
		private void cr(StartCommand Start)
		{
			Start
				.withWatch(Watch)
				// Unarm player
				.If(_ => PlayerWeapon != WeaponHash.Unarmed).Begin
				.Do((c) =>
				{
					// The 100 ms wait gives the weapon switch time to start before the
					// hidden-weapon await.
					PlayerCharacter.Weapons.Select(WeaponHash.Unarmed);
				})
					.Wait(100)
				
				.End
				// Draw and prepare the fob.
				.Await(_ => PlayerCharacter.Weapons.Current.IsHidden).Do(_ =>
				{
					// The prop is spawned at the character's position and then attached to the
					// right-hand bone with fixed offsets and rotation.
					FobProp = World.CreateProp(FobModel, PlayerCharacter.Position, false, false);
					Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY, FobProp, PlayerCharacter, PlayerCharacter.Bones[Bone.SkelRightHand],
						0.14f, 0.03f, -0.02f,
						-90.0f, 0.0f, 0.0f,
						true, true, false, true, 1, true);
					PlayerCharacter.Task.PlayAnimation(Anim,
						AnimationBlendDelta.NormalBlendIn, AnimationBlendDelta.NormalBlendOut,
						700, AnimationFlags.UpperBodyOnly | AnimationFlags.UseFullBlending);
				})
				// Watch the animation so that we know when it's OK to lock or unlock.
				.Wait(500)
				// Honk and flash once for Lock, twice for Unlock.
				.If(_ => Option == LockOption.Lock).Begin
					.Do(_ => TargetVehicle.SoundHorn(100))
					.Do(_ => Function.Call(Hash.SET_VEHICLE_LIGHTS, TargetVehicle, ScriptedVehicleLightSetting.ForceVehicleLightsOn))
					.Wait(200)
					.Do(_ => Function.Call(Hash.SET_VEHICLE_LIGHTS, TargetVehicle, ScriptedVehicleLightSetting.NoVehicleLightOverride))
				.End.Else().Begin
					.Do(_ => TargetVehicle.SoundHorn(100))
					.Do(_ => Function.Call(Hash.SET_VEHICLE_LIGHTS, TargetVehicle, ScriptedVehicleLightSetting.ForceVehicleLightsOn))
					.Wait(200)
					.Do(_ => Function.Call(Hash.SET_VEHICLE_LIGHTS, TargetVehicle, ScriptedVehicleLightSetting.NoVehicleLightOverride))
					.Wait(50)
					.Do(_ => TargetVehicle.SoundHorn(100))
					.Do(_ => Function.Call(Hash.SET_VEHICLE_LIGHTS, TargetVehicle, ScriptedVehicleLightSetting.ForceVehicleLightsOn))
					.Wait(200)
					.Do(_ => Function.Call(Hash.SET_VEHICLE_LIGHTS, TargetVehicle, ScriptedVehicleLightSetting.NoVehicleLightOverride))
				.End
				// Put away the fob and perform the operation.
				.Do(_ =>
				{
					// With LockOption.None, the switch calls neither Lock nor Unlock, so only the
					// fob cleanup happens.
					FobProp?.Delete();
					FobModel.MarkAsNoLongerNeeded();
					switch (Option)
					{
						case LockOption.Lock: Manager.Lock(TargetVehicle); break;
						case LockOption.Unlock: Manager.Unlock(TargetVehicle); break;
					}
				})
				// Wait for the animation to end and retake control.
				.Await(_ => !PlayerCharacter.IsPlayingAnimation(Anim, EntityAnimationType.Any)).withTimeout(1000)
				.Do(CompletePerformance)
				.Finish();
		}
		#endregion
	}
}
