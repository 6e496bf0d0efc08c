using System.Collections.Generic;
using Selvedex.ModLib;

namespace Selvedex.MechanicOnCall
{
    /// <summary>
    /// GTA V auto component shops compatible with iFruit Engine.
    /// </summary>
    public static class AutoShopLibrary
    {
        /// <summary>
        /// GTA V auto component shops compatible with iFruit Engine.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, SpawnPoint> Entries =
            new Dictionary<string, SpawnPoint>()
            {
                { "airport_shop_1", new SpawnPoint(-1145.454f, -1971.887f, 12.45043f, 217.9348f) },
                { "alta_shop_1", new SpawnPoint(547.9518f, -207.2114f, 53.43288f, 179.3021f) },
                { "burton_shop_1", new SpawnPoint(-387.4195f, -103.3148f, 37.99143f, 125.3949f) },
                { "cyprus_shop_1", new SpawnPoint(969.3781f, -1823.122f, 30.49264f, 355.2334f) },
                { "cyprus_shop_2", new SpawnPoint(854.3329f, -2094.29f, 29.64629f, 353.3144f) },
                { "davis_shop_1", new SpawnPoint(101.2052f, -2012.183f, 18.23082f, 160.5836f) },
                { "davis_shop_2", new SpawnPoint(-126.6833f, -1772.21f, 29.21767f, 324.5249f) },
                { "delperro_shop_1", new SpawnPoint(-1410.04f, -458.4895f, 33.85673f, 121.4372f) },
                { "elburro_shop_1", new SpawnPoint(1187.31f, -1401.623f, 34.43154f, 179.2128f) },
                { "elysian_shop_1", new SpawnPoint(-413.0842f, -2192.278f, 9.101929f, 269.2813f) },
                { "grapeseed_shop_1", new SpawnPoint(2503.461f, 4097.861f, 37.74178f, 333.9431f) },
                { "grapeseed_shop_2", new SpawnPoint(2505.227f, 4214.826f, 39.30682f, 329.1164f) },
                { "gsenora_shop_1", new SpawnPoint(894.5258f, 3576.598f, 32.81651f, 353.4804f) },
                { "gsenora_shop_2", new SpawnPoint(64.88069f, 2784.428f, 57.27591f, 141.9453f) },
                { "gsenora_shop_3", new SpawnPoint(1764.666f, 3341.222f, 40.52551f, 305.418f) },
                { "gsenora_shop_4", new SpawnPoint(1182.197f, 2651.066f, 37.10997f, 358.2314f) },
                { "gsenora_shop_5", new SpawnPoint(434.4653f, 3576.658f, 32.63294f, 347.8321f) },
                { "harmony_shop_1", new SpawnPoint(244.2333f, 2598.831f, 44.52152f, 97.38052f) },
                { "hawick_shop_1", new SpawnPoint(526.8588f, -169.6592f, 54.59327f, 1.060284f) },
                { "lamesa_shop_1", new SpawnPoint(939.0357f, -1455.529f, 30.62302f, 90.60432f) },
                { "lamesa_shop_2", new SpawnPoint(849.5659f, -1068.656f, 27.35618f, 269.9215f) },
                { "lamesa_shop_3", new SpawnPoint(807.1209f, -828.5056f, 25.59128f, 0.6122011f) },
                { "lamesa_shop_4", new SpawnPoint(716.1455f, -1070.634f, 21.54863f, 358.9319f) },
                { "lamesa_shop_5", new SpawnPoint(754.2266f, -659.7748f, 28.04708f, 269.2463f) },
                { "lamesa_shop_6", new SpawnPoint(848.4346f, -945.0237f, 25.6731f, 358.0957f) },
                { "mirrorpark_shop_1", new SpawnPoint(1130.998f, -767.9993f, 57.12721f, 90.48936f) },
                { "missionrow_shop_1", new SpawnPoint(344.0576f, -1114.439f, 28.79916f, 181.8723f) },
                { "morningwood_shop_1", new SpawnPoint(-1394.259f, -338.4174f, 39.51203f, 124.4327f) },
                { "paleto_shop_1", new SpawnPoint(-192.1356f, 6294.566f, 30.88142f, 41.40179f) },
                { "paleto_shop_2", new SpawnPoint(140.5614f, 6605.73f, 31.13395f, 358.4536f) },
                { "paleto_shop_3", new SpawnPoint(-227.3521f, 6243.798f, 30.78228f, 317.6832f) },
                { "pillboxhill_shop_1", new SpawnPoint(-46.15987f, -1082.243f, 26.10985f, 70.33602f) },
                { "rancho_shop_1", new SpawnPoint(480.2541f, -1892.587f, 25.4876f, 293.4956f) },
                { "rancho_shop_2", new SpawnPoint(286.3759f, -1802.384f, 26.54951f, 229.4825f) },
                { "rancho_shop_3", new SpawnPoint(309.9998f, -1703.716f, 28.49785f, 228.7744f) },
                { "sandyshores_shop_1", new SpawnPoint(2008.587f, 3794.401f, 31.57351f, 297.7333f) },
                { "strawberry_shop_1", new SpawnPoint(-73.97174f, -1340.832f, 28.65577f, 224.0961f) },
                { "strawberry_shop_2", new SpawnPoint(-54.59761f, -1688.335f, 28.88441f, 313.8246f) },
                { "strawberry_shop_3", new SpawnPoint(-205.4281f, -1384.682f, 30.65126f, 121.4504f) },
                { "strawberry_shop_4", new SpawnPoint(479.2599f, -1276.756f, 28.95974f, 1.840738f) },
                { "strawberry_shop_5", new SpawnPoint(502.1852f, -1335.102f, 28.69356f, 91.45999f) },
                { "strawberry_shop_6", new SpawnPoint(184.1089f, -1267.34f, 28.57282f, 340.6054f) },
                { "strawberry_shop_7", new SpawnPoint(-159.8047f, -1362.796f, 29.12818f, 284.9385f) },
                { "strawberry_shop_8", new SpawnPoint(6.952096f, -1410.026f, 28.90858f, 90.6605f) }
            };
    }
}
