using GTA.Math;

namespace Selvedex.ModLib;

public partial class SpawnPoint
{
	/// <summary>
	/// Checks whether position is within distance of this point; exactly at the distance counts as near.
	/// </summary>
	/// <param name="position"></param>
	/// <param name="distance"></param>
	/// <returns></returns>
	public bool IsNear(Vector3 position, float distance = DEFAULT_NEAR_RADIUS)
	{
		return Position.DistanceTo(position) <= distance;
	}
}
