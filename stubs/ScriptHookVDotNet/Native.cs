// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// Natives: one that sets something a reader reads stores it on its object or in the world, one that reads returns what was stored; the rest return default.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;
using StandIn;

namespace GTA.Native
{
	public sealed class InputArgument
	{
		internal readonly object Value;

		internal InputArgument(object value)
		{
			Value = value;
		}

		public static implicit operator InputArgument(int value) => new InputArgument(value);
		public static implicit operator InputArgument(float value) => new InputArgument(value);
		public static implicit operator InputArgument(bool value) => new InputArgument(value);
		public static implicit operator InputArgument(string value) => new InputArgument(value);
		public static implicit operator InputArgument(IntPtr value) => new InputArgument(value);
		public static implicit operator InputArgument(Enum value) => new InputArgument(unchecked((int)Convert.ToInt64(value)));

		internal int Int => Convert.ToInt32(Value);
		internal float Float => Convert.ToSingle(Value);
		internal bool Bool => Convert.ToBoolean(Value);
		internal string Text => Value?.ToString();
		internal Entity Entity => Value is int handle ? Entity.FromHandle(handle) : null;
	}

	public static class Function
	{
		public static void Call(Hash hash, params InputArgument[] arguments)
		{
			Run(hash, arguments);
		}

		public static T Call<T>(Hash hash, params InputArgument[] arguments)
		{
			object result = Run(hash, arguments);
			return result == null ? default : (T)Convert.ChangeType(result, typeof(T));
		}

		static string pendingText;

		static object Run(Hash hash, InputArgument[] a)
		{
			Dictionary<string, object> world = Host.Values;
			switch (hash)
			{
				case Hash.BEGIN_TEXT_COMMAND_THEFEED_POST:
					pendingText = null;
					return null;
				case Hash.END_TEXT_COMMAND_THEFEED_POST_TICKER:
					Output.Print("notification", pendingText);
					return ++Host.NextHandle;
				case Hash.END_TEXT_COMMAND_THEFEED_POST_MESSAGETEXT:
					string subject = string.IsNullOrEmpty(a[5].Text) ? "" : $" ({a[5].Text})";
					Output.Print("notification", $"{a[4].Text}{subject}: {pendingText}");
					return ++Host.NextHandle;
				case Hash.SET_NEW_WAYPOINT:
					Output.Print("waypoint", $"{a[0].Float:0.0}, {a[1].Float:0.0}");
					return null;
				case Hash.REFRESH_WAYPOINT:
				case Hash.REQUEST_MODEL:
				case Hash.SET_MODEL_AS_NO_LONGER_NEEDED:
					return null;
				// The game streams models and interiors in over several frames; here both read as
				// ready at once.
				case Hash.HAS_MODEL_LOADED:
				case Hash.IS_INTERIOR_READY:
					return true;
				case Hash.IS_VALID_INTERIOR:
					// Any non-zero id counts as valid; no interior is looked up.
					return a[0].Int != 0;
				case Hash.GET_INTERIOR_FROM_ENTITY:
					// The game's interiors sit below the map: an entity down there is in the interior last made active.
					return a[0].Entity != null && a[0].Entity.Position.Z < -50f && world.TryGetValue("Interior.LastActive", out object inside)
						&& world.TryGetValue("Interior.Active." + inside, out object on) && (bool)on ? inside : 0;
				case Hash.SET_INTERIOR_ACTIVE:
					world["Interior.Active." + a[0].Int] = a[1].Bool;
					if (a[1].Bool) world["Interior.LastActive"] = a[0].Int;
					return null;
				case Hash.IS_IPL_ACTIVE:
					return world.ContainsKey("Ipl." + a[0].Text);
				case Hash.REQUEST_IPL:
					world["Ipl." + a[0].Text] = true;
					return null;
				case Hash.REMOVE_IPL:
					world.Remove("Ipl." + a[0].Text);
					return null;
				case Hash.GET_PLAYER_RADIO_STATION_NAME:
					// Gives the enum member's name rather than the game's internal station name,
					// and null when the player is on foot.
					return Game.Player.Character.CurrentVehicle?.RadioStation.ToString();
				case Hash.IS_MOBILE_PHONE_CALL_ONGOING:
				case Hash.IS_PED_RUNNING_MOBILE_PHONE_TASK:
				case Hash.IS_RADIO_RETUNING:
				case Hash.CAN_VEHICLE_RECEIVE_CB_RADIO:
				case Hash.SHOULD_USE_METRIC_MEASUREMENTS:
					return false;
				case Hash._GET_TEXT_SCALE_HEIGHT:
					// The font argument is ignored; height is just scale times 0.035, so scale 0.5
					// gives 0.0175.
					return a[0].Float * 0.035f;
				case Hash._GET_MAKE_NAME_FROM_VEHICLE_MODEL:
					return Models.Of(a[0].Int).Make?.ToUpperInvariant() ?? "CARNOTFOUND";
				case Hash.CLEAR_ENTITY_LAST_VEHICLE:
					(a[0].Entity as Ped)?.ForgetLastVehicle();
					return null;
				case Hash.STOP_ENTITY_FIRE:
					if (a[0].Entity != null) a[0].Entity.IsOnFire = false;
					return null;
				case Hash.STOP_FIRE_IN_RANGE:
					var centre = new Vector3(a[0].Float, a[1].Float, a[2].Float);
					foreach (Entity entity in Host.Entities.Where(e => e.Position.DistanceTo(centre) <= a[3].Float))
					{
						entity.IsOnFire = false;
					}
					return null;
				case Hash.ATTACH_ENTITY_TO_ENTITY:
					if (a[0].Entity != null) a[0].Entity.AttachedTo = a[1].Entity;
					return null;
				case Hash.SET_DRIFT_TYRES:
					return Store(a[0], "DriftTyres", a[1].Bool);
				case Hash.GET_DRIFT_TYRES_SET:
					return Read(a[0], "DriftTyres");
				case Hash.SET_VEHICLE_XENON_LIGHT_COLOR_INDEX:
					return Store(a[0], "XenonColor", a[1].Int);
				case Hash.GET_VEHICLE_XENON_LIGHT_COLOR_INDEX:
					return Read(a[0], "XenonColor") ?? 255;
				case Hash.SET_VEHICLE_NEON_ENABLED:
					return Store(a[0], "Neon." + a[1].Int, a[2].Bool);
				case Hash.GET_VEHICLE_NEON_ENABLED:
					return Read(a[0], "Neon." + a[1].Int);
				case Hash.SET_VEHICLE_EXTRA:
					return Store(a[0], "Extra." + a[1].Int, !a[2].Bool);
				case Hash.DOES_EXTRA_EXIST:
					// An extra exists here only once SET_VEHICLE_EXTRA has stored it on that
					// vehicle, whereas the game answers from the vehicle's model.
					return Read(a[0], "Extra." + a[1].Int) != null;
				case Hash.IS_VEHICLE_EXTRA_TURNED_ON:
					return Read(a[0], "Extra." + a[1].Int);
				default:
					return null;
			}
		}

		static object Store(InputArgument entity, string key, object value)
		{
			if (entity.Entity != null) entity.Entity.Values[key] = value;
			return null;
		}

		static object Read(InputArgument entity, string key)
		{
			return entity.Entity != null && entity.Entity.Values.TryGetValue(key, out object value) ? value : null;
		}

		internal static void PushText(string text)
		{
			pendingText += text;
		}
	}
}

namespace GTA.Graphics
{
	// Texture dictionaries load at once.
	public readonly struct Txd
	{
		public Txd(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public bool IsLoaded => Name != null;

		/// <summary>
		/// Releases nothing here.
		/// </summary>
		public void MarkAsNoLongerNeeded()
		{
		}

		public override string ToString() => Name;

		public static implicit operator Native.InputArgument(Txd value) => value.Name;
	}

	public readonly struct TextureAsset
	{
		public TextureAsset(Txd txd, string texName)
		{
			Txd = txd;
			TextureName = texName;
		}

		public Txd Txd { get; }
		public string TextureName { get; }

		public void Deconstruct(out Txd txd, out string texName)
		{
			txd = Txd;
			texName = TextureName;
		}
	}
}

namespace GTA.Weapons
{
	// Nothing of this namespace is used; it exists so that "using GTA.Weapons;" resolves.
	internal static class WeaponsNamespace
	{
	}
}

namespace SHVDN
{
	// The script host's console: lines go to standard error, out of the player's sight.
	public sealed class Console
	{
		public void PrintInfo(string msg)
		{
			System.Console.Error.WriteLine("[console] " + msg);
		}
	}

	public static class NativeFunc
	{
		public static void PushLongString(string str, int maxLengthUtf8 = 99)
		{
			// The maximum length is ignored and the whole string is appended as one piece; the
			// real helper splits long strings into chunks.
			GTA.Native.Function.PushText(str);
		}
	}

	public static class NativeMemory
	{
		public static IntPtr CellEmailBcon => new IntPtr(1);
	}
}
