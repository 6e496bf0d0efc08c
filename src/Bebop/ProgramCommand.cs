/*
 * Base of every command. Construction records the opcode and program, then appends the command
 * through AddStep before any derived constructor body runs.
 */
namespace Selvedex.Bebop
{
	public abstract class ProgramCommand : ProgramExpression
	{
		internal readonly Opcode Opcode;
		internal readonly IProgramLinker Program;
		internal override IProgramLinker LinkingProgram => Program;
		internal ProgramCommand(Opcode op, IProgramLinker program)
		{
			this.Opcode = op;
			this.Program = program;
			this.Program.AddStep(this);
		}
	}
}
