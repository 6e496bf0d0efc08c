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
		/// <summary>
		/// Each frame is a fixed 33 ms, unlike the game's varying frame time; RunFor rounds up to
		/// whole frames, so RunFor(100) runs (100 + 32) / 33 = 4 frames, 132 ms.
		/// </summary>
		public const int FrameMs = 33;

		static readonly List<Script> scripts = new List<Script>();
		static HashSet<GTA.Control> nextControls = new HashSet<GTA.Control>();
		static HashSet<Keys> nextKeys = new HashSet<Keys>();

		internal static string LoadingFile;
		internal static HashSet<GTA.Control> Controls = new HashSet<GTA.Control>();
		internal static readonly HashSet<GTA.Control> DisabledControls = new HashSet<GTA.Control>();
		internal static bool AllControlsDisabled;
		internal static HashSet<Keys> HeldKeys = new HashSet<Keys>();
		internal static readonly List<Entity> Entities = new List<Entity>();
		internal static readonly List<Blip> Blips = new List<Blip>();
		internal static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		internal static readonly List<string> DrawnLines = new List<string>();
		static bool linesShown;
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
			// Input queued by PressControl or PressKey since the last frame becomes this frame's
			// and is cleared once the ticks end, so a press lasts exactly one frame, where in the
			// game a control stays pressed while it is held.
			Controls = nextControls;
			nextControls = new HashSet<GTA.Control>();
			HeldKeys = nextKeys;
			nextKeys = new HashSet<Keys>();
			// Time moves before the ticks, so in the first frame scripts already see GameTime 33.
			Advance(FrameMs);
			foreach (Script script in scripts.ToArray())
			{
				if (script.IsAborted) continue;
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
			AnnounceLines();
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
				// 0.03 game seconds per millisecond: a 33 ms frame moves the clock 0.99 s, and
				// 2000 ms move it 60 s.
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

		// Lines are drawn anew every frame: the frame's lines are printed when they differ from the last ones shown, and "none" once they stop.
		static void AnnounceLines()
		{
			if (DrawnLines.Count > 0 || linesShown) Output.Changed("lines", "lines", DrawnLines.Count > 0 ? string.Join("; ", DrawnLines) : "none");
			linesShown = DrawnLines.Count > 0;
			DrawnLines.Clear();
		}

		public static void PressControl(GTA.Control control)
		{
			nextControls.Add(control);
		}

		public static void PressKey(Keys key, bool shift = false)
		{
			nextKeys.Add(key);
			// KeyDown handlers run at once, outside any frame, while the key counts as held only
			// during the next frame's ticks.
			var args = new KeyEventArgs(shift ? key | Keys.Shift : key);
			foreach (Script script in scripts.ToArray())
			{
				if (!script.IsAborted) script.RaiseKeyDown(args);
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
			DrawnLines.Clear();
			linesShown = false;
			Controls.Clear();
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
			// The player starts on a street (the origin would read as "no street found").
			Player = new Player(World.CreatePed(new Model("player_zero"), new Vector3(195f, -934f, 30f), 0f));
			Player.Character.IsPersistent = true;
		}

		// The in-game console: "Namespace.Class.Method(args)" or "Namespace.Class.Member" (a static property or field).
		// Arguments: "strings", numbers (1.5 or 1.5f), true/false, null, enum and static values (Color.Red,
		// Namespace.Class.Field) and, for a delegate, a static method (Namespace.Class.Method). Among overloads the first
		// whose parameters take the arguments is called.
		public static object Call(string expression)
		{
			expression = expression.Trim();
			int open = expression.IndexOf('(');
			string path = open < 0 ? expression : expression.Substring(0, open).Trim();
			int dot = path.LastIndexOf('.');
			string typeName = path.Substring(0, dot);
			string memberName = path.Substring(dot + 1);
			Type type = FindType(typeName) ?? throw new ArgumentException($"no type {typeName}");
			if (open < 0)
			{
				return TryStaticValue(type, memberName, out object value) ? value
					: throw new ArgumentException($"no static property {memberName} on {type.FullName}");
			}
			string inner = expression.Substring(open + 1, expression.LastIndexOf(')') - open - 1);
			List<string> literals = SplitArguments(inner);
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static)
				.Where(m => m.Name == memberName && m.GetParameters().Length >= literals.Count
					&& m.GetParameters().Skip(literals.Count).All(p => p.IsOptional)))
			{
				ParameterInfo[] parameters = method.GetParameters();
				object[] args = new object[parameters.Length];
				bool taken = true;
				for (int i = 0; i < parameters.Length && taken; i++)
				{
					if (i >= literals.Count) args[i] = parameters[i].DefaultValue;
					else taken = TryParseLiteral(literals[i], parameters[i].ParameterType, out args[i]);
				}
				if (!taken) continue;
				try
				{
					return method.Invoke(null, args);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
			}
			throw new ArgumentException($"no static method {memberName} taking ({inner}) on {type.FullName}");
		}

		static Type FindType(string typeName)
		{
			// Among the types of every loaded assembly, one whose full name matches exactly sorts
			// first; otherwise the first with that short name or name suffix, in assembly order,
			// is taken.
			return AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
				.OrderBy(t => t.FullName == typeName ? 0 : 1)
				.FirstOrDefault(t => t.FullName == typeName || t.Name == typeName || (t.FullName ?? "").EndsWith("." + typeName));
		}

		static bool TryStaticValue(Type type, string name, out object value)
		{
			PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
			FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
			value = property != null ? property.GetValue(null) : field?.GetValue(null);
			return property != null || field != null;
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

		static bool TryParseLiteral(string literal, Type type, out object value)
		{
			value = null;
			int dot = literal.LastIndexOf('.');
			if (literal == "null") return !type.IsValueType;
			if (literal.StartsWith("\"")) value = literal.Substring(1, literal.Length - 2);
			else if (literal == "true" || literal == "false") value = literal == "true";
			else if (type.IsEnum) value = Enum.IsDefined(type, literal.Substring(dot + 1)) ? Enum.Parse(type, literal.Substring(dot + 1)) : null;
			else if (char.IsLetter(literal[0]) && dot > 0)
			{
				Type owner = FindType(literal.Substring(0, dot));
				string name = literal.Substring(dot + 1);
				MethodInfo method = owner?.GetMethod(name, BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
				if (TryStaticValue(type, name, out value) || (owner != null && TryStaticValue(owner, name, out value))) { }
				else if (typeof(Delegate).IsAssignableFrom(type) && method != null) value = Delegate.CreateDelegate(type, method, false);
			}
			else if (char.IsDigit(literal[0]) || literal[0] == '-' || literal[0] == '.')
			{
				try
				{
					value = Convert.ChangeType(literal.TrimEnd('f', 'F'), Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
				}
				catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
				{
				}
			}
			// A literal is taken only if it yields a value of the parameter's type: "1.5" for an
			// int parameter fails to convert, so that overload is skipped and the next one tried.
			return value != null && (Nullable.GetUnderlyingType(type) ?? type).IsInstanceOfType(value);
		}

		// What the player does with their own hands.
		public static Vehicle SpawnPlayerVehicle(string model)
		{
			Ped character = Player.Character;
			Vehicle vehicle = World.CreateVehicle(new Model(model), character.Position, character.Heading);
			character.PutInto(vehicle, VehicleSeat.Driver);
			return vehicle;
		}

		// A car parked in the world, not the player's (so it needs hotwiring), beside the player, who gets in.
		public static Vehicle EnterParkedVehicle(string model)
		{
			Vehicle vehicle = VehicleBesidePlayer(model);
			vehicle.NeedsToBeHotwired = true;
			Player.Character.Task.EnterVehicle(vehicle, VehicleSeat.Driver);
			return vehicle;
		}

		// A car of that model with a driver at its wheel stops beside the player, who pulls the driver out and gets in.
		public static Vehicle JackVehicle(string model)
		{
			Vehicle vehicle = VehicleBesidePlayer(model);
			World.CreatePed(new Model("a_m_y_business_01"), vehicle.Position, vehicle.Heading).PutInto(vehicle, VehicleSeat.Driver);
			Player.Character.Task.EnterVehicle(vehicle, VehicleSeat.Driver);
			return vehicle;
		}

		// The player gets out of any vehicle; a new one of that model stands 3 m to their right.
		static Vehicle VehicleBesidePlayer(string model)
		{
			Ped character = Player.Character;
			character.GetOut();
			return World.CreateVehicle(new Model(model), character.Position + character.RightVector * 3f, character.Heading);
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
