using System.Collections.Generic;
using GTA;
using GTA.Math;

namespace Selvedex
{
    public static partial class Runtime
    {
        /// <summary>
        /// Like GarageBlips: temporary blips, deleted after a 5000 wait, on the points whose key
        /// contains keyMatch (every point when null) and that lie within radius of entity (the
        /// player when null). Each blip is named by its key.
        /// </summary>
        public static void ShowDictBlips(IReadOnlyDictionary<string, ModLib.SpawnPoint> points, string keyMatch, GTA.Entity entity, float radius)
        {
            Vector3 center = (entity ?? GetPlayerEntity()).Position;
            var blips = new List<GTA.Blip>();

            foreach (var pair in points)
            {
                if (keyMatch != null && !pair.Key.Contains(keyMatch))
                { continue; }
                if (!pair.Value.IsNear(center, radius))
                { continue; }
                GTA.Blip blip = GTA.World.CreateBlip(pair.Value.Position);
                blip.Name = pair.Key;
                blips.Add(blip);
            }
            Bebop.Perform((Start)=>
            {
                Start.Wait(5000f).Do((c)=>
                {
                    foreach (var blip in blips)
                    { blip.Delete(); }
                });
            });
        }
    }
}
