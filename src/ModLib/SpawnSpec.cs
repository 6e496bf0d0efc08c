using GTA;
using GTA.Math;
using GTA.Native;

namespace Selvedex.ModLib
{
    // Spawning and Spawnable specifics.
    public class SpawnSpec
    {
        // node finding parameters for spawning
        internal float Radius;
        /// <summary>
        /// How far a spawn point must be from view to count as hidden.
        /// </summary>
        internal float VisibilityRadius;
    }
}
