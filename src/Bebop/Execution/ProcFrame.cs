/*
 * Adds a procedure name to a jump frame's index bounds.
 */
using System.Runtime.CompilerServices;

namespace Selvedex.Bebop.Execution
{
    internal sealed class ProcFrame : JumpFrame
    {
        public string Name;
    }
}
