/*
 * Holds a spawn radius and a visibility radius, internal to this assembly.
 */
using GTA;
using GTA.Math;

namespace Selvedex.ModLib;

public class SpawnInfo
{
    internal float Radius;
    internal float VisibilityRadius;
}
