/*
 * Vector helpers for direction, heading, on-screen visibility, distance in approximate feet, and a
 * test for positions outside a fixed height band.
 */
using GTA.Math;
using GTA.UI;

namespace Selvedex.ModLib
{
    public static class Vector3Extensions
    {
        /// <summary>
        /// Both bounds are inclusive: a Z of -45 or below, or 900 or above, counts as disjoint, so
        /// Z = 900 is disjoint but Z = 899.9 is not.
        /// </summary>
        public static readonly float DisjointAtZLow = -45f;
        public static readonly float DisjointAtZHigh = 900f;

        public static Vector3 NormalizedVectorToward(this Vector3 source, Vector3 target)
        { 
            return (target - source).Normalized;
        }

        public static float HeadingToward(this Vector3 source, Vector3 target)
        {
            return source.NormalizedVectorToward(target).ToHeading();
        }

        public static bool IsScreenVisible(this Vector3 position, float radius)
        {
            return Screen.IsSphereVisible(position, radius);
        }

        public static long DistanceToInApproxFeet(this Vector3 position, Vector3 other)
        {
            // The conversion from meters to feet and its rounding happen in DistanceUtil.
            return DistanceUtil.GetApproxFeetFromMeters(position.DistanceTo(other));
        }

        public static bool IsDisjoint(this Vector3 position)
        {
            return position.Z <= Vector3Extensions.DisjointAtZLow 
                || position.Z >= Vector3Extensions.DisjointAtZHigh;
        }
    }
}
