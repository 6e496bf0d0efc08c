// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// Models and a vehicle's parts (doors, mods, wheels, windows): each keeps what is set.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA.Math;
using StandIn;

namespace GTA
{
	public readonly struct Model
	{
		public Model(int hash)
		{
			Hash = hash;
		}

		public Model(string name)
		{
			Hash = Models.HashOf(name);
		}

		public int Hash { get; }
		/// <summary>
		/// IsLoaded is always true here, and Request does nothing. In the game, a model counts as
		/// loaded only after it has been requested and streamed in.
		/// </summary>
		public bool IsLoaded => true;

		public void Request()
		{
		}

		public void MarkAsNoLongerNeeded()
		{
		}

		// A model seen as a ped or prop is small; anything else is sized as a car.
		public void GetDimensions(out Vector3 min, out Vector3 max)
		{
			Vector3 half = Models.Of(Hash).HalfSize;
			min = new Vector3(-half.X, -half.Y, -half.Z);
			max = half;
		}

		public static implicit operator Model(int source) => new Model(source);
		public static implicit operator Model(string source) => new Model(source);
		public static bool operator ==(Model left, Model right) => left.Hash == right.Hash;
		public static bool operator !=(Model left, Model right) => left.Hash != right.Hash;
		public override bool Equals(object obj) => obj is Model other && other.Hash == Hash;
		public override int GetHashCode() => Hash;
	}

	public sealed class VehicleDoor
	{
		public bool IsOpen { get; private set; }

		/// <summary>
		/// loose and instantly are ignored, so the door is open at once. In the game, the door
		/// swings open unless instantly is set.
		/// </summary>
		public void Open(bool loose = false, bool instantly = false)
		{
			IsOpen = true;
		}

		public void Close(bool instantly = false)
		{
			IsOpen = false;
		}
	}

	public sealed class VehicleDoorCollection
	{
		readonly Dictionary<VehicleDoorIndex, VehicleDoor> doors = new Dictionary<VehicleDoorIndex, VehicleDoor>();

		public VehicleDoor this[VehicleDoorIndex index] => doors.GetOrAdd(index);
	}

	public sealed class VehicleMod
	{
		public int Index { get; set; } = -1;
		public bool Variation { get; set; }
	}

	public sealed class VehicleToggleMod
	{
		public bool IsInstalled { get; set; }
	}

	public sealed class VehicleModCollection
	{
		readonly Dictionary<VehicleModType, VehicleMod> mods = new Dictionary<VehicleModType, VehicleMod>();
		readonly Dictionary<VehicleToggleModType, VehicleToggleMod> toggles = new Dictionary<VehicleToggleModType, VehicleToggleMod>();
		bool hasKit;

		public VehicleMod this[VehicleModType modType] => mods.GetOrAdd(modType);

		public VehicleToggleMod this[VehicleToggleModType modType] => toggles.GetOrAdd(modType);

		// Once the mod kit is in, every mod slot exists.
		public bool Contains(VehicleModType type) => hasKit;

		public void InstallModKit()
		{
			hasKit = true;
		}

		public string LicensePlate { get; set; }
		public LicensePlateStyle LicensePlateStyle { get; set; }
		public VehicleColor PrimaryColor { get; set; }
		public VehicleColor SecondaryColor { get; set; }
		public VehicleColor PearlescentColor { get; set; }
		public VehicleColor RimColor { get; set; }
		public VehicleColor TrimColor { get; set; }
		public VehicleColor DashboardColor { get; set; }
		public int ColorCombination { get; set; }
		public int Livery { get; set; } = -1;
		public VehicleWheelType WheelType { get; set; }
		public VehicleWindowTint WindowTint { get; set; }
		public Color NeonLightsColor { get; set; }
		public Color TireSmokeColor { get; set; }
		public Color CustomPrimaryColor
		{
			get => customPrimary;
			set
			{
				customPrimary = value;
				IsPrimaryColorCustom = true;
			}
		}
		public Color CustomSecondaryColor
		{
			get => customSecondary;
			set
			{
				customSecondary = value;
				IsSecondaryColorCustom = true;
			}
		}
		public bool IsPrimaryColorCustom { get; private set; }
		public bool IsSecondaryColorCustom { get; private set; }

		Color customPrimary;
		Color customSecondary;
	}

	public sealed class VehicleWheel
	{
		public bool IsBursted { get; internal set; }
		public bool IsPunctured { get; internal set; }

		public void Fix()
		{
			IsBursted = false;
			IsPunctured = false;
		}
	}

	public sealed class VehicleWheelCollection : IEnumerable<VehicleWheel>
	{
		readonly List<VehicleWheel> wheels = Enumerable.Range(0, 4).Select(_ => new VehicleWheel()).ToList();

		public IEnumerator<VehicleWheel> GetEnumerator() => wheels.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	// Nothing in the stand-in reads a window's state, so rolling it changes nothing.
	public sealed class VehicleWindow
	{
		public void RollDown()
		{
		}

		public void RollUp()
		{
		}
	}

	public sealed class VehicleWindowCollection
	{
		readonly Dictionary<VehicleWindowIndex, VehicleWindow> windows = new Dictionary<VehicleWindowIndex, VehicleWindow>();

		public VehicleWindow this[VehicleWindowIndex index] => windows.GetOrAdd(index);
	}
}

namespace StandIn
{
	// The names the stand-in knows: model name, label, make and class of a few vehicles; any other name still gets its hash.
	internal sealed class Models
	{
		static readonly Dictionary<int, Models> known = new Dictionary<int, Models>();

		internal string Label;
		internal string Name;
		internal string Make;
		internal GTA.VehicleClass Class = GTA.VehicleClass.Sedans;
		internal GTA.VehicleType Type = GTA.VehicleType.Automobile;
		internal bool Convertible;
		internal Vector3 HalfSize = new Vector3(1f, 2.3f, 0.8f);

		static Models()
		{
			Vehicle("torero", "Torero", "Pegassi", GTA.VehicleClass.SportsClassics);
			Vehicle("adder", "Adder", "Truffade", GTA.VehicleClass.Super);
			Vehicle("sultan", "Sultan", "Karin", GTA.VehicleClass.Sports);
			Vehicle("blista", "Blista", "Dinka", GTA.VehicleClass.Compacts);
			Vehicle("asea", "Asea", "Declasse", GTA.VehicleClass.Sedans);
			Vehicle("baller", "Baller", "Gallivanter", GTA.VehicleClass.SUVs);
			Vehicle("felon2", "Felon GT", "Lampadati", GTA.VehicleClass.Coupes).Convertible = true;
			Vehicle("bati", "Bati 801", "Pegassi", GTA.VehicleClass.Motorcycles, GTA.VehicleType.Bike);
			Vehicle("blazer", "Blazer", "Nagasaki", GTA.VehicleClass.OffRoad, GTA.VehicleType.QuadBike);
			Vehicle("bmx", "BMX", null, GTA.VehicleClass.Cycles, GTA.VehicleType.Bicycle);
			Vehicle("towtruck", "Tow Truck", "Vapid", GTA.VehicleClass.Utility);
			Vehicle("police", "Police Cruiser", "Vapid", GTA.VehicleClass.Emergency);
			Vehicle("maverick", "Maverick", "Buckingham", GTA.VehicleClass.Helicopters, GTA.VehicleType.Helicopter);
			Vehicle("dinghy", "Dinghy", "Nagasaki", GTA.VehicleClass.Boats, GTA.VehicleType.Boat);
		}

		static Models Vehicle(string id, string name, string make, GTA.VehicleClass vehicleClass, GTA.VehicleType type = GTA.VehicleType.Automobile)
		{
			Models entry = Of(HashOf(id));
			entry.Label = id.ToUpperInvariant();
			entry.Name = name;
			entry.Make = make;
			entry.Class = vehicleClass;
			entry.Type = type;
			if (type != GTA.VehicleType.Automobile) entry.HalfSize = new Vector3(0.5f, 1.1f, 0.6f);
			return entry;
		}

		// Jenkins one-at-a-time over the lower-cased name, as the game hashes model names.
		internal static int HashOf(string name)
		{
			if (name == null) return 0;
			uint hash = 0;
			foreach (char c in name.ToLowerInvariant())
			{
				hash += c;
				hash += hash << 10;
				hash ^= hash >> 6;
			}
			hash += hash << 3;
			hash ^= hash >> 11;
			hash += hash << 15;
			int result = unchecked((int)hash);
			Models entry = Of(result);
			if (entry.Name == null)
			{
				entry.Label = name.ToUpperInvariant();
				entry.Name = name;
			}
			return result;
		}

		internal static Models Of(int hash) => known.GetOrAdd(hash);
	}

	internal static class Lookup
	{
		// The value kept under the key, made on first use: a part of an object exists once asked for.
		internal static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> values, TKey key) where TValue : new()
		{
			if (!values.TryGetValue(key, out TValue value)) values[key] = value = new TValue();
			return value;
		}
	}
}
