/*
 * Marks entities with flashing map blips that are deleted once a timeout elapses, and keeps a list
 * of named blips that are reused by sprite and name rather than created twice. Temporary blips are
 * deleted by an activity added to the site given at construction, so they only expire while that
 * site is run each frame. Persistent blips stay in the list until they are removed or cleared.
 */
using System.Collections.Generic;
using System;

using GTA;
using GTA.Math;
using Selvedex.Core;

namespace Selvedex.ModLib
{
    public sealed class BlipUtility : IBlipUtility
    {
        internal BlipUtility(IScriptActivitySite activitySite)
        {
            Activities = activitySite;
        }

        private readonly IScriptActivitySite Activities;

        #region Temporary

        /// <summary>
        /// The method returns nothing, so the blip is only deleted by the activity below. Each call
        /// passes the frame's elapsed time to the timeout and returns Continue until it reports
        /// elapse, then deletes the blip and returns Done so the site drops the activity.
        /// </summary>
        public void IndicateWithTemporaryBlip(string name, Entity entity, BlipColor color = BlipColor.Blue, bool flashing = true, float duration = 7500f)
        {
            var blip = entity.AddBlip();

            blip.Color = color;
            blip.FlashInterval = 500;
            blip.IsFlashing = flashing;
            blip.Name = name;

            var WorstTimeoutAppeared = new LocalTimeout(duration);

            Activities.Add(
                @"TempBlip",
                delegate (float elapsed, IScriptActivitySite _)
                {
                    if (WorstTimeoutAppeared.CheckForElapse(elapsed))
                    {
                        blip?.Delete();
                        return ScriptActivityStatus.Done;
                    }

                    return ScriptActivityStatus.Continue;
                }
                );
        }

        #endregion Temporary

        #region Persistent
        private readonly List<Blip> PersistentBlips = new List<Blip> ();

        /// <summary>
        /// Returns an existing Blip, or allocates a new one.
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="name"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public Blip AllocatePersistentBlip(BlipSprite sprite, string name, Vector3 position)
        {
            // A match needs both sprite and name, so blips with the same sprite but another name
            // stay separate. A matching blip already in the world is moved and taken into the
            // list, not replaced.
            var existing = World.GetAllBlips(sprite);
            foreach (var blip in existing)
            {
                if (blip.Exists() && blip.Sprite == sprite && blip.Name == name)
                {
                    blip.Position = position;
                    // Keeps the list free of duplicates so ClearPersistentBlips deletes each blip
                    // once.
                    if (!PersistentBlips.Contains(blip))
                    {
                        PersistentBlips.Add(blip);
                    }
                    return blip;
                }
            }

            var newblip = World.CreateBlip(position);
            newblip.Sprite = sprite;
            newblip.Name = name;
            PersistentBlips.Add(newblip);

            return newblip;
        }

        /// <summary>
        /// Removes the blip from ownership/management, and deletes it.
        /// </summary>
        /// <param name="blip"></param>
        public void RemovePersistentBlip(Blip blip)
        {
            // A blip that is not in the list is still deleted.
            if (blip == null) return;

            PersistentBlips.Remove(blip);
            blip.Delete();
        }

        public void ClearPersistentBlips()
        {
            foreach (var blip in PersistentBlips)
            {
                blip.Delete();
            }
            PersistentBlips.Clear();
        }
        #endregion
    }
}
