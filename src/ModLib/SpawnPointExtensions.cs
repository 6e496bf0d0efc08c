/*
 * Teleport extension methods for an entity, vehicle or ped, each passing the object to the spawn
 * point's SendHere along with the optional clearArea value, 0 by default.
 */
using GTA;
using GTA.Math;
namespace Selvedex.ModLib
{
    public static class SpawnPointExtensions
    {
        public static void Teleport(this Entity e, SpawnPoint p, float clearArea = 0)
        {
            p.SendHere(e, clearArea);
        }
        public static void Teleport(this Vehicle e, SpawnPoint p, float clearArea = 0)
        {
            p.SendHere(e, clearArea);
        }
        public static void Teleport(this Ped e, SpawnPoint p, float clearArea = 0)
        {
            p.SendHere(e, clearArea);
        }
    }
}
