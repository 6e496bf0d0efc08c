/*
 * Registers a transient worker at priority 150 whose While/Do program checks IsNeeded and, while
 * Visible is set, draws one marker from the fields callers set directly.
 */
using GTA;
using GTA.Math;
using System.Drawing;
using Selvedex.Bebop;

namespace Selvedex.ModLib {
    public sealed class MarkerWorker {
        internal Vector3 Position;
        internal float Radius;
        internal bool Bounce;

        internal bool Visible;
        internal MarkerType Type = MarkerType.VerticalCylinder;
        internal Color Color = Color.Yellow;
        internal float Height = 1.0f;

        /// <summary>
        /// Read by the worker's While condition; only MarkAsNoLongerNeeded clears it.
        /// </summary>
        private bool IsNeeded = true;

        internal Worker Worker;

        internal MarkerWorker(WorkSite Bebop) {
            // Create Worker
            Worker = Bebop.Add(new Worker() {
                Name        = "MarkerWorker",
                IsTransient = true,
                Priority    = 150,
            });

            Worker.Program(Start => {
                Start.While(c => IsNeeded)
                        .Do(c => {
                            if (Visible) api_DrawMarker();
                        });
            });
        }

        internal void MarkAsNoLongerNeeded() {
            IsNeeded = false;
        }

        private void api_DrawMarker() {
            // Radius fills both horizontal scale axes and Height the vertical, so radius 2 with
            // default height gives a 2 x 2 x 1 marker.
            World.DrawMarker(Type, Position, Vector3.Zero, Vector3.Zero, new Vector3(Radius, Radius, Height), Color, Bounce);
        }
    }
}
