// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// Tasks: a ped reaches its goal after a short span of game time (a walk after the time its way takes at walking pace); animations end after that span too.
using System;
using GTA.Math;
using StandIn;

namespace GTA
{
	public sealed class TaskInvoker
	{
		const int Span = 2000;
		readonly Ped ped;

		internal TaskInvoker(Ped ped)
		{
			this.ped = ped;
		}

		Job Start(string name, int duration, Action finish = null, Entity target = null, Action<float> step = null)
		{
			ped.Job = new Job
			{
				Name = name,
				EndsAt = duration < 0 ? -1 : Host.GameTime + duration,
				Finish = finish,
				Target = target,
				Step = step,
			};
			return ped.Job;
		}

		public void ClearAll()
		{
			ped.Job = null;
		}

		public void Combat(Ped target)
		{
			Start("Combat", -1, target: target);
		}

		public void CruiseWithVehicle(Vehicle vehicle, float speed, VehicleDrivingFlags drivingFlags)
		{
			vehicle.Speed = speed;
			Start("CruiseWithVehicle", -1, target: vehicle, step: seconds => vehicle.Position += vehicle.ForwardVector * (vehicle.Speed * seconds));
		}

		public void DriveTo(Vehicle vehicle, Vector3 target, float speed, VehicleDrivingFlags drivingFlags, float radius)
		{
			// The vehicle pulls up radius metres short of the target, on its way from where it starts.
			Vector3 way = target - vehicle.Position;
			Vector3 stop = way.Length() > radius ? target - way.Normalized * radius : vehicle.Position;
			vehicle.Speed = speed;
			vehicle.Heading = way.ToHeading();
			Start("DriveTo", Span, () =>
			{
				vehicle.Position = stop;
				vehicle.Speed = 0f;
			}, vehicle);
		}

		public void EnterVehicle(Vehicle vehicle, VehicleSeat seat = VehicleSeat.Any, int timeout = -1, float speed = 1f, EnterVehicleFlags flag = EnterVehicleFlags.None)
		{
			if ((flag & EnterVehicleFlags.WarpIn) != 0)
			{
				ped.Job = null;
				ped.PutInto(vehicle, seat);
				return;
			}
			Start("EnterVehicle", Span, () => ped.PutInto(vehicle, seat), vehicle);
		}

		/// <summary>
		/// radius, timeBeforeWarp and the navigation flags are ignored here; the ped always ends
		/// exactly on the position.
		/// </summary>
		public void FollowNavMeshTo(Vector3 position, PedMoveBlendRatio? moveBlendRatio = null, int timeBeforeWarp = -1, float radius = 0.25f,
			FollowNavMeshFlags navigationFlags = FollowNavMeshFlags.Default, float finalHeading = 40000f)
		{
			// The ped walks a straight line at walking pace, so a longer way takes longer (a short one still takes the span).
			Vector3 from = ped.Position;
			Vector3 way = position - from;
			ped.Heading = way.ToHeading();
			ped.Speed = 1.5f;
			int duration = System.Math.Max(Span, (int)(way.Length() / ped.Speed * 1000f));
			float walked = 0f;
			Start("FollowNavMeshTo", duration, () =>
			{
				ped.Position = position;
				ped.Speed = 0f;
				if (finalHeading != 40000f) ped.Heading = finalHeading;
			}, step: seconds =>
			{
				walked = System.Math.Min(1f, walked + seconds * 1000f / duration);
				ped.Position = from + way * walked;
			});
		}

		public void LeaveVehicle(LeaveVehicleFlags flags = LeaveVehicleFlags.None)
		{
			if (!ped.IsInVehicle()) return;
			if ((flags & LeaveVehicleFlags.WarpOut) != 0)
			{
				ped.Job = null;
				ped.GetOut();
				return;
			}
			Start("LeaveVehicle", Span / 2, ped.GetOut, ped.CurrentVehicle);
		}

		public void LeaveVehicle(Vehicle vehicle, bool closeDoor)
		{
			if (ped.IsInVehicle(vehicle)) LeaveVehicle();
		}

		// Nothing in the stand-in reads where a ped looks.
		public void LookAt(Entity target)
		{
		}

		public void PlayAnimation(string animDict, string animName)
		{
			PlayAnimation(new CrClipAsset(animDict, animName), AnimationBlendDelta.NormalBlendIn, AnimationBlendDelta.NormalBlendOut, -1, AnimationFlags.None);
		}

		public void PlayAnimation(CrClipAsset crClipAsset, AnimationBlendDelta blendInDelta, AnimationBlendDelta blendOutDelta, int duration, AnimationFlags flags)
		{
			Start("PlayAnimation", duration < 0 ? Span : duration).Clip = crClipAsset;
		}

		public void PlayAnimationAdvanced(CrClipAsset crClipAsset, Vector3 position, Vector3 rotation, AnimationBlendDelta? blendInDelta = null,
			AnimationBlendDelta? blendOutDelta = null, int timeToPlay = -1, AnimationFlags flags = AnimationFlags.None)
		{
			ped.Position = position;
			ped.Heading = rotation.Z;
			// The blend deltas passed in are dropped in favour of the normal ones, whereas the
			// library hands the given ones to the game.
			PlayAnimation(crClipAsset, AnimationBlendDelta.NormalBlendIn, AnimationBlendDelta.NormalBlendOut, timeToPlay, flags);
		}

		public void ShootAt(Vector3 position, int duration = -1, FiringPattern pattern = FiringPattern.Default)
		{
			ped.Heading = (position - ped.Position).ToHeading();
			Start("ShootAt", duration < 0 ? Span : duration);
		}

		public void StandStill(int duration)
		{
			Start("StandStill", duration);
		}

		/// <summary>
		/// The heading is set at once, duration is ignored and no job starts. In the game, the ped
		/// is given a turn task that it carries out over time.
		/// </summary>
		public void TurnTo(Entity target, int duration = -1)
		{
			ped.Heading = (target.Position - ped.Position).ToHeading();
		}

		public void Wander(float heading = 40000f, bool keepMovingWhilstWaitingForFirstPath = false)
		{
			if (heading != 40000f) ped.Heading = heading;
			ped.Speed = 1.4f;
			Start("Wander", -1, step: seconds => ped.Position += ped.ForwardVector * (ped.Speed * seconds));
		}
	}

	public readonly struct CrClipAsset : IEquatable<CrClipAsset>
	{
		public CrClipAsset(string clipDictName, string animName)
		{
			ClipDictionary = new CrClipDictionary(clipDictName);
			ClipName = animName;
		}

		public CrClipDictionary ClipDictionary { get; }
		public string ClipName { get; }

		public bool Equals(CrClipAsset other) => ClipDictionary.Name == other.ClipDictionary.Name && ClipName == other.ClipName;
		public override bool Equals(object obj) => obj is CrClipAsset other && Equals(other);
		public override int GetHashCode() => (ClipDictionary.Name + "/" + ClipName).GetHashCode();
		public static bool operator ==(CrClipAsset left, CrClipAsset right) => left.Equals(right);
		public static bool operator !=(CrClipAsset left, CrClipAsset right) => !left.Equals(right);
	}

	// Animation dictionaries load at once.
	public readonly struct CrClipDictionary
	{
		public CrClipDictionary(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public bool IsLoaded => Name != null;

		public void Request()
		{
		}

		public void MarkAsNoLongerNeeded()
		{
		}
	}

	public readonly struct AnimationBlendDelta
	{
		/// <summary>
		/// The value is dropped in this stub, unlike the library, whose AnimationBlendDelta keeps
		/// it.
		/// </summary>
		public AnimationBlendDelta(float value)
		{
		}

		public static AnimationBlendDelta NormalBlendIn => new AnimationBlendDelta(8f);
		public static AnimationBlendDelta NormalBlendOut => new AnimationBlendDelta(-8f);
	}

	public readonly struct PedMoveBlendRatio
	{
		public PedMoveBlendRatio(float value)
		{
		}
	}
}
