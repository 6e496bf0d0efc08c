/*
 * Adds the value being switched on to a jump frame.
 */
namespace Selvedex.Bebop.Execution
{
    internal class SwitchCaseFrame : JumpFrame
    {
        internal object SwitchValue;
    }
}
