using System;
using GTA;
using GTA.Math;
using SHVDN;
using Selvedex.Core;
using GNative = GTA.Native.Function;

namespace Selvedex.ModLib;

/// <summary>
/// Provides unique existing methods that can be applied on scripts.
/// </summary>
public static class ScriptExtensions
{
	public static SHVDN.Console GetConsole(this Script script)
	{
		// The console is read from the app domain's 'Console' slot, so the script argument is
		// unused and the result is null if that slot holds no console.
		return AppDomain.CurrentDomain.GetData("Console") as SHVDN.Console;
	}
}
