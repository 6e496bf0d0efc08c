using System;
using System.IO;
using System.Linq;
using GTA;
using Selvedex.MechanicOnCall;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Selvedex.Tests
{
	/// <summary>
	/// Starts MainScript in the host stand-in's frame loop, as the host program does, in a scripts
	/// folder of its own (settings file, saves and log land there).
	/// </summary>
	public sealed class ScriptSession : IDisposable
	{
		public readonly string ScriptsDir;
		public string SettingsPath => Path.Combine(ScriptsDir, "Selvedex.MechanicOnCall.INI");
		public string SaveDir => Path.Combine(ScriptsDir, "MechanicOnCall");

		public ScriptSession(string settings = null, string scriptsDir = null, bool reset = true)
		{
			ScriptsDir = scriptsDir ?? Path.Combine(Path.GetTempPath(), "moc-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(ScriptsDir);
			if (settings != null) File.WriteAllText(SettingsPath, settings);
			if (reset) Host.Reset();
			Start();
		}

		/// <summary>Loads the script again (a fresh start in the same folder and world).</summary>
		public void Start()
		{
			Host.Load(typeof(MainScript).Assembly, Path.Combine(ScriptsDir, "Selvedex.MechanicOnCall.dll"));
			// The first frame initialises; the deferred start waits for the player's control and the safety wait.
			Host.RunFor(6000);
		}

		public void Wait(int ms) => Host.RunFor(ms);

		/// <summary>A control pressed in the next frame, then that frame runs.</summary>
		public void Press(Control control, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				Host.PressControl(control);
				Host.RunFrames(2);
			}
		}

		public void Phone(string contact)
		{
			Assert.True(iFruitAddon2.CustomiFruit.DialContact(contact));
			Host.RunFor(3000);
		}

		/// <summary>Phones the mechanic and activates the main menu's item at that index.</summary>
		public void MainMenu(int item)
		{
			Phone("Roxie");
			Press(Control.FrontendDown, item);
			Press(Control.FrontendAccept);
		}

		/// <summary>Starts in a new scripts folder holding a save file (under MechanicOnCall/) as an earlier game left it.</summary>
		public static ScriptSession WithSaveFile(string name, string text, string settings = null)
		{
			string dir = Path.Combine(Path.GetTempPath(), "moc-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "MechanicOnCall"));
			File.WriteAllText(Path.Combine(dir, "MechanicOnCall", name), text);
			return new ScriptSession(settings, dir);
		}

		public int Mark() => Output.Lines.Count;

		/// <summary>The output lines printed since the mark.</summary>
		public string[] Since(int mark) => Output.Lines.Skip(mark).ToArray();

		public bool Saw(string text, int mark = 0) => Since(mark).Any(l => l.Contains(text));

		public void AssertNoErrors() => Assert.DoesNotContain(Output.Lines, l => l.StartsWith("[error]"));

		public void Quit() => Host.Quit();

		public void Dispose()
		{
			Host.Quit();
			Host.Reset();
			try { Directory.Delete(ScriptsDir, true); } catch (IOException) { }
		}
	}
}
