/*
 * Common surface of a mod's main script: assembly and mod identity, directory paths, the Bebop
 * work site, shared watchers and the blip utility, plus logging and text UI.
 */
using Selvedex.Bebop;

namespace Selvedex.ModLib
{
	public interface IMainScriptBase : IModLogger, IModTextUI
	{
		string AssemblyDescriptor { get; }
		string AssemblyName { get; }
		string AssemblyVersion { get; }
		string ModName { get; }
		string BaseDirectory { get; }
		string ModSubDirectory { get; }
		WorkSite Bebop { get; }
		ResolutionWatcher ResolutionWatcher { get; }
		CharacterWatcher CharacterWatcher { get; }
		IBlipUtility Blips { get; }
	}
}
