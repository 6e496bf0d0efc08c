/*
 * Switch command storing the delegate that supplies the switch value; it adds no behavior of its
 * own.
 */
namespace Selvedex.Bebop
{
    public class SwitchCommand : ProgramCommand
    {
        internal readonly ProgramObjectFunction ValueSource;

        internal SwitchCommand(IProgramLinker program, ProgramObjectFunction value) : base(Opcode.Switch, program)
        {
            ValueSource = value;
        }
    }
}
