/*
 * Holds a fixed catalogue of underground garages for the mechanic feature, each a GarageSpec with
 * display text, an interior layout, paired entry and exit portals and two parking spawn points.
 * The garage fields are built by static field initializers, which run in textual order; the
 * Entries dictionary is declared last so that every field it reads is already built. Entries maps
 * a spaced display key to each field, and the two Select overloads walk such a dictionary and copy
 * into a new dictionary the pairs a GarageLibraryFilter accepts. Nothing here changes after type
 * initialization, and no method depends on a call order.
 */
using System;
using System.Collections.Generic;
using Selvedex.ModLib;
using GTA.Math;

namespace Selvedex.MechanicOnCall
{
	/// <summary>
	/// Static catalogue with no instance state; its public fields are the garages and Entries is
	/// the lookup over them. Every GarageSpec here uses GarageType.Underground and declares exactly
	/// two entry portals and two exit portals, listed under the same names in the same order, the
	/// first always "main" with false and the second with true.
	/// </summary>
	public static class GarageLibrary
	{
		/// <summary>
		/// Radius passed as the seventh argument of every "main" entry portal, so changing it moves
		/// all of those portals at once; exit portals are built without this argument. As a const
		/// it is folded in at compile time, so the order of declaration does not matter for it.
		/// </summary>
		private const float std_general_radius = 2.5f;
		/// <summary>
		/// Radius for the second entry portal of the garages declared from Alta down to LaMesa1;
		/// every later garage passes the literal 1.3f instead, so changing this value leaves those
		/// garages unchanged. Being 1.0 smaller than std_general_radius (1.5 against 2.5), it is
		/// the tighter of the two shared values.
		/// </summary>
		private const float std_onfoot_radius = 1.5f;

		/// <summary>
		/// Uses the Basic10Car interior and a second portal named "side", and is registered under
		/// the key "Alta". Worked in the x-y plane, the main exit lies about 4.2 units from the
		/// main entry (dx 1.97, dy 3.72) and the side exit about 2.5 units from the side entry,
		/// which is farther than std_onfoot_radius of 1.5.
		/// </summary>
		public static GarageSpec Alta =
			new GarageSpec
			{
				LocationLine = "Alta - Power St.",
				LocationPhrase = "off Power St. in Alta",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 197.4234f, -268.6908f, 49.45311f, 69.56553f, false, std_general_radius ),
					new GaragePortal( "side", 161.0146f, -254.622f, 51.3997f, 335.6561f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 199.3903f, -272.4104f, 48.928f, 200.4289f, false ),
					new GaragePortal( "side", 161.4606f, -257.0695f, 51.3997f, 192.0979f, true )
				},
				SafeParkPoint = new SpawnPoint( 158.8382f, -263.08f, 50.78766f, 248.8493f ),
				DeliverParkPoint = new SpawnPoint( 191.3698f, -275.2936f, 48.3113f, 249.2508f ),
			};


		/// <summary>
		/// Its second portal is named "rear" rather than "side", so code that looks portals up by
		/// name has to accept both spellings. DeliverParkPoint lies about 42.4 units from the main
		/// entry in the x-y plane (dx 6.73, dy 41.88), far more than the two-to-six-unit gaps
		/// between most entry and exit pairs.
		/// </summary>
		public static GarageSpec Burton =
			new GarageSpec
			{
				LocationLine = "Burton - LS Customs",
				LocationPhrase = "near the LS Customs in Burton",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -401.8571f, -73.68471f, 42.87585f, 250.1491f, false, std_general_radius ),
					new GaragePortal( "rear", -380.4482f, -84.0406f, 45.6634f, 160.812f, true, std_onfoot_radius ),
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -401.8868f, -69.65986f, 43.21444f, 68.7047f, false ),
					new GaragePortal( "rear", -378.44f, -83.0407f, 45.6634f, 297.5692f, true )
				},
				SafeParkPoint = new SpawnPoint( -397.8828f, -65.32182f, 43.96952f, 67.19191f ),
				DeliverParkPoint = new SpawnPoint( -395.1251f, -115.5614f, 38.17883f, 301.3616f ),
			};

		/// <summary>
		/// Registered as "Burton 2" with a space, so string lookups in Entries must use that key
		/// and not the field name. The main exit sits about 5.5 units from the main entry (dx 2.05,
		/// dy 5.11), and the side portals use std_onfoot_radius like every garage declared up to
		/// LaMesa1.
		/// </summary>
		public static GarageSpec Burton2 = 
			new GarageSpec
			{
				LocationLine = "Burton - Mt. Zonah",
				LocationPhrase = "at the Mount Zonah Medical Center in Burton",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -515.1182f, -296.746f, 34.62746f, 202.31f, false, std_general_radius ),
					new GaragePortal( "side", -504.8682f, -294.6348f, 35.45424f, 195.7636f, true, std_onfoot_radius ),
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -517.1716f, -291.6327f, 34.59458f, 22.38937f, false),
					new GaragePortal( "side", -505.9485f, -292.1926f, 35.41288f, 10.87309f, true )
				},
				SafeParkPoint = new SpawnPoint( -508.3011f, -286.0127f, 34.70724f, 295.2789f ),
				DeliverParkPoint = new SpawnPoint( -500.584f, -256.8566f, 34.95576f, 112.2378f ),
			};

		/// <summary>
		/// Its LocationLine begins with the Burton district, but its Entries key is "Rockford
		/// Plaza". A filter testing for the prefix "Rockford Hills" therefore leaves this garage
		/// out. The side exit sits only about 1.7 units from the side entry (dx 1.71, dy 0.08),
		/// just outside the 1.5 radius.
		/// </summary>
		public static GarageSpec RockfordPlaza = 
			new GarageSpec
			{
				LocationLine = "Burton - Rockford Plaza",
				LocationPhrase = "at Rockford Plaza in Burton",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -240.7972f, -234.1082f, 35.91216f, 270.1258f, false, std_general_radius ),
					new GaragePortal( "side", -239.3675f, -219.11f, 36.63823f, 271.1005f, true, std_onfoot_radius ),
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -243.7279f, -224.4177f, 35.91219f, 109.4794f, false ),
					new GaragePortal( "side", -241.0762f, -219.1934f, 36.51902f, 105.5953f, true )
				},
				SafeParkPoint = new SpawnPoint( -253.4173f, -240.2304f, 35.91169f, 357.1947f ),
				DeliverParkPoint = new SpawnPoint( -257.3288f, -225.595f, 35.73419f, 92.41157f ),
			};

		/// <summary>
		/// First of five numbered keys, "Little Seoul 1" to "Little Seoul 5", which start at 1,
		/// unlike "Burton" and "Burton 2". The main exit lies about 5.9 units from the main entry
		/// in the x-y plane (dx 1.25, dy 5.73) while both sit near z 27.2.
		/// </summary>
		public static GarageSpec LittleSeoul1 =
			new GarageSpec
			{
				LocationLine = "Little Seoul - Palomino Ave.",
				LocationPhrase = "off Palomino Ave. in Little Seoul",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -617.7146f, -738.1495f, 27.19705f, 268.627f, false, std_general_radius ),
					new GaragePortal( "side", -594.2831f, -748.7949f, 29.48704f, 11.79749f, true, std_onfoot_radius ),
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -618.9621f, -732.4162f, 27.18784f, 90.00394f, false ),
					new GaragePortal( "side", -593.8076f, -751.765f, 29.48704f, 198.8949f, true )
				},
				SafeParkPoint = new SpawnPoint( -617.8732f, -755.2599f, 26.00398f, 89.65365f ),
				DeliverParkPoint = new SpawnPoint( -627.4157f, -721.6135f, 27.99658f, 1.507851f ),
			};

		/// <summary>
		/// The side entry is about 1.63 units higher than the main entry (z 26.33 against 24.70),
		/// so the two entries are set at different heights. Uses Basic10Car and is registered as
		/// "Little Seoul 2"; the display name in LocationLine uses different letter case from
		/// LocationPhrase.
		/// </summary>
		public static GarageSpec LittleSeoul2 =
			new GarageSpec
			{
				LocationLine = "Little Seoul - Betsy O'NEIL",
				LocationPhrase = "at Betsy O'Neil Playhouse in Little Seoul",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -518.8078f, -622.7846f, 24.7014f, 90.2864f, false, std_general_radius ),
					new GaragePortal( "side", -519.8121f, -615.1621f, 26.32877f, 89.01271f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -515.5741f, -625.2831f, 24.70119f, 270.2758f, false ),
					new GaragePortal( "side", -518.2974f, -613.1188f, 26.32988f, 304.722f, true )
				},
				SafeParkPoint = new SpawnPoint( -513.8797f, -616.8929f, 24.70127f, 269.7372f ),
				DeliverParkPoint = new SpawnPoint( -513.8162f, -603.25f, 24.70137f, 268.9789f ),
			};

		/// <summary>
		/// Its main entry and main exit are unusually far apart: about 40.2 units in the x-y plane
		/// (dx 20.04, dy 34.86) with the exit about 7.5 units higher (z 14.54 against 7.07). Any
		/// check that assumes a main exit sits next to its entry does not hold here.
		/// </summary>
		public static GarageSpec LittleSeoul3 =
			new GarageSpec
			{
				LocationLine = "Little Seoul - Ginger St.",
				LocationPhrase = "off Ginger St. in Little Seoul",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -742.6238f, -1022.382f, 7.07378f, 209.7925f, false, std_general_radius ),
					new GaragePortal( "side", -768.0048f, -1036f, 14.13317f, 115.7705f, true, std_onfoot_radius ),
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -762.6659f, -987.517f, 14.54494f, 27.72643f, false ),
					new GaragePortal( "side", -765.9539f, -1035.321f, 14.13317f, 298.9268f, true )
				},
				SafeParkPoint = new SpawnPoint( -762.5098f, -1022.642f, 12.54312f, 298.4898f ),
				DeliverParkPoint = new SpawnPoint( -764.9365f, -994.2449f, 13.25973f, 31.31951f ),
			};

		/// <summary>
		/// The side exit is about 0.47 lower than the side entry (z 9.15 against 9.62), and
		/// SafeParkPoint is about 39.8 units from the main entry (dx 7.54, dy 39.10). Registered as
		/// "Little Seoul 4", it shares the "Crastenburg" word in LocationLine with LSIAIndustrial2.
		/// </summary>
		public static GarageSpec LittleSeoul4 =
			new GarageSpec
			{
				LocationLine = "Little Seoul - Crastenburg",
				LocationPhrase = "at the Crastenburg hotel in Little Seoul",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -644.0651f, -1135.584f, 11.37959f, 153.7989f, false, std_general_radius ),
					new GaragePortal( "side", -647.1071f, -1148.419f, 9.618281f, 336.9967f, true, std_onfoot_radius ),
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -638.6208f, -1130.556f, 11.35625f, 239.2484f, false ),
					new GaragePortal( "side", -649.8214f, -1147.798f, 9.152377f, 64.78278f, true )
				},
				SafeParkPoint = new SpawnPoint( -651.6014f, -1174.677f, 9.383904f, 35.10321f ),
				DeliverParkPoint = new SpawnPoint( -664.5814f, -1177.135f, 10.00536f, 31.70218f ),
			};

		/// <summary>
		/// Uses "upper level" as its second portal name instead of "side". That entry sits about
		/// 4.96 units above the main entry (z 28.05 against 23.09), and its exit at the same height
		/// (28.05). Registered as "Little Seoul 5".
		/// </summary>
		public static GarageSpec LittleSeoul5 =
			new GarageSpec
			{
				LocationLine = "Little Seoul - Wiwang",
				LocationPhrase = "at the Wiwang tower in Little Seoul",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -815.9294f, -743.0806f, 23.0902f, 1.133206f, false, std_general_radius ),
					new GaragePortal( "upper level", -825.5171f, -732.2986f, 28.05495f, 0.7509794f, true, std_onfoot_radius ),
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -815.8489f, -747.7823f, 22.63906f, 181.01f, false ),
					new GaragePortal( "upper level", -825.7926f, -734.3641f, 28.05495f, 178.4248f, true )
				},
				SafeParkPoint = new SpawnPoint( -810.326f, -757.1038f, 21.71624f, 91.38817f ),
				DeliverParkPoint = new SpawnPoint( -833.0607f, -745.7036f, 22.86557f, 91.21577f ),
			};

		/// <summary>
		/// The Entries key is "LSIA", which differs from the field name, so name-based lookups must
		/// use the key. The main exit is about 13.7 units from the main entry in the x-y plane (dx
		/// 6.48, dy 12.07), and the side pair about 2.0 units apart.
		/// </summary>
		public static GarageSpec LSIAIndustrial =
			new GarageSpec
			{
				LocationLine = "LSIA - Industrial",
				LocationPhrase = "across from Opium Nights Hotel in the LSIA area",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -667.2721f, -2378.92f, 13.26854f, 239.7211f, false, std_general_radius ),
					new GaragePortal( "side", -658.9126f, -2369.527f, 13.94452f, 237.2129f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -673.7514f, -2390.985f, 13.28469f, 58.81444f, false ),
					new GaragePortal( "side", -660.4504f, -2368.305f, 13.94452f, 50.31839f, true )
				},
				SafeParkPoint = new SpawnPoint( -670.9948f, -2384.352f, 13.26121f, 60.4507f ),
				DeliverParkPoint = new SpawnPoint( -660.2166f, -2361.64f, 13.26018f, 320.04f ),
			};

		/// <summary>
		/// Registered as "LSIA 2". The main exit lies about 5.2 units from the main entry (dx 3.89,
		/// dy 3.41), and the side exit about 1.4 units from the side entry, which is inside
		/// std_onfoot_radius of 1.5. This differs from most garages, where the side pair sits
		/// farther apart than that radius.
		/// </summary>
		public static GarageSpec LSIAIndustrial2 =
			new GarageSpec
			{
				LocationLine = "LSIA - Crastenburg",
				LocationPhrase = "across from the Crastenburg hotel in the LSIA area",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -966.4299f, -2068.892f, 8.798578f, 315.7072f, false, std_general_radius ),
					new GaragePortal( "side", -970.3781f, -2062.464f, 9.405884f, 310.281f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -970.3204f, -2072.303f, 8.798697f, 134.9552f, false ),
					new GaragePortal( "side", -971.9167f, -2063.596f, 9.405884f, 119.2408f, true )
				},
				SafeParkPoint = new SpawnPoint( -980.2724f, -2067.667f, 8.798397f, 225.1418f ),
				DeliverParkPoint = new SpawnPoint( -978.2137f, -2055.644f, 8.798642f, 224.4036f ),
			};

		/// <summary>
		/// Registered as "LSIA 3". The main exit sits about 9.9 units north of the main entry (dy
		/// 9.88), and the side exit is about 1.3 units lower than the side entry (z 5.94 against
		/// 7.23), so the two side portals are on different levels.
		/// </summary>
		public static GarageSpec LSIAIndustrial3 =
			new GarageSpec
			{
				LocationLine = "LSIA - Opium Nights",
				LocationPhrase = "at Opium Nights Hotel in the LSIA area",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -701.4346f, -2238.18f, 4.626303f, 179.2421f, false, std_general_radius ),
					new GaragePortal( "side", -720.3253f, -2235.254f, 7.234418f, 178.3996f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -700.7293f, -2228.301f, 5.290248f, 357.3829f, false ),
					new GaragePortal( "side", -716.2081f, -2234.202f, 5.935781f, 333.4616f, true )
				},
				SafeParkPoint = new SpawnPoint( -717.2948f, -2204.289f, 5.238527f, 228.1914f ),
				DeliverParkPoint = new SpawnPoint( -704.5994f, -2202.73f, 5.385949f, 274.7387f ),
			};

		/// <summary>
		/// Registered as "Textile City" with no number, while TextileCity2 is "Textile City 2"; a
		/// lookup for "Textile City 1" finds nothing. The main exit is about 5.0 units from the
		/// main entry (dx 2.82, dy 4.14).
		/// </summary>
		public static GarageSpec TextileCity1 =
			new GarageSpec
			{
				LocationLine = "Textile City - Medical Center",
				LocationPhrase = "in Textile City, near the Pillbox Hill Medical Center",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 321.439f, -682.8594f, 28.689f, 67.81289f, false, std_general_radius ),
					new GaragePortal( "side", 315.6736f, -684.7205f, 29.84604f, 67.59876f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 324.257f, -678.7225f, 28.70325f, 249.2317f, false ),
					new GaragePortal( "side", 318.1125f, -685.5993f, 29.48167f, 249.0117f, true )
				},
				SafeParkPoint = new SpawnPoint( 321.5327f, -689.5298f, 28.85194f, 250.69f ),
				DeliverParkPoint = new SpawnPoint( 319.3689f, -695.0253f, 28.75927f, 248.5995f ),
			};

		/// <summary>
		/// First garage in declaration order to use the Nice5Car interior instead of Basic10Car.
		/// The main exit lies about 5.85 units from the main entry (dx 5.73, dy 1.19), and the side
		/// exit about 1.8 units from the side entry, outside std_onfoot_radius of 1.5.
		/// </summary>
		public static GarageSpec Rancho =
			new GarageSpec
			{
				LocationLine = "Rancho - LS Medical Center",
				LocationPhrase = "in Rancho, near the Central Los Santos Medical Center",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 507.1574f, -1494.816f, 28.68089f, 357.7567f, false, std_general_radius ),
					new GaragePortal( "side", 512.3415f, -1479.826f, 29.29019f, 80.46071f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 501.4305f, -1496.006f, 28.68126f, 179.5718f, false ),
					new GaragePortal( "side", 514.171f, -1479.887f, 29.29041f, 268.266f, true )
				},
				SafeParkPoint = new SpawnPoint( 492.9744f, -1518.236f, 28.6822f, 317.4984f ),
				DeliverParkPoint = new SpawnPoint( 490.3485f, -1507.692f, 28.65587f, 270.5421f ),
			};

		/// <summary>
		/// Uses Nice5Car. DeliverParkPoint lies about 15.9 units west of the main entry (dx 15.63,
		/// dy 2.90). The main exit is only about 4.3 units from the main entry, almost directly
		/// south of it.
		/// </summary>
		public static GarageSpec CypressFlats =
			new GarageSpec
			{
				LocationLine = "Cypress Flats - Ammunation",
				LocationPhrase = "near the Ammunation in Cypress Flats",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 820.6128f, -2116.716f, 28.75205f, 354.3345f, false, std_general_radius ),
					new GaragePortal( "side", 844.5213f, -2118.331f, 30.52106f, 264.7603f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 820.4437f, -2120.967f, 28.7202f, 174.1651f, false ),
					new GaragePortal( "side", 843.869f, -2120.417f, 30.52108f, 184.2204f, true )
				},
				SafeParkPoint = new SpawnPoint( 826.8438f, -2117.295f, 28.74872f, 83.74831f ),
				DeliverParkPoint = new SpawnPoint( 804.9849f, -2119.619f, 28.67899f, 87.15688f ),
			};

		/// <summary>
		/// Registered as "Cypress Flats 2". The main exit is about 8.0 units from the main entry
		/// (dx 7.23, dy 3.32), and the side exit about 2.5 units from the side entry, with both
		/// side portals near z 28.4.
		/// </summary>
		public static GarageSpec CypressFlats2 =
			new GarageSpec
			{
				LocationLine = "Cypress Flats - Cypress Warehouses",
				LocationPhrase = "at Cypress Warehouses in Cypress Flats",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 906.723f, -2536.791f, 27.69625f, 353.7113f, false, std_general_radius ),
					new GaragePortal( "side", 891.6625f, -2538.161f, 28.43096f, 353.8412f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 899.4893f, -2540.113f, 27.69933f, 174.2581f, false ),
					new GaragePortal( "side", 891.4361f, -2540.649f, 28.44428f, 177.9828f, true )
				},
				SafeParkPoint = new SpawnPoint( 904.4131f, -2550.529f, 27.77286f, 355.9193f ),
				DeliverParkPoint = new SpawnPoint( 912.3342f, -2537.493f, 27.70374f, 199.8105f ),
			};

		/// <summary>
		/// The side entry is about 66.3 units from the main entry in the x-y plane (dx 47.28, dy
		/// 46.47) and about 5.5 higher, the widest entry spread among the early garages. Registered
		/// as "Kortz Center"; its LocationLine names the same district as PacificBluffs.
		/// </summary>
		public static GarageSpec KortzCenter =
			new GarageSpec
			{
				LocationLine = "Pacific Bluffs - Kortz Center",
				LocationPhrase = "on the Kortz Center in Pacific Bluffs",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -2352.703f, 262.3837f, 164.1169f, 205.6033f, false, std_general_radius ),
					new GaragePortal( "side", -2305.424f, 308.8479f, 169.6068f, 290.7893f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -2349.837f, 265.761f, 164.4041f, 23.50991f, false ),
					new GaragePortal( "side", -2307.225f, 307.929f, 169.6068f, 110.7403f, true )
				},
				SafeParkPoint = new SpawnPoint( -2352.988f, 294.4787f, 168.8615f, 294.4524f ),
				DeliverParkPoint = new SpawnPoint( -2341.974f, 299.4672f, 168.8603f, 114.9464f ),
			};

		/// <summary>
		/// The main exit sits only about 3.2 units from the main entry (dx 3.06, dy 0.78). That is
		/// just above the 2.5 std_general_radius, so shrinking that constant widens the gap and
		/// growing it past about 3.2 would make the two overlap.
		/// </summary>
		public static GarageSpec WestVinewood1 = 
			new GarageSpec
			{
				LocationLine = "West Vinewood - Eclipse Blvd.",
				LocationPhrase = "on Eclipse Blvd. in West Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -269.1699f, 288.2461f, 90.1913f, 359.6335f, false, std_general_radius ),
					new GaragePortal( "side", -277.6291f, 282.3121f, 89.88696f, 355.2444f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -272.2342f, 287.4692f, 90.03966f, 178.7329f, false ),
					new GaragePortal( "side", -277.5588f, 280.2132f, 89.88812f, 178.635f, true )
				},
				SafeParkPoint = new SpawnPoint( -259.1649f, 284.1542f, 90.63059f, 180.8208f ),
				DeliverParkPoint = new SpawnPoint( -257.8517f, 297.524f, 91.19459f, 176.8331f ),
			};

		/// <summary>
		/// Names its second portal "rear", like Burton and RockfordHills4. DeliverParkPoint is
		/// about 24.7 units from the main entry (dx 20.53, dy 13.81) and about 5.9 units higher (z
		/// 86.60 against 80.74).
		/// </summary>
		public static GarageSpec WestVinewood2 =
			new GarageSpec
			{
				LocationLine = "West Vinewood - Elgin House",
				LocationPhrase = "at the Elgin House in West Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -56.60774f, 161.3616f, 80.74428f, 305.4306f, false, std_general_radius ),
					new GaragePortal( "rear", -59.70307f, 185.4552f, 87.40089f, 226.044f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -62.22771f, 164.9252f, 80.74207f, 125.1481f, false ),
					new GaragePortal( "rear", -61.60593f, 186.2868f, 87.40089f, 91.5947f, true )
				},
				SafeParkPoint = new SpawnPoint( -55.37519f, 156.6168f, 80.88696f, 124.133f ),
				DeliverParkPoint = new SpawnPoint( -77.13477f, 175.1673f, 86.60347f, 124.4044f ),
			};

		/// <summary>
		/// The main exit lies about 11.3 units from the main entry (dx 4.59, dy 10.37). The side
		/// exit is about 1.7 lower than the side entry (z 85.10 against 86.78), about 4.8 units
		/// away in the x-y plane.
		/// </summary>
		public static GarageSpec WestVinewood3 =
			new GarageSpec
			{
				LocationLine = "West Vinewood - Eclipse Medical",
				LocationPhrase = "at the Eclipse Medical Tower in West Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -697.4409f, 314.4079f, 82.39754f, 354.2422f, false, std_general_radius ),
					new GaragePortal( "side", -730.3209f, 321.1344f, 86.78f, 264.9858f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -702.0281f, 304.0392f, 82.50868f, 175.619f, false ),
					new GaragePortal( "side", -731.5453f, 316.4906f, 85.1034f, 176.5268f, true )
				},
				SafeParkPoint = new SpawnPoint( -689.3173f, 293.2885f, 81.96064f, 85.88435f ),
				DeliverParkPoint = new SpawnPoint( -663.5547f, 298.6123f, 81.09898f, 261.6589f ),
			};

		/// <summary>
		/// DeliverParkPoint is about 50.0 units from the main entry in the x-y plane (dx 37.59, dy
		/// 32.93) and about 6.5 higher. By contrast, SafeParkPoint sits within about 8 units of the
		/// side portals.
		/// </summary>
		public static GarageSpec WestVinewood4 =
			new GarageSpec
			{
				LocationLine = "West Vinewood - Tinsel Towers",
				LocationPhrase = "at Tinsel Towers in West Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -635.0222f, 89.83203f, 53.05564f, 271.2731f, false, std_general_radius ),
					new GaragePortal( "side", -635.8241f, 105.3131f, 56.96155f, 265.3575f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -640.6201f, 93.54613f, 53.98177f, 85.37892f, false ),
					new GaragePortal( "side", -638.3445f, 105.7155f, 57.03112f, 92.17883f, true )
				},
				SafeParkPoint = new SpawnPoint( -642.5358f, 105.3129f, 56.42533f, 359.947f ),
				DeliverParkPoint = new SpawnPoint( -597.4363f, 122.7628f, 59.5601f, 270.0892f ),
			};

		/// <summary>
		/// Uses Nice5Car. LocationLine and LocationPhrase name different landmarks, so the text a
		/// player sees depends on which of the two fields the caller reads. The main exit is about
		/// 6.2 units from the main entry (dx 6.18, dy 0.83).
		/// </summary>
		public static GarageSpec WestVinewood5 =
			new GarageSpec
			{
				LocationLine = "West Vinewood - Full Moon Film",
				LocationPhrase = "behind Tequi-La-La in West Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -564.6926f, 302.4425f, 82.54808f, 83.51943f, false, std_general_radius ),
					new GaragePortal( "side", -565.8687f, 295.672f, 83.02915f, 75.14958f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -558.5137f, 301.6133f, 82.56003f, 262.678f, false ),
					new GaragePortal( "side", -557.9291f, 295.8941f, 83.02401f, 345.5209f, true )
				},
				SafeParkPoint = new SpawnPoint( -547.7854f, 309.361f, 82.47565f, 265.0248f ),
				DeliverParkPoint = new SpawnPoint( -540.5045f, 353.913f, 82.43532f, 176.0112f ),
			};

		/// <summary>
		/// The side entry lies about 43.2 units from the main entry (dx 43.11, dy 2.83), so the two
		/// entrances are far apart. SafeParkPoint sits near the side portals and DeliverParkPoint
		/// near the main one.
		/// </summary>
		public static GarageSpec WestVinewood6 =
			new GarageSpec
			{
				LocationLine = "West Vinewood - Spanish Ave.",
				LocationPhrase = "off Spanish Ave. in West Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -443.7542f, 143.9242f, 64.07924f, 358.6199f, false, std_general_radius ),
					new GaragePortal( "side", -400.6438f, 146.7528f, 65.72279f, 100.3495f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -443.5314f, 137.9443f, 64.01757f, 155.3511f, false ),
					new GaragePortal( "side", -398.5823f, 146.6003f, 65.72279f, 186.8526f, true )
				},
				SafeParkPoint = new SpawnPoint( -392.2861f, 133.277f, 64.89621f, 89.90623f ),
				DeliverParkPoint = new SpawnPoint( -455.489f, 134.7366f, 63.67374f, 89.56456f ),
			};

		/// <summary>
		/// The main exit is about 16.1 units from the main entry in the x-y plane (dx 15.52, dy
		/// 4.38), and the side exit about 4.2 units from the side entry. Registered as "Rockford
		/// Hills 1", it is matched by a prefix filter on "Rockford Hills".
		/// </summary>
		public static GarageSpec RockfordHills1 =
			new GarageSpec
			{
				LocationLine = "Rockford Hills - Von Crastenburg",
				LocationPhrase = "at the Von Crastenburg Richman in Rockford Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1208.82f, -270.1277f, 37.18899f, 36.62942f, false, std_general_radius ),
					new GaragePortal( "side", -1197.121f, -259.4738f, 37.75748f, 35.66788f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1224.337f, -265.7514f, 37.80244f, 207.0386f, false ),
					new GaragePortal( "side", -1195.007f, -263.0819f, 37.73407f, 217.9153f, true )
				},
				SafeParkPoint = new SpawnPoint( -1197.089f, -274.5583f, 37.04226f, 130.7759f ),
				DeliverParkPoint = new SpawnPoint( -1218.991f, -273.1575f, 37.39687f, 208.4061f ),
			};

		/// <summary>
		/// Both parking points lie well away from the portals. SafeParkPoint is about 55.2 units
		/// from the main entry (dx 52.14, dy 18.03) and DeliverParkPoint about 42.3 units on the
		/// other side (dx 40.30, dy 12.82), so code must not assume the parking points are next to
		/// the garage.
		/// </summary>
		public static GarageSpec RockfordHills2 =
			new GarageSpec
			{
				LocationLine = "Rockford Hills - Penris",
				LocationPhrase = "near the Richards Majestic studios in Rockford Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1032.303f, -409.7282f, 32.66592f, 208.3229f, false, std_general_radius ),
					new GaragePortal( "side", -1027.944f, -409.1006f, 33.41196f, 203.2965f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1039.992f, -411.5004f, 32.66591f, 27.05305f, false ),
					new GaragePortal( "side", -1028.846f, -406.1294f, 33.41196f, 61.4621f, true )
				},
				SafeParkPoint = new SpawnPoint( -1084.442f, -427.7633f, 35.88633f, 208.8458f ),
				DeliverParkPoint = new SpawnPoint( -992.0065f, -396.9066f, 37.16117f, 207.6983f ),
			};

		/// <summary>
		/// Registered as "Vinewood Hills"; SisyphusTheater's LocationLine starts with the same
		/// district but is keyed "Sisyphus Theater". The main exit is about 9.5 units from the main
		/// entry (dx 1.47, dy 9.43).
		/// </summary>
		public static GarageSpec VinewoodHills =
			new GarageSpec
			{
				LocationLine = "Vinewood Hills - CNT",
				LocationPhrase = "at the CNT tower in Vinewood Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 773.4524f, 229.6721f, 85.4277f, 60.36504f, false, std_general_radius ),
					new GaragePortal( "side", 751.1873f, 223.2542f, 87.42294f, 338.811f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 774.9265f, 220.2426f, 84.95251f, 238.5699f, false ),
					new GaragePortal( "side", 750.1615f, 221.7724f, 87.17336f, 149.9001f, true )
				},
				SafeParkPoint = new SpawnPoint( 797.7607f, 205.3687f, 81.08518f, 243.6776f ),
				DeliverParkPoint = new SpawnPoint( 810.6685f, 214.4337f, 80.91103f, 135.4373f ),
			};

		/// <summary>
		/// The main exit lies about 6.4 units from the main entry (dx 6.16, dy 1.78). The side exit
		/// is about 2.3 units from the side entry, outside std_onfoot_radius of 1.5.
		/// </summary>
		public static GarageSpec PillboxHill1 =
			new GarageSpec
			{
				LocationLine = "Pillbox Hill - Lombank",
				LocationPhrase = "near Legion Square in Pillbox Hill",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 35.34919f, -903.0366f, 29.60112f, 176.8187f, false, std_general_radius ),
					new GaragePortal( "side", 30.34661f, -900.0995f, 29.98051f, 162.8787f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 41.50653f, -901.2559f, 29.37446f, 341.5738f, false ),
					new GaragePortal( "side", 31.39716f, -898.0542f, 30.00579f, 334.3831f, true )
				},
				SafeParkPoint = new SpawnPoint( 26.77165f, -895.6826f, 29.40506f, 69.12019f ),
				DeliverParkPoint = new SpawnPoint( 48.49626f, -910.2321f, 29.29735f, 338.2631f ),
			};

		/// <summary>
		/// Last field in declaration order that passes std_onfoot_radius. Its "upper level" entry
		/// is about 5.72 units above the main entry (z 37.94 against 32.22), while the matching
		/// exit is about 2.9 lower than that entry (z 35.01).
		/// </summary>
		public static GarageSpec LaMesa1 =
			new GarageSpec
			{
				LocationLine = "La Mesa - Ammunation",
				LocationPhrase = "near the Ammunation in La Mesa",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 908.6216f, -1059.752f, 32.22136f, 270.1612f, false, std_general_radius ),
					new GaragePortal( "upper level", 910.5647f, -1065.37f, 37.94322f, 264.1299f, true, std_onfoot_radius )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 906.1119f, -1054f, 32.22066f, 91.72859f, false ),
					new GaragePortal( "upper level", 909.1998f, -1072.695f, 35.0084f, 90.81523f, true )
				},
				SafeParkPoint = new SpawnPoint( 900.4205f, -1067.147f, 32.22149f, 357.4824f ),
				DeliverParkPoint = new SpawnPoint( 889.3302f, -1053.33f, 32.22104f, 180.2708f ),
			};

		/// <summary>
		/// First field that passes the literal 1.3f for the side radius, 0.2 below
		/// std_onfoot_radius; from here on, editing that constant does not reach these garages. The
		/// side entry stands about 7.4 units above the main entry (z 31.22 against 23.84).
		/// </summary>
		public static GarageSpec PillboxHill2 =
			new GarageSpec
			{
				LocationLine = "Pillbox Hill - Alta St.",
				LocationPhrase = "off Alta St. in Pillbox Hill",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -279.5864f, -993.926f, 23.83542f, 69.17414f, false, std_general_radius ),
					new GaragePortal( "side", -261.5478f, -971.0506f, 31.21998f, 18.9352f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -273.6876f, -1000.274f, 25.14749f, 248.6991f, false ),
					new GaragePortal( "side", -260.4883f, -973.4457f, 31.21999f, 225.5168f, true ),
				},
				SafeParkPoint = new SpawnPoint( -236.6273f, -989.2556f, 28.55371f, 160.9881f ),
				DeliverParkPoint = new SpawnPoint( -293.2182f, -998.8595f, 29.68019f, 250.4755f ),
			};

		/// <summary>
		/// LocationLine and LocationPhrase name different landmarks. The main exit lies about 7.5
		/// units from the main entry (dx 6.63, dy 3.40). The side radius is the literal 1.3f.
		/// </summary>
		public static GarageSpec PillboxHill3 =
			new GarageSpec
			{
				LocationLine = "Pillbox Hill - Hookah Palace",
				LocationPhrase = "near Premium Deluxe Motorsport in Pillbox Hill",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -19.05312f, -1018.687f, 28.30835f, 339.0066f, false, std_general_radius ),
					new GaragePortal( "side", -21.75163f, -1002.544f, 29.49985f, 333.3925f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -12.42212f, -1022.083f, 28.35672f, 99.81831f, false ),
					new GaragePortal( "side", -23.22478f, -1004.62f, 29.26029f, 144.4589f, true )
				},
				SafeParkPoint = new SpawnPoint( -37.54396f, -1023.656f, 28.22023f, 339.3442f ),
				DeliverParkPoint = new SpawnPoint( -9.526984f, -1027.566f, 28.406f, 70.55968f ),
			};

		/// <summary>
		/// The side entry is about 27.2 units east of the main entry (dx 27.22, dy 1.16).
		/// DeliverParkPoint is about 40 units from the main entry.
		/// </summary>
		public static GarageSpec PillboxHill4 =
			new GarageSpec
			{
				LocationLine = "Pillbox Hill - Adam's Apple Blvd.",
				LocationPhrase = "on Adam's Apple Blvd. in Pillbox Hill",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 120.4509f, -1114.73f, 28.60381f, 358.685f, false, std_general_radius ),
					new GaragePortal( "side", 147.6743f, -1113.57f, 29.30515f, 273.7052f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 120.5702f, -1119.877f, 28.54954f, 178.5869f, false ),
					new GaragePortal( "side", 145.8045f, -1113.568f, 29.30541f, 89.36031f, true )
				},
				SafeParkPoint = new SpawnPoint( 108.7626f, -1123.809f, 28.55894f, 90.01273f ),
				DeliverParkPoint = new SpawnPoint( 147.5559f, -1145.44f, 28.68413f, 182.6083f ),
			};

		/// <summary>
		/// Uses Nice5Car and is registered as "La Mesa 2". The side exit is about 2.4 units from
		/// the side entry (dx 0.08, dy 2.39), and the main exit about 6.4 units from the main
		/// entry.
		/// </summary>
		public static GarageSpec LaMesa2 =
			new GarageSpec
			{
				LocationLine = "La Mesa - Popular St.",
				LocationPhrase = "off Popular St. in La Mesa",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 690.2865f, -718.5136f, 25.35536f, 359.4152f, false, std_general_radius ),
					new GaragePortal( "side", 714.0746f, -717.1666f, 26.12434f, 19.12328f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 684.4584f, -721.1442f, 25.07291f, 178.346f, false ),
					new GaragePortal( "side", 713.9955f, -719.5575f, 26.06483f, 178.2545f, true )
				},
				SafeParkPoint = new SpawnPoint( 691.2159f, -727.3079f, 24.656f, 270.8206f ),
				DeliverParkPoint = new SpawnPoint( 698.3052f, -718.5595f, 25.40891f, 266.361f ),
			};

		/// <summary>
		/// DeliverParkPoint lies about 46.9 units west of the main entry (dx 46.87, dy 2.16), and
		/// SafeParkPoint about 22.8 units north of it. Registered as "La Mesa 3".
		/// </summary>
		public static GarageSpec LaMesa3 =
			new GarageSpec
			{
				LocationLine = "La Mesa - Fridgit",
				LocationPhrase = "near Fridgit in La Mesa",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 923.1331f, -1563.998f, 30.44291f, 268.6714f, false, std_general_radius ),
					new GaragePortal( "side", 926.6146f, -1560.294f, 30.74107f, 266.0091f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 921.0809f, -1556.481f, 30.49086f, 90.24033f, false ),
					new GaragePortal( "side", 924.2813f, -1560.07f, 30.77242f, 86.85347f, true )
				},
				SafeParkPoint = new SpawnPoint( 924.7706f, -1541.216f, 30.5759f, 177.7052f ),
				DeliverParkPoint = new SpawnPoint( 876.2662f, -1561.835f, 30.26192f, 212.253f ),
			};

		/// <summary>
		/// Registered as "Textile City 2", while TextileCity1 has no number in its key. The main
		/// exit is about 5.9 units from the main entry (dx 3.61, dy 4.70), and the side exit about
		/// 1.9 units from the side entry.
		/// </summary>
		public static GarageSpec TextileCity2 =
			new GarageSpec
			{
				LocationLine = "Textile City - Railyard",
				LocationPhrase = "behind the Dashound station in Textile City",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 496.8488f, -567.8074f, 24.05747f, 82.40908f, false, std_general_radius ),
					new GaragePortal( "side", 494.0827f, -570.8625f, 24.54699f, 77.49476f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 500.4628f, -572.5108f, 24.14403f, 214.0412f, false ),
					new GaragePortal( "side", 495.8849f, -571.4001f, 24.63645f, 257.7995f, true )
				},
				SafeParkPoint = new SpawnPoint( 498.3127f, -561.8732f, 24.14648f, 266.7127f ),
				DeliverParkPoint = new SpawnPoint( 503.1873f, -554.7383f, 24.14434f, 175.2075f ),
			};

		/// <summary>
		/// SafeParkPoint is about 43.5 units from the main entry in the x-y plane (dx 40.93, dy
		/// 14.86), while DeliverParkPoint is about 19 units away. Registered as "La Puerta".
		/// </summary>
		public static GarageSpec LaPuerta =
			new GarageSpec
			{
				LocationLine = "La Puerta - Palomino Ave.",
				LocationPhrase = "off Palomino Ave. in La Puerta",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -963.4779f, -1283.236f, 4.533247f, 159.6621f, false, std_general_radius ),
					new GaragePortal( "side", -960.6253f, -1287.139f, 5.328732f, 152.6683f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -954.2847f, -1285.951f, 4.42461f, 317.4555f, false ),
					new GaragePortal( "side", -959.0178f, -1285.846f, 5.219177f, 271.0475f, true )
				},
				SafeParkPoint = new SpawnPoint( -922.5458f, -1298.096f, 4.411854f, 19.51459f ),
				DeliverParkPoint = new SpawnPoint( -954.7907f, -1266.219f, 4.746288f, 30.74982f ),
			};

		/// <summary>
		/// The abbreviation in LocationPhrase is kept as written. The main exit lies about 8.6
		/// units from the main entry (dx 8.24, dy 2.37), and the side exit about 3.4 units from the
		/// side entry.
		/// </summary>
		public static GarageSpec LaPuerta2 =
			new GarageSpec
			{
				LocationLine = "La Puerta - Puerta Del Sol",
				LocationPhrase = "at the LSMYC in La Puerta",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -704.3998f, -1286.749f, 4.447692f, 229.0187f, false, std_general_radius ),
					new GaragePortal( "side", -712.2121f, -1298.959f, 5.101923f, 223.8713f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -712.6431f, -1284.376f, 4.393705f, 94.5433f, false ),
					new GaragePortal( "side", -714.6489f, -1296.663f, 5.101923f, 47.29557f, true )
				},
				SafeParkPoint = new SpawnPoint( -722.4112f, -1296.313f, 4.393336f, 49.2983f ),
				DeliverParkPoint = new SpawnPoint( -712.77f, -1272.299f, 4.393075f, 139.5515f ),
			};

		/// <summary>
		/// LocationLine starts with "La Puerta", but the key "Maze Bank Arena" has no district, so
		/// a district-prefix filter on keys misses it. The main exit is about 13.6 units from the
		/// main entry (dx 11.13, dy 7.80).
		/// </summary>
		public static GarageSpec MazeBankArena =
			new GarageSpec
			{
				LocationLine = "La Puerta - Maze Bank Arena",
				LocationPhrase = "at the Maze Bank Arena",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -377.1614f, -1876.418f, 19.92083f, 202.4398f, false, std_general_radius ),
					new GaragePortal( "side", -398.6798f, -1885.371f, 21.53951f, 125.8547f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -366.031f, -1868.62f, 19.92093f, 16.55076f, false ),
					new GaragePortal( "side", -399.9725f, -1882.123f, 21.53951f, 43.28167f, true )
				},
				SafeParkPoint = new SpawnPoint( -396.3714f, -1874.924f, 19.9209f, 300.3398f ),
				DeliverParkPoint = new SpawnPoint( -384.3985f, -1864.127f, 20.05617f, 292.365f ),
			};

		/// <summary>
		/// LocationLine repeats the same word on both sides of the dash, and the key is "Richman
		/// Hotel". The main exit lies about 8.3 units from the main entry (dx 5.38, dy 6.35).
		/// </summary>
		public static GarageSpec RichmanHotel =
			new GarageSpec
			{
				LocationLine = "Richman - Richman",
				LocationPhrase = "at the Richman Hotel, near the golf course",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1212.713f, 338.9686f, 70.40453f, 106.0538f, false, std_general_radius ),
					new GaragePortal( "side", -1215.388f, 342.8478f, 71.14928f, 21.173f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1207.33f, 332.6151f, 70.39058f, 284.8364f, false ),
					new GaragePortal( "side", -1213.84f, 342.3985f, 71.143f, 249.9023f, true )
				},
				SafeParkPoint = new SpawnPoint( -1211.297f, 346.6282f, 70.3924f, 195.76f ),
				DeliverParkPoint = new SpawnPoint( -1191.461f, 323.6848f, 70.07172f, 16.97547f ),
			};

		/// <summary>
		/// The main entry is about 2.0 units lower than the main exit (z 222.85 against 224.85),
		/// and the two are about 14.3 units apart in the x-y plane. All four other points (both
		/// side portals and both parking points) sit near z 224.9 or 225.6.
		/// </summary>
		public static GarageSpec SisyphusTheater =
			new GarageSpec
			{
				LocationLine = "Vinewood Hills - Sisyphus",
				LocationPhrase = "at the Sisyphus Theater in Vinewood Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 174.6739f, 1247.336f, 222.8466f, 102.7396f, false, std_general_radius ),
					new GaragePortal( "side", 187.8566f, 1241.299f, 225.5953f, 102.5143f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 188.9262f, 1247.04f, 224.8527f, 282.4619f, false ),
					new GaragePortal( "side", 190.6392f, 1241.929f, 225.5948f, 281.4022f, true )
				},
				SafeParkPoint = new SpawnPoint( 195.8103f, 1242.895f, 224.8527f, 281.9265f ),
				DeliverParkPoint = new SpawnPoint( 198.0708f, 1235.523f, 224.8527f, 282.9056f ),
			};

		/// <summary>
		/// DeliverParkPoint lies about 51.0 units from the main entry (dx 15.81, dy 48.54), while
		/// SafeParkPoint is about 27 units away. Registered as "Rockford Hills 3".
		/// </summary>
		public static GarageSpec RockfordHills3 =
			new GarageSpec
			{
				LocationLine = "Rockford Hills - Weazel",
				LocationPhrase = "at Weazel Plaza in Rockford Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -823.241f, -438.6613f, 36.03179f, 295.983f, false, std_general_radius ),
					new GaragePortal( "side", -830.9154f, -420.916f, 36.76515f, 293.9126f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -830.2238f, -430.1684f, 36.03288f, 117.596f, false ),
					new GaragePortal( "side", -833.1481f, -421.7363f, 36.7651f, 104.6603f, true )
				},
				SafeParkPoint = new SpawnPoint( -830.9135f, -411.9037f, 36.03311f, 297.5849f ),
				DeliverParkPoint = new SpawnPoint( -807.4301f, -390.1233f, 36.53689f, 66.53233f ),
			};

		/// <summary>
		/// Registered as "Hawick" with no number, while later garages use "Hawick 2" to "Hawick 4".
		/// The side entry lies about 34.4 units west of the main entry (dx 34.40, dy 0.50).
		/// </summary>
		public static GarageSpec Hawick =
			new GarageSpec
			{
				LocationLine = "Hawick - Power St.",
				LocationPhrase = "off Power St. in Hawick",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 278.8706f, -40.75061f, 70.89133f, 71.38285f, false, std_general_radius ),
					new GaragePortal( "side", 244.4673f, -41.25361f, 69.89652f, 251.6345f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 280.1473f, -45.11131f, 70.33038f, 251.4128f, false ),
					new GaragePortal( "side", 242.997f, -42.86819f, 69.89652f, 120.1513f, true )
				},
				SafeParkPoint = new SpawnPoint( 288.4747f, -39.05947f, 71.3098f, 159.2713f ),
				DeliverParkPoint = new SpawnPoint( 281.7f, -30.6413f, 72.53778f, 249.3802f ),
			};

		/// <summary>
		/// Names its second portal "rear". The main exit is about 6.0 units from the main entry (dx
		/// 5.16, dy 3.07), and the rear entry stands about 2.5 units higher than the main entry (z
		/// 39.59 against 37.06).
		/// </summary>
		public static GarageSpec RockfordHills4 =
			new GarageSpec
			{
				LocationLine = "Rockford Hills - Mors Mutual",
				LocationPhrase = "off Mad Wayne Thunder Dr. in Rockford Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -851.9224f, -217.4667f, 37.05616f, 120.7254f, false, std_general_radius ),
					new GaragePortal( "rear", -866.5695f, -222.1223f, 39.59349f, 310.2425f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -846.7649f, -214.3953f, 36.79926f, 298.5385f, false ),
					new GaragePortal( "rear", -868.0656f, -222.597f, 39.50893f, 134.6873f, true )
				},
				SafeParkPoint = new SpawnPoint( -835.7206f, -221.9942f, 36.58838f, 210.6829f ),
				DeliverParkPoint = new SpawnPoint( -870.0377f, -214.2404f, 38.66458f, 298.235f ),
			};

		/// <summary>
		/// Uses Nice5Car. The side exit sits only about 1.7 units from the side entry (dx 1.61, dy
		/// 0.65), just outside the 1.3 radius passed for that entry.
		/// </summary>
		public static GarageSpec RockfordHills5 =
			new GarageSpec
			{
				LocationLine = "Rockford Hills - Akan Records",
				LocationPhrase = "at Akan Records in Rockford Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -993.7769f, -295.9522f, 37.20501f, 116.2303f, false, std_general_radius ),
					new GaragePortal( "side", -991.8141f, -304.1255f, 37.87742f, 122.7004f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -990.1498f, -300.4453f, 37.19429f, 205.9504f, false ),
					new GaragePortal( "side", -990.2067f, -303.4744f, 37.78212f, 284.7239f, true )
				},
				SafeParkPoint = new SpawnPoint( -985.3381f, -312.8342f, 37.14717f, 209.7755f ),
				DeliverParkPoint = new SpawnPoint( -970.9443f, -317.9117f, 37.11042f, 118.1701f ),
			};

		/// <summary>
		/// The main exit is about 25.2 units from the main entry (dx 2.30, dy 25.08) and about 3.5
		/// higher. The side entry is about 71.5 units from the main entry (dx 70.12, dy 14.06).
		/// </summary>
		public static GarageSpec RockfordHills6 =
			new GarageSpec
			{
				LocationLine = "Rockford Hills - Dorset Dr.",
				LocationPhrase = "off Dorset Dr. in Rockford Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -357.8658f, -440.6891f, 25.9837f, 180.8957f, false, std_general_radius ),
					new GaragePortal( "side", -427.9887f, -454.7478f, 32.5212f, 347.4773f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -355.5708f, -415.6051f, 29.51618f, 352.3792f, false ),
					new GaragePortal( "side", -428.2719f, -456.8967f, 32.10151f, 170.8843f, true )
				},
				SafeParkPoint = new SpawnPoint( -362.6169f, -403.3219f, 30.02748f, 262.9377f ),
				DeliverParkPoint = new SpawnPoint( -338.1519f, -406.5223f, 29.39804f, 263.344f ),
			};

		/// <summary>
		/// Last of the seven "Rockford Hills" keys. A filter using e.Key.StartsWith("Rockford
		/// Hills") keeps keys 1 to 7 and drops "Rockford Plaza". The main exit is about 7.9 units
		/// from the main entry (dx 2.77, dy 7.35).
		/// </summary>
		public static GarageSpec RockfordHills7 =
			new GarageSpec
			{
				LocationLine = "Rockford Hills - Covgari",
				LocationPhrase = "at Covgari Los Santos in Rockford Hills",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -734.45f, -286.1194f, 36.34142f, 91.26276f, false, std_general_radius ),
					new GaragePortal( "side", -740.1398f, -279.1421f, 36.94907f, 101.3482f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -731.6768f, -278.7657f, 36.34055f, 40.10555f, false ),
					new GaragePortal( "side", -738.8794f, -276.9633f, 36.94889f, 343.1756f, true )
				},
				SafeParkPoint = new SpawnPoint( -733.0851f, -271.4092f, 36.33875f, 32.13992f ),
				DeliverParkPoint = new SpawnPoint( -739.9495f, -260.7471f, 36.34088f, 29.21152f ),
			};

		/// <summary>
		/// Its LocationLine names the same district as KortzCenter, but the key is "Pacific
		/// Bluffs". The main exit lies about 11.3 units from the main entry (dx 9.64, dy 5.88).
		/// </summary>
		public static GarageSpec PacificBluffs =
			new GarageSpec
			{
				LocationLine = "Pacific Bluffs - Hill Valley Church",
				LocationPhrase = "across from the Hill Valley Church in Pacific Bluffs",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1820.135f, -331.48f, 42.90947f, 134.8301f, false, std_general_radius ),
					new GaragePortal( "side", -1810.01f, -344.3943f, 43.60063f, 140.2755f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1810.5f, -337.355f, 42.95353f, 315.9366f, false ),
					new GaragePortal( "side", -1807.829f, -342.3639f, 43.62605f, 312.3947f, true )
				},
				SafeParkPoint = new SpawnPoint( -1828f, -318.1064f, 42.23751f, 239.4518f ),
				DeliverParkPoint = new SpawnPoint( -1801.244f, -344.1049f, 43.56656f, 227.6825f ),
			};

		/// <summary>
		/// Uses Nice5Car and is registered as "Harmony". The main exit is about 8.6 units from the
		/// main entry (dx 7.89, dy 3.32).
		/// </summary>
		public static GarageSpec Harmony = 
			new GarageSpec
			{
				LocationLine = "Harmony - Rt. 68",
				LocationPhrase = "off Rt. 68 in Harmony",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 639.2561f, 2774.192f, 41.39316f, 183.9353f, false, std_general_radius ),
					new GaragePortal( "side", 635.4216f, 2774.962f, 42.00474f, 97.95049f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 647.1504f, 2770.876f, 41.36677f, 183.078f, false ),
					new GaragePortal( "side", 636.5467f, 2777.36f, 41.99108f, 237.6139f, true )
				},
				SafeParkPoint = new SpawnPoint( 654.4615f, 2767.756f, 41.30424f, 229.1583f ),
				DeliverParkPoint = new SpawnPoint( 662.1652f, 2756.502f, 41.30962f, 196.0594f ),
			};

		/// <summary>
		/// The side exit is about 4.6 units from the side entry (dx 3.90, dy 2.51), wider than most
		/// side pairs. Registered as "Harmony 2".
		/// </summary>
		public static GarageSpec Harmony2 =
			new GarageSpec
			{
				LocationLine = "Harmony - SCW",
				LocationPhrase = "at Stoner Cement Works in Harmony",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 188.4941f, 2786.782f, 45.11152f, 98.00183f, false, std_general_radius ),
					new GaragePortal( "side", 173.6901f, 2778.963f, 46.07726f, 2.468946f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 195.9518f, 2787.556f, 45.04771f, 276.4257f, false ),
					new GaragePortal( "side", 177.5893f, 2776.456f, 45.70285f, 175.7346f, true )
				},
				SafeParkPoint = new SpawnPoint( 195.838f, 2776.344f, 45.04788f, 98.57185f ),
				DeliverParkPoint = new SpawnPoint( 205.8466f, 2803.865f, 45.04903f, 105.8565f ),
			};


		/// <summary>
		/// The main exit lies about 10.5 units from the main entry (dx 4.21, dy 9.61), and the side
		/// portals are about 27 units north of the main ones. Registered as "Paleto Bay".
		/// </summary>
		public static GarageSpec PaletoBay =
			new GarageSpec
			{
				LocationLine = "Paleto Bay - GOH",
				LocationPhrase = "off the Great Ocean Highway in Paleto Bay",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 46.2183f, 6459.412f, 30.818f, 45.17966f, false, std_general_radius ),
					new GaragePortal( "side", 51.62803f, 6486.176f, 31.42746f, 138.8357f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 42.00714f, 6449.803f, 30.80631f, 225.4495f, false ),
					new GaragePortal( "side", 53.62561f, 6485.798f, 31.43686f, 249.1064f, true )
				},
				SafeParkPoint = new SpawnPoint( 69.15314f, 6473.11f, 30.67905f, 224.9647f ),
				DeliverParkPoint = new SpawnPoint( 28.90095f, 6439.793f, 30.81922f, 143.8013f ),
			};

		/// <summary>
		/// SafeParkPoint is about 16.5 units from the main entry (dx 3.50, dy 16.10), and
		/// DeliverParkPoint about 17 units. Registered as "Paleto Bay 2".
		/// </summary>
		public static GarageSpec PaletoBay2 =
			new GarageSpec
			{
				LocationLine = "Paleto Bay - Market",
				LocationPhrase = "at the Paleto Bay Market",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -356.129f, 6068.291f, 30.89112f, 221.8302f, false, std_general_radius ),
					new GaragePortal( "side", -342.1433f, 6065.688f, 31.50896f, 124.4374f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -359.4325f, 6071.584f, 30.89091f, 44.5985f, false ),
					new GaragePortal( "side", -340.5675f, 6067.073f, 31.4185f, 312.2035f, true )
				},
				SafeParkPoint = new SpawnPoint( -359.632f, 6084.394f, 30.85819f, 136.4897f ),
				DeliverParkPoint = new SpawnPoint( -372.8438f, 6064.701f, 30.89294f, 314.2989f ),
			};

		/// <summary>
		/// The main exit is about 27.8 units from the main entry (dx 27.53, dy 4.02) and about 4.5
		/// higher (z 33.52 against 29.06). The side entry sits about 4.5 above the main entry.
		/// </summary>
		public static GarageSpec Downtown =
			new GarageSpec
			{
				LocationLine = "Downtown - Daily Globe",
				LocationPhrase = "at Daily Globe International in the Downtown area",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -277.242f, -562.4029f, 29.05639f, 88.73318f, false, std_general_radius ),
					new GaragePortal( "side", -269.3932f, -583.5772f, 33.55802f, 85.13525f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -249.7126f, -566.4215f, 33.51633f, 267.4177f, false ),
					new GaragePortal( "side", -268.1963f, -585.6281f, 33.55731f, 180.5346f, true )
				},
				SafeParkPoint = new SpawnPoint( -247.2439f, -589.6594f, 33.47116f, 159.9471f ),
				DeliverParkPoint = new SpawnPoint( -265.9879f, -612.3442f, 32.69064f, 92.17284f ),
			};

		/// <summary>
		/// The main exit lies about 9.2 units from the main entry (dx 8.65, dy 3.03).
		/// DeliverParkPoint is about 29 units away. Registered as "Downtown 2".
		/// </summary>
		public static GarageSpec Downtown2 =
			new GarageSpec
			{
				LocationLine = "Downtown - Tinkle",
				LocationPhrase = "at Tinkle tower in the Downtown area",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -30.77019f, -622.6182f, 34.6237f, 70.22217f, false, std_general_radius ),
					new GaragePortal( "side", -28.43587f, -639.9786f, 35.86148f, 58.90829f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -22.11657f, -625.6461f, 35.10045f, 249.2076f, false ),
					new GaragePortal( "side", -26.17275f, -641.2294f, 35.86148f, 250.8644f, true )
				},
				SafeParkPoint = new SpawnPoint( -20.34317f, -638.9971f, 35.117f, 249.4191f ),
				DeliverParkPoint = new SpawnPoint( -1.776634f, -620.5568f, 35.1169f, 164.3157f ),
			};

		/// <summary>
		/// The main exit is about 30.7 units from the main entry (dx 10.36, dy 28.93) and about 4.6
		/// higher. The trailing comma after the last exit portal has no effect on the list.
		/// </summary>
		public static GarageSpec Downtown3 =
			new GarageSpec
			{
				LocationLine = "Downtown - Slaughter x 3 LLP",
				LocationPhrase = "at Slaughter, Slaughter & Slaughter LLP tower in the Downtown area",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -307.3676f, -712.7209f, 27.81766f, 157.7579f, false, std_general_radius ),
					new GaragePortal( "side", -279.974f, -686.4103f, 34.27142f, 206.473f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -297.0121f, -683.7922f, 32.40875f, 342.4181f, false ),
					new GaragePortal( "side", -282.468f, -686.0449f, 33.44037f, 43.33719f, true ),
				},
				SafeParkPoint = new SpawnPoint( -308.8746f, -670.7878f, 32.19561f, 264.8489f ),
				DeliverParkPoint = new SpawnPoint( -318.9009f, -705.7558f, 32.33966f, 88.9332f ),
			};

		/// <summary>
		/// Keyed "Downtown Vinewood", though its LocationLine begins with "Vinewood", so a prefix
		/// filter on keys and one on LocationLine sort it differently. SafeParkPoint lies about
		/// 37.0 units from the main entry (dx 34.64, dy 13.12).
		/// </summary>
		public static GarageSpec DowntownVinewood = 
			new GarageSpec
			{
				LocationLine = "Vinewood - Bishop's WTF",
				LocationPhrase = "behind Bishop's WTF in Downtown Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 70.34499f, 185.7663f, 104.3053f, 340.5266f, false, std_general_radius ),
					new GaragePortal( "side", 84.46036f, 190.5307f, 105.2633f, 66.34859f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 61.09747f, 187.495f, 104.2787f, 69.68521f, false ),
					new GaragePortal( "side", 84.4586f, 187.6203f, 104.5275f, 164.9473f, true )
				},
				SafeParkPoint = new SpawnPoint( 35.70761f, 198.887f, 105.4381f, 70.26875f ),
				DeliverParkPoint = new SpawnPoint( 88.21309f, 154.1096f, 104.1901f, 70.75987f ),
			};

		/// <summary>
		/// DeliverParkPoint is about 71.4 units from the main entry in the x-y plane (dx 32.49, dy
		/// 63.55) and about 2.3 higher. SafeParkPoint sits within about 12 units.
		/// </summary>
		public static GarageSpec DowntownVinewood2 =
			new GarageSpec
			{
				LocationLine = "Vinewood - Vinewood Tours",
				LocationPhrase = "behind Vinewood Tours in Downtown Vinewood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 137.2785f, 274.1895f, 109.3667f, 250.1129f, false, std_general_radius ),
					new GaragePortal( "side", 159.9962f, 292.8165f, 110.838f, 166.4731f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 137.8376f, 281.3334f, 109.3668f, 339.5197f, false ),
					new GaragePortal( "side", 158.0127f, 294.4387f, 110.8296f, 83.5631f, true )
				},
				SafeParkPoint = new SpawnPoint( 125.6179f, 278.2189f, 109.3666f, 249.7076f ),
				DeliverParkPoint = new SpawnPoint( 104.7843f, 337.7386f, 111.619f, 302.7766f ),
			};

		/// <summary>
		/// The main exit lies about 4.9 units from the main entry (dx 4.54, dy 1.98). The side exit
		/// is about 2.6 units from the side entry. Registered as "Downtown Vinewood 3".
		/// </summary>
		public static GarageSpec DowntownVinewood3 =
			new GarageSpec
			{
				LocationLine = "Vinewood - Gems Jewelry",
				LocationPhrase = "behind Gems Jewelry in Downtown Vinewood, across from Pitchers",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 231.8213f, 384.6645f, 105.8188f, 162.3425f, false, std_general_radius ),
					new GaragePortal( "side", 225.1918f, 378.8696f, 106.5166f, 286.3665f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 227.2851f, 386.641f, 106.0291f, 86.67527f, false ),
					new GaragePortal( "side", 222.8517f, 377.8049f, 106.4389f, 90.86399f, true )
				},
				SafeParkPoint = new SpawnPoint( 213.6949f, 389.4381f, 106.2427f, 169.5084f ),
				DeliverParkPoint = new SpawnPoint( 208.854f, 375.2629f, 106.3971f, 344.5441f ),
			};

		/// <summary>
		/// DeliverParkPoint is about 62.0 units from the main entry (dx 33.71, dy 52.07), while
		/// SafeParkPoint is about 17 units away. Registered as "Downtown Vinewood 4".
		/// </summary>
		public static GarageSpec DowntownVinewood4 =
			new GarageSpec
			{
				LocationLine = "Vinewood - Tool Shed",
				LocationPhrase = "behind Tool Shed in Downtown Vinewood, near Singleton's",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 178.1425f, 305.9404f, 104.7653f, 5.879769f, false, std_general_radius ),
					new GaragePortal( "side", 189.8306f, 309.0248f, 105.3901f, 2.267279f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 182.2448f, 300.1729f, 104.7667f, 243.5469f, false ),
					new GaragePortal( "side", 189.7489f, 307.3617f, 105.3946f, 172.521f, true )
				},
				SafeParkPoint = new SpawnPoint( 195.1477f, 305.4548f, 104.8383f, 177.2075f ),
				DeliverParkPoint = new SpawnPoint( 211.8463f, 253.866f, 104.8145f, 161.6202f ),
			};
		/// <summary>
		/// The main exit lies about 22.7 units from the main entry (dx 6.40, dy 21.74) and about
		/// 0.7 lower. Uses Nice5Car and is registered as "Zancudo River".
		/// </summary>
		public static GarageSpec ZancudoRiver =
			new GarageSpec
			{
				LocationLine = "Zancudo River - Ammunation",
				LocationPhrase = "behind the Ammunation near Fort Zancudo",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1131.994f, 2698.255f, 18.19309f, 311.2892f, false, std_general_radius ),
					new GaragePortal( "side", -1135.045f, 2682.37f, 18.39533f, 305.4954f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1138.396f, 2676.515f, 17.48663f, 184.3004f, false ),
					new GaragePortal( "side", -1134.794f, 2680.609f, 18.26567f, 195.4753f, true )
				},
				SafeParkPoint = new SpawnPoint( -1159.243f, 2673.089f, 17.4866f, 221.8205f ),
				DeliverParkPoint = new SpawnPoint( -1150.138f, 2652.763f, 16.85196f, 222.8715f ),
			};
		/// <summary>
		/// The main exit is about 7.2 units from the main entry (dx 2.67, dy 6.64). The side exit
		/// lies about 2.9 units from the side entry. Registered as "Vespucci Canals".
		/// </summary>
		public static GarageSpec VespucciCanals =
			new GarageSpec
			{
				LocationLine = "Vespucci Canals - Market",
				LocationPhrase = "behind the Vespucci Market in Vespucci Canals",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1170.26f, -1389.723f, 4.296757f, 303.6542f, false, std_general_radius ),
					new GaragePortal( "side", -1171.315f, -1380.789f, 4.966634f, 210.0062f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1172.925f, -1396.36f, 4.133626f, 179.641f, false ),
					new GaragePortal( "side", -1174.186f, -1380.474f, 4.936044f, 114.8244f, true )
				},
				SafeParkPoint = new SpawnPoint( -1186.008f, -1381.422f, 4.013852f, 206.4974f ),
				DeliverParkPoint = new SpawnPoint( -1166.112f, -1405.555f, 4.006633f, 122.6787f ),
			};

		/// <summary>
		/// The main exit is about 26.8 units south of the main entry (dx 5.78, dy 26.20), about 0.5
		/// higher. The side portals sit close to both parking points.
		/// </summary>
		public static GarageSpec VespucciCanals2 =
			new GarageSpec
			{
				LocationLine = "Vespucci Canals - Celltowa",
				LocationPhrase = "at the Celltowa tower in Vespucci Canals",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -985.2394f, -766.8513f, 15.21087f, 359.1461f, false, std_general_radius ),
					new GaragePortal( "side", -1001.342f, -784.8497f, 16.37357f, 325.4285f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -991.017f, -793.0552f, 15.73037f, 150.202f, false ),
					new GaragePortal( "side", -1000.272f, -786.6189f, 16.37357f, 227.6644f, true )
				},
				SafeParkPoint = new SpawnPoint( -999.6418f, -791.587f, 15.76654f, 241.4641f ),
				DeliverParkPoint = new SpawnPoint( -1008.995f, -786.3248f, 15.76798f, 240.9691f ),
			};

		/// <summary>
		/// The side exit is about 1.49 units from the side entry (dx 0.33, dy 1.45), just beyond
		/// the 1.3 radius passed for that entry. The main pair is about 4.2 units apart.
		/// </summary>
		public static GarageSpec DelPerro =
			new GarageSpec
			{
				LocationLine = "Del Perro - Maze Bank",
				LocationPhrase = "at the Maze Bank tower in Del Perro",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1397.759f, -462.9312f, 33.8714f, 188.9263f, false, std_general_radius ),
					new GaragePortal( "side", -1371.079f, -460.4452f, 34.47756f, 183.0194f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1398.549f, -458.8186f, 33.87439f, 9.382859f, false ),
					new GaragePortal( "side", -1371.412f, -458.998f, 34.47756f, 9.472864f, true )
				},
				SafeParkPoint = new SpawnPoint( -1379.365f, -457.9951f, 33.87185f, 97.80755f ),
				DeliverParkPoint = new SpawnPoint( -1405.649f, -462.9091f, 33.87559f, 96.44521f ),
			};

		/// <summary>
		/// SafeParkPoint lies about 35.4 units from the main entry (dx 11.81, dy 33.41) and about
		/// 2.8 lower (z 16.95 against 19.78). Uses Nice5Car.
		/// </summary>
		public static GarageSpec DelPerro2 =
			new GarageSpec
			{
				LocationLine = "Del Perro - Bay City Ave.",
				LocationPhrase = "off Bay City Ave. in Del Perro",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1316.13f, -762.5084f, 19.77669f, 307.994f, false, std_general_radius ),
					new GaragePortal( "side", -1308.751f, -769.5873f, 19.86576f, 305.9819f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1318.809f, -768.4372f, 19.66318f, 217.7281f, false ),
					new GaragePortal( "side", -1310.63f, -770.996f, 19.86735f, 125.6197f, true )
				},
				SafeParkPoint = new SpawnPoint( -1304.321f, -795.9156f, 16.95004f, 217.3688f ),
				DeliverParkPoint = new SpawnPoint( -1324.272f, -797.7365f, 17.33878f, 128.6f ),
			};

		/// <summary>
		/// The side entry is about 2.6 units above the main entry (z 36.47 against 33.86). The main
		/// exit lies about 3.9 units from the main entry (dx 2.77, dy 2.69), just above
		/// std_general_radius of 2.5.
		/// </summary>
		public static GarageSpec DelPerro3 =
			new GarageSpec
			{
				LocationLine = "Del Perro - Banner",
				LocationPhrase = "at the Banner Hotel & Spa in Del Perro",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1630.08f, -519.8306f, 33.85798f, 50.43224f, false, std_general_radius ),
					new GaragePortal( "side", -1624.19f, -501.8272f, 36.465f, 58.84375f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1627.313f, -522.5186f, 33.99161f, 232.7105f, false ),
					new GaragePortal( "side", -1622.593f, -503.3814f, 36.33151f, 237.619f, true )
				},
				SafeParkPoint = new SpawnPoint( -1614.663f, -511.6129f, 34.73117f, 132.8208f ),
				DeliverParkPoint = new SpawnPoint( -1616.714f, -502.4554f, 35.39009f, 230.7751f ),
			};

		/// <summary>
		/// Names its second portal "upper level", set about 5.45 units above the main entry (z
		/// 66.44 against 60.99). SafeParkPoint is about 24 units away. Registered as "Hawick 2".
		/// </summary>
		public static GarageSpec Hawick2 =
			new GarageSpec
			{
				LocationLine = "Hawick - Badger",
				LocationPhrase = "at the Badger tower in Hawick",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 499.8309f, -97.32881f, 60.99199f, 69.5838f, false, std_general_radius ),
					new GaragePortal( "upper level", 490.8331f, -95.67191f, 66.44053f, 70.786f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 500.516f, -104.7944f, 61.43192f, 250.8635f, false ),
					new GaragePortal( "upper level", 492.7323f, -96.05325f, 66.44053f, 253.2293f, true )
				},
				SafeParkPoint = new SpawnPoint( 524.1575f, -96.92403f, 64.05643f, 135.7368f ),
				DeliverParkPoint = new SpawnPoint( 533.2412f, -88.82912f, 65.60689f, 128.3045f ),
			};

		/// <summary>
		/// DeliverParkPoint lies about 67.9 units from the main entry (dx 59.55, dy 32.55), while
		/// SafeParkPoint is about 11 units away. Uses Nice5Car and is registered as "Hawick 3".
		/// </summary>
		public static GarageSpec Hawick3 =
			new GarageSpec
			{
				LocationLine = "Hawick - Alta St.",
				LocationPhrase = "off Alta St. in Hawick",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -27.01044f, -192.7343f, 51.75156f, 339.2354f, false, std_general_radius ),
					new GaragePortal( "side", -22.20307f, -192.0409f, 52.36362f, 336.5629f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -28.19313f, -196.7782f, 51.75343f, 160.0406f, false ),
					new GaragePortal( "side", -22.98443f, -193.9596f, 52.36341f, 166.1496f, true )
				},
				SafeParkPoint = new SpawnPoint( -25.25654f, -203.7096f, 51.7479f, 252.9439f ),
				DeliverParkPoint = new SpawnPoint( 32.53693f, -225.2864f, 50.1913f, 252.7594f ),
			};

		/// <summary>
		/// Names its second portal "upper", unlike the "upper level" of LittleSeoul5, LaMesa1 and
		/// Hawick2, so exact name matches must allow for it. That entry is about 6.4 above the main
		/// entry, and the main exit about 16.4 units from the main entry (dx 9.87, dy 13.10).
		/// </summary>
		public static GarageSpec Hawick4 =
			new GarageSpec
			{
				LocationLine = "Hawick - Vinewood Gardens",
				LocationPhrase = "at the Vinewood Gardens Hotel in Hawick",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 362.931f, -73.57539f, 66.63819f, 68.22404f, false, std_general_radius ),
					new GaragePortal( "upper", 335.0355f, -71.20578f, 73.0378f, 342.4737f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 372.7968f, -86.67073f, 66.62582f, 179.8577f, false ),
					new GaragePortal( "upper", 333.2875f, -74.92153f, 70.92538f, 162.0024f, true )
				},
				SafeParkPoint = new SpawnPoint( 318.3024f, -85.64243f, 68.53293f, 69.9824f ),
				DeliverParkPoint = new SpawnPoint( 380.2381f, -84.26263f, 66.6853f, 103.6383f ),
			};

		/// <summary>
		/// The Entries key and LocationLine spell the district differently, so a string compare
		/// against one spelling does not find the other. The main exit is about 7.2 units from the
		/// main entry (dx 6.78, dy 2.32).
		/// </summary>
		public static GarageSpec MurreitaHeights =
			new GarageSpec
			{
				LocationLine = "Murrieta Heights - El Rancho Blvd.",
				LocationPhrase = "off El Rancho Blvd. in Murrieta Heights",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 1218.503f, -1233.695f, 34.73346f, 180.2437f, false, std_general_radius ),
					new GaragePortal( "side", 1213.705f, -1238.509f, 36.32576f, 259.9327f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 1225.284f, -1231.375f, 34.99873f, 357.757f, false ),
					new GaragePortal( "side", 1211.459f, -1238.068f, 36.32576f, 356.427f, true )
				},
				SafeParkPoint = new SpawnPoint( 1220.506f, -1224.69f, 35.25308f, 269.5555f ),
				DeliverParkPoint = new SpawnPoint( 1231.685f, -1248.138f, 34.83611f, 180.8067f ),
			};

		/// <summary>
		/// The main exit lies about 6.2 units from the main entry (dx 5.66, dy 2.50). SafeParkPoint
		/// is about 20.2 units south of it, at the same height as the main portals.
		/// </summary>
		public static GarageSpec ElBurroHeights =
			new GarageSpec
			{
				LocationLine = "El Burro Heights - St. Fiacre",
				LocationPhrase = "at the St. Fiacre Hospital in El Burro Heights",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Basic10Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 1141.558f, -1598.518f, 34.08566f, 0.9723078f, false, std_general_radius ),
					new GaragePortal( "side", 1132.681f, -1596.533f, 34.73253f, 352.6034f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 1135.899f, -1601.014f, 34.08545f, 179.5931f, false ),
					new GaragePortal( "side", 1132.92f, -1598.765f, 34.69266f, 181.0019f, true )
				},
				SafeParkPoint = new SpawnPoint( 1136.458f, -1618.08f, 34.08548f, 271.1117f ),
				DeliverParkPoint = new SpawnPoint( 1154.908f, -1617.512f, 34.0886f, 322.3428f ),
			};

		/// <summary>
		/// The side exit is about 4.0 units from the side entry (dx 0.40, dy 3.99), and the main
		/// exit about 7.7 units from the main entry (dx 2.96, dy 7.11). Registered as "Chumash".
		/// </summary>
		public static GarageSpec Chumash =
			new GarageSpec
			{
				LocationLine = "Chumash - Plaza",
				LocationPhrase = "behind the Chumash Plaza",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -3157.92f, 1126.899f, 20.23811f, 155.8383f, false, std_general_radius ),
					new GaragePortal( "side", -3155.545f, 1125.488f, 20.85783f, 245.9387f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -3154.963f, 1134.012f, 20.25036f, 340.9959f, false ),
					new GaragePortal( "side", -3155.947f, 1129.48f, 20.84533f, 85.98706f, true )
				},
				SafeParkPoint = new SpawnPoint( -3170.467f, 1128.201f, 20.37517f, 335.2904f ),
				DeliverParkPoint = new SpawnPoint( -3157.656f, 1152.349f, 20.46989f, 199.6816f ),
			};

		/// <summary>
		/// The main exit lies about 4.2 units west of the main entry (dx 4.24, dy 0.09). The side
		/// exit is about 2.8 units from the side entry. Both parking points are within about 8
		/// units.
		/// </summary>
		public static GarageSpec ElysianIsland =
			new GarageSpec
			{
				LocationLine = "Elysian Island - Plaice Pl.",
				LocationPhrase = "off Plaice Pl. on Elysian Island",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -254.6598f, -2586.083f, 5.39349f, 269.2523f, false, std_general_radius ),
					new GaragePortal( "side", -253.1217f, -2591.29f, 6.00063f, 269.8869f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -258.8981f, -2586.175f, 5.39362f, 90.83492f, false ),
					new GaragePortal( "side", -255.8656f, -2591.093f, 6.000632f, 89.82585f, true )
				},
				SafeParkPoint = new SpawnPoint( -262.4104f, -2592.858f, 5.393728f, 0.4699971f ),
				DeliverParkPoint = new SpawnPoint( -256.9706f, -2578.567f, 5.393386f, 359.7692f ),
			};

		/// <summary>
		/// The side entry lies about 47.5 units from the main entry (dx 47.05, dy 6.82).
		/// SafeParkPoint sits near the side portals. Registered as "Strawberry".
		/// </summary>
		public static GarageSpec Strawberry =
			new GarageSpec
			{
				LocationLine = "Strawberry - Innocence Blvd.",
				LocationPhrase = "off Innocence Blvd. in Strawberry",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -185.4177f, -1318.726f, 30.69198f, 88.852f, false, std_general_radius ),
					new GaragePortal( "side", -232.4667f, -1311.91f, 31.29598f, 179.8496f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -181.3355f, -1314.444f, 30.68868f, 0.8376918f, false ),
					new GaragePortal( "side", -232.7501f, -1309.156f, 31.29132f, 357.7281f, true )
				},
				SafeParkPoint = new SpawnPoint( -220.1973f, -1302.157f, 30.71819f, 88.72528f ),
				DeliverParkPoint = new SpawnPoint( -243.7814f, -1309.454f, 30.68287f, 88.0155f ),
			};

		/// <summary>
		/// The side entry is about 33.2 units from the main entry (dx 29.20, dy 15.85). The main
		/// exit is about 4.9 units from the main entry. Uses Nice5Car and is registered as "Davis".
		/// </summary>
		public static GarageSpec Davis =
			new GarageSpec
			{
				LocationLine = "Davis - Strawberry Ave.",
				LocationPhrase = "off Strawberry Ave. in Davis",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 186.5294f, -1477.716f, 28.5343f, 224.7428f, false, std_general_radius ),
					new GaragePortal( "side", 215.7269f, -1461.871f, 29.19006f, 223.0242f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 182.6829f, -1474.688f, 28.52848f, 55.55603f, false ),
					new GaragePortal( "side", 214.1775f, -1460.177f, 29.17766f, 48.52561f, true )
				},
				SafeParkPoint = new SpawnPoint( 186.7286f, -1462.985f, 28.53438f, 313.5677f ),
				DeliverParkPoint = new SpawnPoint( 194.8202f, -1452.097f, 28.53416f, 230.9486f ),
			};

		/// <summary>
		/// Names its second portal "rear". The main exit is about 7.8 units from the main entry (dx
		/// 5.12, dy 5.86). SafeParkPoint lies about 25 units east of the main entry.
		/// </summary>
		public static GarageSpec SandyShores =
			new GarageSpec
			{
				LocationLine = "Sandy Shores - Liquor Ace",
				LocationPhrase = "at the Liquor Ace in Sandy Shores",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 1410.236f, 3620.083f, 34.28721f, 108.7016f, false, std_general_radius ),
					new GaragePortal( "rear", 1395.143f, 3624.138f, 35.0121f, 189.9022f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 1415.355f, 3614.223f, 34.3224f, 205.8974f, false ),
					new GaragePortal( "rear", 1394.708f, 3626.208f, 35.01179f, 284.0415f, true )
				},
				SafeParkPoint = new SpawnPoint( 1435.531f, 3617.033f, 34.33874f, 106.3216f ),
				DeliverParkPoint = new SpawnPoint( 1433.216f, 3585.3f, 34.39286f, 111.4368f ),
			};

		/// <summary>
		/// DeliverParkPoint lies about 65.5 units south of the main entry (dx 3.30, dy 65.44), the
		/// farthest parking point from its entry in the catalogue. SafeParkPoint is about 16 units
		/// away.
		/// </summary>
		public static GarageSpec MissionRow =
			new GarageSpec
			{
				LocationLine = "Mission Row - Ring Midas",
				LocationPhrase = "behind Ring Midas in Mission Row, near the police station",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 333.211f, -997.0006f, 28.92898f, 359.5444f, false, std_general_radius ),
					new GaragePortal( "side", 328.4589f, -994.5941f, 29.31191f, 356.0221f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 333.1881f, -1002.477f, 29.03336f, 179.7263f, false ),
					new GaragePortal( "side", 328.5313f, -997.1451f, 29.16639f, 184.2038f, true )
				},
				SafeParkPoint = new SpawnPoint( 317.2871f, -996.8919f, 28.8998f, 270.2982f ),
				DeliverParkPoint = new SpawnPoint( 336.5093f, -1062.44f, 29.0496f, 270.9432f ),
			};

		/// <summary>
		/// Here the side entry is about 0.48 lower than the main entry (z 27.14 against 27.62),
		/// unlike most garages, where the second portal sits higher. The main exit is about 5.2
		/// units from the main entry.
		/// </summary>
		public static GarageSpec MissionRow2 =
			new GarageSpec
			{
				LocationLine = "Mission Row - The Look",
				LocationPhrase = "at The Look Depository in Mission Row, near the police station",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 457.9794f, -944.2495f, 27.6152f, 1.896033f, false, std_general_radius ),
					new GaragePortal( "side", 485.7362f, -943.223f, 27.13833f, 15.24565f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", 453.7539f, -947.3338f, 27.78531f, 98.05176f, false ),
					new GaragePortal( "side", 485.7153f, -946.7242f, 27.20634f, 171.5234f, true )
				},
				SafeParkPoint = new SpawnPoint( 474.084f, -949.636f, 26.76889f, 91.30706f ),
				DeliverParkPoint = new SpawnPoint( 464.7564f, -959.6932f, 27.33637f, 270.7202f ),
			};

		/// <summary>
		/// Last garage field declared; it must stay above Entries so that its initializer runs
		/// first. The main exit lies about 7.6 units from the main entry (dx 5.91, dy 4.77).
		/// </summary>
		public static GarageSpec Morningwood =
			new GarageSpec
			{
				LocationLine = "Morningwood - Tivoli",
				LocationPhrase = "behind Tivoli Cinema in Morningwood",
				Type = GarageType.Underground,
				Interior = GarageInteriorLibrary.Nice5Car,
				EntryPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1421.404f, -240.3854f, 45.9047f, 310.4312f, false, std_general_radius ),
					new GaragePortal( "side", -1412.592f, -246.7554f, 46.37916f, 308.9319f, true, 1.3f )
				},
				ExitPoints = new List<GaragePortal>()
				{
					new GaragePortal( "main", -1427.311f, -245.1581f, 45.88852f, 132.292f, false ),
					new GaragePortal( "side", -1414.464f, -248.5064f, 46.37916f, 128.6793f, true )
				},
				SafeParkPoint = new SpawnPoint( -1420.083f, -250.5133f, 45.90464f, 41.94436f ),
				DeliverParkPoint = new SpawnPoint( -1436.109f, -262.9348f, 45.76163f, 219.5302f ),
			};

		/// <summary>
		/// The filter gets the whole key/value pair, so a predicate can test the display key, the
		/// GarageSpec, or both. Returning true keeps the entry; returning false drops it.
		/// </summary>
		public delegate bool GarageLibraryFilter( KeyValuePair<string, GarageSpec> entry );
		/// <summary>
		/// Declared after every garage field because static initializers run in textual order;
		/// placed earlier, it would store null for any field not yet built. It holds 76 keys, one
		/// per field, and a repeated key would make Dictionary.Add throw during type
		/// initialization. Lookups use the default ordinal, case-sensitive comparer, so "rancho"
		/// does not find "Rancho".
		/// </summary>
		public static readonly IReadOnlyDictionary<string, GarageSpec> Entries
		= new Dictionary<string, GarageSpec>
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
			{ "La Puerta 2", LaPuerta2 },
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

		/// <summary>
		/// Selects garage records by the given app-specific filter.
		/// </summary>
		public static IReadOnlyDictionary<string, GarageSpec> Select(
			GarageLibraryFilter filter ) =>
			Select( Entries, filter );

		/// <summary>
		/// Selects garage records from the provided collection by the given app-specific filter.
		/// </summary>
		public static IReadOnlyDictionary<string, GarageSpec> Select(
			IReadOnlyDictionary<string, GarageSpec> garages,
			GarageLibraryFilter filter )
		{
			// A fresh dictionary is built on each call, so the source collection, including
			// Entries, is never altered. Selecting with a filter that rejects everything returns
			// an empty dictionary, not null.
			Dictionary<string, GarageSpec> selected = new Dictionary<string, GarageSpec>();

			// Pairs are read in the source dictionary's enumeration order, which Dictionary does
			// not promise to keep stable. A null garages argument throws NullReferenceException
			// here, and an empty one skips the loop.
			foreach ( KeyValuePair<string, GarageSpec> entry in garages )
			{
				// The filter runs once per pair. If it is null and garages is not empty, the first
				// call throws NullReferenceException. Any exception from the filter leaves the
				// method with no partial result returned.
				if ( filter( entry ) )
				{
					// Keys coming from a dictionary are distinct, so this Add does not meet a
					// duplicate key. For example, with e => e.Key.StartsWith("Rockford Hills")
					// over Entries, seven pairs reach this line, "Rockford Hills 1" to "Rockford
					// Hills 7".
					selected.Add( entry.Key, entry.Value );
				}
			}

			// The result is typed as IReadOnlyDictionary, so it can be passed back as garages to
			// the second overload to narrow a selection in steps, such as by key prefix first and
			// then by interior.
			return selected;
		}

	}
}
