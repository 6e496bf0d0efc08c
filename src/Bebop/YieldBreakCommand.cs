/*
 * Marker command that ends a coroutine; it carries nothing beyond its opcode.
 */
namespace Selvedex.Bebop
{
    public sealed class YieldBreakCommand : ProgramCommand
    {
        internal YieldBreakCommand(IProgramLinker program) : base(Opcode.YieldBreak, program) { }
    }
}
