/*
 * Measures a model's bounding box only when the model is loaded, giving zero size and false
 * otherwise.
 */
using GTA;
using GTA.Math;

namespace Selvedex.ModLib
{
    public static class ModelExtensions
    {
        public static bool TryGetSize3(this Model model, out Size3 size)
        {
            if (model.IsLoaded)
            {
                model.GetDimensions(out Vector3 min, out Vector3 max);
                // The extent is max minus min on each axis, so min (-1,-2,0) and max (1,2,1.5)
                // give 2 by 4 by 1.5.
                Vector3 extent = max - min;
                size = extent.ToSize3();
                return true;
            }
            else
            {
                size = Size3.Zero;
                return false;
            }
        }
    }
}
