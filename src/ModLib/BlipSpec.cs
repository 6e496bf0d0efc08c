using GTA;
using GTA.Math;

namespace Selvedex.ModLib;

/// <summary>
/// A blip specification to use for each map blip creation request.
/// </summary>
public sealed class BlipSpec
{
	/// <summary>
	/// Internal fields, set only from within this assembly.
	/// </summary>
	internal BlipSprite Sprite;
	internal BlipColor Color;
	internal float ScaleOnFoot = 1.0f;
	/// <summary>
	/// Vehicle blips default to twice the on-foot scale.
	/// </summary>
	internal float ScaleOnWheels = 2.0f;
}
