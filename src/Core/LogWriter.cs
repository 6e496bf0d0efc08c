/*
 * Appends timestamped lines to a file, opening it again on each call; Clear empties the file.
 */
using System.IO;

using System;

namespace Selvedex.Core
{
	public sealed class LogWriter : ILogWriter
	{
		public const string DateFormat = "yyyy-MM-dd HH:mm:ss:fffffff";

		public readonly string Filename;

		public LogWriter(string filename) => this.Filename = filename;

		public void Clear() => File.WriteAllText(this.Filename, "");

		public void Log(string text)
		{
			// Uses local time and a bare newline character.
			string logText = $"[{DateTime.Now.ToString(DateFormat)}] {text}\n";
			File.AppendAllText(Filename, logText);
		}
	}
}
