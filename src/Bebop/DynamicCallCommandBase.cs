/*
 * Base for commands whose call target is resolved through a binder rather than a fixed procedure
 * name.
 */
namespace Selvedex.Bebop
{
	public abstract class DynamicCallCommandBase : ProgramCommand
	{
		internal DynamicInvocationBinder InvocationBinder;

		internal DynamicCallCommandBase(Opcode op, IProgramLinker program, DynamicInvocationBinder binder) : base(op, program)
		{
			InvocationBinder = binder;
		}
	}
}
