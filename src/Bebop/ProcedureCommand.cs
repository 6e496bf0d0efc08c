namespace Selvedex.Bebop
{
	public sealed class ProcedureCommand : ProgramCommand
	{
		internal readonly string Name;
		internal string PublicName;
		internal bool IsPublic => PublicName != null;
		internal ProcedureCommand(IProgramLinker program, string name) : base(Opcode.Procedure, program)
		{
			Name = name;
		}
		// Asks the parent program to bind this procedure's result handler at script-time instead of at program-construction-time.
		// Useful for the public procedures you don't immediately have access to, or need to be bound later.
		public ProcedureCommand asPublic(string name = null)
		{
			// Without an argument, the procedure's own name is used as its public name; a non-null
			// PublicName is what makes it public.
			PublicName = name ?? Name;
			return this;
		}
	}
}
