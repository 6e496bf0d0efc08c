/*
 * Base for program commands that call a named procedure, holding the procedure name, an optional
 * argument source and a return handler attached fluently after construction.
 */
namespace Selvedex.Bebop
{
	public abstract class CallCommandBase : ProgramCommand, ICallReturnSite
	{
		internal readonly string ProcedureName;
		internal readonly ProgramObjectFunction MonoArgumentSource;
		internal readonly ProgramTupleFunction MultiArgumentSource;
		internal ProgramObjectAction ReturnTarget;
		ProgramObjectAction ICallReturnSite.ReturnTarget => ReturnTarget;

		internal CallCommandBase(Opcode op, IProgramLinker program, string procedure) : base(op, program)
		{
			ProcedureName = procedure;
		}

		/// <summary>
		/// Each argument-taking constructor chains to the name-only one and sets just one of the
		/// two readonly argument sources, so at most one is non-null.
		/// </summary>
		internal CallCommandBase(Opcode op, IProgramLinker program, string procedure, ProgramObjectFunction argumentExpression) : this(op, program, procedure)
		{
			MonoArgumentSource = argumentExpression;
		}

		internal CallCommandBase(Opcode op, IProgramLinker program, string procedure, ProgramTupleFunction argumentExpression) : this(op, program, procedure)
		{
			MultiArgumentSource = argumentExpression;
		}

		/// <summary>
		/// Returns the same command for chaining; calling it again replaces the earlier handler.
		/// </summary>
		public CallCommandBase onReturn(ProgramObjectAction returnHandler)
		{
			ReturnTarget = returnHandler;
			return this;
		}
	}
}
