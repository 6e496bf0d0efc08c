/*
 * Coroutine yield command carrying either a fixed value or a delegate that computes one.
 */
namespace Selvedex.Bebop
{
    public sealed class YieldReturnCommand : ProgramCommand
    {
        internal readonly object ReturnValue;
        internal readonly ProgramObjectFunction ReturnValueSource;
        /// <summary>
        /// True for the fixed-value and no-value constructors, the latter leaving ReturnValue null;
        /// only the delegate constructor sets it false.
        /// </summary>
        internal readonly bool HasStaticReturnValue = true;

        internal YieldReturnCommand(IProgramLinker program) : base(Opcode.YieldReturn, program) { }

        internal YieldReturnCommand(IProgramLinker program, ProgramObjectFunction returnValue) : base(Opcode.YieldReturn, program)
        {
            ReturnValueSource = returnValue;
            HasStaticReturnValue = false;
        }

        internal YieldReturnCommand(IProgramLinker program, object returnValue) : base(Opcode.YieldReturn, program)
        {
            ReturnValue = returnValue;
            HasStaticReturnValue = true;
        }
    }
}
