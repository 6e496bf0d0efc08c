/*
 * A Portal with a name and an on-foot-only flag, where IsGeneral is simply its inverse; the radius
 * defaults to 2.5.
 */
using GTA;
using GTA.Math;

namespace Selvedex.ModLib
{
	public sealed class GaragePortal : Portal
	{
		public readonly string Name;

		public readonly bool IsOnFootOnly;

		public bool IsGeneral
		{
			get
			{
				return !IsOnFootOnly;
			}
		}

		public GaragePortal(string name, float x, float y, float z, float heading, bool onFootOnly, float radius = 2.5f)
			: base(x, y, z, heading, radius)
		{
			Name = name;
			IsOnFootOnly = onFootOnly;
		}
	}
}
