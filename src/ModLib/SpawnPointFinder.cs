/*
 * Probes points on rings around From for a vehicle node position with heading that IsScreenVisible
 * rejects at OutOfVisibilityRadius, returning null when no probe succeeds.
 */
using GTA;
using GTA.Math;
using GTA.Native;

namespace Selvedex.ModLib
{
    public sealed class SpawnPointFinder
    {
        public Vector3 From;
        public float RadiusMin;
        public float RadiusMax;
        public float RadiusIncrement;
        public float OutOfVisibilityRadius;
        public bool SwitchedOffNodes;

        public SpawnPoint FromVehicleNodes()
        {
            // Node rank is the outer loop, so every radius and direction is tried with the closest
            // node before the second closest, up to the tenth.
            for (int nthClosest = 0; nthClosest < 10; ++nthClosest)
            {
                // RadiusIncrement must be positive or this loop never ends; e.g. min 10, max 30
                // and step 10 give radii 10, 20 and 30, so 90 probes per rank.
                for (float radius = RadiusMin; radius <= RadiusMax; radius += RadiusIncrement)
                {
                    for (int step = 0; step < 30; ++step) // twelve degrees apart, so 30 directions per radius
                    {
                        float angleradians = (float)(step * 12f * System.Math.PI / 180);
                        Vector3 tryNear = new Vector3(
                            From.X + radius * (float)System.Math.Cos(angleradians),
                            From.Y + radius * (float)System.Math.Sin(angleradians),
                            From.Z);
                        if (PathFind.GetNthClosestVehicleNodePositionWithHeading(
                                tryNear, nthClosest, out Vector3 trySafe, out float heading, out int _,
                                SwitchedOffNodes ? GetClosestVehicleNodeFlags.IncludeSwitchedOffNodes : GetClosestVehicleNodeFlags.None,
                                3.0f, 0f)
                            && !trySafe.IsScreenVisible(OutOfVisibilityRadius))
                        {
                            return new SpawnPoint(trySafe, heading);
                        }
                    }
                }
            }
            return null;
        }
    }
}
