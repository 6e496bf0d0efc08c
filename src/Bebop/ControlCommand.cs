/*
 * Defines commands for starting a program, setting step adhesion, waiting, running an action and
 * writing output. Most of them just store values. StartCommand instead forwards each watch, setup
 * and cleanup action straight to the linking program as soon as it is given.
 */
using System;

namespace Selvedex.Bebop
{
	public sealed class StartCommand : ProgramCommand
	{
		internal StartCommand(IProgramLinker program) : base(Opcode.Start, program) {}
		/// <summary>
		/// Nothing is stored on the command. The action goes to the program immediately, so it is
		/// registered even if the returned reference is discarded.
		/// </summary>
		public StartCommand withWatch(ProgramAction method)
		{
			LinkingProgram.AddWatch(method);
			return this;
		}
		public StartCommand withSetup(ProgramAction setup)
		{
			LinkingProgram.AddSetup(setup);
			return this;
		}
		public StartCommand withCleanup(ProgramAction cleanup)
		{
			LinkingProgram.AddCleanup(cleanup);
			return this;
		}
	}
	public sealed class AdhereCommand : ProgramCommand
	{
		internal readonly Worker.StepAdhesion Adhesion;
		internal AdhereCommand(IProgramLinker program, Worker.StepAdhesion adhesion) : base(Opcode.Adhere, program)
		{
			this.Adhesion = adhesion;
		}
	}
	public sealed class WaitCommand : ProgramCommand, ITimeoutCommand
	{
		float ITimeoutCommand.Length => Length;
		ProgramFloatFunction ITimeoutCommand.LengthSource => LengthSource;
		internal readonly float Length;
		internal readonly ProgramFloatFunction LengthSource;
		/// <summary>
		/// Only one constructor runs, so a fixed wait leaves LengthSource null and a computed wait
		/// leaves Length at 0.
		/// </summary>
		internal WaitCommand(IProgramLinker program, float length) : base(Opcode.Wait, program)
		{
			Length = length;
		}
		internal WaitCommand(IProgramLinker program, ProgramFloatFunction length) : base(Opcode.Wait, program)
		{
			LengthSource = length;
		}
	}
	public sealed class ActionCommand : ProgramCommand
	{
		internal readonly ProgramAction Action;
		internal ActionCommand(IProgramLinker program, ProgramAction action) : base(Opcode.Action, program)
		{
			Action = action;
		}
	}
	public sealed class OutputCommand : ProgramCommand
	{
		internal readonly object Message;
		internal readonly ProgramObjectFunction MessageSource;
		internal readonly bool AsLine;
		/// <summary>
		/// Either a fixed message or a message function is kept, never both. AsLine is set on both
		/// paths.
		/// </summary>
		internal OutputCommand(IProgramLinker program, object message, bool asLine) : base(Opcode.Output, program)
		{
			Message = message;
			AsLine = asLine;
		}
		internal OutputCommand(IProgramLinker program, ProgramObjectFunction message, bool asLine) : base(Opcode.Output, program)
		{
			MessageSource = message;
			AsLine = asLine;
		}
	}
}
