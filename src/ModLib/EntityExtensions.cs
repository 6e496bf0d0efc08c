using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace Selvedex.ModLib
{
    public static class EntityExtensions
    {
        public static Vector3 RearwardOf(this Entity entity, float distance)
        {
            return entity.Position - entity.ForwardVector * distance;
        }

        public static Vector3 ForwardOf(this Entity entity, float distance)
        {
            return entity.Position + entity.ForwardVector * distance;
        }

        public static Vector3 LeftOf(this Entity entity, float distance)
        {
            // Left is the negated right vector, so these offsets follow the entity's own rotation,
            // not world axes.
            return entity.Position - entity.RightVector * distance;
        }

        public static Vector3 RightOf(this Entity entity, float distance)
        {
            return entity.Position + entity.RightVector * distance;
        }

        public static Vector3 UpwardOf(this Entity entity, float distance)
        {
            return entity.Position + entity.UpVector * distance;
        }

        public static Vector3 DownwardOf(this Entity entity, float distance)
        {
            return entity.Position - entity.UpVector * distance;
        }

        public static bool IsFacingToward(this Entity entity, Entity other)
        {
            // Zero tolerance means the rounded headings must match exactly.
            return IsFacingToward(entity, other.Position, 0.0f);
        }

        public static bool IsFacingToward(this Entity entity, Vector3 position, float withinDegrees = 0.0f)
        {
            // Headings are rounded up to whole degrees before comparing, so 10.2 and 10.9 both
            // become 11.
            double heading1 = Math.Ceiling(entity.ForwardVector.ToHeading());
            double heading2 = Math.Ceiling(entity.Position.HeadingToward(position));
            // Wrap-around is handled: headings 359.5 and 0.2 round to 360 and 1, which differ
            // by 1.
            double difference = Math.Abs(heading1 - heading2) % 360.0;
            return Math.Min(difference, 360.0 - difference) <= withinDegrees;
        }

        /// <summary>
        /// Whether there is an object really close in front.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static bool IsObstructedForward(this Entity entity, float distance)
        {
            Vector3 source = entity.Position;
            Vector3 direction = entity.ForwardVector;
            Vector3 target = source + direction * distance;
            // The same flag value is used by every obstruction check here; the entity itself is
            // excluded from the ray.
            IntersectFlags flag = (IntersectFlags)511;
            return World.Raycast(source, target, flag, entity).DidHit;
        }

        /// <summary>
        /// Whether there is an object really close in rear.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static bool IsObstructedRearward(this Entity entity, float distance)
        {
            Vector3 source = entity.Position;
            Vector3 target = entity.RearwardOf(distance);
            IntersectFlags flag = (IntersectFlags)511;
            return World.Raycast(source, target, flag, entity).DidHit;
        }

        /// <summary>
        /// Whether there is an object really close on the left.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static bool IsObstructedLeft(this Entity entity, float distance)
        {
            Vector3 source = entity.Position;
            Vector3 target = entity.LeftOf(distance);
            IntersectFlags flag = (IntersectFlags)511;
            return World.Raycast(source, target, flag, entity).DidHit;
        }

        /// <summary>
        /// Whether there is an object really close on the left of the bone.
        /// </summary>
        /// <param name="bone"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static bool IsObstructedLeft(this EntityBone bone, float distance)
        {
            // An invalid bone reports no obstruction instead of failing.
            if (!bone.IsValid) { return false; }
            Entity entity = bone.Owner;
            Vector3 source = bone.Position;
            // Left is taken from the owner's orientation, measured from the bone's own position.
            Vector3 target = source - entity.RightVector * distance;
            IntersectFlags flag = (IntersectFlags)511;
            return World.Raycast(source, target, flag, entity).DidHit;
        }

        /// <summary>
        /// Grabs the nearest street position for the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The street position. Note that this boasts `Vector3.Zero` when no street could be inferred, like in the sea or in the wilderness.</returns>
        public static Vector3 GetNearestStreetPosition(this Entity entity)
        {
            // Both lookups are taken so the nearer of the two results can be used.
            PathFind.GetClosestVehicleNodePosition(entity.Position, out Vector3 closestVNode, 0, 3f, 0f);
            Vector3 nextPosition = World.GetNextPositionOnStreet(entity.Position);

            // Zero from both lookups means no street was found; zero from only one still loses the
            // distance test below unless the entity is near the world origin.
            if (nextPosition == Vector3.Zero && closestVNode == Vector3.Zero) { return Vector3.Zero; }
            // Ties go to the closest vehicle node.
            if (nextPosition.DistanceTo(entity.Position) < closestVNode.DistanceTo(entity.Position)) { return nextPosition; }
            return closestVNode;
        }

        /// <summary>
        /// Grabs the last known Interior From Their Position
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The interior the entity was just in, or 0 if they are outdoors or cannot be found in an interior.</returns>
        public static int GetCurrentInteriorId(this Entity entity)
        {
            // Passes the raw handle, while the overload below passes the entity itself.
            return Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, (InputArgument)entity.Handle);
        }

        /// <summary>
        /// Determines whether entity is within an interior. 
        /// It really shouldn't matter whether the entity is an interior or not, because
        /// Interior IDs seem to map to serial interior IDs (dynamic) even if the interior proxy ID they were created from was static.
        /// The interior ID is 0 when not in an interior.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="interiorId"></param>
        /// <returns></returns>
        public static bool IsWithinAnInterior(this Entity entity, out int interiorId, out bool isDynamic)
        {
            // A null or missing entity is reported as outdoors with id 0.
            if (entity == null || !entity.Exists())
            {
                interiorId = 0;
                isDynamic = false;
                return false;
            }

            interiorId = Function.Call<int>(Hash.GET_INTERIOR_FROM_ENTITY, (InputArgument)entity);
            if (interiorId == 0)
            {
                isDynamic = false;
                return false;
            }
            else
            {
                // The flag reports interior readiness from the ready native rather than reading a
                // dynamic property.
                isDynamic = Function.Call<bool>(Hash.IS_INTERIOR_READY, (InputArgument)interiorId);
                return true;
            }
        }

        public static float DistanceTo(this Entity entity, Vector3 position)
        {
            // NaN signals a missing entity; every comparison with NaN is false, so range checks
            // will fail.
            if (entity == null || !entity.Exists()) { return float.NaN; }
            return entity.Position.DistanceTo(position);
        }

        public static float DistanceTo(this Entity entity, Entity other)
        {
            // Either side missing yields NaN instead of throwing.
            if (entity == null || !entity.Exists() || other == null || !other.Exists()) { return float.NaN; }
            return entity.Position.DistanceTo(other.Position);
        }
    }
}
