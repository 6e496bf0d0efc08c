/*
 * Blip settings: sprite, color and two scales, ScaleOnWheels defaulting to twice ScaleOnFoot.
 */
using GTA;
using GTA.Math;
using System.Drawing;

namespace Selvedex.ModLib {
    public sealed class BlipInfo {
        internal BlipSprite Sprite;
        internal BlipColor Color;
        internal float ScaleOnFoot     = 1.0f;
        internal float ScaleOnWheels   = 2.0f;
    }
}
