/*
 * Adds a worker name to a procedure call; the three constructors mirror the base ones, passing the
 * procedure and argument source straight through and only storing the worker.
 */
namespace Selvedex.Bebop
{
	public abstract class ExternalCallCommandBase : CallCommandBase
	{
		internal readonly string WorkerName;

		internal ExternalCallCommandBase(Opcode op, IProgramLinker program, string worker, string procedure) : base(op, program, procedure)
		{
			WorkerName = worker;
		}

		internal ExternalCallCommandBase(Opcode op, IProgramLinker program, string worker, string procedure, ProgramObjectFunction argumentExpression) : base(op, program, procedure, argumentExpression)
		{
			WorkerName = worker;
		}

		internal ExternalCallCommandBase(Opcode op, IProgramLinker program, string worker, string procedure, ProgramTupleFunction argumentExpression) : base(op, program, procedure, argumentExpression)
		{
			WorkerName = worker;
		}
	}
}
