// The host program for the stand-in game: not the real script host. Loads the scripts from a folder and runs
// the commands read from standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA.Math;
using iFruitAddon2;
using StandIn;

namespace ScriptHost
{
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: ScriptHost.exe <scriptsDir>");
				return 2;
			}
			string folder = Path.GetFullPath(args[0]);
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
			{
				string path = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
			foreach (string path in Directory.GetFiles(folder, "*.dll").OrderBy(p => p, StringComparer.OrdinalIgnoreCase))
			{
				if (HasScripts(path)) Host.LoadScripts(path);
			}
			Host.RunFrames(1);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				if (line == "quit") break;
				try
				{
					Run(line);
				}
				catch (Exception e)
				{
					Output.Print("error", $"{line}: {e.GetType().Name}: {e.Message}");
				}
			}
			Host.Quit();
			return 0;
		}

		// A dependency (the menus, the phone) has no scripts of its own and is only resolved when needed.
		static bool HasScripts(string path)
		{
			string name = AssemblyName.GetAssemblyName(path).Name;
			Assembly asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.LoadFrom(path);
			try
			{
				return asm.GetTypes().Any(t => t.IsPublic && !t.IsAbstract && t.IsSubclassOf(typeof(GTA.Script)));
			}
			catch (ReflectionTypeLoadException)
			{
				return false;
			}
		}

		static void Run(string line)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			switch (words[0])
			{
				case "wait":
					Host.RunFor(int.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "key":
					Host.PressKey((Keys)Enum.Parse(typeof(Keys), words[1], true), words.Length > 2 && words[2] == "shift");
					break;
				case "control":
					Host.PressControl((GTA.Control)Enum.Parse(typeof(GTA.Control), rest, true));
					break;
				case "call":
					Console.WriteLine("= " + (Host.Call(rest) ?? "null"));
					break;
				case "spawn":
					Host.SpawnPlayerVehicle(rest);
					break;
				case "enter":
					Host.EnterParkedVehicle(rest);
					break;
				case "jack":
					Host.JackVehicle(rest);
					break;
				case "damage":
					Host.DamagePlayerVehicle(float.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "leave":
					Host.LeaveVehicle();
					break;
				case "move":
					Host.MovePlayer(new Vector3(Number(words[1]), Number(words[2]), Number(words[3])));
					break;
				case "money":
					Host.SetMoney(int.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "wanted":
					Host.SetWanted(int.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "phone":
					if (!CustomiFruit.DialContact(rest)) Output.Print("error", $"no phone contact named {rest}");
					break;
				default:
					Output.Print("error", $"unknown command: {words[0]}");
					break;
			}
		}

		static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
	}
}
