// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
// The engine behind it: the frame loop, the world's lists and what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;

namespace StandIn
{
	public static class Output
	{
		public static readonly List<string> Lines = new List<string>();
		static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

		public static void Print(string channel, string text)
		{
			string line = $"[{channel}] {text}";
			Lines.Add(line);
			Console.WriteLine(line);
		}

		// For what is drawn every frame: printed only when it differs from last time.
		public static void Changed(string key, string channel, string text)
		{
			if (shown.TryGetValue(key, out string last) && last == text) return;
			shown[key] = text;
			Print(channel, text);
		}

		internal static void Clear()
		{
			Lines.Clear();
			shown.Clear();
		}
	}

	public static class Host
	{
		public const int FrameMs = 33;

		static readonly List<Script> scripts = new List<Script>();
		static HashSet<GTA.Control> nextControls = new HashSet<GTA.Control>();
		static HashSet<Keys> nextKeys = new HashSet<Keys>();

		internal static string LoadingFile;
		internal static HashSet<GTA.Control> Controls = new HashSet<GTA.Control>();
		internal static HashSet<GTA.Control> ReleasedControls = new HashSet<GTA.Control>();
		internal static readonly HashSet<GTA.Control> DisabledControls = new HashSet<GTA.Control>();
		internal static bool AllControlsDisabled;
		internal static HashSet<Keys> HeldKeys = new HashSet<Keys>();
		internal static readonly List<Entity> Entities = new List<Entity>();
		internal static readonly List<Blip> Blips = new List<Blip>();
		internal static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		internal static int NextHandle;
		internal static DateTime ClockNow;
		internal static Player Player;

		public static int CurrentFrame { get; private set; }
		public static int GameTime { get; private set; }

		static Host()
		{
			Reset();
		}

		public static Assembly LoadScripts(string dllPath)
		{
			Assembly asm = Assembly.LoadFrom(dllPath);
			Load(asm, dllPath);
			return asm;
		}

		public static void Load(Assembly asm, string dllPath)
		{
			var types = asm.GetTypes().Where(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(Script)));
			foreach (Type type in types)
			{
				LoadingFile = System.IO.Path.GetFullPath(dllPath);
				try
				{
					scripts.Add((Script)Activator.CreateInstance(type));
				}
				catch (TargetInvocationException e)
				{
					Output.Print("error", $"{type.FullName} failed to start: {e.InnerException}");
				}
				finally
				{
					LoadingFile = null;
				}
			}
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				RunFrame();
			}
		}

		public static void RunFor(int ms)
		{
			RunFrames((ms + FrameMs - 1) / FrameMs);
		}

		static void RunFrame()
		{
			CurrentFrame++;
			Controls = nextControls;
			nextControls = new HashSet<GTA.Control>();
			HeldKeys = nextKeys;
			nextKeys = new HashSet<Keys>();
			Advance(FrameMs);
			foreach (Script script in scripts.ToArray())
			{
				if (script.IsAborted || GameTime - script.LastTickTime < script.Interval) continue;
				script.LastTickTime = GameTime;
				try
				{
					script.RaiseTick();
				}
				catch (Exception e)
				{
					Output.Print("error", $"{script.GetType().FullName} aborted: {e}");
					script.Abort();
				}
			}
			AnnounceBlips();
			ReleasedControls = Controls;
			Controls = new HashSet<GTA.Control>();
			DisabledControls.Clear();
			AllControlsDisabled = false;
		}

		// Game time passes: the clock runs (a game minute every 2 s) and the world's tasks go on.
		internal static void Advance(int ms)
		{
			for (int left = ms; left > 0; left -= FrameMs)
			{
				int step = System.Math.Min(left, FrameMs);
				GameTime += step;
				ClockNow = ClockNow.AddSeconds(step * 0.03);
				foreach (Entity entity in Entities.ToArray())
				{
					entity.Progress(step);
				}
			}
		}

		static void AnnounceBlips()
		{
			foreach (Blip blip in Blips)
			{
				if (blip.Announced) continue;
				blip.Announced = true;
				Output.Print("blip", $"added {blip.Describe()}");
			}
		}

		public static void PressControl(GTA.Control control)
		{
			nextControls.Add(control);
		}

		public static void PressKey(Keys key, bool shift = false)
		{
			nextKeys.Add(key);
			var args = new KeyEventArgs(shift ? key | Keys.Shift : key);
			foreach (Script script in scripts.ToArray())
			{
				if (!script.IsAborted) script.RaiseKeyDown(args);
			}
			foreach (Script script in scripts.ToArray())
			{
				if (!script.IsAborted) script.RaiseKeyUp(args);
			}
		}

		public static void Quit()
		{
			foreach (Script script in scripts)
			{
				try
				{
					script.Abort();
				}
				catch (Exception e)
				{
					Output.Print("error", $"{script.GetType().FullName} failed to stop: {e.Message}");
				}
			}
		}

		public static void Reset()
		{
			scripts.Clear();
			Entities.Clear();
			Blips.Clear();
			Values.Clear();
			Controls.Clear();
			ReleasedControls.Clear();
			nextControls.Clear();
			DisabledControls.Clear();
			HeldKeys.Clear();
			nextKeys.Clear();
			Output.Clear();
			GTA.UI.Screen.Reset();
			AppDomain.CurrentDomain.SetData("Console", new SHVDN.Console());
			NextHandle = 0;
			CurrentFrame = 0;
			GameTime = 0;
			ClockNow = new DateTime(2013, 9, 17, 12, 0, 0);
			Player = new Player(World.CreatePed(new Model("player_zero"), Vector3.Zero, 0f));
			Player.Character.IsPersistent = true;
		}

		// The in-game console: "Namespace.Class.Method(args)" or "Namespace.Class.Property".
		public static object Call(string expression)
		{
			expression = expression.Trim();
			int open = expression.IndexOf('(');
			string path = open < 0 ? expression : expression.Substring(0, open).Trim();
			int dot = path.LastIndexOf('.');
			string typeName = path.Substring(0, dot);
			string memberName = path.Substring(dot + 1);
			Type type = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.OrderBy(t => t.FullName == typeName ? 0 : 1)
				.FirstOrDefault(t => t.FullName == typeName || t.Name == typeName || (t.FullName ?? "").EndsWith("." + typeName))
				?? throw new ArgumentException($"no type {typeName}");
			if (open < 0)
			{
				PropertyInfo property = type.GetProperty(memberName, BindingFlags.Public | BindingFlags.Static)
					?? throw new ArgumentException($"no static property {memberName} on {type.FullName}");
				return property.GetValue(null);
			}
			string inner = expression.Substring(open + 1, expression.LastIndexOf(')') - open - 1);
			List<string> literals = SplitArguments(inner);
			MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == memberName && m.GetParameters().Length >= literals.Count
					&& m.GetParameters().Skip(literals.Count).All(p => p.IsOptional))
				?? throw new ArgumentException($"no static method {memberName} with {literals.Count} arguments on {type.FullName}");
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = new object[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				args[i] = i < literals.Count ? ParseLiteral(literals[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
			}
			try
			{
				return method.Invoke(null, args);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		static List<string> SplitArguments(string text)
		{
			var result = new List<string>();
			if (text.Trim().Length == 0) return result;
			int start = 0;
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '"') quoted = !quoted;
				else if (text[i] == ',' && !quoted)
				{
					result.Add(text.Substring(start, i - start).Trim());
					start = i + 1;
				}
			}
			result.Add(text.Substring(start).Trim());
			return result;
		}

		static object ParseLiteral(string literal, Type type)
		{
			if (literal.StartsWith("\"")) return literal.Substring(1, literal.Length - 2);
			if (literal == "true" || literal == "false") return literal == "true";
			if (type.IsEnum) return Enum.Parse(type, literal.Substring(literal.LastIndexOf('.') + 1));
			if (literal == "null") return null;
			return Convert.ChangeType(literal, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
		}

		// What the player does with their own hands.
		public static Vehicle SpawnPlayerVehicle(string model)
		{
			Ped character = Player.Character;
			Vehicle vehicle = World.CreateVehicle(new Model(model), character.Position, character.Heading);
			character.PutInto(vehicle, VehicleSeat.Driver);
			return vehicle;
		}

		public static void DamagePlayerVehicle(float amount)
		{
			Player.Character.LastVehicle?.ApplyDamage(amount);
		}

		public static void LeaveVehicle()
		{
			Player.Character.GetOut();
		}

		public static void MovePlayer(Vector3 to)
		{
			Ped character = Player.Character;
			if (character.CurrentVehicle != null) character.CurrentVehicle.Position = to;
			else character.Position = to;
		}

		public static void SetMoney(int money)
		{
			Player.Money = money;
		}

		public static void SetWanted(int level)
		{
			Player.Wanted.WantedLevel = level;
		}
	}
}
