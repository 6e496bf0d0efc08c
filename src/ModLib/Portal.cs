using GTA;
using GTA.Math;

namespace Selvedex.ModLib
{
    // a type of spawn point to help you get back, with a radius
    public class Portal : SpawnPoint
    {
        public readonly float Radius;

        public Portal(float x, float y, float z, float heading, float radius) :
            base(x, y, z, heading)
        {
            // How close one must get to this point for it to count as reached.
            Radius = radius;
        }
    }
}
