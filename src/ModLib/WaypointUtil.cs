using GTA;
using GTA.Math;
using GHash = GTA.Native.Hash;
using GNative = GTA.Native.Function;

namespace Selvedex.ModLib;

/// <summary>
/// Provides a way to programmaticaly set the player's in-game HUD waypoint.
/// </summary>
public static class WaypointUtil
{
	#region Static

	/// <summary>
	/// Sets the player's waypoint to the given position.
	/// </summary>
	/// <param name="position"></param>
	public static void SetWaypoint(Vector3 position)
	{
		// Only X and Y are passed; the waypoint has no height.
		GNative.Call(GHash.SET_NEW_WAYPOINT, position.X, position.Y);
		GNative.Call(GHash.REFRESH_WAYPOINT);
	}
	#endregion
}
