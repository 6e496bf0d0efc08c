// So concerning. Goto and Label are confusing. This may... go away... eventually... one day... If you find yourself using this, know you're not looking at perfect here. Something else has been known to work just fine.

namespace Selvedex.Bebop
{
	/// <summary>
	/// Jump target; a Goto finds it by Name, so names within a program are expected to match
	/// exactly.
	/// </summary>
	public sealed class LabelCommand : ProgramCommand
	{
		internal readonly string Name;
		internal LabelCommand(IProgramLinker program, string name) : base(Opcode.Label, program)
		{
			Name = name;
		}
	}
	public sealed class GotoCommand : ProgramCommand
	{
		internal readonly string LabelName;
		internal readonly ProgramStringFunction LabelSource;
		/// <summary>
		/// A dynamic goto gets its target name from the function at run time; a static one uses
		/// LabelName.
		/// </summary>
		internal bool IsDynamic => LabelSource != null;
		internal GotoCommand(IProgramLinker program, string label) : base(Opcode.Goto, program)
		{
			LabelName = label;
		}
		internal GotoCommand(IProgramLinker program, ProgramStringFunction label) : base(Opcode.Goto, program)
		{
			LabelSource = label;
		}
	}
}
