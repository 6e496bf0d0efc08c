/*
 * Defines flow commands that carry little or no data: a conditional with its predicate, its else,
 * a try block with an optional repeat predicate, and typed markers. It also defines yield,
 * continue, break and pause steps that hold only their opcode. Each registers itself with its
 * program on construction, so the order of creation is the order of the steps.
 */
namespace Selvedex.Bebop
{
	public sealed class IfCommand : ProgramCommand
	{
		internal readonly ProgramPredicate Condition;
		internal IfCommand(IProgramLinker program, ProgramPredicate condition) : base(Opcode.If, program)
		{
			Condition = condition;
		}
	}
	public sealed class ElseCommand : ProgramCommand
	{
		internal ElseCommand(IProgramLinker program) : base(Opcode.Else, program) {}
	}
	public sealed class TryCommand : ProgramCommand
	{
		internal ProgramPredicate Condition;
		internal TryCommand(IProgramLinker program) : base(Opcode.Try, program) {}
		/// <summary>
		/// Until this is called, Condition stays null. Calling it again replaces the predicate.
		/// </summary>
		public TryCommand repeatWhile(ProgramPredicate condition)
		{
			Condition = condition;
			return this;
		}
	}
	public sealed class MarkerCommand : ProgramCommand
	{
		internal readonly ProgramMarkerType Mark;
		internal MarkerCommand(IProgramLinker program, ProgramMarkerType mark) : base(Opcode.Marker, program)
		{
			Mark = mark;
		}
	}
	public sealed class YieldCommand : ProgramCommand
	{
		internal YieldCommand(IProgramLinker program) : base(Opcode.Yield, program) {}
	}
	public sealed class ContinueCommand : ProgramCommand
	{
		internal ContinueCommand(IProgramLinker program) : base(Opcode.Continue, program) {}
	}
	public sealed class BreakCommand : ProgramCommand
	{
		internal BreakCommand(IProgramLinker program) : base(Opcode.Break, program) {}
	}
	public sealed class PauseCommand : ProgramCommand
	{
		internal PauseCommand(IProgramLinker program) : base(Opcode.Pause, program) {}
	}
}
