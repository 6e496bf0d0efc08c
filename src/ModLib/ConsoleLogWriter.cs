using SHVDN;
using Selvedex.Core;
using GScript = GTA.Script;

namespace Selvedex.ModLib;

/// <summary>
/// Provides a log writer that sends text to the SHVDN console prompt.
/// </summary>
public sealed class ConsoleLogWriter : ILogWriter
{
	internal readonly Console Console;

	/// <summary>
	/// Instantiates a new console log writer.
	/// </summary>
	/// <param name="console"></param>
	public ConsoleLogWriter(Console console)
	{
		Console = console;
	}

	/// <summary>
	/// Clears the console/log. Not implemented.
	/// </summary>
	public void Clear() { }

	/// <summary>
	/// Logs the given line of text to the console.
	/// </summary>
	public void Log(string text)
	{
		// Every line is logged at info level.
		Console.PrintInfo(text);
	}
}
