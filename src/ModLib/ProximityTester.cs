/*
 * Tracks whether successive distance readings toward a target are shrinking, sampled at a fixed
 * interval for a limited total time, with an optional map blip. Activate must run first because it
 * creates the interval timer. Each tick the caller checks CheckForUpdateInterval, passes a
 * distance to Update when it returns true, and stops on CheckForTimeout or MarkAsFailed.
 */
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using Font = GTA.UI.Font;
using Selvedex.Core;
using Selvedex.Bebop;

namespace Selvedex.ModLib
{
    public sealed class ProximityTester : ContinuousState
    {
        // we must set these
        public int UpdateCount;
        public int UpdatesHotter;
        public float LastDistance;
        public float Duration;
        public double TotalElapsed;
        public ITimeout Interval;
        public Blip Blip;

        private bool Failed;

        // calculated
        public int UpdatesColder { get { return UpdateCount - UpdatesHotter; } }
        /// <summary>
        /// The share of updates that got closer: 3 closer out of 4 gives 0.75 and a ColdIndex of
        /// 0.25. With no updates both are 0, and an unchanged distance counts as colder.
        /// </summary>
        public float HeatIndex { get { return UpdateCount <= 0 ? 0 : ((float)(UpdatesHotter))/UpdateCount; } }
        public float ColdIndex { get { return UpdateCount <= 0 ? 0 : (1-HeatIndex); } }

        public void Activate(Continuity continuity, float interval, float duration, float initialDistance)
        {
            Activate(continuity);
            Interval = new LocalTimeout(interval);
            Duration = duration;
            LastDistance = initialDistance;
        }

        /// <summary>
        /// Counters, failure state and the blip are reset only when the base deactivation succeeds.
        /// </summary>
        public override bool Deactivate()
        {
            if (!base.Deactivate()) return false;
            Interval = null;
            TotalElapsed = 0;
            Duration = 0;
            UpdateCount = 0;
            UpdatesHotter = 0;
            LastDistance = 0;
            Failed = false;
            UndoBlip();
            return true;
        }

        private void UndoBlip()
        {
            if (Blip != null && Blip.Exists())
            {
                Blip.Delete();
                Blip = null;
            }
        }

        /// <summary>
        /// Advances the timer by the last frame's time; when it fires, its elapsed time is added to
        /// TotalElapsed, which CheckForTimeout compares with Duration.
        /// </summary>
        public bool CheckForUpdateInterval()
        {
            Interval.Elapse(Continuity.LastElapsed);
            if (Interval.IsElapsed)
            {
                TotalElapsed += Interval.Elapsed;
                Interval.Reset();
                return true;
            }
            return false;
        }

        public bool CheckForTimeout()
        {
            return TotalElapsed >= Duration;
        }

        public void MarkAsFailed()
        {
            Failed = true;
            UndoBlip();
        }

        public bool IsFailed { get { return Failed; } }

        public void Update(float distance)
        {
            UpdateCount++;
            // Each distance is compared with the previous update, or with the value set by
            // Activate() on the first update.
            if (distance < LastDistance)
            {
                UpdatesHotter++;
            }
            LastDistance = distance;
        }

        public void CreateBlip(Vector3 position, string name = null)
        {
            // An existing blip is kept, so repeated calls create only one.
            if (Blip != null) return;

            Blip = World.CreateBlip(position);
            Blip.Color = BlipColor.Blue;
            if (!string.IsNullOrEmpty(name))
            {
                Blip.Name = name;
            }
        }
    }
}
