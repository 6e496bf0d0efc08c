// Stand-in for the game's script host (ScriptHookVDotNet v3 API): not the real library; a plain in-memory game for running the script here.
using System;
using System.IO;
using System.Windows.Forms;

namespace GTA
{
	public abstract class Script
	{
		internal bool IsAborted;

		protected Script()
		{
			Filename = StandIn.Host.LoadingFile;
			BaseDirectory = Filename == null ? null : Path.GetDirectoryName(Filename);
		}

		public event EventHandler Tick;
		public event KeyEventHandler KeyDown;
		public event EventHandler Aborted;

		public string BaseDirectory { get; }
		public string Filename { get; }

		public void Abort()
		{
			if (IsAborted) return;
			IsAborted = true;
			Aborted?.Invoke(this, EventArgs.Empty);
		}

		// Lets game time pass without running this script's Tick again.
		public static void Wait(int ms)
		{
			StandIn.Host.Advance(ms);
		}

		internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
		internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ScriptAttributes : Attribute
	{
		public string Author;
		public string SupportURL;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireScript : Attribute
	{
		public RequireScript(Type dependency)
		{
		}
	}
}
