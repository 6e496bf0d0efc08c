/*
 * Defines three preset garage interiors as shared static specs and a lookup table from a label to
 * each spec. Each spec holds a position, interior ids, the map names to load and unload, and a
 * radio emitter name. It also holds interaction points, door trigger points with their radii, and
 * parking spots. Index is built from the spec fields during static initialization, so it holds the
 * same objects that the fields refer to.
 */
using System;
using System.Collections.Generic;
using GTA.Native;
using GTA;
using GTA.Math;

namespace Selvedex.ModLib
{
	/// <summary>
	/// The spec fields are public and not readonly, so every caller shares the same objects and any
	/// edit to one affects all users. Reassigning a field after startup does not change the entry
	/// already stored in Index.
	/// </summary>
	public static class GarageInteriorLibrary
	{
		/// <summary>
		/// In each spec, the number of ParkingSpots equals Capacity (10, 5 and 2). Only Basic10Car
		/// sets OnlineInteriorId and ControlPoint, and Basic2Car sets no unload lists, so those
		/// members stay at their defaults. The 10-car spots form two rows of five at x 223.4 and
		/// 232.7, stepping 5 units in y from -1001 to -981. Every parking spot sits at z -99.99999,
		/// about one unit below the other points.
		/// </summary>
		public static GarageInteriorSpec
			Basic10Car = new GarageInteriorSpec()
			{
				RequiresOnlineMap = false,
				Position = new Vector3(228.135f, -995.35f, -99f),
				InteriorId = 70146,
				OnlineInteriorId = 146433,
				IPL = "hw1_blimp_interior_v_garagel_milo_",
				UnloadInteriorId = new int[] { 146433 },
				UnloadIPL = new string[] { "hei_hw1_blimp_interior_2_dlc_garage_high_new_milo_" },


				Capacity = 10,
				AllowsBigVehicles = true,


				AmbientRadioEmitter = "SE_MP_GARAGE_L_RADIO",
				RadioPoint = new SpawnPoint(
					230.7708f, -975.9466f, -98.99995f, 349.6102f),
				LaptopPoint = new SpawnPoint(
					235.909f, -977.7939f, -98.97997f, 272.5872f),
				ControlPoint = new SpawnPoint(
					236.4157f, -1006.754f, -98.99995f, 180.0533f),

				ArrivalPointWithVehicle = new SpawnPoint(
					228.1487f, -1006.401f, -98.99996f, 004.70552f),
				ArrivalPointOnFoot = new SpawnPoint(
					237.0315f, -1005.147f, -98.99995f, 050.08516f),
				PedDoorPoint = new SpawnPoint(
					241.1046f, -1004.703f, -98.99996f, 086.43668f),
				PedDoorRadius = 2.5f,
				CarDoorPoints = new List<SpawnPoint>()
				{
					new SpawnPoint(224.4047f, -1006.702f, -99.00000f, 175.9485f),
					new SpawnPoint(231.9273f, -1006.720f, -99.00000f, 176.8584f)
				},
				CarDoorRadius = 1.25f,
				ParkingSpots = new List<SpawnPoint>()
				{
					new SpawnPoint(223.400f, -1001.0f, -99.99999f, 241.300f),
					new SpawnPoint(223.400f, -0996.0f, -99.99999f, 241.300f),
					new SpawnPoint(223.400f, -0991.0f, -99.99999f, 241.300f),
					new SpawnPoint(223.400f, -0986.0f, -99.99999f, 241.300f),
					new SpawnPoint(223.400f, -0981.0f, -99.99999f, 241.300f),

					new SpawnPoint(232.700f, -1001.0f, -99.99999f, 116.300f),
					new SpawnPoint(232.700f, -0996.0f, -99.99999f, 116.300f),
					new SpawnPoint(232.700f, -0991.0f, -99.99999f, 116.300f),
					new SpawnPoint(232.700f, -0986.0f, -99.99999f, 116.300f),
					new SpawnPoint(232.700f, -0981.0f, -99.99999f, 116.300f),
				}
			},
			Nice6Car = new GarageInteriorSpec()
			{
				RequiresOnlineMap = false,
				Position = new Vector3(199.9716f, -999.6678f, -99f),
				InteriorId = 95234,
				IPL = "hw1_blimp_interior_v_garagem_milo_",
				Capacity = 5,
				AllowsBigVehicles = false,


				UnloadInteriorId = new int[] { 41986 },
				UnloadIPL = new string[] { "hw1_blimp_interior_v_garagem_sp_milo_" },
				AmbientRadioEmitter = "se_mp_garage_m_radio",
				RadioPoint = new SpawnPoint(
					201.9953f, -994.5160f, -098.99999f, 358.0656f),
				LaptopPoint = new SpawnPoint(
					206.9114f, -996.4432f, -98.97996f, 270.0323f),
				ArrivalPointWithVehicle = new SpawnPoint(
					198.3823f, -1007.248f, -99.00002f, 354.0395f),
				ArrivalPointOnFoot = new SpawnPoint(
					207.0029f, -999.2203f, -99.00002f, 084.92178f),
				PedDoorPoint = new SpawnPoint(
					212.4687f, -998.9138f, -98.99994f, 258.6531f),
				PedDoorRadius = 1.25f,
				CarDoorPoints = new List<SpawnPoint>()
				{
					new SpawnPoint(201.9954f, -1007.733f, -098.99999f, 182.1223f),
					new SpawnPoint(194.5179f, -1007.469f, -098.99999f, 181.0116f)
				},
				CarDoorRadius = 1.25f,
				ParkingSpots = new List<SpawnPoint>()
				{
					new SpawnPoint(204.2963f, -999.1327f, -099.99999f, 180.000f),
					new SpawnPoint(200.3703f, -999.1327f, -099.99999f, 180.000f),
					new SpawnPoint(196.6823f, -998.0820f, -099.99999f, 180.000f),
					new SpawnPoint(192.9867f, -998.0820f, -099.99999f, 180.000f),
					new SpawnPoint(194.8055f, -1005.796f, -099.99999f, 270.000f),
				}
			},
			Basic2Car = new GarageInteriorSpec()
			{
				RequiresOnlineMap = false,
				Position = new Vector3(173.1176f, -1003.279f, -99f),
				InteriorId = 22530,
				IPL = "hw1_blimp_interior_v_garages_milo_",
				Capacity = 2,
				AllowsBigVehicles = false,

				AmbientRadioEmitter = "se_mp_garage_s_radio",
				RadioPoint = new SpawnPoint(
					176.2309f, -1000.094f, -98.99995f, 353.6717f),
				LaptopPoint = new SpawnPoint(
					177.8889f, -1004.112f, -098.99536f, 271.2030f),
				ArrivalPointWithVehicle = new SpawnPoint(
					172.7986f, -1007.791f, -98.99998f, 354.0251f),
				ArrivalPointOnFoot = new SpawnPoint(
					178.9128f, -1006.276f, -98.99998f, 069.03375f),
				PedDoorPoint = new SpawnPoint(
					179.1028f, -1000.607f, -98.99998f, 356.4124f),
				PedDoorRadius = 0.5f,
				CarDoorPoints = new List<SpawnPoint>()
				{
					new SpawnPoint(172.5509f, -1008.435f, -98.99995f, 169.4277f)
				},
				CarDoorRadius = 1.25f,
				ParkingSpots = new List<SpawnPoint>()
				{
					new SpawnPoint(175.2132f, -1004.104f, -099.99999f, -178.4487f),
					new SpawnPoint(171.7141f, -1004.023f, -099.99999f, -178.4487f)
				}
			};
		/// <summary>
		/// Static fields initialize in textual order, so this must stay below the three spec
		/// fields, or it would capture nulls. Nice6Car is stored under "5-Car", matching its
		/// Capacity of 5. Keys use the default case-sensitive comparer, and the indexer throws for
		/// an unknown key, so use TryGetValue for labels that may be missing.
		/// </summary>
		public static readonly IReadOnlyDictionary<string, GarageInteriorSpec> Index
			= new Dictionary<string, GarageInteriorSpec>()
			{
				{ "10-Car", Basic10Car },
				{ "5-Car", Nice6Car },
				{ "2-Car", Basic2Car }
			};
	}
}
