/*
 * Holds a fixed catalogue of underground garage definitions and lets callers pick subsets of it.
 * Each public static GarageSpec field describes one garage: two display strings, an interior from
 * GarageInteriorLibrary, and a vehicle 'main' portal plus one on-foot portal, paired by id between
 * EntryPoints and ExitPoints, followed by two spawn points. Entries then maps a readable name to
 * each spec. C# runs static initializers in textual order, so Entries must stay below the spec
 * fields it reads. Select walks a dictionary (Entries by default) and copies every pair the
 * caller's filter accepts into a new dictionary, leaving the source untouched.
 */
using System.Collections.Generic;

namespace Selvedex.ModLib
{
    /// <summary>
    /// Static, so there is no instance state. All spec fields and Entries are built once, when the
    /// class is first used, in the order they appear. Callers reach a garage either through its
    /// named field or by key through Entries or Select. Every spec here sets Type to
    /// GarageType.Underground, and each has exactly two entry and two exit portals.
    /// </summary>
    public static class GarageLibrary
    {
        /// <summary>
        /// Predicate that Select calls once per key/value pair; returning true keeps the pair.
        /// Because it receives both the Entries key and the spec, a filter can test either one. For
        /// example, entry =&gt; entry.Key.StartsWith("Rockford Hills") keeps the seven keys
        /// "Rockford Hills 1" to "Rockford Hills 7" and drops "Rockford Plaza".
        /// </summary>
        public delegate bool GarageLibraryFilter(KeyValuePair<string, GarageSpec> entry);

        /// <summary>
        /// Radius passed to every 'main' (onFoot: false) entry portal below. It is a const, so the
        /// compiler bakes it into each use and it has no static-initialization order to respect.
        /// Changing it alters the vehicle entry radius of all 75 specs at once.
        /// </summary>
        private const float std_general_radius = 2.5f;
        /// <summary>
        /// Radius for the on-foot entry portal, but only in the 28 specs declared from Alta through
        /// LaMesa1. From PillboxHill2 onward, the on-foot entries pass the literal 1.3f instead, so
        /// editing this value leaves those 47 later garages unchanged. Exit portals pass no radius
        /// at all and take whatever GaragePortal supplies when the argument is left out.
        /// </summary>
        private const float std_onfoot_radius = 1.5f;

        /// <summary>
        /// Convenience overload that runs the filter over the built-in Entries catalogue. Touching
        /// the class here forces its static initializers to run first, so Entries is fully built
        /// before it is read. Each call returns a fresh dictionary. A filter that rejects
        /// everything yields an empty dictionary, not null.
        /// </summary>
        public static IReadOnlyDictionary<string, GarageSpec> Select(GarageLibraryFilter filter)
        {
            // Forwards to the general overload, so the filtering loop lives in one place.
            return Select(Entries, filter);
        }

        /// <summary>
        /// Filters any name-to-spec dictionary, not just Entries, so selections can be chained: the
        /// result of one Select can be passed back in as garages and narrowed further. Neither
        /// argument is checked. A null garages throws when enumerated. A null filter throws on its
        /// first invocation, which never happens when garages is empty, so an empty input with a
        /// null filter returns an empty result.
        /// </summary>
        public static IReadOnlyDictionary<string, GarageSpec> Select(IReadOnlyDictionary<string, GarageSpec> garages, GarageLibraryFilter filter)
        {
            // The result is a new Dictionary, returned through the read-only interface. Later
            // changes to the source's set of keys do not show up in it, and changes to it do not
            // reach the source.
            var result = new Dictionary<string, GarageSpec>();

            // Visits pairs in the source's enumeration order. For a Dictionary that order is not
            // part of its contract, so callers should not rely on the result being alphabetical
            // even though Entries is written that way.
            foreach (var entry in garages)
            {
                // The filter runs exactly once for each source pair. A filter with side effects,
                // such as a counter, therefore sees every garage.
                if (filter(entry))
                {
                    // Add would throw on a duplicate key, but the keys come from one dictionary
                    // and are already unique, so this cannot collide. Example: with Entries and a
                    // filter keeping keys that start with "Paleto", the loop adds "Paleto Bay" and
                    // "Paleto Bay 2" and returns a two-entry dictionary.
                    result.Add(entry.Key, entry.Value);
                }
            }
            // Returned even when nothing matched, so callers can test Count == 0 rather than check
            // for null.
            return result;
        }

        #region Garage List

        /// <summary>
        /// First spec declared; registered in Entries as "Alta". It uses Basic10Car and pairs the
        /// 'main' vehicle portal with an on-foot 'side' portal. The entry and exit lists use the
        /// same id strings in the same order, so keep both in step when adding or renaming a
        /// portal. The main exit sits about 4.2 units from the main entry (dx 1.97, dy -3.72). The
        /// side entry is 1.95 higher than the main one (51.40 vs 49.45).
        /// </summary>
        public static GarageSpec Alta = new()
        {
            LocationLine = "Alta - Power St.",
            LocationPhrase = "off Power St. in Alta",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 197.4234f,
                    y: -268.6908f,
                    z: 49.45311f,
                    heading: 69.56553f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 161.0146f,
                    y: -254.622f,
                    z: 51.3997f,
                    heading: 335.6561f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 199.3903f,
                    y: -272.4104f,
                    z: 48.928f,
                    heading: 200.4289f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 161.4606f,
                    y: -257.0695f,
                    z: 51.3997f,
                    heading: 192.0979f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(158.8382f, -263.08f, 50.78766f, 248.8493f),
            DeliverParkPoint = new SpawnPoint(191.3698f, -275.2936f, 48.3113f, 249.2508f)
        };
        /// <summary>
        /// Keyed "Burton". Its on-foot portal is named "rear" rather than "side", so code that
        /// looks portals up by id must not assume every spec has a "side". The rear entry is 2.79
        /// units above the main entry (45.66 vs 42.88). The main entry and exit headings, 250.15
        /// and 68.70, are 178.55 apart going the short way around 0–360.
        /// </summary>
        public static GarageSpec Burton = new()
        {
            LocationLine = "Burton - LS Customs",
            LocationPhrase = "near the LS Customs in Burton",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -401.8571f,
                    y: -73.68471f,
                    z: 42.87585f,
                    heading: 250.1491f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "rear",
                    x: -380.4482f,
                    y: -84.0406f,
                    z: 45.6634f,
                    heading: 160.812f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -401.8868f,
                    y: -69.65986f,
                    z: 43.21444f,
                    heading: 68.7047f,
                    onFoot: false
                )
                , new(
                    id: "rear",
                    x: -378.44f,
                    y: -83.0407f,
                    z: 45.6634f,
                    heading: 297.5692f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-397.8828f, -65.32182f, 43.96952f, 67.19191f),
            DeliverParkPoint = new SpawnPoint(-395.1251f, -115.5614f, 38.17883f, 301.3616f)
        };
        /// <summary>
        /// Registered as "Burton 2", with a space the field name lacks; Select filters see the
        /// Entries keys, not field names. The main entry heading 202.31 and exit heading 22.39
        /// differ by 179.92, almost an exact reversal. The side entry sits 0.83 above the main one
        /// (35.45 vs 34.63). Uses Basic10Car with the constant on-foot radius.
        /// </summary>
        public static GarageSpec Burton2 = new()
        {
            LocationLine = "Burton - Mt. Zonah",
            LocationPhrase = "at the Mount Zonah Medical Center in Burton",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -515.1182f,
                    y: -296.746f,
                    z: 34.62746f,
                    heading: 202.31f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -504.8682f,
                    y: -294.6348f,
                    z: 35.45424f,
                    heading: 195.7636f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -517.1716f,
                    y: -291.6327f,
                    z: 34.59458f,
                    heading: 22.38937f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -505.9485f,
                    y: -292.1926f,
                    z: 35.41288f,
                    heading: 10.87309f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-508.3011f, -286.0127f, 34.70724f, 295.2789f),
            DeliverParkPoint = new SpawnPoint(-500.584f, -256.8566f, 34.95576f, 112.2378f)
        };
        /// <summary>
        /// Keyed "Rockford Plaza", although its LocationLine begins "Burton -". A filter on key
        /// prefix "Burton" would miss it, while one on entry.Value.LocationLine would catch it. The
        /// main headings, 270.13 in and 109.48 out, are 160.65 apart. The side entry is 0.73 units
        /// above the main entry. Basic10Car, constant on-foot radius.
        /// </summary>
        public static GarageSpec RockfordPlaza = new()
        {
            LocationLine = "Burton - Rockford Plaza",
            LocationPhrase = "at Rockford Plaza in Burton",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -240.7972f,
                    y: -234.1082f,
                    z: 35.91216f,
                    heading: 270.1258f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -239.3675f,
                    y: -219.11f,
                    z: 36.63823f,
                    heading: 271.1005f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -243.7279f,
                    y: -224.4177f,
                    z: 35.91219f,
                    heading: 109.4794f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -241.0762f,
                    y: -219.1934f,
                    z: 36.51902f,
                    heading: 105.5953f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-253.4173f, -240.2304f, 35.91169f, 357.1947f),
            DeliverParkPoint = new SpawnPoint(-257.3288f, -225.595f, 35.73419f, 92.41157f)
        };
        /// <summary>
        /// Keyed "Little Seoul 1", numbered from 1, unlike the unnumbered "Burton", so a key lookup
        /// must use the exact string. The side entry is 2.29 units above the main entry (29.49 vs
        /// 27.20). The main exit heading 90.00 is 178.62 from the entry heading 268.63. Basic10Car
        /// with the constant on-foot radius.
        /// </summary>
        public static GarageSpec LittleSeoul1 = new()
        {
            LocationLine = "Little Seoul - Palomino Ave.",
            LocationPhrase = "off Palomino Ave. in Little Seoul",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -617.7146f,
                    y: -738.1495f,
                    z: 27.19705f,
                    heading: 268.627f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -594.2831f,
                    y: -748.7949f,
                    z: 29.48704f,
                    heading: 11.79749f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -618.9621f,
                    y: -732.4162f,
                    z: 27.18784f,
                    heading: 90.00394f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -593.8076f,
                    y: -751.765f,
                    z: 29.48704f,
                    heading: 198.8949f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-617.8732f, -755.2599f, 26.00398f, 89.65365f),
            DeliverParkPoint = new SpawnPoint(-627.4157f, -721.6135f, 27.99658f, 1.507851f)
        };
        /// <summary>
        /// Keyed "Little Seoul 2". LocationLine and LocationPhrase capitalize the venue name
        /// differently; the two strings are set independently, so editing one leaves the other as
        /// it is. The main entry heading 90.29 and exit heading 270.28 are 179.99 apart. The side
        /// entry is 1.63 units higher than the main one.
        /// </summary>
        public static GarageSpec LittleSeoul2 = new()
        {
            LocationLine = "Little Seoul - Betsy O'NEIL",
            LocationPhrase = "at Betsy O'Neil Playhouse in Little Seoul",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -518.8078f,
                    y: -622.7846f,
                    z: 24.7014f,
                    heading: 90.2864f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -519.8121f,
                    y: -615.1621f,
                    z: 26.32877f,
                    heading: 89.01271f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -515.5741f,
                    y: -625.2831f,
                    z: 24.70119f,
                    heading: 270.2758f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -518.2974f,
                    y: -613.1188f,
                    z: 26.32988f,
                    heading: 304.722f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-513.8797f, -616.8929f, 24.70127f, 269.7372f),
            DeliverParkPoint = new SpawnPoint(-513.8162f, -603.25f, 24.70137f, 268.9789f)
        };
        /// <summary>
        /// Keyed "Little Seoul 3". Unlike most specs, the main exit lies far from the main entry:
        /// about 40.2 units away (dx -20.04, dy 34.87) and 7.47 higher (14.54 vs 7.07). Code that
        /// places a vehicle at the exit must not assume it lands near where it entered. The side
        /// entry is 7.06 above the main entry, close to the main exit's height.
        /// </summary>
        public static GarageSpec LittleSeoul3 = new()
        {
            LocationLine = "Little Seoul - Ginger St.",
            LocationPhrase = "off Ginger St. in Little Seoul",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -742.6238f,
                    y: -1022.382f,
                    z: 7.07378f,
                    heading: 209.7925f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -768.0048f,
                    y: -1036f,
                    z: 14.13317f,
                    heading: 115.7705f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -762.6659f,
                    y: -987.517f,
                    z: 14.54494f,
                    heading: 27.72643f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -765.9539f,
                    y: -1035.321f,
                    z: 14.13317f,
                    heading: 298.9268f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-762.5098f, -1022.642f, 12.54312f, 298.4898f),
            DeliverParkPoint = new SpawnPoint(-764.9365f, -994.2449f, 13.25973f, 31.31951f)
        };
        /// <summary>
        /// Keyed "Little Seoul 4". Here the on-foot side entry lies below the vehicle entrance,
        /// 9.62 against 11.38, so 'side' does not imply a higher level. The main entry heading
        /// 153.80 and exit heading 239.25 are only 85.45 apart, which shows exit headings are not
        /// simply entry plus 180. Basic10Car, constant on-foot radius.
        /// </summary>
        public static GarageSpec LittleSeoul4 = new()
        {
            LocationLine = "Little Seoul - Crastenburg",
            LocationPhrase = "at the Crastenburg hotel in Little Seoul",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -644.0651f,
                    y: -1135.584f,
                    z: 11.37959f,
                    heading: 153.7989f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -647.1071f,
                    y: -1148.419f,
                    z: 9.618281f,
                    heading: 336.9967f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -638.6208f,
                    y: -1130.556f,
                    z: 11.35625f,
                    heading: 239.2484f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -649.8214f,
                    y: -1147.798f,
                    z: 9.152377f,
                    heading: 64.78278f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-651.6014f, -1174.677f, 9.383904f, 35.10321f),
            DeliverParkPoint = new SpawnPoint(-664.5814f, -1177.135f, 10.00536f, 31.70218f)
        };
        /// <summary>
        /// Keyed "Little Seoul 5". Its on-foot portal id is "upper level", which contains a space
        /// and is used identically in both lists, so any id-based lookup has to handle multi-word
        /// ids. That portal's entry sits 4.96 units above the main entry (28.05 vs 23.09). The main
        /// headings 1.13 and 181.01 differ by 179.88.
        /// </summary>
        public static GarageSpec LittleSeoul5 = new()
        {
            LocationLine = "Little Seoul - Wiwang",
            LocationPhrase = "at the Wiwang tower in Little Seoul",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -815.9294f,
                    y: -743.0806f,
                    z: 23.0902f,
                    heading: 1.133206f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "upper level",
                    x: -825.5171f,
                    y: -732.2986f,
                    z: 28.05495f,
                    heading: 0.7509794f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -815.8489f,
                    y: -747.7823f,
                    z: 22.63906f,
                    heading: 181.01f,
                    onFoot: false
                )
                , new(
                    id: "upper level",
                    x: -825.7926f,
                    y: -734.3641f,
                    z: 28.05495f,
                    heading: 178.4248f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-810.326f, -757.1038f, 21.71624f, 91.38817f),
            DeliverParkPoint = new SpawnPoint(-833.0607f, -745.7036f, 22.86557f, 91.21577f)
        };
        /// <summary>
        /// Registered under the short key "LSIA", while the field is LSIAIndustrial; its siblings
        /// are "LSIA 2" and "LSIA 3". The main exit is about 13.7 units from the main entry (dx
        /// -6.48, dy -12.07), farther than in many specs. Its heading 58.81 is 180.91 less than the
        /// entry's 239.72, which is 179.09 the short way.
        /// </summary>
        public static GarageSpec LSIAIndustrial = new()
        {
            LocationLine = "LSIA - Industrial",
            LocationPhrase = "across from Opium Nights Hotel in the LSIA area",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -667.2721f,
                    y: -2378.92f,
                    z: 13.26854f,
                    heading: 239.7211f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -658.9126f,
                    y: -2369.527f,
                    z: 13.94452f,
                    heading: 237.2129f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -673.7514f,
                    y: -2390.985f,
                    z: 13.28469f,
                    heading: 58.81444f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -660.4504f,
                    y: -2368.305f,
                    z: 13.94452f,
                    heading: 50.31839f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-670.9948f, -2384.352f, 13.26121f, 60.4507f),
            DeliverParkPoint = new SpawnPoint(-660.2166f, -2361.64f, 13.26018f, 320.04f)
        };
        /// <summary>
        /// Keyed "LSIA 2". Its LocationLine and LocationPhrase are free text, not derived from the
        /// key, so renaming the key changes neither. The side entry is 0.61 above the main one
        /// (9.41 vs 8.80). The main headings 315.71 and 134.96 are 179.25 apart the short way.
        /// Basic10Car, constant on-foot radius.
        /// </summary>
        public static GarageSpec LSIAIndustrial2 = new()
        {
            LocationLine = "LSIA - Crastenburg",
            LocationPhrase = "across from the Crastenburg hotel in the LSIA area",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -966.4299f,
                    y: -2068.892f,
                    z: 8.798578f,
                    heading: 315.7072f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -970.3781f,
                    y: -2062.464f,
                    z: 9.405884f,
                    heading: 310.281f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -970.3204f,
                    y: -2072.303f,
                    z: 8.798697f,
                    heading: 134.9552f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -971.9167f,
                    y: -2063.596f,
                    z: 9.405884f,
                    heading: 119.2408f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-980.2724f, -2067.667f, 8.798397f, 225.1418f),
            DeliverParkPoint = new SpawnPoint(-978.2137f, -2055.644f, 8.798642f, 224.4036f)
        };
        /// <summary>
        /// Keyed "LSIA 3". The side exit (z 5.94) is 1.30 units below the side entry (z 7.23), so
        /// the two on-foot points are not at one height. The side entry is also 2.61 above the main
        /// entry (7.23 vs 4.63). The main headings, 179.24 in and 357.38 out, are 178.14 apart.
        /// </summary>
        public static GarageSpec LSIAIndustrial3 = new()
        {
            LocationLine = "LSIA - Opium Nights",
            LocationPhrase = "at Opium Nights Hotel in the LSIA area",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -701.4346f,
                    y: -2238.18f,
                    z: 4.626303f,
                    heading: 179.2421f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -720.3253f,
                    y: -2235.254f,
                    z: 7.234418f,
                    heading: 178.3996f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -700.7293f,
                    y: -2228.301f,
                    z: 5.290248f,
                    heading: 357.3829f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -716.2081f,
                    y: -2234.202f,
                    z: 5.935781f,
                    heading: 333.4616f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-717.2948f, -2204.289f, 5.238527f, 228.1914f),
            DeliverParkPoint = new SpawnPoint(-704.5994f, -2202.73f, 5.385949f, 274.7387f)
        };
        /// <summary>
        /// Keyed "Textile City" with no number, though the field is TextileCity1 and its sibling is
        /// keyed "Textile City 2". The side entry is 1.16 units above the main entry (29.85 vs
        /// 28.69). The main headings 67.81 and 249.23 are 178.58 apart the short way. Basic10Car;
        /// its on-foot entry radius comes from std_onfoot_radius.
        /// </summary>
        public static GarageSpec TextileCity1 = new()
        {
            LocationLine = "Textile City - Medical Center",
            LocationPhrase = "in Textile City, near the Pillbox Hill Medical Center",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 321.439f,
                    y: -682.8594f,
                    z: 28.689f,
                    heading: 67.81289f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 315.6736f,
                    y: -684.7205f,
                    z: 29.84604f,
                    heading: 67.59876f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 324.257f,
                    y: -678.7225f,
                    z: 28.70325f,
                    heading: 249.2317f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 318.1125f,
                    y: -685.5993f,
                    z: 29.48167f,
                    heading: 249.0117f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(321.5327f, -689.5298f, 28.85194f, 250.69f),
            DeliverParkPoint = new SpawnPoint(319.3689f, -695.0253f, 28.75927f, 248.5995f)
        };
        /// <summary>
        /// The first spec declared with Nice6Car instead of Basic10Car; Entries key "Rancho". The
        /// main pair is 178.19 apart in heading (357.76 vs 179.57). The on-foot pair, 80.46 in and
        /// 268.27 out, is 172.19 apart the short way. The side entry is 0.61 units above the main
        /// one.
        /// </summary>
        public static GarageSpec Rancho = new()
        {
            LocationLine = "Rancho - LS Medical Center",
            LocationPhrase = "in Rancho, near the Central Los Santos Medical Center",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 507.1574f,
                    y: -1494.816f,
                    z: 28.68089f,
                    heading: 357.7567f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 512.3415f,
                    y: -1479.826f,
                    z: 29.29019f,
                    heading: 80.46071f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 501.4305f,
                    y: -1496.006f,
                    z: 28.68126f,
                    heading: 179.5718f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 514.171f,
                    y: -1479.887f,
                    z: 29.29041f,
                    heading: 268.266f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(492.9744f, -1518.236f, 28.6822f, 317.4984f),
            DeliverParkPoint = new SpawnPoint(490.3485f, -1507.692f, 28.65587f, 270.5421f)
        };
        /// <summary>
        /// Keyed "Cypress Flats", Nice6Car. The main exit lies about 4.25 units along y from the
        /// main entry (-2120.97 vs -2116.72), with heading 174.17 against 354.33, 179.83 apart. The
        /// side entry is 1.77 units higher and about 23.9 units away in x (844.52 vs 820.61).
        /// </summary>
        public static GarageSpec CypressFlats = new()
        {
            LocationLine = "Cypress Flats - Ammunation",
            LocationPhrase = "near the Ammunation in Cypress Flats",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 820.6128f,
                    y: -2116.716f,
                    z: 28.75205f,
                    heading: 354.3345f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 844.5213f,
                    y: -2118.331f,
                    z: 30.52106f,
                    heading: 264.7603f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 820.4437f,
                    y: -2120.967f,
                    z: 28.7202f,
                    heading: 174.1651f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 843.869f,
                    y: -2120.417f,
                    z: 30.52108f,
                    heading: 184.2204f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(826.8438f, -2117.295f, 28.74872f, 83.74831f),
            DeliverParkPoint = new SpawnPoint(804.9849f, -2119.619f, 28.67899f, 87.15688f)
        };
        /// <summary>
        /// Keyed "Cypress Flats 2", Nice6Car. The main exit is offset about 7.23 units in x and
        /// 3.32 in y from the main entry. Its heading 174.26 is 179.45 from the entry's 353.71. The
        /// side entry is 0.73 above the main one (28.43 vs 27.70).
        /// </summary>
        public static GarageSpec CypressFlats2 = new()
        {
            LocationLine = "Cypress Flats - Cypress Warehouses",
            LocationPhrase = "at Cypress Warehouses in Cypress Flats",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 906.723f,
                    y: -2536.791f,
                    z: 27.69625f,
                    heading: 353.7113f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 891.6625f,
                    y: -2538.161f,
                    z: 28.43096f,
                    heading: 353.8412f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 899.4893f,
                    y: -2540.113f,
                    z: 27.69933f,
                    heading: 174.2581f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 891.4361f,
                    y: -2540.649f,
                    z: 28.44428f,
                    heading: 177.9828f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(904.4131f, -2550.529f, 27.77286f, 355.9193f),
            DeliverParkPoint = new SpawnPoint(912.3342f, -2537.493f, 27.70374f, 199.8105f)
        };
        /// <summary>
        /// Keyed "Kortz Center", Basic10Car. Its portals are spread out: the on-foot side entry is
        /// about 66.3 units from the main entry (dx 47.28, dy 46.46) and 5.49 higher (169.61 vs
        /// 164.12). The main headings 205.60 and 23.51 differ by 177.91 the short way.
        /// </summary>
        public static GarageSpec KortzCenter = new()
        {
            LocationLine = "Pacific Bluffs - Kortz Center",
            LocationPhrase = "on the Kortz Center in Pacific Bluffs",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -2352.703f,
                    y: 262.3837f,
                    z: 164.1169f,
                    heading: 205.6033f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -2305.424f,
                    y: 308.8479f,
                    z: 169.6068f,
                    heading: 290.7893f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -2349.837f,
                    y: 265.761f,
                    z: 164.4041f,
                    heading: 23.50991f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -2307.225f,
                    y: 307.929f,
                    z: 169.6068f,
                    heading: 110.7403f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-2352.988f, 294.4787f, 168.8615f, 294.4524f),
            DeliverParkPoint = new SpawnPoint(-2341.974f, 299.4672f, 168.8603f, 114.9464f)
        };
        /// <summary>
        /// Keyed "West Vinewood 1". The side entry is slightly lower than the main one, 89.89 vs
        /// 90.19, and about 10.3 units away (dx -8.46, dy -5.93). The main headings 359.63 and
        /// 178.73 are 179.10 apart the short way. Because the entry heading sits just below 360, a
        /// plain subtraction gives 180.90 instead.
        /// </summary>
        public static GarageSpec WestVinewood1 = new()
        {
            LocationLine = "West Vinewood - Eclipse Blvd.",
            LocationPhrase = "on Eclipse Blvd. in West Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -269.1699f,
                    y: 288.2461f,
                    z: 90.1913f,
                    heading: 359.6335f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -277.6291f,
                    y: 282.3121f,
                    z: 89.88696f,
                    heading: 355.2444f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -272.2342f,
                    y: 287.4692f,
                    z: 90.03966f,
                    heading: 178.7329f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -277.5588f,
                    y: 280.2132f,
                    z: 89.88812f,
                    heading: 178.635f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-259.1649f, 284.1542f, 90.63059f, 180.8208f),
            DeliverParkPoint = new SpawnPoint(-257.8517f, 297.524f, 91.19459f, 176.8331f)
        };
        /// <summary>
        /// Keyed "West Vinewood 2"; the on-foot portal id is "rear". The rear entry is 6.66 units
        /// above the main entry (87.40 vs 80.74) and about 24.3 units away (dx -3.10, dy 24.09).
        /// The main headings 305.43 and 125.15 are 179.72 apart the short way. Basic10Car, constant
        /// on-foot radius.
        /// </summary>
        public static GarageSpec WestVinewood2 = new()
        {
            LocationLine = "West Vinewood - Elgin House",
            LocationPhrase = "at the Elgin House in West Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -56.60774f,
                    y: 161.3616f,
                    z: 80.74428f,
                    heading: 305.4306f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "rear",
                    x: -59.70307f,
                    y: 185.4552f,
                    z: 87.40089f,
                    heading: 226.044f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -62.22771f,
                    y: 164.9252f,
                    z: 80.74207f,
                    heading: 125.1481f,
                    onFoot: false
                )
                , new(
                    id: "rear",
                    x: -61.60593f,
                    y: 186.2868f,
                    z: 87.40089f,
                    heading: 91.5947f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-55.37519f, 156.6168f, 80.88696f, 124.133f),
            DeliverParkPoint = new SpawnPoint(-77.13477f, 175.1673f, 86.60347f, 124.4044f)
        };
        /// <summary>
        /// Keyed "West Vinewood 3". The side exit (85.10) is 1.68 units below the side entry
        /// (86.78), which is itself 4.38 above the main entry. The main exit is about 11.3 units
        /// from the main entry (dx -4.59, dy -10.37). Its heading 175.62 against the entry's 354.24
        /// is 178.62 apart.
        /// </summary>
        public static GarageSpec WestVinewood3 = new()
        {
            LocationLine = "West Vinewood - Eclipse Medical",
            LocationPhrase = "at the Eclipse Medical Tower in West Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -697.4409f,
                    y: 314.4079f,
                    z: 82.39754f,
                    heading: 354.2422f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -730.3209f,
                    y: 321.1344f,
                    z: 86.78f,
                    heading: 264.9858f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -702.0281f,
                    y: 304.0392f,
                    z: 82.50868f,
                    heading: 175.619f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -731.5453f,
                    y: 316.4906f,
                    z: 85.1034f,
                    heading: 176.5268f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-689.3173f, 293.2885f, 81.96064f, 85.88435f),
            DeliverParkPoint = new SpawnPoint(-663.5547f, 298.6123f, 81.09898f, 261.6589f)
        };
        /// <summary>
        /// Keyed "West Vinewood 4". The main exit heading 85.38 and entry heading 271.27 are 174.11
        /// apart the short way. The exit is about 6.7 units from the entry (dx -5.60, dy 3.71) and
        /// 0.93 higher. The side entry is 3.91 above the main one (56.96 vs 53.06).
        /// </summary>
        public static GarageSpec WestVinewood4 = new()
        {
            LocationLine = "West Vinewood - Tinsel Towers",
            LocationPhrase = "at Tinsel Towers in West Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -635.0222f,
                    y: 89.83203f,
                    z: 53.05564f,
                    heading: 271.2731f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -635.8241f,
                    y: 105.3131f,
                    z: 56.96155f,
                    heading: 265.3575f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -640.6201f,
                    y: 93.54613f,
                    z: 53.98177f,
                    heading: 85.37892f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -638.3445f,
                    y: 105.7155f,
                    z: 57.03112f,
                    heading: 92.17883f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-642.5358f, 105.3129f, 56.42533f, 359.947f),
            DeliverParkPoint = new SpawnPoint(-597.4363f, 122.7628f, 59.5601f, 270.0892f)
        };
        /// <summary>
        /// Keyed "West Vinewood 5", Nice6Car. Its LocationLine and LocationPhrase name different
        /// landmarks, so the two display strings need not describe the spot the same way. The
        /// on-foot pair turns sharply: 75.15 in and 345.52 out, 89.63 apart. The main pair is
        /// 179.16 apart (83.52 vs 262.68). The side entry is 0.48 above the main one.
        /// </summary>
        public static GarageSpec WestVinewood5 = new()
        {
            LocationLine = "West Vinewood - Full Moon Film",
            LocationPhrase = "behind Tequi-La-La in West Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -564.6926f,
                    y: 302.4425f,
                    z: 82.54808f,
                    heading: 83.51943f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -565.8687f,
                    y: 295.672f,
                    z: 83.02915f,
                    heading: 75.14958f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -558.5137f,
                    y: 301.6133f,
                    z: 82.56003f,
                    heading: 262.678f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -557.9291f,
                    y: 295.8941f,
                    z: 83.02401f,
                    heading: 345.5209f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-547.7854f, 309.361f, 82.47565f, 265.0248f),
            DeliverParkPoint = new SpawnPoint(-540.5045f, 353.913f, 82.43532f, 176.0112f)
        };
        /// <summary>
        /// Keyed "West Vinewood 6". The on-foot side entry is about 43.2 units from the main entry
        /// (dx 43.11, dy 2.83) and 1.64 higher. The main headings, 358.62 in and 155.35 out, are
        /// 156.73 apart the short way, one of the larger departures from a straight reversal.
        /// Basic10Car, constant on-foot radius.
        /// </summary>
        public static GarageSpec WestVinewood6 = new()
        {
            LocationLine = "West Vinewood - Spanish Ave.",
            LocationPhrase = "off Spanish Ave. in West Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -443.7542f,
                    y: 143.9242f,
                    z: 64.07924f,
                    heading: 358.6199f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -400.6438f,
                    y: 146.7528f,
                    z: 65.72279f,
                    heading: 100.3495f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -443.5314f,
                    y: 137.9443f,
                    z: 64.01757f,
                    heading: 155.3511f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -398.5823f,
                    y: 146.6003f,
                    z: 65.72279f,
                    heading: 186.8526f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-392.2861f, 133.277f, 64.89621f, 89.90623f),
            DeliverParkPoint = new SpawnPoint(-455.489f, 134.7366f, 63.67374f, 89.56456f)
        };
        /// <summary>
        /// Keyed "Rockford Hills 1". The main exit is about 16.1 units from the main entry (dx
        /// -15.52, dy 4.38) and 0.61 higher. Its heading, 207.04 against 36.63, is 170.41 apart.
        /// The side entry is 0.57 above the main one (37.76 vs 37.19). Basic10Car.
        /// </summary>
        public static GarageSpec RockfordHills1 = new()
        {
            LocationLine = "Rockford Hills - Von Crastenburg",
            LocationPhrase = "at the Von Crastenburg Richman in Rockford Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1208.82f,
                    y: -270.1277f,
                    z: 37.18899f,
                    heading: 36.62942f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1197.121f,
                    y: -259.4738f,
                    z: 37.75748f,
                    heading: 35.66788f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1224.337f,
                    y: -265.7514f,
                    z: 37.80244f,
                    heading: 207.0386f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1195.007f,
                    y: -263.0819f,
                    z: 37.73407f,
                    heading: 217.9153f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1197.089f, -274.5583f, 37.04226f, 130.7759f),
            DeliverParkPoint = new SpawnPoint(-1218.991f, -273.1575f, 37.39687f, 208.4061f)
        };
        /// <summary>
        /// Keyed "Rockford Hills 2". Its LocationLine and LocationPhrase refer to different nearby
        /// landmarks and are display text only. The main exit is about 7.9 units from the main
        /// entry (dx -7.69, dy -1.77), with heading 27.05 against 208.32, 178.73 apart. The side
        /// entry is 0.75 above the main one.
        /// </summary>
        public static GarageSpec RockfordHills2 = new()
        {
            LocationLine = "Rockford Hills - Penris",
            LocationPhrase = "near the Richards Majestic studios in Rockford Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1032.303f,
                    y: -409.7282f,
                    z: 32.66592f,
                    heading: 208.3229f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1027.944f,
                    y: -409.1006f,
                    z: 33.41196f,
                    heading: 203.2965f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1039.992f,
                    y: -411.5004f,
                    z: 32.66591f,
                    heading: 27.05305f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1028.846f,
                    y: -406.1294f,
                    z: 33.41196f,
                    heading: 61.4621f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1084.442f, -427.7633f, 35.88633f, 208.8458f),
            DeliverParkPoint = new SpawnPoint(-992.0065f, -396.9066f, 37.16117f, 207.6983f)
        };
        /// <summary>
        /// Keyed "Vinewood Hills". SisyphusTheater later also has a LocationLine starting "Vinewood
        /// Hills -", but its key is different, so filtering by key prefix and by LocationLine give
        /// different results. The side entry is 2.00 above the main one (87.42 vs 85.43). The main
        /// headings 60.37 and 238.57 are 178.20 apart, and the main exit is about 9.5 units from
        /// the entry.
        /// </summary>
        public static GarageSpec VinewoodHills = new()
        {
            LocationLine = "Vinewood Hills - CNT",
            LocationPhrase = "at the CNT tower in Vinewood Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 773.4524f,
                    y: 229.6721f,
                    z: 85.4277f,
                    heading: 60.36504f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 751.1873f,
                    y: 223.2542f,
                    z: 87.42294f,
                    heading: 338.811f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 774.9265f,
                    y: 220.2426f,
                    z: 84.95251f,
                    heading: 238.5699f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 750.1615f,
                    y: 221.7724f,
                    z: 87.17336f,
                    heading: 149.9001f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(797.7607f, 205.3687f, 81.08518f, 243.6776f),
            DeliverParkPoint = new SpawnPoint(810.6685f, 214.4337f, 80.91103f, 135.4373f)
        };
        /// <summary>
        /// Keyed "Pillbox Hill 1". The main exit heading 341.57 sits 164.75 from the entry heading
        /// 176.82, and the exit is about 6.4 units away (dx 6.16, dy 1.78). The side entry is 5.8
        /// units from the main entry and only 0.38 higher (29.98 vs 29.60). It is the last
        /// Basic10Car spec whose on-foot entry uses std_onfoot_radius.
        /// </summary>
        public static GarageSpec PillboxHill1 = new()
        {
            LocationLine = "Pillbox Hill - Lombank",
            LocationPhrase = "near Legion Square in Pillbox Hill",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 35.34919f,
                    y: -903.0366f,
                    z: 29.60112f,
                    heading: 176.8187f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 30.34661f,
                    y: -900.0995f,
                    z: 29.98051f,
                    heading: 162.8787f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 41.50653f,
                    y: -901.2559f,
                    z: 29.37446f,
                    heading: 341.5738f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 31.39716f,
                    y: -898.0542f,
                    z: 30.00579f,
                    heading: 334.3831f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(26.77165f, -895.6826f, 29.40506f, 69.12019f),
            DeliverParkPoint = new SpawnPoint(48.49626f, -910.2321f, 29.29735f, 338.2631f)
        };
        /// <summary>
        /// Keyed "La Mesa 1", Nice6Car, on-foot id "upper level". It is the last spec declared
        /// whose on-foot entry uses std_onfoot_radius. The upper-level entry is 5.72 units above
        /// the main entry (37.94 vs 32.22), and its exit is 2.93 lower than that entry (35.01). The
        /// main headings 270.16 and 91.73 are 178.43 apart.
        /// </summary>
        public static GarageSpec LaMesa1 = new()
        {
            LocationLine = "La Mesa - Ammunation",
            LocationPhrase = "near the Ammunation in La Mesa",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 908.6216f,
                    y: -1059.752f,
                    z: 32.22136f,
                    heading: 270.1612f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "upper level",
                    x: 910.5647f,
                    y: -1065.37f,
                    z: 37.94322f,
                    heading: 264.1299f,
                    onFoot: true,
                    radius: std_onfoot_radius
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 906.1119f,
                    y: -1054f,
                    z: 32.22066f,
                    heading: 91.72859f,
                    onFoot: false
                )
                , new(
                    id: "upper level",
                    x: 909.1998f,
                    y: -1072.695f,
                    z: 35.0084f,
                    heading: 90.81523f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(900.4205f, -1067.147f, 32.22149f, 357.4824f),
            DeliverParkPoint = new SpawnPoint(889.3302f, -1053.33f, 32.22104f, 180.2708f)
        };
        /// <summary>
        /// Keyed "Pillbox Hill 2". From this spec on, every on-foot entry passes 1.3f directly
        /// rather than std_onfoot_radius, so those radii must be edited one by one. The side entry
        /// is 7.38 units above the main entry (31.22 vs 23.84), and the main exit is 1.31 above the
        /// main entry. The main headings 69.17 and 248.70 are 179.52 apart.
        /// </summary>
        public static GarageSpec PillboxHill2 = new()
        {
            LocationLine = "Pillbox Hill - Alta St.",
            LocationPhrase = "off Alta St. in Pillbox Hill",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -279.5864f,
                    y: -993.926f,
                    z: 23.83542f,
                    heading: 69.17414f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -261.5478f,
                    y: -971.0506f,
                    z: 31.21998f,
                    heading: 18.9352f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -273.6876f,
                    y: -1000.274f,
                    z: 25.14749f,
                    heading: 248.6991f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -260.4883f,
                    y: -973.4457f,
                    z: 31.21999f,
                    heading: 225.5168f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-236.6273f, -989.2556f, 28.55371f, 160.9881f),
            DeliverParkPoint = new SpawnPoint(-293.2182f, -998.8595f, 29.68019f, 250.4755f)
        };
        /// <summary>
        /// Keyed "Pillbox Hill 3", with the literal 1.3f on-foot radius. The main headings, 339.01
        /// in and 99.82 out, are 120.81 apart the short way. The main exit is about 7.4 units from
        /// the entry (dx 6.63, dy -3.40). The side entry is 1.19 above the main one and about 16.4
        /// units away, mostly along y.
        /// </summary>
        public static GarageSpec PillboxHill3 = new()
        {
            LocationLine = "Pillbox Hill - Hookah Palace",
            LocationPhrase = "near Premium Deluxe Motorsport in Pillbox Hill",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -19.05312f,
                    y: -1018.687f,
                    z: 28.30835f,
                    heading: 339.0066f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -21.75163f,
                    y: -1002.544f,
                    z: 29.49985f,
                    heading: 333.3925f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -12.42212f,
                    y: -1022.083f,
                    z: 28.35672f,
                    heading: 99.81831f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -23.22478f,
                    y: -1004.62f,
                    z: 29.26029f,
                    heading: 144.4589f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-37.54396f, -1023.656f, 28.22023f, 339.3442f),
            DeliverParkPoint = new SpawnPoint(-9.526984f, -1027.566f, 28.406f, 70.55968f)
        };
        /// <summary>
        /// Keyed "Pillbox Hill 4". The side entry is about 27.2 units from the main entry (dx
        /// 27.22, dy 1.16) and 0.70 higher. The main headings 358.69 and 178.59 are 179.90 apart,
        /// and the on-foot pair, 273.71 and 89.36, is 175.65 apart. Basic10Car with the literal
        /// 1.3f.
        /// </summary>
        public static GarageSpec PillboxHill4 = new()
        {
            LocationLine = "Pillbox Hill - Adam's Apple Blvd.",
            LocationPhrase = "on Adam's Apple Blvd. in Pillbox Hill",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 120.4509f,
                    y: -1114.73f,
                    z: 28.60381f,
                    heading: 358.685f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 147.6743f,
                    y: -1113.57f,
                    z: 29.30515f,
                    heading: 273.7052f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 120.5702f,
                    y: -1119.877f,
                    z: 28.54954f,
                    heading: 178.5869f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 145.8045f,
                    y: -1113.568f,
                    z: 29.30541f,
                    heading: 89.36031f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(108.7626f, -1123.809f, 28.55894f, 90.01273f),
            DeliverParkPoint = new SpawnPoint(147.5559f, -1145.44f, 28.68413f, 182.6083f)
        };
        /// <summary>
        /// Keyed "La Mesa 2", Nice6Car. The main exit is 0.28 units lower than the main entry
        /// (25.07 vs 25.36) and about 6.4 units away (dx -5.83, dy -2.63). The main headings 359.42
        /// and 178.35 are 178.93 apart the short way. The side entry is 0.77 above the main one and
        /// about 23.8 units away in x.
        /// </summary>
        public static GarageSpec LaMesa2 = new()
        {
            LocationLine = "La Mesa - Popular St.",
            LocationPhrase = "off Popular St. in La Mesa",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 690.2865f,
                    y: -718.5136f,
                    z: 25.35536f,
                    heading: 359.4152f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 714.0746f,
                    y: -717.1666f,
                    z: 26.12434f,
                    heading: 19.12328f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 684.4584f,
                    y: -721.1442f,
                    z: 25.07291f,
                    heading: 178.346f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 713.9955f,
                    y: -719.5575f,
                    z: 26.06483f,
                    heading: 178.2545f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(691.2159f, -727.3079f, 24.656f, 270.8206f),
            DeliverParkPoint = new SpawnPoint(698.3052f, -718.5595f, 25.40891f, 266.361f)
        };
        /// <summary>
        /// Keyed "La Mesa 3", Nice6Car. Its portal points lie close together: the side entry is
        /// about 5.1 units from the main entry (dx 3.48, dy 3.70) and only 0.30 higher. The main
        /// headings 268.67 and 90.24 are 178.43 apart. The main exit is about 7.8 units from the
        /// entry (dx -2.05, dy 7.52).
        /// </summary>
        public static GarageSpec LaMesa3 = new()
        {
            LocationLine = "La Mesa - Fridgit",
            LocationPhrase = "near Fridgit in La Mesa",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 923.1331f,
                    y: -1563.998f,
                    z: 30.44291f,
                    heading: 268.6714f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 926.6146f,
                    y: -1560.294f,
                    z: 30.74107f,
                    heading: 266.0091f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 921.0809f,
                    y: -1556.481f,
                    z: 30.49086f,
                    heading: 90.24033f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 924.2813f,
                    y: -1560.07f,
                    z: 30.77242f,
                    heading: 86.85347f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(924.7706f, -1541.216f, 30.5759f, 177.7052f),
            DeliverParkPoint = new SpawnPoint(876.2662f, -1561.835f, 30.26192f, 212.253f)
        };
        /// <summary>
        /// Keyed "Textile City 2", Nice6Car. Its LocationLine and LocationPhrase describe the spot
        /// by different landmarks. The main headings, 82.41 in and 214.04 out, are 131.63 apart.
        /// The side entry is about 4.1 units from the main entry (dx -2.77, dy -3.06) and 0.49
        /// higher.
        /// </summary>
        public static GarageSpec TextileCity2 = new()
        {
            LocationLine = "Textile City - Railyard",
            LocationPhrase = "behind the Dashound station in Textile City",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 496.8488f,
                    y: -567.8074f,
                    z: 24.05747f,
                    heading: 82.40908f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 494.0827f,
                    y: -570.8625f,
                    z: 24.54699f,
                    heading: 77.49476f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 500.4628f,
                    y: -572.5108f,
                    z: 24.14403f,
                    heading: 214.0412f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 495.8849f,
                    y: -571.4001f,
                    z: 24.63645f,
                    heading: 257.7995f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(498.3127f, -561.8732f, 24.14648f, 266.7127f),
            DeliverParkPoint = new SpawnPoint(503.1873f, -554.7383f, 24.14434f, 175.2075f)
        };
        /// <summary>
        /// Keyed "La Puerta", Basic10Car. The main headings 159.66 and 317.46 are 157.79 apart. The
        /// main exit is about 9.6 units from the entry (dx 9.19, dy -2.72) and 0.11 lower. The side
        /// entry is 0.80 above the main one (5.33 vs 4.53). With a main entry z under 5, this is
        /// one of only three specs that low.
        /// </summary>
        public static GarageSpec LaPuerta = new()
        {
            LocationLine = "La Puerta - Palomino Ave.",
            LocationPhrase = "off Palomino Ave. in La Puerta",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -963.4779f,
                    y: -1283.236f,
                    z: 4.533247f,
                    heading: 159.6621f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -960.6253f,
                    y: -1287.139f,
                    z: 5.328732f,
                    heading: 152.6683f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -954.2847f,
                    y: -1285.951f,
                    z: 4.42461f,
                    heading: 317.4555f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -959.0178f,
                    y: -1285.846f,
                    z: 5.219177f,
                    heading: 271.0475f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-922.5458f, -1298.096f, 4.411854f, 19.51459f),
            DeliverParkPoint = new SpawnPoint(-954.7907f, -1266.219f, 4.746288f, 30.74982f)
        };
        /// <summary>
        /// Keyed "Maze Bank Arena", while its LocationLine starts "La Puerta -", so it shares that
        /// LocationLine prefix with the "La Puerta" spec but not a key prefix. The main exit is
        /// about 13.6 units from the entry (dx 11.13, dy 7.80). The main headings 202.44 and 16.55
        /// are 174.11 apart the short way. The side entry is 1.62 above the main one.
        /// </summary>
        public static GarageSpec MazeBankArena = new()
        {
            LocationLine = "La Puerta - Maze Bank Arena",
            LocationPhrase = "at the Maze Bank Arena",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -377.1614f,
                    y: -1876.418f,
                    z: 19.92083f,
                    heading: 202.4398f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -398.6798f,
                    y: -1885.371f,
                    z: 21.53951f,
                    heading: 125.8547f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -366.031f,
                    y: -1868.62f,
                    z: 19.92093f,
                    heading: 16.55076f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -399.9725f,
                    y: -1882.123f,
                    z: 21.53951f,
                    heading: 43.28167f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-396.3714f, -1874.924f, 19.9209f, 300.3398f),
            DeliverParkPoint = new SpawnPoint(-384.3985f, -1864.127f, 20.05617f, 292.365f)
        };
        /// <summary>
        /// Keyed "Richman Hotel". Its LocationLine repeats the district name on both sides of the
        /// dash. The main exit is about 8.3 units from the entry (dx 5.38, dy -6.35), with headings
        /// 106.05 and 284.84, 178.78 apart. The on-foot pair, 21.17 in and 249.90 out, is 131.27
        /// apart the short way. The side entry is 0.74 above the main one.
        /// </summary>
        public static GarageSpec RichmanHotel = new()
        {
            LocationLine = "Richman - Richman",
            LocationPhrase = "at the Richman Hotel, near the golf course",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1212.713f,
                    y: 338.9686f,
                    z: 70.40453f,
                    heading: 106.0538f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1215.388f,
                    y: 342.8478f,
                    z: 71.14928f,
                    heading: 21.173f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1207.33f,
                    y: 332.6151f,
                    z: 70.39058f,
                    heading: 284.8364f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1213.84f,
                    y: 342.3985f,
                    z: 71.143f,
                    heading: 249.9023f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1211.297f, 346.6282f, 70.3924f, 195.76f),
            DeliverParkPoint = new SpawnPoint(-1191.461f, 323.6848f, 70.07172f, 16.97547f)
        };
        /// <summary>
        /// Keyed "Sisyphus Theater". Its z values, above 220, are the highest in the table. The
        /// main exit is 14.25 units from the entry in x and 2.01 higher (224.85 vs 222.85). The
        /// side entry is 2.75 above the main entry. The main headings 102.74 and 282.46 are 179.72
        /// apart.
        /// </summary>
        public static GarageSpec SisyphusTheater = new()
        {
            LocationLine = "Vinewood Hills - Sisyphus",
            LocationPhrase = "at the Sisyphus Theater in Vinewood Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 174.6739f,
                    y: 1247.336f,
                    z: 222.8466f,
                    heading: 102.7396f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 187.8566f,
                    y: 1241.299f,
                    z: 225.5953f,
                    heading: 102.5143f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 188.9262f,
                    y: 1247.04f,
                    z: 224.8527f,
                    heading: 282.4619f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 190.6392f,
                    y: 1241.929f,
                    z: 225.5948f,
                    heading: 281.4022f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(195.8103f, 1242.895f, 224.8527f, 281.9265f),
            DeliverParkPoint = new SpawnPoint(198.0708f, 1235.523f, 224.8527f, 282.9056f)
        };
        /// <summary>
        /// Keyed "Rockford Hills 3", Basic10Car. The side entry is about 19.3 units from the main
        /// entry (dx -7.67, dy 17.75) and 0.73 higher. The main headings 295.98 and 117.60 are
        /// 178.39 apart. The main exit is about 11.0 units from the entry (dx -6.98, dy 8.49).
        /// </summary>
        public static GarageSpec RockfordHills3 = new()
        {
            LocationLine = "Rockford Hills - Weazel",
            LocationPhrase = "at Weazel Plaza in Rockford Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -823.241f,
                    y: -438.6613f,
                    z: 36.03179f,
                    heading: 295.983f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -830.9154f,
                    y: -420.916f,
                    z: 36.76515f,
                    heading: 293.9126f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -830.2238f,
                    y: -430.1684f,
                    z: 36.03288f,
                    heading: 117.596f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -833.1481f,
                    y: -421.7363f,
                    z: 36.7651f,
                    heading: 104.6603f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-830.9135f, -411.9037f, 36.03311f, 297.5849f),
            DeliverParkPoint = new SpawnPoint(-807.4301f, -390.1233f, 36.53689f, 66.53233f)
        };
        /// <summary>
        /// Keyed "Hawick", Nice6Car. The on-foot side entry is 0.99 units below the vehicle
        /// entrance (69.90 vs 70.89) and about 34.4 units away in x, so here the side door is not
        /// above the ramp. The main headings 71.38 and 251.41 are 179.97 apart. The main exit is
        /// about 4.5 units from the entry.
        /// </summary>
        public static GarageSpec Hawick = new()
        {
            LocationLine = "Hawick - Power St.",
            LocationPhrase = "off Power St. in Hawick",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 278.8706f,
                    y: -40.75061f,
                    z: 70.89133f,
                    heading: 71.38285f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 244.4673f,
                    y: -41.25361f,
                    z: 69.89652f,
                    heading: 251.6345f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 280.1473f,
                    y: -45.11131f,
                    z: 70.33038f,
                    heading: 251.4128f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 242.997f,
                    y: -42.86819f,
                    z: 69.89652f,
                    heading: 120.1513f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(288.4747f, -39.05947f, 71.3098f, 159.2713f),
            DeliverParkPoint = new SpawnPoint(281.7f, -30.6413f, 72.53778f, 249.3802f)
        };
        /// <summary>
        /// Keyed "Rockford Hills 4"; the on-foot id is "rear". The rear entry is 2.54 units above
        /// the main entry (39.59 vs 37.06) and about 15.4 units away (dx -14.65, dy -4.66). The
        /// main headings 120.73 and 298.54 are 177.81 apart. Its LocationLine names a landmark and
        /// its LocationPhrase a street; both are display text only.
        /// </summary>
        public static GarageSpec RockfordHills4 = new()
        {
            LocationLine = "Rockford Hills - Mors Mutual",
            LocationPhrase = "off Mad Wayne Thunder Dr. in Rockford Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -851.9224f,
                    y: -217.4667f,
                    z: 37.05616f,
                    heading: 120.7254f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "rear",
                    x: -866.5695f,
                    y: -222.1223f,
                    z: 39.59349f,
                    heading: 310.2425f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -846.7649f,
                    y: -214.3953f,
                    z: 36.79926f,
                    heading: 298.5385f,
                    onFoot: false
                )
                , new(
                    id: "rear",
                    x: -868.0656f,
                    y: -222.597f,
                    z: 39.50893f,
                    heading: 134.6873f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-835.7206f, -221.9942f, 36.58838f, 210.6829f),
            DeliverParkPoint = new SpawnPoint(-870.0377f, -214.2404f, 38.66458f, 298.235f)
        };
        /// <summary>
        /// Keyed "Rockford Hills 5", Nice6Car. The main headings, 116.23 in and 205.95 out, are
        /// only 89.72 apart. The main exit is about 5.8 units from the entry (dx 3.63, dy -4.49).
        /// The on-foot pair, 122.70 and 284.72, is 162.02 apart. The side entry is 0.67 above the
        /// main one and about 8.4 units away.
        /// </summary>
        public static GarageSpec RockfordHills5 = new()
        {
            LocationLine = "Rockford Hills - Akan Records",
            LocationPhrase = "at Akan Records in Rockford Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -993.7769f,
                    y: -295.9522f,
                    z: 37.20501f,
                    heading: 116.2303f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -991.8141f,
                    y: -304.1255f,
                    z: 37.87742f,
                    heading: 122.7004f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -990.1498f,
                    y: -300.4453f,
                    z: 37.19429f,
                    heading: 205.9504f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -990.2067f,
                    y: -303.4744f,
                    z: 37.78212f,
                    heading: 284.7239f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-985.3381f, -312.8342f, 37.14717f, 209.7755f),
            DeliverParkPoint = new SpawnPoint(-970.9443f, -317.9117f, 37.11042f, 118.1701f)
        };
        /// <summary>
        /// Keyed "Rockford Hills 6", Basic10Car. The main exit is about 25.2 units from the entry
        /// (dx 2.30, dy 25.08) and 3.53 higher. The on-foot side entry is 70.1 units away in x and
        /// 6.54 above the main entry. The main headings 180.90 and 352.38 are 171.48 apart.
        /// </summary>
        public static GarageSpec RockfordHills6 = new()
        {
            LocationLine = "Rockford Hills - Dorset Dr.",
            LocationPhrase = "off Dorset Dr. in Rockford Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -357.8658f,
                    y: -440.6891f,
                    z: 25.9837f,
                    heading: 180.8957f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -427.9887f,
                    y: -454.7478f,
                    z: 32.5212f,
                    heading: 347.4773f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -355.5708f,
                    y: -415.6051f,
                    z: 29.51618f,
                    heading: 352.3792f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -428.2719f,
                    y: -456.8967f,
                    z: 32.10151f,
                    heading: 170.8843f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-362.6169f, -403.3219f, 30.02748f, 262.9377f),
            DeliverParkPoint = new SpawnPoint(-338.1519f, -406.5223f, 29.39804f, 263.344f)
        };
        /// <summary>
        /// Keyed "Rockford Hills 7". The main headings, 91.26 in and 40.11 out, are only 51.16
        /// apart. The main exit is about 7.9 units from the entry (dx 2.77, dy 7.35). The on-foot
        /// pair, 101.35 and 343.18, is 118.17 apart the short way. The side entry is 0.61 above the
        /// main one.
        /// </summary>
        public static GarageSpec RockfordHills7 = new()
        {
            LocationLine = "Rockford Hills - Covgari",
            LocationPhrase = "at Covgari Los Santos in Rockford Hills",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -734.45f,
                    y: -286.1194f,
                    z: 36.34142f,
                    heading: 91.26276f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -740.1398f,
                    y: -279.1421f,
                    z: 36.94907f,
                    heading: 101.3482f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -731.6768f,
                    y: -278.7657f,
                    z: 36.34055f,
                    heading: 40.10555f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -738.8794f,
                    y: -276.9633f,
                    z: 36.94889f,
                    heading: 343.1756f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-733.0851f, -271.4092f, 36.33875f, 32.13992f),
            DeliverParkPoint = new SpawnPoint(-739.9495f, -260.7471f, 36.34088f, 29.21152f)
        };
        /// <summary>
        /// Keyed "Pacific Bluffs". KortzCenter also has a LocationLine starting "Pacific Bluffs -"
        /// but a different key. The main exit is about 11.3 units from the entry (dx 9.64, dy
        /// -5.88), with headings 134.83 and 315.94, 178.89 apart. The side entry is 0.69 above the
        /// main one and about 16.4 units away.
        /// </summary>
        public static GarageSpec PacificBluffs = new()
        {
            LocationLine = "Pacific Bluffs - Hill Valley Church",
            LocationPhrase = "across from the Hill Valley Church in Pacific Bluffs",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1820.135f,
                    y: -331.48f,
                    z: 42.90947f,
                    heading: 134.8301f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1810.01f,
                    y: -344.3943f,
                    z: 43.60063f,
                    heading: 140.2755f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1810.5f,
                    y: -337.355f,
                    z: 42.95353f,
                    heading: 315.9366f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1807.829f,
                    y: -342.3639f,
                    z: 43.62605f,
                    heading: 312.3947f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1828f, -318.1064f, 42.23751f, 239.4518f),
            DeliverParkPoint = new SpawnPoint(-1801.244f, -344.1049f, 43.56656f, 227.6825f)
        };
        /// <summary>
        /// Keyed "Harmony", Nice6Car. Its main entry and main exit headings are almost equal,
        /// 183.94 and 183.08, only 0.86 apart, unlike the near-180 gaps in most specs. The exit is
        /// about 8.6 units from the entry (dx 7.89, dy -3.32). The side entry is 0.61 above the
        /// main one and about 3.9 units away.
        /// </summary>
        public static GarageSpec Harmony = new()
        {
            LocationLine = "Harmony - Rt. 68",
            LocationPhrase = "off Rt. 68 in Harmony",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 639.2561f,
                    y: 2774.192f,
                    z: 41.39316f,
                    heading: 183.9353f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 635.4216f,
                    y: 2774.962f,
                    z: 42.00474f,
                    heading: 97.95049f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 647.1504f,
                    y: 2770.876f,
                    z: 41.36677f,
                    heading: 183.078f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 636.5467f,
                    y: 2777.36f,
                    z: 41.99108f,
                    heading: 237.6139f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(654.4615f, 2767.756f, 41.30424f, 229.1583f),
            DeliverParkPoint = new SpawnPoint(662.1652f, 2756.502f, 41.30962f, 196.0594f)
        };
        /// <summary>
        /// Keyed "Harmony 2", Nice6Car. Its LocationLine uses a three-letter short form that
        /// LocationPhrase spells out; nothing in the code ties the two together. The main headings
        /// 98.00 and 276.43 are 178.42 apart, and the main exit is about 7.5 units away, nearly all
        /// in x. The side entry is 0.97 above the main one and about 16.7 units away (dx -14.80, dy
        /// -7.82).
        /// </summary>
        public static GarageSpec Harmony2 = new()
        {
            LocationLine = "Harmony - SCW",
            LocationPhrase = "at Stoner Cement Works in Harmony",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 188.4941f,
                    y: 2786.782f,
                    z: 45.11152f,
                    heading: 98.00183f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 173.6901f,
                    y: 2778.963f,
                    z: 46.07726f,
                    heading: 2.468946f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 195.9518f,
                    y: 2787.556f,
                    z: 45.04771f,
                    heading: 276.4257f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 177.5893f,
                    y: 2776.456f,
                    z: 45.70285f,
                    heading: 175.7346f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(195.838f, 2776.344f, 45.04788f, 98.57185f),
            DeliverParkPoint = new SpawnPoint(205.8466f, 2803.865f, 45.04903f, 105.8565f)
        };
        /// <summary>
        /// Keyed "Paleto Bay", Nice6Car. The side entry is about 27.3 units from the main entry (dx
        /// 5.41, dy 26.76) and 0.61 higher. The main headings 45.18 and 225.45 are 179.73 apart.
        /// The main exit is about 10.5 units from the entry (dx -4.21, dy -9.61).
        /// </summary>
        public static GarageSpec PaletoBay = new()
        {
            LocationLine = "Paleto Bay - GOH",
            LocationPhrase = "off the Great Ocean Highway in Paleto Bay",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 46.2183f,
                    y: 6459.412f,
                    z: 30.818f,
                    heading: 45.17966f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 51.62803f,
                    y: 6486.176f,
                    z: 31.42746f,
                    heading: 138.8357f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 42.00714f,
                    y: 6449.803f,
                    z: 30.80631f,
                    heading: 225.4495f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 53.62561f,
                    y: 6485.798f,
                    z: 31.43686f,
                    heading: 249.1064f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(69.15314f, 6473.11f, 30.67905f, 224.9647f),
            DeliverParkPoint = new SpawnPoint(28.90095f, 6439.793f, 30.81922f, 143.8013f)
        };
        /// <summary>
        /// Keyed "Paleto Bay 2", Nice6Car. The main exit is about 4.7 units from the entry (dx
        /// -3.30, dy 3.29), with headings 221.83 and 44.60, 177.23 apart. The side entry is 0.62
        /// above the main one and about 14.2 units away (dx 13.99, dy -2.60). Its on-foot pair,
        /// 124.44 and 312.20, is 172.23 apart the short way.
        /// </summary>
        public static GarageSpec PaletoBay2 = new()
        {
            LocationLine = "Paleto Bay - Market",
            LocationPhrase = "at the Paleto Bay Market",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -356.129f,
                    y: 6068.291f,
                    z: 30.89112f,
                    heading: 221.8302f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -342.1433f,
                    y: 6065.688f,
                    z: 31.50896f,
                    heading: 124.4374f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -359.4325f,
                    y: 6071.584f,
                    z: 30.89091f,
                    heading: 44.5985f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -340.5675f,
                    y: 6067.073f,
                    z: 31.4185f,
                    heading: 312.2035f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-359.632f, 6084.394f, 30.85819f, 136.4897f),
            DeliverParkPoint = new SpawnPoint(-372.8438f, 6064.701f, 30.89294f, 314.2989f)
        };
        /// <summary>
        /// Keyed "Downtown", Basic10Car. The main exit is about 27.8 units from the main entry (dx
        /// 27.53, dy -4.02) and 4.46 higher (33.52 vs 29.06), close to the side entry's height of
        /// 33.56. The main headings 88.73 and 267.42 are 178.69 apart.
        /// </summary>
        public static GarageSpec Downtown = new()
        {
            LocationLine = "Downtown - Daily Globe",
            LocationPhrase = "at Daily Globe International in the Downtown area",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -277.242f,
                    y: -562.4029f,
                    z: 29.05639f,
                    heading: 88.73318f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -269.3932f,
                    y: -583.5772f,
                    z: 33.55802f,
                    heading: 85.13525f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -249.7126f,
                    y: -566.4215f,
                    z: 33.51633f,
                    heading: 267.4177f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -268.1963f,
                    y: -585.6281f,
                    z: 33.55731f,
                    heading: 180.5346f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-247.2439f, -589.6594f, 33.47116f, 159.9471f),
            DeliverParkPoint = new SpawnPoint(-265.9879f, -612.3442f, 32.69064f, 92.17284f)
        };
        /// <summary>
        /// Keyed "Downtown 2". The side entry is about 17.5 units from the main entry (dx 2.33, dy
        /// -17.36) and 1.24 higher. The main exit is about 9.2 units away (dx 8.65, dy -3.03) and
        /// 0.48 higher. The main headings 70.22 and 249.21 are 178.99 apart. Basic10Car with the
        /// literal on-foot radius.
        /// </summary>
        public static GarageSpec Downtown2 = new()
        {
            LocationLine = "Downtown - Tinkle",
            LocationPhrase = "at Tinkle tower in the Downtown area",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -30.77019f,
                    y: -622.6182f,
                    z: 34.6237f,
                    heading: 70.22217f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -28.43587f,
                    y: -639.9786f,
                    z: 35.86148f,
                    heading: 58.90829f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -22.11657f,
                    y: -625.6461f,
                    z: 35.10045f,
                    heading: 249.2076f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -26.17275f,
                    y: -641.2294f,
                    z: 35.86148f,
                    heading: 250.8644f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-20.34317f, -638.9971f, 35.117f, 249.4191f),
            DeliverParkPoint = new SpawnPoint(-1.776634f, -620.5568f, 35.1169f, 164.3157f)
        };
        /// <summary>
        /// Keyed "Downtown 3". Its LocationLine abbreviates the name that LocationPhrase spells out
        /// in full. The main exit is about 30.7 units from the entry (dx 10.36, dy 28.93) and 4.59
        /// higher. The side entry is 6.45 above the main entry. The main headings 157.76 and 342.42
        /// are 175.34 apart the short way.
        /// </summary>
        public static GarageSpec Downtown3 = new()
        {
            LocationLine = "Downtown - Slaughter x 3 LLP",
            LocationPhrase = "at Slaughter, Slaughter & Slaughter LLP tower in the Downtown area",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -307.3676f,
                    y: -712.7209f,
                    z: 27.81766f,
                    heading: 157.7579f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -279.974f,
                    y: -686.4103f,
                    z: 34.27142f,
                    heading: 206.473f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -297.0121f,
                    y: -683.7922f,
                    z: 32.40875f,
                    heading: 342.4181f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -282.468f,
                    y: -686.0449f,
                    z: 33.44037f,
                    heading: 43.33719f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-308.8746f, -670.7878f, 32.19561f, 264.8489f),
            DeliverParkPoint = new SpawnPoint(-318.9009f, -705.7558f, 32.33966f, 88.9332f)
        };
        /// <summary>
        /// Keyed "Downtown Vinewood", although its LocationLine begins "Vinewood -"; Nice6Car. The
        /// main headings, 340.53 in and 69.69 out, are 89.16 apart the short way. The exit is about
        /// 9.4 units from the entry (dx -9.25, dy 1.73). The side entry is 0.96 above the main one
        /// and about 14.9 units away.
        /// </summary>
        public static GarageSpec DowntownVinewood = new()
        {
            LocationLine = "Vinewood - Bishop's WTF",
            LocationPhrase = "behind Bishop's WTF in Downtown Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 70.34499f,
                    y: 185.7663f,
                    z: 104.3053f,
                    heading: 340.5266f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 84.46036f,
                    y: 190.5307f,
                    z: 105.2633f,
                    heading: 66.34859f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 61.09747f,
                    y: 187.495f,
                    z: 104.2787f,
                    heading: 69.68521f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 84.4586f,
                    y: 187.6203f,
                    z: 104.5275f,
                    heading: 164.9473f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(35.70761f, 198.887f, 105.4381f, 70.26875f),
            DeliverParkPoint = new SpawnPoint(88.21309f, 154.1096f, 104.1901f, 70.75987f)
        };
        /// <summary>
        /// Keyed "Downtown Vinewood 2", Nice6Car. The main headings 250.11 and 339.52 are 89.41
        /// apart. The main exit is about 7.2 units from the entry, almost all in y. The side entry
        /// is about 29.4 units away (dx 22.72, dy 18.63) and 1.47 higher.
        /// </summary>
        public static GarageSpec DowntownVinewood2 = new()
        {
            LocationLine = "Vinewood - Vinewood Tours",
            LocationPhrase = "behind Vinewood Tours in Downtown Vinewood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 137.2785f,
                    y: 274.1895f,
                    z: 109.3667f,
                    heading: 250.1129f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 159.9962f,
                    y: 292.8165f,
                    z: 110.838f,
                    heading: 166.4731f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 137.8376f,
                    y: 281.3334f,
                    z: 109.3668f,
                    heading: 339.5197f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 158.0127f,
                    y: 294.4387f,
                    z: 110.8296f,
                    heading: 83.5631f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(125.6179f, 278.2189f, 109.3666f, 249.7076f),
            DeliverParkPoint = new SpawnPoint(104.7843f, 337.7386f, 111.619f, 302.7766f)
        };
        /// <summary>
        /// Keyed "Downtown Vinewood 3", Nice6Car. Its LocationPhrase adds a second landmark after a
        /// comma, so it is longer than most phrases. The main headings 162.34 and 86.68 are 75.67
        /// apart. The exit is about 4.9 units from the entry (dx -4.54, dy 1.98). The side entry,
        /// about 8.8 units away, is 0.70 above the main one.
        /// </summary>
        public static GarageSpec DowntownVinewood3 = new()
        {
            LocationLine = "Vinewood - Gems Jewelry",
            LocationPhrase = "behind Gems Jewelry in Downtown Vinewood, across from Pitchers",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 231.8213f,
                    y: 384.6645f,
                    z: 105.8188f,
                    heading: 162.3425f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 225.1918f,
                    y: 378.8696f,
                    z: 106.5166f,
                    heading: 286.3665f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 227.2851f,
                    y: 386.641f,
                    z: 106.0291f,
                    heading: 86.67527f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 222.8517f,
                    y: 377.8049f,
                    z: 106.4389f,
                    heading: 90.86399f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(213.6949f, 389.4381f, 106.2427f, 169.5084f),
            DeliverParkPoint = new SpawnPoint(208.854f, 375.2629f, 106.3971f, 344.5441f)
        };
        /// <summary>
        /// Keyed "Downtown Vinewood 4", Nice6Car. The main headings, 5.88 in and 243.55 out, are
        /// 122.33 apart the short way. The exit is about 7.1 units from the entry (dx 4.10, dy
        /// -5.77). The side entry is about 12.1 units away (dx 11.69, dy 3.08) and 0.62 higher.
        /// </summary>
        public static GarageSpec DowntownVinewood4 = new()
        {
            LocationLine = "Vinewood - Tool Shed",
            LocationPhrase = "behind Tool Shed in Downtown Vinewood, near Singleton's",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 178.1425f,
                    y: 305.9404f,
                    z: 104.7653f,
                    heading: 5.879769f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 189.8306f,
                    y: 309.0248f,
                    z: 105.3901f,
                    heading: 2.267279f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 182.2448f,
                    y: 300.1729f,
                    z: 104.7667f,
                    heading: 243.5469f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 189.7489f,
                    y: 307.3617f,
                    z: 105.3946f,
                    heading: 172.521f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(195.1477f, 305.4548f, 104.8383f, 177.2075f),
            DeliverParkPoint = new SpawnPoint(211.8463f, 253.866f, 104.8145f, 161.6202f)
        };
        /// <summary>
        /// Keyed "Zancudo River", Nice6Car. The main exit is about 22.7 units from the entry (dx
        /// -6.40, dy -21.74) and 0.71 lower (17.49 vs 18.19). Its heading, 184.30 against 311.29,
        /// is 126.99 apart. The side entry is only 0.20 above the main one.
        /// </summary>
        public static GarageSpec ZancudoRiver = new()
        {
            LocationLine = "Zancudo River - Ammunation",
            LocationPhrase = "behind the Ammunation near Fort Zancudo",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1131.994f,
                    y: 2698.255f,
                    z: 18.19309f,
                    heading: 311.2892f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1135.045f,
                    y: 2682.37f,
                    z: 18.39533f,
                    heading: 305.4954f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1138.396f,
                    y: 2676.515f,
                    z: 17.48663f,
                    heading: 184.3004f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1134.794f,
                    y: 2680.609f,
                    z: 18.26567f,
                    heading: 195.4753f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1159.243f, 2673.089f, 17.4866f, 221.8205f),
            DeliverParkPoint = new SpawnPoint(-1150.138f, 2652.763f, 16.85196f, 222.8715f)
        };
        /// <summary>
        /// Keyed "Vespucci Canals", Nice6Car. Its main entry z of 4.30 is the lowest main entry
        /// height in the table. The main headings 303.65 and 179.64 are 124.01 apart. The exit is
        /// about 7.2 units from the entry (dx -2.67, dy -6.64) and 0.16 lower. The side entry is
        /// about 9.0 units away and 0.67 higher.
        /// </summary>
        public static GarageSpec VespucciCanals = new()
        {
            LocationLine = "Vespucci Canals - Market",
            LocationPhrase = "behind the Vespucci Market in Vespucci Canals",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1170.26f,
                    y: -1389.723f,
                    z: 4.296757f,
                    heading: 303.6542f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1171.315f,
                    y: -1380.789f,
                    z: 4.966634f,
                    heading: 210.0062f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1172.925f,
                    y: -1396.36f,
                    z: 4.133626f,
                    heading: 179.641f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1174.186f,
                    y: -1380.474f,
                    z: 4.936044f,
                    heading: 114.8244f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1186.008f, -1381.422f, 4.013852f, 206.4974f),
            DeliverParkPoint = new SpawnPoint(-1166.112f, -1405.555f, 4.006633f, 122.6787f)
        };
        /// <summary>
        /// Keyed "Vespucci Canals 2", Basic10Car, unlike its Nice6Car sibling. The main exit is
        /// about 26.8 units from the entry (dx -5.78, dy -26.20) and 0.52 higher. The main headings
        /// 359.15 and 150.20 are 151.06 apart the short way. The side entry is about 24.1 units
        /// away and 1.16 higher.
        /// </summary>
        public static GarageSpec VespucciCanals2 = new()
        {
            LocationLine = "Vespucci Canals - Celltowa",
            LocationPhrase = "at the Celltowa tower in Vespucci Canals",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -985.2394f,
                    y: -766.8513f,
                    z: 15.21087f,
                    heading: 359.1461f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1001.342f,
                    y: -784.8497f,
                    z: 16.37357f,
                    heading: 325.4285f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -991.017f,
                    y: -793.0552f,
                    z: 15.73037f,
                    heading: 150.202f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1000.272f,
                    y: -786.6189f,
                    z: 16.37357f,
                    heading: 227.6644f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-999.6418f, -791.587f, 15.76654f, 241.4641f),
            DeliverParkPoint = new SpawnPoint(-1008.995f, -786.3248f, 15.76798f, 240.9691f)
        };
        /// <summary>
        /// Keyed "Del Perro", Basic10Car. The main entry and exit sit about 4.2 units apart (dx
        /// -0.79, dy 4.11), with headings 188.93 and 9.38, 179.54 apart. The side entry is 26.7
        /// units away in x and 0.61 higher. Its on-foot pair, 183.02 and 9.47, is 173.55 apart.
        /// </summary>
        public static GarageSpec DelPerro = new()
        {
            LocationLine = "Del Perro - Maze Bank",
            LocationPhrase = "at the Maze Bank tower in Del Perro",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1397.759f,
                    y: -462.9312f,
                    z: 33.8714f,
                    heading: 188.9263f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1371.079f,
                    y: -460.4452f,
                    z: 34.47756f,
                    heading: 183.0194f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1398.549f,
                    y: -458.8186f,
                    z: 33.87439f,
                    heading: 9.382859f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1371.412f,
                    y: -458.998f,
                    z: 34.47756f,
                    heading: 9.472864f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1379.365f, -457.9951f, 33.87185f, 97.80755f),
            DeliverParkPoint = new SpawnPoint(-1405.649f, -462.9091f, 33.87559f, 96.44521f)
        };
        /// <summary>
        /// Keyed "Del Perro 2", Nice6Car. The side entry is only 0.09 units above the main entry
        /// (19.87 vs 19.78), the smallest upward step between the two entries among all specs. It
        /// is about 10.2 units away. The main headings 307.99 and 217.73 are 90.27 apart.
        /// </summary>
        public static GarageSpec DelPerro2 = new()
        {
            LocationLine = "Del Perro - Bay City Ave.",
            LocationPhrase = "off Bay City Ave. in Del Perro",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1316.13f,
                    y: -762.5084f,
                    z: 19.77669f,
                    heading: 307.994f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1308.751f,
                    y: -769.5873f,
                    z: 19.86576f,
                    heading: 305.9819f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1318.809f,
                    y: -768.4372f,
                    z: 19.66318f,
                    heading: 217.7281f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1310.63f,
                    y: -770.996f,
                    z: 19.86735f,
                    heading: 125.6197f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1304.321f, -795.9156f, 16.95004f, 217.3688f),
            DeliverParkPoint = new SpawnPoint(-1324.272f, -797.7365f, 17.33878f, 128.6f)
        };
        /// <summary>
        /// Keyed "Del Perro 3", Nice6Car. The side entry is 2.61 units above the main entry and
        /// about 18.9 units away (dx 5.89, dy 18.00). The main headings 50.43 and 232.71 are 177.72
        /// apart the short way. The exit is about 3.9 units from the entry.
        /// </summary>
        public static GarageSpec DelPerro3 = new()
        {
            LocationLine = "Del Perro - Banner",
            LocationPhrase = "at the Banner Hotel & Spa in Del Perro",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1630.08f,
                    y: -519.8306f,
                    z: 33.85798f,
                    heading: 50.43224f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1624.19f,
                    y: -501.8272f,
                    z: 36.465f,
                    heading: 58.84375f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1627.313f,
                    y: -522.5186f,
                    z: 33.99161f,
                    heading: 232.7105f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1622.593f,
                    y: -503.3814f,
                    z: 36.33151f,
                    heading: 237.619f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1614.663f, -511.6129f, 34.73117f, 132.8208f),
            DeliverParkPoint = new SpawnPoint(-1616.714f, -502.4554f, 35.39009f, 230.7751f)
        };
        /// <summary>
        /// Keyed "Hawick 2", Basic10Car, with the on-foot id "upper level" as in LittleSeoul5 and
        /// LaMesa1. That entry is 5.45 units above the main one (66.44 vs 60.99). The main exit is
        /// about 7.5 units away (dx 0.69, dy -7.47) and 0.44 higher. The main headings 69.58 and
        /// 250.86 are 178.72 apart.
        /// </summary>
        public static GarageSpec Hawick2 = new()
        {
            LocationLine = "Hawick - Badger",
            LocationPhrase = "at the Badger tower in Hawick",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 499.8309f,
                    y: -97.32881f,
                    z: 60.99199f,
                    heading: 69.5838f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "upper level",
                    x: 490.8331f,
                    y: -95.67191f,
                    z: 66.44053f,
                    heading: 70.786f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 500.516f,
                    y: -104.7944f,
                    z: 61.43192f,
                    heading: 250.8635f,
                    onFoot: false
                )
                , new(
                    id: "upper level",
                    x: 492.7323f,
                    y: -96.05325f,
                    z: 66.44053f,
                    heading: 253.2293f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(524.1575f, -96.92403f, 64.05643f, 135.7368f),
            DeliverParkPoint = new SpawnPoint(533.2412f, -88.82912f, 65.60689f, 128.3045f)
        };
        /// <summary>
        /// Keyed "Hawick 3", Nice6Car. Its main and side entries are about 4.9 units apart (dx
        /// 4.81, dy 0.69), with a 0.61 rise. The main exit is about 4.2 units from the main entry
        /// (dx -1.18, dy -4.04). The main headings 339.24 and 160.04 are 179.20 apart.
        /// </summary>
        public static GarageSpec Hawick3 = new()
        {
            LocationLine = "Hawick - Alta St.",
            LocationPhrase = "off Alta St. in Hawick",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -27.01044f,
                    y: -192.7343f,
                    z: 51.75156f,
                    heading: 339.2354f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -22.20307f,
                    y: -192.0409f,
                    z: 52.36362f,
                    heading: 336.5629f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -28.19313f,
                    y: -196.7782f,
                    z: 51.75343f,
                    heading: 160.0406f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -22.98443f,
                    y: -193.9596f,
                    z: 52.36341f,
                    heading: 166.1496f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-25.25654f, -203.7096f, 51.7479f, 252.9439f),
            DeliverParkPoint = new SpawnPoint(32.53693f, -225.2864f, 50.1913f, 252.7594f)
        };
        /// <summary>
        /// Keyed "Hawick 4". Its on-foot id is "upper", not "upper level" as in Hawick 2, so the
        /// two ids do not match as strings. The upper entry is 6.40 units above the main entry, and
        /// its exit is 2.11 lower than that entry. The main exit is about 16.4 units from the main
        /// entry. The main headings 68.22 and 179.86 are 111.63 apart.
        /// </summary>
        public static GarageSpec Hawick4 = new()
        {
            LocationLine = "Hawick - Vinewood Gardens",
            LocationPhrase = "at the Vinewood Gardens Hotel in Hawick",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 362.931f,
                    y: -73.57539f,
                    z: 66.63819f,
                    heading: 68.22404f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "upper",
                    x: 335.0355f,
                    y: -71.20578f,
                    z: 73.0378f,
                    heading: 342.4737f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 372.7968f,
                    y: -86.67073f,
                    z: 66.62582f,
                    heading: 179.8577f,
                    onFoot: false
                )
                , new(
                    id: "upper",
                    x: 333.2875f,
                    y: -74.92153f,
                    z: 70.92538f,
                    heading: 162.0024f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(318.3024f, -85.64243f, 68.53293f, 69.9824f),
            DeliverParkPoint = new SpawnPoint(380.2381f, -84.26263f, 66.6853f, 103.6383f)
        };
        /// <summary>
        /// Registered in Entries as "Murreita Heights", spelled as in the field name; a lookup must
        /// use that exact string. Nice6Car. The side entry is 1.59 above the main one (36.33 vs
        /// 34.73) and about 6.8 units away. The main headings 180.24 and 357.76 are 177.51 apart.
        /// The exit is about 7.2 units from the entry and 0.27 higher.
        /// </summary>
        public static GarageSpec MurreitaHeights = new()
        {
            LocationLine = "Murrieta Heights - El Rancho Blvd.",
            LocationPhrase = "off El Rancho Blvd. in Murrieta Heights",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 1218.503f,
                    y: -1233.695f,
                    z: 34.73346f,
                    heading: 180.2437f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 1213.705f,
                    y: -1238.509f,
                    z: 36.32576f,
                    heading: 259.9327f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 1225.284f,
                    y: -1231.375f,
                    z: 34.99873f,
                    heading: 357.757f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 1211.459f,
                    y: -1238.068f,
                    z: 36.32576f,
                    heading: 356.427f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(1220.506f, -1224.69f, 35.25308f, 269.5555f),
            DeliverParkPoint = new SpawnPoint(1231.685f, -1248.138f, 34.83611f, 180.8067f)
        };
        /// <summary>
        /// Keyed "El Burro Heights", Basic10Car. The main headings 0.97 and 179.59 are 178.62
        /// apart. The exit is about 6.2 units from the entry (dx -5.66, dy -2.50) and at the same
        /// height to within 0.001. The side entry is 0.65 above the main one and about 9.1 units
        /// away.
        /// </summary>
        public static GarageSpec ElBurroHeights = new()
        {
            LocationLine = "El Burro Heights - St. Fiacre",
            LocationPhrase = "at the St. Fiacre Hospital in El Burro Heights",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Basic10Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 1141.558f,
                    y: -1598.518f,
                    z: 34.08566f,
                    heading: 0.9723078f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 1132.681f,
                    y: -1596.533f,
                    z: 34.73253f,
                    heading: 352.6034f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 1135.899f,
                    y: -1601.014f,
                    z: 34.08545f,
                    heading: 179.5931f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 1132.92f,
                    y: -1598.765f,
                    z: 34.69266f,
                    heading: 181.0019f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(1136.458f, -1618.08f, 34.08548f, 271.1117f),
            DeliverParkPoint = new SpawnPoint(1154.908f, -1617.512f, 34.0886f, 322.3428f)
        };
        /// <summary>
        /// Keyed "Chumash", Nice6Car; its x values near -3158 are the most negative in the table.
        /// The side entry is only about 2.8 units from the main entry (dx 2.38, dy -1.41) and 0.62
        /// higher. The main headings 155.84 and 341.00 are 174.84 apart the short way. The on-foot
        /// pair, 245.94 and 85.99, is 159.95 apart.
        /// </summary>
        public static GarageSpec Chumash = new()
        {
            LocationLine = "Chumash - Plaza",
            LocationPhrase = "behind the Chumash Plaza",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -3157.92f,
                    y: 1126.899f,
                    z: 20.23811f,
                    heading: 155.8383f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -3155.545f,
                    y: 1125.488f,
                    z: 20.85783f,
                    heading: 245.9387f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -3154.963f,
                    y: 1134.012f,
                    z: 20.25036f,
                    heading: 340.9959f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -3155.947f,
                    y: 1129.48f,
                    z: 20.84533f,
                    heading: 85.98706f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-3170.467f, 1128.201f, 20.37517f, 335.2904f),
            DeliverParkPoint = new SpawnPoint(-3157.656f, 1152.349f, 20.46989f, 199.6816f)
        };
        /// <summary>
        /// Keyed "Elysian Island", Nice6Car. The side entry is about 5.4 units from the main entry
        /// (dx 1.54, dy -5.21) and 0.61 higher. The main exit is 4.24 units away in x, at nearly
        /// the same height. The main headings 269.25 and 90.83 are 178.42 apart.
        /// </summary>
        public static GarageSpec ElysianIsland = new()
        {
            LocationLine = "Elysian Island - Plaice Pl.",
            LocationPhrase = "off Plaice Pl. on Elysian Island",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -254.6598f,
                    y: -2586.083f,
                    z: 5.39349f,
                    heading: 269.2523f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -253.1217f,
                    y: -2591.29f,
                    z: 6.00063f,
                    heading: 269.8869f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -258.8981f,
                    y: -2586.175f,
                    z: 5.39362f,
                    heading: 90.83492f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -255.8656f,
                    y: -2591.093f,
                    z: 6.000632f,
                    heading: 89.82585f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-262.4104f, -2592.858f, 5.393728f, 0.4699971f),
            DeliverParkPoint = new SpawnPoint(-256.9706f, -2578.567f, 5.393386f, 359.7692f)
        };
        /// <summary>
        /// Keyed "Strawberry", Nice6Car. The side entry is about 47.5 units from the main entry (dx
        /// -47.05, dy 6.82) and 0.60 higher. The main headings, 88.85 in and 0.84 out, are only
        /// 88.01 apart. The exit is about 5.9 units from the entry (dx 4.08, dy 4.28).
        /// </summary>
        public static GarageSpec Strawberry = new()
        {
            LocationLine = "Strawberry - Innocence Blvd.",
            LocationPhrase = "off Innocence Blvd. in Strawberry",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -185.4177f,
                    y: -1318.726f,
                    z: 30.69198f,
                    heading: 88.852f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -232.4667f,
                    y: -1311.91f,
                    z: 31.29598f,
                    heading: 179.8496f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -181.3355f,
                    y: -1314.444f,
                    z: 30.68868f,
                    heading: 0.8376918f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -232.7501f,
                    y: -1309.156f,
                    z: 31.29132f,
                    heading: 357.7281f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-220.1973f, -1302.157f, 30.71819f, 88.72528f),
            DeliverParkPoint = new SpawnPoint(-243.7814f, -1309.454f, 30.68287f, 88.0155f)
        };
        /// <summary>
        /// Keyed "Davis", Nice6Car. The side entry is about 33.2 units from the main entry (dx
        /// 29.20, dy 15.85) and 0.66 higher. The main headings 224.74 and 55.56 are 169.19 apart.
        /// The exit is about 4.9 units from the entry (dx -3.85, dy 3.03).
        /// </summary>
        public static GarageSpec Davis = new()
        {
            LocationLine = "Davis - Strawberry Ave.",
            LocationPhrase = "off Strawberry Ave. in Davis",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 186.5294f,
                    y: -1477.716f,
                    z: 28.5343f,
                    heading: 224.7428f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 215.7269f,
                    y: -1461.871f,
                    z: 29.19006f,
                    heading: 223.0242f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 182.6829f,
                    y: -1474.688f,
                    z: 28.52848f,
                    heading: 55.55603f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 214.1775f,
                    y: -1460.177f,
                    z: 29.17766f,
                    heading: 48.52561f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(186.7286f, -1462.985f, 28.53438f, 313.5677f),
            DeliverParkPoint = new SpawnPoint(194.8202f, -1452.097f, 28.53416f, 230.9486f)
        };
        /// <summary>
        /// Keyed "Sandy Shores", Nice6Car, with on-foot id "rear", as in Burton, WestVinewood2 and
        /// RockfordHills4. The main headings 108.70 and 205.90 are 97.20 apart. The exit is about
        /// 7.8 units from the entry (dx 5.12, dy -5.86). The rear entry is about 15.6 units away
        /// and 0.72 higher.
        /// </summary>
        public static GarageSpec SandyShores = new()
        {
            LocationLine = "Sandy Shores - Liquor Ace",
            LocationPhrase = "at the Liquor Ace in Sandy Shores",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 1410.236f,
                    y: 3620.083f,
                    z: 34.28721f,
                    heading: 108.7016f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "rear",
                    x: 1395.143f,
                    y: 3624.138f,
                    z: 35.0121f,
                    heading: 189.9022f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 1415.355f,
                    y: 3614.223f,
                    z: 34.3224f,
                    heading: 205.8974f,
                    onFoot: false
                )
                , new(
                    id: "rear",
                    x: 1394.708f,
                    y: 3626.208f,
                    z: 35.01179f,
                    heading: 284.0415f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(1435.531f, 3617.033f, 34.33874f, 106.3216f),
            DeliverParkPoint = new SpawnPoint(1433.216f, 3585.3f, 34.39286f, 111.4368f)
        };
        /// <summary>
        /// Keyed "Mission Row", Nice6Car. The main headings 359.54 and 179.73 are 179.81 apart. The
        /// exit lies 5.48 units from the entry, almost straight along y. The side entry is 0.38
        /// above the main one and about 5.3 units away (dx -4.75, dy 2.41).
        /// </summary>
        public static GarageSpec MissionRow = new()
        {
            LocationLine = "Mission Row - Ring Midas",
            LocationPhrase = "behind Ring Midas in Mission Row, near the police station",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 333.211f,
                    y: -997.0006f,
                    z: 28.92898f,
                    heading: 359.5444f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 328.4589f,
                    y: -994.5941f,
                    z: 29.31191f,
                    heading: 356.0221f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 333.1881f,
                    y: -1002.477f,
                    z: 29.03336f,
                    heading: 179.7263f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 328.5313f,
                    y: -997.1451f,
                    z: 29.16639f,
                    heading: 184.2038f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(317.2871f, -996.8919f, 28.8998f, 270.2982f),
            DeliverParkPoint = new SpawnPoint(336.5093f, -1062.44f, 29.0496f, 270.9432f)
        };
        /// <summary>
        /// Keyed "Mission Row 2", Nice6Car. The side entry is 0.48 units below the main entry
        /// (27.14 vs 27.62) and 27.76 away in x. The main headings, 1.90 in and 98.05 out, are only
        /// 96.16 apart. The exit is about 5.2 units from the entry (dx -4.23, dy -3.08).
        /// </summary>
        public static GarageSpec MissionRow2 = new()
        {
            LocationLine = "Mission Row - The Look",
            LocationPhrase = "at The Look Depository in Mission Row, near the police station",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 457.9794f,
                    y: -944.2495f,
                    z: 27.6152f,
                    heading: 1.896033f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: 485.7362f,
                    y: -943.223f,
                    z: 27.13833f,
                    heading: 15.24565f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: 453.7539f,
                    y: -947.3338f,
                    z: 27.78531f,
                    heading: 98.05176f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: 485.7153f,
                    y: -946.7242f,
                    z: 27.20634f,
                    heading: 171.5234f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(474.084f, -949.636f, 26.76889f, 91.30706f),
            DeliverParkPoint = new SpawnPoint(464.7564f, -959.6932f, 27.33637f, 270.7202f)
        };
        /// <summary>
        /// Last spec declared; keyed "Morningwood", Nice6Car. The side entry is 0.47 above the main
        /// one and about 10.9 units away (dx 8.81, dy -6.37). The main headings 310.43 and 132.29
        /// are 178.14 apart. The exit is about 7.6 units from the entry (dx -5.91, dy -4.77). New
        /// specs added below this one must still sit above Entries.
        /// </summary>
        public static GarageSpec Morningwood = new()
        {
            LocationLine = "Morningwood - Tivoli",
            LocationPhrase = "behind Tivoli Cinema in Morningwood",
            Type = GarageType.Underground,
            Interior = GarageInteriorLibrary.Nice6Car,
            EntryPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1421.404f,
                    y: -240.3854f,
                    z: 45.9047f,
                    heading: 310.4312f,
                    onFoot: false,
                    radius: std_general_radius
                )
                , new(
                    id: "side",
                    x: -1412.592f,
                    y: -246.7554f,
                    z: 46.37916f,
                    heading: 308.9319f,
                    onFoot: true,
                    radius: 1.3f
                )
            },
            ExitPoints = new List<GaragePortal>
            {
                new(
                    id: "main",
                    x: -1427.311f,
                    y: -245.1581f,
                    z: 45.88852f,
                    heading: 132.292f,
                    onFoot: false
                )
                , new(
                    id: "side",
                    x: -1414.464f,
                    y: -248.5064f,
                    z: 46.37916f,
                    heading: 128.6793f,
                    onFoot: true
                )
            },
            SafeParkPoint = new SpawnPoint(-1420.083f, -250.5133f, 45.90464f, 41.94436f),
            DeliverParkPoint = new SpawnPoint(-1436.109f, -262.9348f, 45.76163f, 219.5302f)
        };

        #endregion

        /// <summary>
        /// Name-to-spec catalogue that the one-argument Select reads. C# runs static field
        /// initializers in declaration order, so this must stay after every garage field; placed
        /// above them, it would capture null values. The collection initializer calls Add for each
        /// pair, so a repeated key would throw during class initialization and leave the whole
        /// class unusable. Keys use the default case-sensitive comparison, so "lsia" does not find
        /// "LSIA". Each of the 75 specs appears once. Each value is read when this initializer
        /// runs, so reassigning a garage field afterwards does not change what is stored here.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, GarageSpec> Entries = new Dictionary<string, GarageSpec>
        {
            { "Alta", Alta },
            { "Burton", Burton },
            { "Burton 2", Burton2 },
            { "Chumash", Chumash },
            { "Cypress Flats", CypressFlats },
            { "Cypress Flats 2", CypressFlats2 },
            { "Davis", Davis },
            { "Del Perro", DelPerro },
            { "Del Perro 2", DelPerro2 },
            { "Del Perro 3", DelPerro3 },
            { "Downtown", Downtown },
            { "Downtown 2", Downtown2 },
            { "Downtown 3", Downtown3 },
            { "Downtown Vinewood", DowntownVinewood },
            { "Downtown Vinewood 2", DowntownVinewood2 },
            { "Downtown Vinewood 3", DowntownVinewood3 },
            { "Downtown Vinewood 4", DowntownVinewood4 },
            { "El Burro Heights", ElBurroHeights },
            { "Elysian Island", ElysianIsland },
            { "Hawick", Hawick },
            { "Hawick 2", Hawick2 },
            { "Hawick 3", Hawick3 },
            { "Hawick 4", Hawick4 },
            { "Harmony", Harmony },
            { "Harmony 2", Harmony2 },
            { "Kortz Center", KortzCenter },
            { "La Mesa 1", LaMesa1 },
            { "La Mesa 2", LaMesa2 },
            { "La Mesa 3", LaMesa3 },
            { "La Puerta", LaPuerta },
            { "Little Seoul 1", LittleSeoul1 },
            { "Little Seoul 2", LittleSeoul2 },
            { "Little Seoul 3", LittleSeoul3 },
            { "Little Seoul 4", LittleSeoul4 },
            { "Little Seoul 5", LittleSeoul5 },
            { "LSIA", LSIAIndustrial },
            { "LSIA 2", LSIAIndustrial2 },
            { "LSIA 3", LSIAIndustrial3 },
            { "Maze Bank Arena", MazeBankArena },
            { "Mission Row", MissionRow },
            { "Mission Row 2", MissionRow2 },
            { "Morningwood", Morningwood },
            { "Murreita Heights", MurreitaHeights },
            { "Pacific Bluffs", PacificBluffs },
            { "Paleto Bay", PaletoBay },
            { "Paleto Bay 2", PaletoBay2 },
            { "Pillbox Hill 1", PillboxHill1 },
            { "Pillbox Hill 2", PillboxHill2 },
            { "Pillbox Hill 3", PillboxHill3 },
            { "Pillbox Hill 4", PillboxHill4 },
            { "Rancho", Rancho },
            { "Richman Hotel", RichmanHotel },
            { "Rockford Hills 1", RockfordHills1 },
            { "Rockford Hills 2", RockfordHills2 },
            { "Rockford Hills 3", RockfordHills3 },
            { "Rockford Hills 4", RockfordHills4 },
            { "Rockford Hills 5", RockfordHills5 },
            { "Rockford Hills 6", RockfordHills6 },
            { "Rockford Hills 7", RockfordHills7 },
            { "Rockford Plaza", RockfordPlaza },
            { "Sandy Shores", SandyShores },
            { "Sisyphus Theater", SisyphusTheater },
            { "Strawberry", Strawberry },
            { "Textile City", TextileCity1 },
            { "Textile City 2", TextileCity2 },
            { "Vespucci Canals", VespucciCanals },
            { "Vespucci Canals 2", VespucciCanals2 },
            { "Vinewood Hills", VinewoodHills },
            { "West Vinewood 1", WestVinewood1 },
            { "West Vinewood 2", WestVinewood2 },
            { "West Vinewood 3", WestVinewood3 },
            { "West Vinewood 4", WestVinewood4 },
            { "West Vinewood 5", WestVinewood5 },
            { "West Vinewood 6", WestVinewood6 },
            { "Zancudo River", ZancudoRiver },
        };
    }

}
