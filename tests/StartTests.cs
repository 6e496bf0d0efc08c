/*
 * Checks the script's start-up: the phone contact and its menu, reading of the shipped settings
 * file, the saves written on a fresh start, the stop notice on quit, and safe and debug modes with
 * their menu keys. Settings come either from the shipped file with a few keys replaced or from a
 * short INI text passed to ScriptSession.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using StandIn;
using Xunit;

namespace Selvedex.Tests
{
	public class StartTests
	{
		/// <summary>The settings file that ships with the script (src/Selvedex.MechanicOnCall.INI).</summary>
		static string ShippedSettings([CallerFilePath] string here = "") =>
			File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "src", "Selvedex.MechanicOnCall.INI"));

		[Fact]
		public void PhoneContactOpensTheMainMenu()
		{
			using (var session = new ScriptSession())
			{
				Assert.True(session.Saw("has started"));
				int mark = session.Mark();
				session.Phone("Roxie");
				Assert.True(session.Saw("[phone] Roxie answered", mark));
				Assert.True(session.Saw("Roxie On Call | Main Menu", mark));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void SettingsAreReadWithTheCultureTheFileNames()
		{
			// The culture is switched to de-DE with conversion off, so "0,5" with a decimal comma
			// must read as 0.5.
			string settings = ShippedSettings().Replace("Culture=iv", "Culture=de-DE").Replace("AutoConvertCultureTo=local", "AutoConvertCultureTo=off")
				.Replace("UpdateTextScale=0.8", "UpdateTextScale=0,5");
			using (var session = new ScriptSession(settings))
			{
				Assert.Equal(0.5f, Runtime.Config.UpdateTextScale);
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void FreshStartWritesTheSavesAndQuitStopsTheScript()
		{
			using (var session = new ScriptSession())
			{
				// A fresh start writes both saves but leaves no settings file in the scripts
				// folder.
				Assert.False(File.Exists(session.SettingsPath));
				Assert.True(File.Exists(Path.Combine(session.SaveDir, "MechanicOnCall.SAV")));
				Assert.True(File.Exists(Path.Combine(session.SaveDir, "Michael.SAV")));
				int mark = session.Mark();
				session.Quit();
				Assert.True(session.Saw("[notification] Selvedex.MechanicOnCall 0.0.0.0 has stopped.", mark));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void ShippedSettingsFileIsReadAndItsMenuKeyTogglesTheMainMenu()
		{
			// Renames the mechanic to Rex and sets F9 as the menu key. The first press opens the
			// renamed menu, the second closes it, and the renamed contact can still be dialled.
			string settings = ShippedSettings().Replace("Name=Roxie", "Name=Rex").Replace("ForceMenuKey=None", "ForceMenuKey=F9");
			using (var session = new ScriptSession(settings))
			{
				int mark = session.Mark();
				Host.PressKey(Keys.F9);
				session.Wait(100);
				Assert.True(session.Saw("[menu] Rex On Call | Main Menu", mark));
				mark = session.Mark();
				Host.PressKey(Keys.F9);
				session.Wait(100);
				Assert.True(session.Saw("Rex On Call | Main Menu: closed", mark));
				Assert.True(iFruitAddon2.CustomiFruit.DialContact("Rex"));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void SafeModeMakesNoContactButShiftF10OpensTheMenu()
		{
			using (var session = new ScriptSession("[Config]\nSafeMode=True\n"))
			{
				Assert.True(session.Saw("has started in ~r~SAFE MODE~s~.\nMenu Key:SHIFT-F10"));
				// In safe mode the contact can't be dialled, and F10 without Shift opens nothing.
				Assert.False(iFruitAddon2.CustomiFruit.DialContact("Roxie"));
				int mark = session.Mark();
				Host.PressKey(Keys.F10);
				session.Wait(100);
				Assert.False(session.Saw("Main Menu", mark));
				Host.PressKey(Keys.F10, shift: true);
				session.Wait(100);
				Assert.True(session.Saw("[menu] Roxie On Call | Main Menu [SAFE MODE]", mark));
				session.AssertNoErrors();
			}
		}

		[Fact]
		public void DebugModeLogsShowsTheOverlayAndF10OpensTheMenu()
		{
			using (var session = new ScriptSession("[Config]\nDEBUG_MODE=True\n"))
			{
				Assert.True(session.Saw("has started with logging."));
				Assert.True(session.Saw("[text] MechanicOnCall 0.0.0.0 DEBUG MODE"));
				Assert.True(session.Saw("[text] Michael : Los Santos"));
				string log = File.ReadAllText(Path.Combine(session.ScriptsDir, "Selvedex.MechanicOnCall.log"));
				// The log file sits in the scripts folder, and its first lines record that the
				// settings started it.
				Assert.Contains("log started by script constructor per settings", log);
				Assert.Contains("Debug: DEBUG_MODE = True in settings.", log);
				int mark = session.Mark();
				// In debug mode F10 alone opens the menu, unlike safe mode, which needs Shift.
				Host.PressKey(Keys.F10);
				session.Wait(100);
				Assert.True(session.Saw("[menu] Roxie On Call | Main Menu", mark));
				session.AssertNoErrors();
			}
		}
	}
}
