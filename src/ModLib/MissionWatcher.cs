/*
 * Compares Game.IsMissionActive with the value from the previous Watch call. HasJustBegun or
 * HasJustEnded is true for exactly one call after a change. The watcher starts off-mission, so a
 * first call made during a mission reports a start.
 */
using GTA;

namespace Selvedex.ModLib
{
	public sealed class MissionWatcher
	{
		public bool HasJustBegun
		{
			get;
			private set;
		}

		public bool HasJustEnded
		{
			get;
			private set;
		}

		public bool HasJustChanged
		{
			get
			{
				return HasJustBegun || HasJustEnded;
			}
		}

		public bool IsOnMission
		{
			get;
			private set;
		}

		public bool IsOffMission
		{
			get
			{
				return !IsOnMission;
			}
		}

		public void Watch()
		{
			bool missionActivity = Game.IsMissionActive;

			if (missionActivity && IsOffMission)
			{
				HasJustBegun = true;
			}
			else if (!missionActivity && IsOnMission)
			{
				HasJustEnded = true;
			}
			else
			{
				HasJustBegun = false;
				HasJustEnded = false;
			}

			IsOnMission = missionActivity;
		}
	}
}
